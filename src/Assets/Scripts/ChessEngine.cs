/*
 * Drives the computer opponent by listing legal moves for the side to move from Board, scoring
 * each with a negamax search over material counts, and playing the highest-scoring one. Every
 * search step applies a move through MakeMove, which first records it with Board.SaveState, and
 * undoes it with Board.UnmakeMiniMove, so each make must be paired with one undo. MinMax fills
 * possibleMoves with scored root moves, GetBestMove reads them, and MakeBestMove runs both and
 * then hands the turn to the human. The parameterless MakeMove instead plays a random legal move,
 * favouring pawn double steps. Applying a move updates both the scene graphics and the board model
 * found on the Game object at Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Scripts
{

    public class ChessEngine : MonoBehaviour
    {
        private Board boardObj;
        private GameState gameState;
        //Values of pieces
        public const int pawnValue = 100;
        /// <summary>
        /// Kings get no value and are skipped by CountMaterial, so the score measures only the
        /// other pieces.
        /// </summary>
        public const int knightValue = 300;
        public const int bishopValue = 300;
        public const int rookValue = 500;
        public const int queenValue = 900;


        /// <summary>
        /// Root moves filled by MinMax, each carrying its score in eveluationValue, and read by
        /// GetBestMove.
        /// </summary>
        public List<Position> possibleMoves;

        /// <summary>
        /// Serves both as the score of being checkmated and as the starting maximum, and with
        /// POSITIVE_INFINITY forms the full window passed from the root.
        /// </summary>
        private const int NEGATIVE_INFINITY = -10000;
        private const int POSITIVE_INFINITY = 10000;

        /// <summary>
        /// Remaining depth given to Search after a root move has been played, so the search looks
        /// three plies ahead: the root move plus two more.
        /// </summary>
        private const int DEPTH = 2;

        /// <summary>
        /// Searches for the best move at a certain depth using minmax algorithm with alpha-beta pruning
        /// </summary>
        /// <param name="depth"></param>
        /// <returns></returns>
        public int Search(int depth, int alpha, int beta)
        {
            // At the horizon the score is material only, seen from the side to move.
            if (depth == 0)
            {
                return Evaluate();
            }

            List<Position> moves = boardObj.GetAllLegalMovesForSide(gameState.GetCurrentPlayer());
            // No legal moves: a checkmate scores NEGATIVE_INFINITY for the side to move, anything
            // else counts as a draw, 0.
            if (moves.Count == 0)
            {
                if (gameState.IsCheckMate(gameState.GetCurrentPlayer()))
                {
                    return NEGATIVE_INFINITY;
                }
                else
                {
                    return 0;
                }
            }

            int max = NEGATIVE_INFINITY;

            // Tries moves in descending order of their stored eveluationValue so strong moves come
            // first and cut-offs happen sooner.
            moves.Sort((a, b) => b.eveluationValue.CompareTo(a.eveluationValue));
            foreach (Position move in moves)
            {
                MakeMove(move);
                // alpha = -beta
                // beta = -alpha
                // THIS IS NEGAMAX (this is similar to minmax, but the value of the function when evaluating 
                // the opponent is the negative of the value of the function when evaluating the current player)
                int score = -Search(depth - 1, -beta, -alpha);
                // Undone right after the recursive call so the board is back at this node's
                // position before the next move is tried.
                boardObj.UnmakeMiniMove();

                if (score > max)
                {
                    max = score;
                }

                alpha = Mathf.Max(alpha, score); //taking max over the score and alpha

                // Once alpha reaches beta the opponent already has a better option elsewhere, so
                // the remaining moves cannot change the result; for example with beta 200 a move
                // scoring 250 lifts alpha to 250 and ends the loop.
                if (alpha >= beta) //This part right here is the alpha-beta pruning
                {
                    break;
                }

            }
            // The best score found, which can fall below alpha when every move fails low; both
            // callers negate it.
            return max;
        }
        /// <summary>
        /// Plain negamax with the same terminal rules but no pruning, so every move at every level
        /// is searched.
        /// </summary>
        public int Search(int depth)
        {
            if (depth == 0)
            {
                return Evaluate();
            }

            List<Position> moves = boardObj.GetAllLegalMovesForSide(gameState.GetCurrentPlayer());
            if (moves.Count == 0)
            {
                if (gameState.IsCheckMate(gameState.GetCurrentPlayer()))
                {
                    return NEGATIVE_INFINITY;
                }
                else
                {
                    return 0;
                }
            }

            int max = NEGATIVE_INFINITY;

            foreach (Position move in moves)
            {
                MakeMove(move);
                // Negated because the child's score is from the opponent's point of view.
                int score = -Search(depth - 1);
                if (score > max)
                {
                    max = score;
                }
                boardObj.UnmakeMiniMove();
            }
            return max;
        }

        /// <summary>
        /// Scores every legal root move by playing it, searching the reply with a full window and
        /// undoing it. Each root move gets its own full window, so no bound carries over from one
        /// root move to the next.
        /// </summary>
        public void MinMax()
        {
            if (possibleMoves != null)
            {
                possibleMoves = null;
            }

            possibleMoves = boardObj.GetAllLegalMovesForSide(gameState.GetCurrentPlayer());

            foreach (Position move in possibleMoves)
            {
                MakeMove(move);
                move.eveluationValue = -Search(DEPTH, NEGATIVE_INFINITY, POSITIVE_INFINITY);
                boardObj.UnmakeMiniMove();
            }


        }
        /// <summary>
        /// Picks the strictly highest eveluationValue, so on a tie the earlier move stays: scores
        /// 50, 120, 120 pick the second entry. Returns null and logs when MinMax has not run or
        /// found no moves.
        /// </summary>
        public Position GetBestMove()
        {
            Position bestMove = null;
            if (possibleMoves == null)
            {
                Debug.Log("PossibleMoves is NULL!!!");
                return null;
            }

            if (possibleMoves.Count == 0)
            {
                Debug.Log("No possible moves found");
                return null;
            }

            foreach (Position move in possibleMoves)
            {
                // Looks up the moving piece through fatherPos, so the board must be back in the
                // root position when this runs.
                Debug.Log("Move at row: " + move.Row + " col: " + move.Column + " Move type: " + move.moveType + " Move made by piece: " + boardObj.Positions[move.fatherPos.Row, move.fatherPos.Column].piece + " at original row: " + move.fatherPos.Row + " and col: " + move.fatherPos.Column + " Evaluation value: " + move.eveluationValue);
                if (bestMove == null)
                {
                    bestMove = move;
                }
                else
                {
                    if (move.eveluationValue > bestMove.eveluationValue)
                    {
                        bestMove = move;
                    }
                }
            }

            Debug.Log("Best Move chosen at row: " + bestMove.Row + " col: " + bestMove.Column + " Move type: " + bestMove.moveType + " Move made by piece: " + boardObj.Positions[bestMove.fatherPos.Row, bestMove.fatherPos.Column].piece + " at original row: " + bestMove.fatherPos.Row + " and col: " + bestMove.fatherPos.Column + " Evaluation value: " + bestMove.eveluationValue);

            return bestMove;
        }

        public void MakeBestMove()
        {

            // MinMax must run first because GetBestMove reads the list it fills.
            MinMax();
            Position move = GetBestMove();
            if (move != null)
            {
                MakeMove(move);
            }
            else
            {
                Debug.Log("Best move is NULL!!!");
            }
            // The turn is handed to the human even when no move was found.
            gameState.currentPlayer = gameState.humanPlayerColor;
        }


        /// <summary>
        /// Example: white has a queen and a pawn (1000) and black a rook (500), so evaluation is
        /// 500; it returns 500 with white to move and -500 with black to move, as negamax requires.
        /// </summary>
        public int Evaluate()
        {
            int whiteScore = CountMaterial(Chesspiece.WHITE_CHESS_PIECE);
            int blackScore = CountMaterial(Chesspiece.BLACK_CHESS_PIECE);
            int evaluation = whiteScore - blackScore;

            int perspective;
            if (gameState.isWhiteTurn)
            {
                perspective = 1;
            }
            else
            {
                perspective = -1;
            }


            return evaluation * perspective;
        }

        /// <summary>
        /// Counts the total sum of the values of all the pieces on the board
        /// </summary>
        /// <param name="color"> 
        /// 8 for white
        /// 16 for black
        /// </param>
        /// <returns></returns>
        public int CountMaterial(int color)
        {
            int material = 0;
            Hashtable tbl = boardObj.GetSideMaterial(color);
            // A null table counts as zero material.
            if (tbl != null)
            {
                foreach (DictionaryEntry pair in tbl)
                {
                    Chesspiece chesspiece = (Chesspiece)pair.Value;
                    // Any other type, the king included, adds nothing.
                    if (chesspiece.pieceType == Chesspiece.PAWN)
                    {
                        material += pawnValue;
                    }
                    else if (chesspiece.pieceType == Chesspiece.KNIGHT)
                    {
                        material += knightValue;
                    }
                    else if (chesspiece.pieceType == Chesspiece.BISHOP)
                    {
                        material += bishopValue;
                    }
                    else if (chesspiece.pieceType == Chesspiece.ROOK)
                    {
                        material += rookValue;
                    }
                    else if (chesspiece.pieceType == Chesspiece.QUEEN)
                    {
                        material += queenValue;
                    }
                }
            }
            return material;
        }

        /// <summary>
        /// Picks a random legal move for gameState.currentPlayer, but the first pawn double step in
        /// the list, if any, replaces it; an empty list yields null.
        /// </summary>
        public Position ChooseRandomMove()
        {
            List<Position> possibleMoves = boardObj.GetAllLegalMovesForSide(gameState.currentPlayer);
            if (possibleMoves == null)
            {
                Debug.Log("No moves found");
            }
            Position bestMove = null;

            if (possibleMoves.Count > 0)
            {
                // The integer overload of Random.Range excludes its upper bound, so the index
                // stays inside the list.
                bestMove = possibleMoves[UnityEngine.Random.Range(0, possibleMoves.Count)];
            }
            else
            {
                Debug.Log("No moves found");
            }

            //This is the part where engine prefers pawn skip moves
            foreach (Position move in possibleMoves)
            {
                if (move.moveType == Position.pawnSkip)
                {
                    bestMove = move;
                    return bestMove;
                }
            }
            return bestMove;
        }

        public void MakeMove(Position move)
        {

            // The move is recorded before the board changes so that UnmakeMiniMove can later
            // restore the position.
            boardObj.SaveState(move.fatherPos, new Position(move.Row, move.Column), move.moveType);
            if (move == null)
            {
                Debug.Log("Move chosen is NULL!!!");
                return;
            }

            // Each move type goes to its own helper; the moving piece is read from the fatherPos
            // cell of the current board.
            switch (move.moveType)
            {
                case Position.normalMove:
                    NormalMove(
                        move.fatherPos,
                        new Position(move.Row, move.Column),
                        boardObj.Positions,
                        boardObj.Positions[move.fatherPos.Row, move.fatherPos.Column].piece
                    );
                    break;
                case Position.capture:
                    AttackMove(
                        move.fatherPos,
                        new Position(move.Row, move.Column),
                        boardObj.Positions
                    );
                    break;
                case Position.shortCastle:
                    ShortCastle(boardObj.Positions, boardObj.Positions[move.fatherPos.Row, move.fatherPos.Column].piece);
                    break;
                case Position.longCastle:
                    LongCastle(boardObj.Positions, boardObj.Positions[move.fatherPos.Row, move.fatherPos.Column].piece);
                    break;
                case Position.enpassant:
                    EnpassantMove(
                        move.fatherPos,
                        new Position(move.Row, move.Column),
                        boardObj.Positions,
                        boardObj.Positions[move.fatherPos.Row, move.fatherPos.Column].piece
                    );
                    break;
                case Position.pawnSkip:
                    PawnSkip(
                        move.fatherPos,
                        new Position(move.Row, move.Column),
                        boardObj.Positions,
                        boardObj.Positions[move.fatherPos.Row, move.fatherPos.Column].piece
                    );
                    break;
                default:
                    Debug.Log("Invalid move type");
                    break;
            }
            // After the move, a pawn standing on the destination square is checked for promotion.
            if (boardObj.Positions[move.Row, move.Column].piece.pieceType == Chesspiece.PAWN)
            {
                PawnPromotion(boardObj.Positions[move.Row, move.Column].piece);
            }
            // Flipping the side here lets Evaluate, which reads isWhiteTurn, score each searched
            // node from the player about to move.
            gameState.isWhiteTurn = !gameState.isWhiteTurn;
        }

        /// <summary>
        /// Plays one random legal move with the same dispatch as MakeMove(Position), but without
        /// recording it through SaveState, and passes the turn with gameState.SwitchTurn.
        /// </summary>
        public void MakeMove()
        {
            Position chosenMove = ChooseRandomMove();

            if (chosenMove == null)
            {
                Debug.Log("Move chosen is NULL!!!");
                return;
            }

            switch (chosenMove.moveType)
            {
                case Position.normalMove:
                    NormalMove(
                        chosenMove.fatherPos,
                        new Position(chosenMove.Row, chosenMove.Column),
                        boardObj.Positions,
                        boardObj.Positions[chosenMove.fatherPos.Row, chosenMove.fatherPos.Column].piece
                    );
                    break;
                case Position.capture:
                    AttackMove(
                        chosenMove.fatherPos,
                        new Position(chosenMove.Row, chosenMove.Column),
                        boardObj.Positions
                    );
                    break;
                case Position.shortCastle:
                    ShortCastle(boardObj.Positions, boardObj.Positions[chosenMove.fatherPos.Row, chosenMove.fatherPos.Column].piece);
                    break;
                case Position.longCastle:
                    LongCastle(boardObj.Positions, boardObj.Positions[chosenMove.fatherPos.Row, chosenMove.fatherPos.Column].piece);
                    break;
                case Position.enpassant:
                    EnpassantMove(
                        chosenMove.fatherPos,
                        new Position(chosenMove.Row, chosenMove.Column),
                        boardObj.Positions,
                        boardObj.Positions[chosenMove.fatherPos.Row, chosenMove.fatherPos.Column].piece
                    );
                    break;
                case Position.pawnSkip:
                    PawnSkip(
                        chosenMove.fatherPos,
                        new Position(chosenMove.Row, chosenMove.Column),
                        boardObj.Positions,
                        boardObj.Positions[chosenMove.fatherPos.Row, chosenMove.fatherPos.Column].piece
                    );
                    break;
                default:
                    Debug.Log("Invalid move type");
                    break;
            }
            if (boardObj.Positions[chosenMove.Row, chosenMove.Column].piece.pieceType == Chesspiece.PAWN)
            {
                PawnPromotion(boardObj.Positions[chosenMove.Row, chosenMove.Column].piece);
            }

            gameState.SwitchTurn();
        }
        /// <summary>
        /// Promotes to a queen whenever a pawn stands on its last rank. The last rank depends on
        /// orientation: unflipped, white promotes on row 7 and black on row 0; flipped, the
        /// reverse.
        /// </summary>
        public void PawnPromotion(Chesspiece pawn)
        {
            if (boardObj.isBoardFlipped)
            {
                if (pawn.color == Chesspiece.WHITE_CHESS_PIECE && pawn.position.Row == 0)
                {
                    pawn.PawnPromotion(pawn, Chesspiece.QUEEN, true); //Chesspiece queen is the pawn promotion choice made by the bot
                    return;
                }
                else if (pawn.color == Chesspiece.BLACK_CHESS_PIECE && pawn.position.Row == 7)
                {
                    pawn.PawnPromotion(pawn, Chesspiece.QUEEN, true);
                    return;
                }

            }
            else
            {
                if (pawn.color == Chesspiece.WHITE_CHESS_PIECE && pawn.position.Row == 7)
                {
                    pawn.PawnPromotion(pawn, Chesspiece.QUEEN, true);
                    return;
                }
                else if (pawn.color == Chesspiece.BLACK_CHESS_PIECE && pawn.position.Row == 0)
                {
                    pawn.PawnPromotion(pawn, Chesspiece.QUEEN, true);
                }
            }

        }

        public void EnpassantMove(Position from, Position to, Position[,] board, Chesspiece chesspiece)
        {
            if (chesspiece == null)
            {
                Debug.Log("Piece is null");
                return;
            }
            if (chesspiece.pieceType != Chesspiece.PAWN)
            {
                Debug.Log("Enpassant can only be done by a pawn");
                return;
            }




            //Physically move the piece
            boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column), true);
            // The piece is still found in its origin cell here, so the graphic move and moved flag
            // come before BoardEnpassant updates the board.
            boardObj.Positions[from.Row, from.Column].piece.hasMoved = true;
            boardObj.BoardEnpassant(from, to, board, chesspiece, false);

        }
        /// <summary>
        /// Places king and rook on fixed squares by colour and orientation. Unflipped, white
        /// castles on row 0 with the king to column 6 and the rook from 7 to 5, and black does the
        /// same on row 7. Flipped, the columns mirror: the king goes to column 1 and the rook from
        /// 0 to 2, black on row 0 and white on row 7.
        /// </summary>
        public void ShortCastle(Position[,] board, Chesspiece king)
        {

            if (king.pieceType != Chesspiece.KING)
            {
                Debug.Log("Short castle can only be done by the king");
                return;
            }

            if (king == null)
            {
                Debug.Log("King is null cant short castle!!!");
                return;
            }

            if (boardObj.isBoardFlipped)
            {
                if (king.color == Chesspiece.BLACK_CHESS_PIECE)
                {
                    //Move the king
                    king.MoveGraphically(board[0, 1], true);
                    //Move the rook
                    board[0, 0].piece.MoveGraphically(board[0, 2], true);
                }
                else
                {
                    //Move the king
                    king.MoveGraphically(board[7, 1], true);
                    //Move the rook
                    board[7, 0].piece.MoveGraphically(board[7, 2], true);

                }
            }
            else
            {
                if (king.color == Chesspiece.WHITE_CHESS_PIECE)
                {
                    //Move the king
                    king.MoveGraphically(board[0, 6], true);
                    //Move the rook
                    board[0, 7].piece.MoveGraphically(board[0, 5], true);
                }
                else
                {
                    //Move the king
                    king.MoveGraphically(board[7, 6], true);
                    //Move the rook
                    board[7, 7].piece.MoveGraphically(board[7, 5], true);
                }
            }
            // Only the king's moved flag is set here; the board model is updated afterwards by
            // BoardShortCastle.
            king.hasMoved = true;
            boardObj.BoardShortCastle(board, king);

        }
        /// <summary>
        /// Mirrors ShortCastle on the other wing: unflipped, the king goes to column 2 and the rook
        /// from 0 to 3; flipped, the king goes to column 5 and the rook from 7 to 4.
        /// </summary>
        public void LongCastle(Position[,] board, Chesspiece king)
        {

            if (king.pieceType != Chesspiece.KING)
            {
                Debug.Log("Long castle can only be done by the king");
                return;
            }

            if (king == null)
            {
                Debug.Log("King is null cant long castle!!!");
                return;
            }



            if (boardObj.isBoardFlipped)
            {
                if (king.color == Chesspiece.BLACK_CHESS_PIECE)
                {
                    //Move the king
                    king.MoveGraphically(board[0, 5], true);
                    //Move the rook
                    board[0, 7].piece.MoveGraphically(board[0, 4], true);
                }
                else
                {
                    //Move the king
                    king.MoveGraphically(board[7, 5], true);
                    //Move the rook
                    board[7, 7].piece.MoveGraphically(board[7, 4], true);
                }
            }
            else
            {
                if (king.color == Chesspiece.WHITE_CHESS_PIECE)
                {
                    //Move the king
                    king.MoveGraphically(board[0, 2], true);
                    //Move the rook
                    board[0, 0].piece.MoveGraphically(board[0, 3], true);
                }
                else
                {
                    //Move the king
                    king.MoveGraphically(board[7, 2], true);
                    //Move the rook
                    board[7, 0].piece.MoveGraphically(board[7, 3], true);
                }
            }
            king.hasMoved = true;
            boardObj.BoardLongCastle(board, king);

        }
        public void PawnSkip(Position from, Position to, Position[,] board, Chesspiece chesspiece)
        {
            boardObj.Positions[from.Row, from.Column].piece.MoveGraphically((new Position(to.Row, to.Column)), true);
            // Records the double-stepped pawn with the en passant handler before the board update
            // moves it.
            boardObj.enpasantHandler.SetEnpasant(chesspiece);
            boardObj.Positions[from.Row, from.Column].piece.hasMoved = true;
            boardObj.BoardMove(from, to, board, chesspiece);
            boardObj.enpasantHandler.PrintEnpasantPos(gameState.aiPlayerColor);
        }
        public void AttackMove(Position from, Position to, Position[,] board)
        {
            boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column), true);
            boardObj.Positions[from.Row, from.Column].piece.hasMoved = true;
            // The captured piece is removed from the destination before Attack moves the attacker
            // onto it.
            boardObj.DeletePiece(to);
            boardObj.Attack(to, from, board);
        }
        public void NormalMove(Position from, Position to, Position[,] board, Chesspiece chesspiece)
        {
            // The graphic move and moved flag index the from cell, so they run while the piece is
            // still there, before BoardMove.
            boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column), true);
            boardObj.Positions[from.Row, from.Column].piece.hasMoved = true;
            boardObj.BoardMove(from, to, board, chesspiece);
        }
        // Start is called before the first frame update
        void Start()
        {
            // Both components come from the scene object named Game, the same object
            // MiniBoardState reads its Board from.
            boardObj = GameObject.Find("Game").GetComponent<Board>();
            gameState = GameObject.Find("Game").GetComponent<GameState>();
            if (boardObj == null)
            {
                Debug.Log("Board not found");
            }

            if (gameState == null)
            {
                Debug.Log("GameState not found");
            }
        }
        // Update is called once per frame
        void Update()
        {

        }



    }

}
