//In chess engineering it is often the case where a bot has already precomputed all of the possible moves and then
//you just query them to see if the attemttedMove would be valid. In this case, in my method, I first have all of the possible moves
//as properties within them and only then go in and evaluate if they are valid or not

using System.Collections.Generic;
using UnityEngine;
namespace Assets.Scripts
{
    public class BishopMove
    {
        /// <summary>
        /// Shared by every call on the class: move clears it and findPossibleMove appends to it, so
        /// it only ever holds the moves of the last piece passed to move.
        /// </summary>
        private static List<Position> allPossibleMoves = new List<Position>();
        /// <summary>
        /// The four diagonal rays a bishop slides along; both move generation and the king search
        /// loop over them.
        /// </summary>
        private static Direction[] directions = {
            Direction.NORTH_EAST,
            Direction.NORTH_WEST,
            Direction.SOUTH_EAST,
            Direction.SOUTH_WEST
        };

        private static GameState gameState;
        private static Board boardObj;

        /// <summary>
        /// Must run before move or FindOpponentKing, since both read these static references; a
        /// null argument is only logged and still stored.
        /// </summary>
        public static void Initialize(GameState gs, Board board)
        {
            gameState = gs;
            boardObj = board;
            if (gameState == null)
            {
                Debug.Log("Game state is null");
            }

            if (boardObj == null)
            {
                Debug.Log("Board object is null");
            }
        }

        /// <summary>
        /// Generates moves only for a piece whose colour matches the side to move per
        /// gameState.isWhiteTurn; for the other side the list is left empty after clearing.
        /// </summary>
        public static void move(Chesspiece chesspiece, Position[,] board)
        {
            allPossibleMoves.Clear();
            if (gameState.isWhiteTurn && chesspiece.color == Chesspiece.WHITE_CHESS_PIECE)
            {
                FindAllPossibleMoves(chesspiece, board);
            }
            else if (!gameState.isWhiteTurn && chesspiece.color == Chesspiece.BLACK_CHESS_PIECE)
            {
                FindAllPossibleMoves(chesspiece, board);
            }
        }

        public static void FindAllPossibleMoves(Chesspiece chesspiece, Position[,] board)
        {
            foreach (Direction dir in directions)
            {
                findPossibleMove(chesspiece, dir, board);
            }
        }
        /// <summary>
        /// Walks one diagonal outward from the square next to the piece until it leaves the board.
        /// Empty squares are added as normal moves, and the first enemy piece is added as a capture
        /// and ends the ray. An own piece ends the ray without being added. For example, a bishop
        /// at row 0, column 2 going north-east tries (1,3), then (2,4), and so on.
        /// </summary>
        public static void findPossibleMove(Chesspiece chesspiece, Direction dir, Position[,] board)
        {

            for (Position moveTo = chesspiece.position + dir; boardObj.isOnBoard(moveTo); moveTo += dir)
            {
                if (board[moveTo.Row, moveTo.Column].piece != null)
                {
                    if (board[moveTo.Row, moveTo.Column].piece.color == chesspiece.color)
                    {
                        break;
                    }
                    moveTo.moveType = Position.capture;
                    // fatherPos is a fresh copy of the origin square so each generated move
                    // remembers where the bishop started.
                    moveTo.fatherPos = new Position(chesspiece.position);
                    allPossibleMoves.Add(moveTo);
                    break;
                }
                moveTo.moveType = Position.normalMove;
                moveTo.fatherPos = new Position(chesspiece.position);
                allPossibleMoves.Add(moveTo);
            }

        }

        /// <summary>
        /// Returns the shared list itself, so a later call to move clears what the caller holds.
        /// </summary>
        public static List<Position> getAllPossibleMoves()
        {
            return allPossibleMoves;
        }

        /// <summary>
        /// Only the first occupied square on the ray counts: true if it holds an enemy king, false
        /// if any other piece blocks or the ray runs off the board.
        /// </summary>
        public static bool FindOpponentKing(Chesspiece chesspiece, Direction dir, Position[,] board)
        {
            bool found = false;
            for (Position move = chesspiece.position + dir; boardObj.isOnBoard(move); move += dir)
            {
                if (board[move.Row, move.Column].piece != null)
                {
                    if (board[move.Row, move.Column].piece.color != chesspiece.color && board[move.Row, move.Column].piece.pieceType == Chesspiece.KING)
                    {
                        found = true;
                        break;
                    }
                    else break;
                }
            }
            return found;
        }
        /// <summary>
        /// Stops at the first diagonal that reaches the enemy king; false only when none of the
        /// four does.
        /// </summary>
        public static bool CanCaptureOpponentKing(Chesspiece chesspiece, Position[,] board)
        {
            bool found = false;
            foreach (Direction direction in directions)
            {
                found = FindOpponentKing(chesspiece, direction, board);
                if (found)
                {
                    break;
                }
            }
            return found;
        }
    }
}
