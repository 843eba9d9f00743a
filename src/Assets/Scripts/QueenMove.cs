/*
 * Generates sliding queen moves for the side to move into a shared static list. move() clears the
 * list and, only when the piece's colour matches the turn, walks each of the eight directions
 * until it leaves the board or meets a piece. FindOpponentKing walks the same rays and reports
 * whether the first piece met is the opposing king. Initialize must run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts {
    /// <summary>
    /// This class handles the logic of moving Queens in the game.
    /// </summary>
    public class QueenMove {
        private static GameState gameState;
        private static Board boardObj;

        /// <summary>
        /// Shared result list; each move() call clears and refills it.
        /// </summary>
        private static List<Position> allPossibleMoves = new();

        private static Direction[] directions = {
            Direction.NORTH, Direction.SOUTH,
            Direction.EAST, Direction.WEST,
            Direction.NORTH_EAST, Direction.NORTH_WEST,
            Direction.SOUTH_EAST, Direction.SOUTH_WEST
        };


        public static void Initialize(GameState gs, Board board) {
            gameState = gs;
            boardObj = board;
            if (gameState == null) { UnityEngine.Debug.Log("Game state is null"); }
            if (boardObj == null) { UnityEngine.Debug.Log("Board object is null"); }
        }

        /// <summary>
        /// The list is cleared first, so a colour that does not match the side to move ends up with
        /// an empty list.
        /// </summary>
        public static void move(Chesspiece chesspiece, Position[,] board) {
            allPossibleMoves.Clear();
            if (gameState.isWhiteTurn && chesspiece.color == Player.WHITE) {
                FindAllPossibleMoves(chesspiece, board);
            } else if (!gameState.isWhiteTurn && chesspiece.color == Player.BLACK) {
                FindAllPossibleMoves(chesspiece, board);
            }
        }

        private static void FindAllPossibleMoves(Chesspiece chesspiece, Position[,] board) {
            foreach (Direction dir in directions) {
                findPossibleMove(chesspiece, dir, board);
            }
        }
        /// <summary>
        /// Each empty square adds a normal move and the walk continues. The first occupied square
        /// ends the ray and adds a capture only if it holds an enemy piece. Example: two empty
        /// squares and then an enemy give three entries, while two empty squares and then an own
        /// piece give two.
        /// </summary>
        public static void findPossibleMove(Chesspiece chesspiece, Direction dir, Position[,] board) {
            Position newPosition = chesspiece.position + dir;
            while (boardObj.isOnBoard(newPosition)) {
                if (board[newPosition.Row, newPosition.Column].piece != null) {
                    if (board[newPosition.Row, newPosition.Column].piece.color != chesspiece.color) {
                        newPosition.moveType = Position.capture;
                        newPosition.fatherPos = new Position(chesspiece.position);
                        allPossibleMoves.Add(newPosition);
                    }
                    break;
                } else {
                    newPosition.moveType = Position.normalMove;
                    newPosition.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(newPosition);
                }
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
        /// Stops at the first piece on the ray, so a king behind any other piece is not reported.
        /// </summary>
        public static bool FindOpponentKing(Chesspiece chesspiece, Direction dir, Position[,] board) {
            bool isOpponentKing = false;
            Position newPosition = chesspiece.position + dir;
            while (boardObj.isOnBoard(newPosition)) {
                if (board[newPosition.Row, newPosition.Column].piece != null) {
                    if (board[newPosition.Row, newPosition.Column].piece.color != chesspiece.color) {
                        if (board[newPosition.Row, newPosition.Column].piece.pieceType == (int)PieceType.King) {
                            isOpponentKing = true;
                        }
                    }
                    break;
                }
                newPosition += dir;
            }
            return isOpponentKing;
        }
        public static bool CanCaptureOpponentKing(Chesspiece chesspiece, Position[,] board) {
            bool canCaptureKing = false;
            foreach (Direction dir in directions) {
                // The flag is overwritten on each pass, but the break keeps the first true.
                canCaptureKing = FindOpponentKing(chesspiece, dir, board);
                if (canCaptureKing) {
                    break;
                }
            }
            return canCaptureKing;
        }

    }
}
