/*
 * Generates pawn moves into a shared static list. move() clears the list and, from board
 * orientation and colour, picks one forward direction and two diagonal attack directions. Forward
 * moves cover one square, or two for an unmoved pawn, and stop at the first blocker. Diagonal
 * moves add captures and, on empty squares, en passant when the board's en-passant handler reports
 * a target for this colour. CanCaptureOpponentKing follows the same orientation rule through two
 * fixed direction arrays, and Initialize must run before any other method.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts {
    /// <summary>
    /// This class handles the logic of moving pawns in the game.
    /// </summary>
    public class PawnMove {
        private static GameState gameState;
        private static Board boardObj;

        /// <summary>
        /// Shared result list; cleared at the start of each move() call.
        /// </summary>
        private static List<Position> allPossibleMoves = new();

        /// <summary>
        /// Diagonals for a pawn that advances north, meaning white on an unflipped board or black
        /// on a flipped one. Only CanCaptureOpponentKing reads these arrays.
        /// </summary>
        private static Direction[] nonFlippedAttackDirections = {
            Direction.NORTH_EAST, Direction.NORTH_WEST
        };
        /// <summary>
        /// Diagonals for a pawn that advances south, meaning black on an unflipped board or white
        /// on a flipped one.
        /// </summary>
        private static Direction[] flippedAttackDirections = {
            Direction.SOUTH_EAST, Direction.SOUTH_WEST
        };

        public static void Initialize(GameState gs, Board board) {
            gameState = gs;
            boardObj = board;
            if (gameState == null) { UnityEngine.Debug.Log("Game state is null"); }
            if (boardObj == null) { UnityEngine.Debug.Log("Board object is null"); }
        }

        /// <summary>
        /// Direction comes from orientation and colour alone, whoever's turn it is. White moves
        /// south on a flipped board and north otherwise; black takes the opposite branch.
        /// </summary>
        public static void move(Chesspiece chesspiece, Position[,] board) {
            // Cleared first so that a previous piece's results never mix in.
            allPossibleMoves.Clear();

            if (boardObj.isBoardFlipped) {
                if (chesspiece.color == Player.WHITE) {
                    findPossibleMove(chesspiece, Direction.SOUTH, board);
                    findPossibleAttackMove(chesspiece, Direction.SOUTH_EAST, board);
                    findPossibleAttackMove(chesspiece, Direction.SOUTH_WEST, board);
                } else {
                    findPossibleMove(chesspiece, Direction.NORTH, board);
                    findPossibleAttackMove(chesspiece, Direction.NORTH_EAST, board);
                    findPossibleAttackMove(chesspiece, Direction.NORTH_WEST, board);
                }

            } else {
                if (chesspiece.color == Player.WHITE) {
                    findPossibleMove(chesspiece, Direction.NORTH, board);
                    findPossibleAttackMove(chesspiece, Direction.NORTH_EAST, board);
                    findPossibleAttackMove(chesspiece, Direction.NORTH_WEST, board);
                } else {
                    findPossibleMove(chesspiece, Direction.SOUTH, board);
                    findPossibleAttackMove(chesspiece, Direction.SOUTH_EAST, board);
                    findPossibleAttackMove(chesspiece, Direction.SOUTH_WEST, board);
                }
            }
        }

        /// <summary>
        /// An enemy piece on the diagonal gives a capture, and an own piece gives nothing. An empty
        /// diagonal is playable only as en passant: the handler must hold an en-passant piece for
        /// this colour, and the target must sit in the same column as the en-passant square, one
        /// row past it in the pawn's direction.
        /// </summary>
        public static void findPossibleAttackMove(Chesspiece chesspiece, Direction dir, Position[,] board) {
            Position newPosition = chesspiece.position + dir;
            if (boardObj.isOnBoard(newPosition)) {
                if (board[newPosition.Row, newPosition.Column].piece != null) {
                    if (board[newPosition.Row, newPosition.Column].piece.color != chesspiece.color) {
                        newPosition.moveType = Position.capture;
                        newPosition.fatherPos = new Position(chesspiece.position);
                        allPossibleMoves.Add(newPosition);
                    }
                } else {
                    if (boardObj.enpasantHandler.GetEnpasantPiece(chesspiece.color) != null) {
                        if (boardObj.isBoardFlipped) {
                            if (chesspiece.color == Player.BLACK) {
                                // Flipped black and unflipped white both advance north and require
                                // the en-passant row plus one. Example: an en-passant square at
                                // (4,3) allows the target (5,3) but not (5,2) or (3,3).
                                if (boardObj.enpasantHandler.GetEnpasantPos(chesspiece.color).Row + 1 == newPosition.Row
                                && boardObj.enpasantHandler.GetEnpasantPos(chesspiece.color).Column == newPosition.Column) {
                                    newPosition.moveType = Position.enpassant;
                                    newPosition.fatherPos = new Position(chesspiece.position);
                                    allPossibleMoves.Add(newPosition);
                                }
                            } else {
                                // The pawns that advance south require the row before the
                                // en-passant square. Example: an en-passant square at (3,4) allows
                                // the target (2,4).
                                if (boardObj.enpasantHandler.GetEnpasantPos(chesspiece.color).Row - 1 == newPosition.Row
                                    && boardObj.enpasantHandler.GetEnpasantPos(chesspiece.color).Column == newPosition.Column) {
                                    newPosition.moveType = Position.enpassant;
                                    newPosition.fatherPos = new Position(chesspiece.position);
                                    allPossibleMoves.Add(newPosition);
                                }
                            }
                        } else {
                            if (chesspiece.color == Player.WHITE) {
                                if (boardObj.enpasantHandler.GetEnpasantPos(chesspiece.color).Row + 1 == newPosition.Row
                                    && boardObj.enpasantHandler.GetEnpasantPos(chesspiece.color).Column == newPosition.Column) {
                                    newPosition.moveType = Position.enpassant;
                                    newPosition.fatherPos = new Position(chesspiece.position);
                                    allPossibleMoves.Add(newPosition);
                                }
                            } else {
                                if (boardObj.enpasantHandler.GetEnpasantPos(chesspiece.color).Row - 1 == newPosition.Row
                                    && boardObj.enpasantHandler.GetEnpasantPos(chesspiece.color).Column == newPosition.Column) {
                                    newPosition.moveType = Position.enpassant;
                                    newPosition.fatherPos = new Position(chesspiece.position);
                                    allPossibleMoves.Add(newPosition);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An unmoved pawn gets two steps and a moved pawn gets one. The loop stops at the first
        /// off-board or occupied square, so a blocked first square also rules out the two-square
        /// advance, and no capture ever comes from this direction.
        /// </summary>
        public static void findPossibleMove(Chesspiece chesspiece, Direction dir, Position[,] board) {
            Position newPosition = chesspiece.position + dir;
            int steps;
            if (chesspiece.hasMoved == false) {
                steps = 2;
            } else {
                steps = 1;
            }
            for (int i = 0; i < steps; i++) {
                if (!boardObj.isOnBoard(newPosition) || board[newPosition.Row, newPosition.Column].piece != null) {
                    break;
                }
                // Example: an unmoved pawn with both squares ahead empty adds a normalMove entry
                // and then a pawnSkip entry; if the first square is occupied, it adds nothing.
                if (i == 0) {
                    newPosition.moveType = Position.normalMove;
                    newPosition.fatherPos = new Position(chesspiece.position);
                } else {
                    newPosition.moveType = Position.pawnSkip;
                    newPosition.fatherPos = new Position(chesspiece.position);
                }
                allPossibleMoves.Add(newPosition);
                // The + operator builds a new Position, so the entry just added is not altered by
                // the next step.
                newPosition += dir;
            }
        }
        /// <summary>
        /// Returns the live list, so what a caller holds is cleared by the next move() call.
        /// </summary>
        public static List<Position> getAllPossibleMoves() {
            return allPossibleMoves;
        }
        /// <summary>
        /// Checks one square in the given direction for an opposing king, without regard to which
        /// way the pawn moves.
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
        /// Picks the attack diagonals the same way move() does: the north ones for flipped black
        /// and unflipped white, the south ones otherwise. The result is true once either diagonal
        /// holds the opposing king.
        /// </summary>
        public static bool CanCaptureOpponentKing(Chesspiece chesspiece, Position[,] board) {
            bool canCaptureKing = false;
            if (boardObj.isBoardFlipped) {
                if (chesspiece.color == Player.BLACK) {
                    foreach (Direction dir in nonFlippedAttackDirections) {
                        if (FindOpponentKing(chesspiece, dir, board)) {
                            canCaptureKing = true;
                            break;
                        }
                    }
                } else {
                    foreach (Direction dir in flippedAttackDirections) {
                        if (FindOpponentKing(chesspiece, dir, board)) {
                            canCaptureKing = true;
                            break;
                        }
                    }
                }
            } else {
                if (chesspiece.color == Player.WHITE) {
                    foreach (Direction dir in nonFlippedAttackDirections) {
                        if (FindOpponentKing(chesspiece, dir, board)) {
                            canCaptureKing = true;
                            break;
                        }
                    }
                } else {
                    foreach (Direction dir in flippedAttackDirections) {
                        if (FindOpponentKing(chesspiece, dir, board)) {
                            canCaptureKing = true;
                            break;
                        }
                    }
                }
            }

            return canCaptureKing;
        }

        /// <summary>
        /// Judges by row alone, ignoring the column: a white pawn off row 1 or a black pawn off row
        /// 6 counts as moved.
        /// </summary>
        public static bool IsThePieceHasMoved(Position pos, int color) {
            bool hasMoved = false;
            if (color == Player.WHITE) {
                if (pos.Row != 1) {
                    hasMoved = true;
                }
            } else {
                if (pos.Row != 6) {
                    hasMoved = true;
                }
            }
            return hasMoved;
        }
    }
}
