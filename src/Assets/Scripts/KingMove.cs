/*
 * Generates the king's candidate moves into one shared static list. move() clears the list, adds
 * castling targets when the king's side is not in check, and then adds the eight one-square steps.
 * Castling passes three stages: IsCastlingLegal skips a king that has moved, IsShortCastlingLegal
 * and IsLongCastlingLegal look for empty squares and an unmoved rook at fixed coordinates, and
 * CheckingCastling plays the king's path on the board object to rule out passing through check.
 * Board orientation is copied from the board object at the start of move() and decides which
 * corner coordinates apply. Initialize must run first, because every other method uses the stored
 * board and game state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts {
    /// <summary>
    /// This class handles the logic of moving kings in the game.
    /// </summary>
    public class KingMove {
        /// <summary>
        /// Copied from the board in move() and read by the castling helpers; a method called
        /// directly, without move(), sees the last copied value.
        /// </summary>
        static bool isBoardFlipped;
        private static GameState gameState;
        private static Board boardObj;

        /// <summary>
        /// Shared result list; each move() call clears and refills it, and getAllPossibleMoves
        /// hands out this same instance.
        /// </summary>
        private static List<Position> allPossibleMoves = new();

        /// <summary>
        /// The eight neighbouring squares, used both for one-step moves and for the adjacent-king
        /// test.
        /// </summary>
        private static Direction[] directions = {
            Direction.NORTH, Direction.SOUTH,
            Direction.EAST, Direction.WEST,
            Direction.NORTH_EAST, Direction.NORTH_WEST,
            Direction.SOUTH_EAST, Direction.SOUTH_WEST
        };


        /// <summary>
        /// Stores the references for later calls. A null argument is only logged, so the failure
        /// surfaces later as a null reference in move() or the search methods.
        /// </summary>
        public static void Initialize(GameState gs, Board board) {
            gameState = gs;
            boardObj = board;
            if (gameState == null) { UnityEngine.Debug.Log("Game state is null"); }
            if (boardObj == null) { UnityEngine.Debug.Log("Board object is null"); }
        }

        /// <summary>
        /// Clearing comes first so that earlier results never leak into this piece's list. Both
        /// branches do the same work: castling is considered only when the king's side is not in
        /// check, then the one-step moves are added, whatever the turn flag says.
        /// </summary>
        public static void move(Chesspiece chesspiece, Position[,] board) {
            isBoardFlipped = boardObj.isBoardFlipped;
            allPossibleMoves.Clear();
            if (gameState.isWhiteTurn && chesspiece.color == Player.WHITE) {
                // Skipping castling while in check also covers the king's starting square, which
                // the path test in CheckingCastling does not examine.
                if (!boardObj.IsInCheck(chesspiece.color, board)) { IsCastlingLegal(chesspiece, board); }
                FindAllPossibleMoves(chesspiece, board);
            } else {
                if (!boardObj.IsInCheck(chesspiece.color, board)) { IsCastlingLegal(chesspiece, board); }
                FindAllPossibleMoves(chesspiece, board);
            }
        }

        /// <summary>
        /// Adds at most eight entries, one per neighbouring square that is on the board and not
        /// held by a piece of the king's colour.
        /// </summary>
        public static void FindAllPossibleMoves(Chesspiece chesspiece, Position[,] board) {
            foreach (Direction dir in directions) {
                findPossibleMove(chesspiece, dir, board);
            }
        }
        /// <summary>
        /// Castling targets are fixed squares. On an unflipped board white goes to (0,6) and black
        /// to (7,6); on a flipped board black goes to (0,1) and white to (7,1). Each entry records
        /// the king's square as fatherPos.
        /// </summary>
        public static void AddShortCastle(Chesspiece chesspiece) {
            Position pos;
            if (isBoardFlipped) {
                if (chesspiece.color == Player.BLACK) {
                    pos = new Position(0, 1);
                    pos.moveType = Position.shortCastle;
                    pos.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(pos);
                } else {
                    pos = new Position(7, 1);
                    pos.moveType = Position.shortCastle;
                    pos.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(pos);
                }
            } else {
                if (chesspiece.color == Player.WHITE) {
                    pos = new Position(0, 6);
                    pos.moveType = Position.shortCastle;
                    pos.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(pos);
                } else {
                    pos = new Position(7, 6);
                    pos.moveType = Position.shortCastle;
                    pos.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(pos);
                }
            }
            // pos is already in the list, and Position is a class, so the list entry receives the
            // piece as well.
            pos.piece = chesspiece;
        }
        /// <summary>
        /// Follows the same pattern for the long side: unflipped white goes to (0,2) and black to
        /// (7,2); flipped black goes to (0,5) and white to (7,5).
        /// </summary>
        public static void AddLongCastle(Chesspiece chesspiece) {
            if (isBoardFlipped) {
                if (chesspiece.color == Player.BLACK) {
                    Position pos = new Position(0, 5);
                    pos.moveType = Position.longCastle;
                    pos.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(pos);
                } else {
                    Position pos = new Position(7, 5);
                    pos.moveType = Position.longCastle;
                    pos.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(pos);
                }
            } else {
                if (chesspiece.color == Player.WHITE) {
                    Position pos = new Position(0, 2);
                    pos.moveType = Position.longCastle;
                    pos.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(pos);
                } else {
                    Position pos = new Position(7, 2);
                    pos.moveType = Position.longCastle;
                    pos.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(pos);
                }
            }
        }

        /// <summary>
        /// Walks the king one square and then two squares toward the castling rook, on the board
        /// object's own Positions grid rather than on the board argument. The castling move is
        /// added only if neither square leaves the king in check. Each trial starts from the king's
        /// original square, is saved with SaveState and is undone with UnmakeMiniMove, so the grid
        /// is restored whether the loop finishes or breaks.
        /// </summary>
        public static void CheckingCastling(Chesspiece chesspiece, Position[,] board, int type) {
            int steps = 2;
            Direction dir = Direction.EAST;
            // The short side lies east on an unflipped board and west on a flipped one, matching
            // the rook columns 7 and 0 in the legality checks; long castling takes the other
            // direction.
            if (isBoardFlipped) {
                if (type == Position.shortCastle) {
                    dir = Direction.WEST;
                } else {
                    dir = Direction.EAST;
                }
            } else {
                if (type == Position.shortCastle) {
                    dir = Direction.EAST;
                } else {
                    dir = Direction.WEST;
                }
            }
            Position fromPos = new Position(chesspiece.position);
            // Example, unflipped white short castle: the first pass tests the square one step east
            // and the second tests the square two steps east, both moved to from fromPos.
            Position toPos = chesspiece.position + dir;
            bool isPathSafe = true;
            for (int i = 0; i < steps; i++) {
                boardObj.SaveState(fromPos, toPos, 0);
                boardObj.BoardMove(fromPos, toPos, boardObj.Positions, chesspiece);
                if (boardObj.IsInCheck(chesspiece.color, boardObj.Positions)) {
                    isPathSafe = false;
                    // The undo must happen before leaving the loop, or the trial position would
                    // stay on the board.
                    boardObj.UnmakeMiniMove();
                    break;
                }
                // The target advances before the undo; the undo touches only the board, not toPos.
                toPos = toPos + dir;
                boardObj.UnmakeMiniMove();
            }
            if (isPathSafe) {
                if (type == Position.shortCastle) {
                    AddShortCastle(chesspiece);
                } else {
                    AddLongCastle(chesspiece);
                }
            }
        }
        /// <summary>
        /// Coroutine that waits until the end of the frame and then logs whether the object has
        /// been destroyed by then; a destroyed Unity object compares equal to null.
        /// </summary>
        private static System.Collections.IEnumerator CheckIfDestroyed(GameObject obj) {
            yield return new WaitForEndOfFrame();
            if (obj == null) { UnityEngine.Debug.Log("King object is destroyed"); } else { UnityEngine.Debug.Log("King object is not destroyed"); }
        }

        /// <summary>
        /// Tests only squares and the rook; check on the path is handled afterwards by
        /// CheckingCastling. On an unflipped board white needs (0,1), (0,2) and (0,3) empty and an
        /// unmoved rook on (0,0), and black uses the same columns on row 7. On a flipped board the
        /// long side is columns 4 to 6, with the rook on column 7.
        /// </summary>
        public static bool IsLongCastlingLegal(Chesspiece chesspiece, Position[,] board) {
            bool conditionForLongCastling = false;
            if (isBoardFlipped) {
                if (chesspiece.color == Player.BLACK) {
                    if (board[0, 4].piece == null && board[0, 5].piece == null && board[0, 6].piece == null) {
                        if (board[0, 7].piece != null && board[0, 7].piece.pieceType == (int)PieceType.Rook) {
                            if (!board[0, 7].piece.hasMoved) {
                                conditionForLongCastling = true;
                            }
                        }
                    }
                } else {
                    if (board[7, 4].piece == null && board[7, 5].piece == null && board[7, 6].piece == null) {
                        if (board[7, 7].piece != null && board[7, 7].piece.pieceType == (int)PieceType.Rook) {
                            if (!board[7, 7].piece.hasMoved) {
                                conditionForLongCastling = true;
                            }
                        }
                    }
                }
            } else {
                if (chesspiece.color == Player.WHITE) {
                    if (board[0, 1].piece == null && board[0, 2].piece == null && board[0, 3].piece == null) {
                        if (board[0, 0].piece != null && board[0, 0].piece.pieceType == (int)PieceType.Rook) {
                            if (!board[0, 0].piece.hasMoved) {
                                conditionForLongCastling = true;
                            }
                        }
                    }
                } else {
                    if (board[7, 1].piece == null && board[7, 2].piece == null && board[7, 3].piece == null) {
                        if (board[7, 0].piece != null && board[7, 0].piece.pieceType == (int)PieceType.Rook) {
                            if (!board[7, 0].piece.hasMoved) {
                                conditionForLongCastling = true;
                            }
                        }
                    }
                }
            }
            return conditionForLongCastling;
        }
        /// <summary>
        /// The short side needs two empty squares. Unflipped, these are columns 5 and 6 with the
        /// rook on column 7; flipped, they are columns 1 and 2 with the rook on column 0. Row 0
        /// applies to unflipped white and flipped black, row 7 to the other two cases.
        /// </summary>
        public static bool IsShortCastlingLegal(Chesspiece chesspiece, Position[,] board) {
            bool conditionForShortCastling = false;
            if (isBoardFlipped) {
                if (chesspiece.color == Player.BLACK) {
                    if (board[0, 1].piece == null && board[0, 2].piece == null) {
                        if (board[0, 0].piece != null && board[0, 0].piece.pieceType == (int)PieceType.Rook) {
                            if (!board[0, 0].piece.hasMoved) {
                                conditionForShortCastling = true;
                            }
                        }
                    }
                } else {
                    if (board[7, 1].piece == null && board[7, 2].piece == null) {
                        if (board[7, 0].piece != null && board[7, 0].piece.pieceType == (int)PieceType.Rook) {
                            if (!board[7, 0].piece.hasMoved) {
                                conditionForShortCastling = true;
                            }
                        }
                    }
                }
            } else {
                if (chesspiece.color == Player.WHITE) {
                    if (board[0, 5].piece == null && board[0, 6].piece == null) {
                        if (board[0, 7].piece != null && board[0, 7].piece.pieceType == (int)PieceType.Rook) {
                            if (!board[0, 7].piece.hasMoved) {
                                conditionForShortCastling = true;
                            }
                        }
                    }
                } else {
                    if (board[7, 5].piece == null && board[7, 6].piece == null) {
                        if (board[7, 7].piece != null && board[7, 7].piece.pieceType == (int)PieceType.Rook) {
                            if (!board[7, 7].piece.hasMoved) {
                                conditionForShortCastling = true;
                            }
                        }
                    }
                }

            }
            return conditionForShortCastling;
        }
        /// <summary>
        /// A king that has moved never castles, so both side checks are skipped. Otherwise each
        /// side that passes its static test goes on to the path test, so zero, one or two castling
        /// entries may be added.
        /// </summary>
        public static void IsCastlingLegal(Chesspiece chesspiece, Position[,] board) {
            if (chesspiece.hasMoved == true) {
                return;
            }
            if (IsShortCastlingLegal(chesspiece, board)) {
                CheckingCastling(chesspiece, board, Position.shortCastle);
            }
            if (IsLongCastlingLegal(chesspiece, board)) {
                CheckingCastling(chesspiece, board, Position.longCastle);
            }

        }
        /// <summary>
        /// Off-board targets and squares held by the king's own colour add nothing. An empty square
        /// becomes a normal move and an enemy piece becomes a capture, each with the king's square
        /// as fatherPos.
        /// </summary>
        public static void findPossibleMove(Chesspiece chesspiece, Direction dir, Position[,] board) {
            Position newPosition = chesspiece.position + dir;
            if (boardObj.isOnBoard(newPosition)) {
                if (board[newPosition.Row, newPosition.Column].piece != null) {
                    if (board[newPosition.Row, newPosition.Column].piece.color != chesspiece.color) {
                        newPosition.moveType = Position.capture;
                        newPosition.fatherPos = new Position(chesspiece.position);
                        allPossibleMoves.Add(newPosition);
                    }
                } else {
                    newPosition.moveType = Position.normalMove;
                    newPosition.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(newPosition);
                }
            }
        }
        /// <summary>
        /// Returns the live list, not a copy, so a caller that keeps it sees it cleared by the next
        /// move() call.
        /// </summary>
        public static List<Position> getAllPossibleMoves() {
            return allPossibleMoves;
        }

        /// <summary>
        /// Looks at one neighbouring square only, and is true when that square is on the board and
        /// holds a king of the other colour.
        /// </summary>
        public static bool FindOpponentKing(Chesspiece chesspiece, Direction dir, Position[,] board) {
            bool isOpponentKing = false;
            Position newPosition = chesspiece.position + dir;
            if (boardObj.isOnBoard(newPosition)) {
                if (board[newPosition.Row, newPosition.Column].piece != null) {
                    if (board[newPosition.Row, newPosition.Column].piece.color != chesspiece.color) {
                        if (board[newPosition.Row, newPosition.Column].piece.pieceType == (int)PieceType.King) {
                            isOpponentKing = true;
                        }
                    }
                }
            }
            return isOpponentKing;
        }
        /// <summary>
        /// True as soon as any of the eight neighbours holds the opposing king; the loop stops at
        /// the first hit.
        /// </summary>
        public static bool CanCaptureOpponentKing(Chesspiece chesspiece, Position[,] board) {
            bool canCaptureKing = false;
            foreach (Direction dir in directions) {
                if (FindOpponentKing(chesspiece, dir, board)) {
                    canCaptureKing = true;
                    break;
                }
            }
            return canCaptureKing;
        }

        /// <summary>
        /// Infers movement from the square alone: a white king anywhere but (0,4), or a black king
        /// anywhere but (7,4), counts as moved, and a detected move is logged.
        /// </summary>
        public static bool IsThePieceHasMoved(Position pos, int color) {
            bool hasMoved = false;
            if (color == Player.WHITE) {
                if (pos.Row != 0 || pos.Column != 4) {
                    hasMoved = true;
                }
            } else {
                if (pos.Row != 7 || pos.Column != 4) {
                    hasMoved = true;
                }
            }
            if (hasMoved) {
                Debug.Log("King has moved");
            }
            return hasMoved;
        }
    }
}
