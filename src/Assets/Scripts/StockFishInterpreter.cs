/*
 * Turns text lines from the Stockfish engine into board moves and analysis-panel updates. ReadData
 * picks out "bestmove" and "info depth" lines. When playing the AI, a best move goes through
 * CharToBoardCordinate, which converts the coordinates, to MakeMove. MakeMove queues the work on
 * UnityMainThreadDispatcher and hands it to PawnMove, PieceMove or KingMove by piece type. Those
 * helpers apply the move to the board and record its kind in moveType, and PromotePawn records the
 * promotion letter in _promoteType. MakeMove then passes both to GameState.SwitchTurn and resets
 * them.
 */
using System;
using System.Dynamic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class StockFishInterpreter
    {
        GameState gameState;
        Board boardObj;
        ErrorPanel errorPanel;
        StockFish _stockFish;
        /// <summary>
        /// Holds the MoveType of the move in progress as an int, with -1 (DEFAULT) meaning none.
        /// The helpers set it and MakeMove reads it for SwitchTurn, then clears it.
        /// </summary>
        int moveType = -1;
        /// <summary>
        /// Holds the upper-case promotion letter set by PromotePawn, or ' ' when the move is not a
        /// promotion.
        /// </summary>
        char _promoteType = ' ';

        /// <summary>
        /// Leaves every field null, so ReadData or MakeMove called on this instance throws
        /// NullReferenceException.
        /// </summary>
        public StockFishInterpreter()
        {
        }

        /// <summary>
        /// Keeps the board, error panel and engine references taken from gameState at construction.
        /// </summary>
        public StockFishInterpreter(GameState gameState)
        {
            this.gameState = gameState;
            this.boardObj = gameState.board;
            this.errorPanel = boardObj.errorPanel;
            this._stockFish = gameState.stockFish;
        }

        /// <summary>
        /// Checks each engine line against the branches in order. A line containing "bestmove"
        /// never reaches the evaluation branch, even during an evaluation request.
        /// </summary>
        public void ReadData(String data)
        {
            if (data.Contains("bestmove"))
            {
                Debug.Log(data);
                String[] dataParts = data.Split(' ');
                // For a line such as "bestmove e2e4 ponder e7e5", the split puts "e2e4" at index
                // 1.
                String bestMove = dataParts[1];
                // Against the AI, the move is played on the board; "(none)", sent when the side has
                // no legal move, plays nothing. The analysis UI is only updated when not playing
                // the AI.
                if (gameState.GetAgainstAI() && bestMove != "(none)")
                {
                    CharToBoardCordinate(bestMove);
                }

                else if (((gameState.isAnalysisBoard && !gameState.isEvaluationCommand) || gameState.isFindBestMoveCommand))
                {
                    //send the best move back to UI and disable interaction
                    Debug.Log("Analysis best move: " + bestMove);
                    // The closure captures bestMove. It re-enables the find-best-move button and
                    // clears the request flag, so a later "bestmove" line is not treated as an
                    // answer to it.
                    UnityMainThreadDispatcher.Enqueue(() =>
                    {
                        gameState.utilsPanel.bestMoveValue.text = bestMove;
                        gameState.utilsPanel.findBestMove_BTN.interactable = true;
                        gameState.isFindBestMoveCommand = false;
                    });
                }
                
            }

            else if (data.Contains("Final evaluation"))
            {
                String[] dataParts = data.Split(' ');
                String evaluation = dataParts[8];
            }
            else if (((gameState.isAnalysisBoard && gameState.isEvaluationCommand && !gameState.isFindBestMoveCommand) && data.StartsWith("info depth")))
            {
                //send the evaluation back to the UI
                if (data.Contains("mate"))
                {
                    //set to max evaluation
                    UnityMainThreadDispatcher.Enqueue(() =>
                    {
                        // A mate score becomes a fixed 999 for the side to move, or -999 when
                        // that side is the one getting mated. The mate distance is dropped.
                        float mateVal = data.Contains("mate -") ? -999.0f : 999.0f;
                        // The engine scores from the side to move, so the sign is flipped when
                        // Black moves to keep the panel value from White's side. For example, mate
                        // for Black to move gives -999.
                        if (!gameState.isWhiteTurn)
                        {
                            mateVal *= -1;
                        }
                        gameState.utilsPanel.SetEvaluationValue(mateVal.ToString());
                    });

                }
                else
                {
                    // Index 9 is the score when the line reads "info depth D seldepth S multipv M
                    // score cp X". For "info depth 12 seldepth 18 multipv 1 score cp 34", the
                    // value shown is 34 / 100 = 0.34, or -0.34 if Black is to move. A line with a
                    // different token layout throws inside the queued action.
                    String[] dataParts = data.Split(' ');
                    UnityMainThreadDispatcher.Enqueue(() =>
                    {
                        float evaluation = int.Parse(dataParts[9]) / 100.0f;
                        if (!gameState.isWhiteTurn)
                        {
                            evaluation *= -1;
                        }
                        gameState.utilsPanel.SetEvaluationValue(evaluation.ToString());
                    });
                    
                }
                
            }
            // Every line is logged here, so "bestmove" lines appear in the log twice.
            Debug.Log(data);
        }

        /// <summary>
        /// Checks that the source square holds a piece on the calling thread, but queues the move
        /// itself for the main thread. Each branch calls SwitchTurn only after its helper has set
        /// moveType and _promoteType, then resets both for the next move. Any exception is logged
        /// and shown on the error panel, and in that case SwitchTurn is not reached.
        /// </summary>
        public void MakeMove(Position from, Position to, String promoteType)
        {
            if (boardObj.Positions[from.Row, from.Column].piece == null)
            {
                Debug.Log("No piece at current position");
                return;
            }

            UnityMainThreadDispatcher.Enqueue(() =>
            {
                
                try {
                    // Taken before the move so SwitchTurn receives the moving piece even after its
                    // source square is changed.
                    Chesspiece pieceCopy = boardObj.Positions[from.Row, from.Column].piece;
                    //handle pawn movement
                    if ((boardObj.Positions[from.Row, from.Column].piece.pieceType == (int)PieceType.PAWN))
                    {
                        PawnMove(from, to, promoteType);
                        // Every pawn move resets the halfmove clock here, so PawnMove itself never
                        // calls UpdateHalfMoveClock.
                        boardObj.UpdateHalfMoveClock(true);
                        gameState.SwitchTurn(moveType, new Position(from), new Position(to), pieceCopy, _promoteType);
                        moveType = -1;
                        _promoteType = ' ';
                    }
                    //handle normal, straight movements
                    else if (((boardObj.Positions[from.Row, from.Column].piece.pieceType == (int)PieceType.KNIGHT) || (boardObj.Positions[from.Row, from.Column].piece.pieceType == (int)PieceType.BISHOP) || (boardObj.Positions[from.Row, from.Column].piece.pieceType == (int)PieceType.QUEEN) || (boardObj.Positions[from.Row, from.Column].piece.pieceType == (int)PieceType.ROOK)))
                    {
                        PieceMove(from, to);
                        gameState.SwitchTurn(moveType, new Position(from), new Position(to), pieceCopy, _promoteType);
                        moveType = -1;
                        _promoteType = ' ';
                    }
                    //handle king movements, including castles
                    else if (boardObj.Positions[from.Row, from.Column].piece.pieceType == (int)PieceType.KING)
                    {
                        KingMove(from, to);
                        gameState.SwitchTurn(moveType, new Position(from), new Position(to), pieceCopy, _promoteType);
                        moveType = -1;
                        _promoteType = ' ';
                    }
                    else
                    {
                        // Reached for piece-type codes outside 1 to 6; no turn switch happens.
                        Debug.Log("Invalid piece type");
                    }
                }
                catch (Exception e) 
                {
                    Debug.Log(e.Message + "Caused by move from: " + from.Row + " " + from.Column + "to: " + to.Column +" " + to.Row);
                    errorPanel.SetErrorPanel(e.Message);
                }
                
            });  
        }

        /// <summary>
        /// Recognises castling only by coordinates: a king on column 4 of row 0 or 7 moving to
        /// column 6 (short) or column 2 (long) on row 0 or 7. For example, "e1g1" gives from (0,4)
        /// to (0,6). Every other king move goes to PieceMove, which also handles captures.
        /// </summary>
        private void KingMove(Position from, Position to)
        {
            if (from.Column == 4)
            {
                if (from.Row == 0 || from.Row == 7)
                {
                    //king side castle 
                    if (to.Row == 0 || to.Row == 7)
                    {
                        if (to.Column == 6)
                        {
                            Debug.Log("Kingside castling move at position: " + to.Row + " " + to.Column);
                            // The state is saved before either piece moves, and castling passes
                            // false to the halfmove clock.
                            boardObj.SaveState(from, to, (int)MoveType.SHORT_CASTLE);
                            moveType = (int)MoveType.SHORT_CASTLE;
                            boardObj.UpdateHalfMoveClock(false);
                            
                            //move rook
                            if (to.Row == 0)
                            {
                                // The rook is moved graphically and marked as moved here, while
                                // only the king is passed to BoardShortCastle.
                                boardObj.Positions[0, 7].piece.MoveGraphically(boardObj.Positions[0, 5]);
                                boardObj.Positions[0, 7].piece.hasMoved = true;
                            }
                            else if (to.Row == 7)
                            {
                                boardObj.Positions[7, 7].piece.MoveGraphically(boardObj.Positions[7, 5]);
                                boardObj.Positions[7, 7].piece.hasMoved = true;
                            }

                            //move king
                            boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column));
                            boardObj.BoardShortCastle(boardObj.Positions, boardObj.Positions[from.Row, from.Column].piece);
                            // Reads the king from its destination square, which depends on
                            // BoardShortCastle having placed it there.
                            boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;

                            return;
                        }
                    }
                    //queen side castle 
                    if (to.Row == 0 || to.Row == 7)
                    {
                        if (to.Column == 2)
                        {
                            Debug.Log("Queenside castling move at position: " + to.Row + " " + to.Column);
                            boardObj.SaveState(from, to, (int)MoveType.LONG_CASTLE);
                            moveType = (int)MoveType.LONG_CASTLE;
                            boardObj.UpdateHalfMoveClock(false);

                            //move rook
                            if (to.Row == 0)
                            {
                                // Long castling moves the rook from column 0 to column 3,
                                // mirroring the column 7 to column 5 move of short castling.
                                boardObj.Positions[0, 0].piece.MoveGraphically(boardObj.Positions[0, 3]);
                                boardObj.Positions[0, 0].piece.hasMoved = true;
                            }
                            else if (to.Row == 7)
                            {
                                boardObj.Positions[7, 0].piece.MoveGraphically(boardObj.Positions[7, 3]);
                                boardObj.Positions[7, 0].piece.hasMoved = true;
                            }

                            //move king
                            boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column));
                            boardObj.BoardLongCastle(boardObj.Positions, boardObj.Positions[from.Row, from.Column].piece);
                            boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
                            return;
                        }
                    }
                    Debug.Log("King normal move at position: " + to.Row + " " + to.Column);
                    //normal king move
                    PieceMove(from, to);
                    return;
                }
            }
            Debug.Log("King normal move at position: " + to.Row + " " + to.Column);
            // Kings that do not start on column 4 skip the castling checks entirely.
            PieceMove(from, to);
        }

        //handle normal move and attack move cases for normal pieces
        private void PieceMove(Position from, Position to)
        {
            // Decides between capture and quiet move by whether the destination is occupied after
            // the graphical move. A capture saves an ATTACK state, resets the halfmove clock,
            // deletes the target and calls Attack. A quiet move saves NORMAL, passes false to the
            // clock and calls BoardMove.
            Chesspiece pieceCopy = boardObj.Positions[from.Row, from.Column].piece;
            //normal move
            boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column));

            if (boardObj.Positions[to.Row, to.Column].piece != null)
            {
                Debug.Log("Attack move at position: " + to.Row + " " + to.Column);
                boardObj.SaveState(from, to, (int)MoveType.ATTACK);
                moveType = (int)MoveType.ATTACK;
                boardObj.UpdateHalfMoveClock(true);
                boardObj.DeletePiece(to);
                boardObj.Attack(to, from, boardObj.Positions);
            }
            else
            {
                Debug.Log("Normal move at position: " + to.Row + " " + to.Column);
                boardObj.SaveState(from, to, (int)MoveType.NORMAL);
                moveType = (int)MoveType.NORMAL;
                boardObj.UpdateHalfMoveClock(false);
                boardObj.BoardMove(from, to, boardObj.Positions, pieceCopy);
            }
            // The moved piece is read back from the destination square, so both board calls must
            // leave it there.
            boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
        }

        //handle movement for pawns
        private void PawnMove(Position from, Position to, String promoteType)
        {
            // Classifies a pawn move by its coordinates. A row change of 2 is a double step, a
            // column change onto an empty square is en passant, a column change onto an occupied
            // square is a capture, and anything else is a quiet move. For example, "e2e4" gives
            // from (1,4) to (3,4), and 1 == 3 - 2 selects PAWN_SKIP.
            Chesspiece pieceCopy = boardObj.Positions[from.Row, from.Column].piece;
            //normal move
            boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column));

            //pawn skip move
            if ((from.Row == to.Row - 2) || (from.Row == to.Row + 2))
            {
                Debug.Log("Pawn skip move at position: " + to.Row + " " + to.Column);
                boardObj.SaveState(from, to, (int)MoveType.PAWN_SKIP);
                moveType = (int)MoveType.PAWN_SKIP;
                // Registers the double-stepped pawn so that a later en passant can find it through
                // GetEnpasantPos.
                boardObj.enpasantHandler.SetEnpasant(pieceCopy);
                boardObj.BoardMove(from, to, boardObj.Positions, pieceCopy);
                boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
            }
            //diagonal move
            else if (from.Column != to.Column)
            {
                //enpassant move
                if (boardObj.Positions[to.Row, to.Column].piece == null)
                {
                    //get enpassanted pawn position
                    Position epPawnPos = new Position(boardObj.enpasantHandler.GetEnpasantPos(pieceCopy.color));
                    //white enpassant
                    if (pieceCopy.color == (int)PieceType.WHITE)
                    {
                        //check if pawn moves to correct spot
                        if ((to.Row == epPawnPos.Row + 1) && (to.Column == epPawnPos.Column))
                        {
                            Debug.Log("Enpassant move at position: " + to.Row + " " + to.Column);
                            boardObj.SaveState(from, to, (int)MoveType.EN_PASSANT);
                            moveType = (int)MoveType.EN_PASSANT;
                            boardObj.BoardEnpassant(from, to, boardObj.Positions, pieceCopy, false);
                            boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
                        }
                    }
                    //black enpassant
                    else
                    {
                        //check if pawn moves to correct spot
                        if ((to.Row == epPawnPos.Row - 1) && (to.Column == epPawnPos.Column))
                        {
                            Debug.Log("Enpassant move at position: " + to.Row + " " + to.Column);
                            boardObj.SaveState(from, to, (int)MoveType.EN_PASSANT);
                            moveType = (int)MoveType.EN_PASSANT;
                            boardObj.BoardEnpassant(from, to, boardObj.Positions, pieceCopy, false);
                            boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
                        }
                    }
                }
                //pawn attack
                else
                {
                    Debug.Log("Pawn attack move at position: " + to.Row + " " + to.Column);
                    boardObj.SaveState(from, to, (int)MoveType.ATTACK);
                    moveType = (int)MoveType.ATTACK;
                    // The captured pawn is deleted before Attack moves the capturing pawn onto its
                    // square.
                    boardObj.DeletePiece(to);
                    boardObj.Attack(to, from, boardObj.Positions);
                    boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
                }


            }
            //normal move
            else
            {
                Debug.Log("Pawn normal move at position: " + to.Row + " " + to.Column);
                boardObj.SaveState(from, to, (int)MoveType.NORMAL);
                moveType = (int)MoveType.NORMAL;
                boardObj.BoardMove(from, to, boardObj.Positions, pieceCopy);
                boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
            }

            //promote pawn
            if (promoteType != "")
            {
                Debug.Log("Promotion move to: " + promoteType);
                PromotePawn(pieceCopy, promoteType);
            }

        }
    

        /// <summary>
        /// Maps the UCI promotion letter to a PieceType and stores its upper-case form for
        /// SwitchTurn. An unrecognised letter only logs, leaving _promoteType at ' '. Only the
        /// first character is read, so an empty string would throw.
        /// </summary>
        private void PromotePawn(Chesspiece pawn, String promotype)
        {
            switch (promotype[0])
            {
                case 'q':
                    pawn.PawnPromotion(pawn, (int)PieceType.QUEEN);
                    _promoteType = 'Q';
                    break;
                case 'r':
                    pawn.PawnPromotion(pawn, (int)PieceType.ROOK);
                    _promoteType = 'R';
                    break;
                case 'b':
                    pawn.PawnPromotion(pawn, (int)PieceType.BISHOP);
                    _promoteType = 'B';
                    break;
                case 'n':
                    pawn.PawnPromotion(pawn, (int)PieceType.KNIGHT);
                    _promoteType = 'N';
                    break;
                default:
                    Debug.Log("Invalid promotion type");
                    break;
            }
        }

        

        /// <summary>
        /// Reads UCI long algebraic notation as file then rank for each square. For example,
        /// "e7e8q" gives from (6,4), to (7,4) and promotion "q". Any length other than 5 is treated
        /// as a plain move, and at least 4 characters are needed.
        /// </summary>
        public void CharToBoardCordinate(String move)
        {
            Position from = new Position(CharToNumber(move[1]), CharToNumber(move[0]));
            Debug.Log("Current position: " + from.Row + " " + from.Column);

            Position to = new Position(CharToNumber(move[3]), CharToNumber(move[2]));
            Debug.Log("Destination position: " + to.Row + " " + to.Column);

            //pawn promotion move
            if (move.Length == 5)
            {
                Debug.Log("Pawn promotion move");
                MakeMove(from, to, move[4].ToString());
            }
            //normal move
            else
            {
                Debug.Log("Normal move");
                MakeMove(from, to, "");
            }
        }

        /// <summary>
        /// Rank digits parse directly and files a to h map to 1 to 8, and subtracting 1 makes both
        /// zero-based: '1' becomes 0 and 'h' becomes 7. Any other character leaves number at 0 from
        /// the failed TryParse and returns -1.
        /// </summary>
        public int CharToNumber(char c)
        {
            int number;
            if (!int.TryParse(c.ToString(), out number))
            {
                switch (c)
                {
                    case 'a': number = 1; break;
                    case 'b': number = 2; break;
                    case 'c': number = 3; break;
                    case 'd': number = 4; break;
                    case 'e': number = 5; break;
                    case 'f': number = 6; break;
                    case 'g': number = 7; break;
                    case 'h': number = 8; break;
                }
            }
            return number - 1;
        }
    }

    
}
