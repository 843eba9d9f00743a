/*
 * Generates knight moves for the side to move into a shared static list. move() clears the list
 * and, only when the piece's colour matches the turn, tries each of the eight L-shaped offsets
 * once. CanCaptureOpponentKing uses the same offsets to look for the opposing king. Initialize
 * must be called first to supply the board and game state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts {
    /// <summary>
    /// This class handles the logic of moving knights in the game.
    /// </summary>
    public class KnightMove {
        private static GameState gameState;
        private static Board boardObj;

        /// <summary>
        /// Shared result list; each move() call clears and refills it.
        /// </summary>
        private static List<Position> allPossibleMoves = new();
        /// <summary>
        /// Each offset moves one square on one axis and two on the other; a knight jumps, so no
        /// square in between is checked.
        /// </summary>
        private static Direction[] directions = {
            new Direction(1, 2), new Direction(2, 1),
            new Direction(2, -1), new Direction(1, -2),
            new Direction(-1, -2), new Direction(-2, -1),
            new Direction(-2, 1), new Direction(-1, 2)
        };


        public static void Initialize(GameState gs, Board board) {
            gameState = gs;
            boardObj = board;
            if (gameState == null) { UnityEngine.Debug.Log("Game state is null"); }
            if (boardObj == null) { UnityEngine.Debug.Log("Board object is null"); }
        }

        /// <summary>
        /// The list is cleared first, so a piece whose colour does not match the side to move ends
        /// up with an empty list.
        /// </summary>
        public static void move(Chesspiece chesspiece, Position[,] board) {
            allPossibleMoves.Clear();
            if (gameState.isWhiteTurn && chesspiece.color == Player.WHITE) {
                FindAllPossibleMoves(chesspiece, board);
            } else if (!gameState.isWhiteTurn && chesspiece.color == Player.BLACK) {
                FindAllPossibleMoves(chesspiece, board);
            }
        }

        public static void FindAllPossibleMoves(Chesspiece chesspiece, Position[,] board) {
            foreach (Direction dir in directions) {
                findPossibleMove(chesspiece, dir, board);
            }
        }

        /// <summary>
        /// An off-board target or one held by the same colour adds nothing; any other target
        /// becomes a normal move or a capture, with the knight's square as fatherPos.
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
        /// Returns the live list, so what a caller holds is cleared by the next move() call.
        /// </summary>
        public static List<Position> getAllPossibleMoves() {
            return allPossibleMoves;
        }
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
        public static bool CanCaptureOpponentKing(Chesspiece chesspiece, Position[,] board) {
            bool canCaptureKing = false;
            foreach (Direction dir in directions) {
                // The flag is overwritten on each pass, but the break on the first true keeps it,
                // so the result is true exactly when some offset lands on the opposing king.
                canCaptureKing = FindOpponentKing(chesspiece, dir, board);
                if (canCaptureKing) {
                    break;
                }
            }
            return canCaptureKing;
        }

    }
}
