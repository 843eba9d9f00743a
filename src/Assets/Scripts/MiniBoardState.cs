/*
 * Records what is needed to undo one move: snapshots of the moving piece, any captured piece, the
 * castling king and rook, and the en passant pawn. It also keeps both sides' en passant squares,
 * the move type, turn, board orientation and previous move clocks. The move-based constructor
 * reads the live Board, so it must run before the move is applied; castling and en passant data
 * are filled in through the setters. The copy constructor gives every nested snapshot a new
 * instance.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class MiniBoardState
    {
        public PieceState attackedPiece;
        public PieceState movedFrom;
        public int moveType;
        public Position whiteEnpassantPos;
        public Position blackEnpassantPos;
        public bool isWhiteTurn;
        public bool isBoardFlipped;
        public PieceState kingState;
        public PieceState rookState;
        public PieceState enpassantPiece;

        /// <summary>
        /// Not set by the move-based constructors; only the copy constructor carries them over.
        /// </summary>
        public int PreviousHalfMoveClock;
        public int PreviousFullMoveClock;

        public MiniBoardState()
        {

        }
        //Copy constructor
        public MiniBoardState(MiniBoardState miniBoardState)
        {
            // Each non-null PieceState and Position is rebuilt through its copy constructor, so
            // the copy holds no shared snapshot objects; null members stay null.
            isWhiteTurn = miniBoardState.isWhiteTurn;
            isBoardFlipped = miniBoardState.isBoardFlipped;
            moveType = miniBoardState.moveType;

            PreviousFullMoveClock = miniBoardState.PreviousFullMoveClock;
            PreviousHalfMoveClock = miniBoardState.PreviousHalfMoveClock;

            if (miniBoardState.attackedPiece != null)
            {
                this.attackedPiece = new PieceState(miniBoardState.attackedPiece);
            }
            if (miniBoardState.movedFrom != null)
            {
                this.movedFrom = new PieceState(miniBoardState.movedFrom);
            }
            if (miniBoardState.whiteEnpassantPos != null)
            {
                this.whiteEnpassantPos = new Position(miniBoardState.whiteEnpassantPos);
            }
            if (miniBoardState.blackEnpassantPos != null)
            {
                this.blackEnpassantPos = new Position(miniBoardState.blackEnpassantPos);
            }
            if (miniBoardState.kingState != null)
            {
                this.kingState = new PieceState(miniBoardState.kingState);
            }
            if (miniBoardState.rookState != null)
            {
                this.rookState = new PieceState(miniBoardState.rookState);
            }
            if (miniBoardState.enpassantPiece != null)
            {
                this.enpassantPiece = new PieceState(miniBoardState.enpassantPiece);
            }
        }
        /// <summary>
        /// Holds only turn and orientation; every piece snapshot stays null.
        /// </summary>
        public MiniBoardState(bool isWhiteTurn, bool isBoardFlipped)
        {
            this.isWhiteTurn = isWhiteTurn;
            this.isBoardFlipped = isBoardFlipped;
        }

        public MiniBoardState(Position moveToBeMade, bool isWhiteTurn, bool isBoardFlipped)
        {
            // Reads the piece on fatherPos from the live board, so the move must not have been
            // made yet.
            Board boardObj = GameObject.Find("Game").GetComponent<Board>();


            movedFrom = new PieceState(
                    boardObj.Positions[moveToBeMade.fatherPos.Row, moveToBeMade.fatherPos.Column].piece.pieceType,
                    boardObj.Positions[moveToBeMade.fatherPos.Row, moveToBeMade.fatherPos.Column].piece.color,
                    boardObj.Positions[moveToBeMade.fatherPos.Row, moveToBeMade.fatherPos.Column].piece.hasMoved,
                    boardObj.Positions[moveToBeMade.fatherPos.Row, moveToBeMade.fatherPos.Column].piece.position,
                    //Position of piece is the position of the cell
                    boardObj.Positions[moveToBeMade.fatherPos.Row, moveToBeMade.fatherPos.Column].piece.key
            );

            this.moveType = moveToBeMade.moveType;

            // Only captures record the victim here. En passant and castling pieces are set
            // through their own setters.
            if (this.moveType == Position.capture)
            {
                // The victim is read from the destination square, which still holds it because the
                // move has not been applied.
                this.attackedPiece = new PieceState(
                    boardObj.Positions[moveToBeMade.Row, moveToBeMade.Column].piece.pieceType,
                    boardObj.Positions[moveToBeMade.Row, moveToBeMade.Column].piece.color,
                    boardObj.Positions[moveToBeMade.Row, moveToBeMade.Column].piece.hasMoved,
                    //Position of piece is the position of the cell
                    boardObj.Positions[moveToBeMade.Row, moveToBeMade.Column].piece.position,
                    boardObj.Positions[moveToBeMade.Row, moveToBeMade.Column].piece.key
                );
            }

            this.isWhiteTurn = isWhiteTurn;
            this.isBoardFlipped = isBoardFlipped;
        }

        /// <summary>
        /// Each setter copies the piece's current fields, so call it before the piece is moved or
        /// changed.
        /// </summary>
        public void SetEnpassantPiece(Chesspiece chesspiece)
        {
            enpassantPiece = new PieceState(chesspiece.pieceType, chesspiece.color, chesspiece.hasMoved, chesspiece.position, chesspiece.key);
        }

        public void SetAttackedPiece(Chesspiece chesspiece)
        {
            attackedPiece = new PieceState(chesspiece.pieceType, chesspiece.color, chesspiece.hasMoved, chesspiece.position, chesspiece.key);
        }

        public void SetMovedFrom(Chesspiece chesspiece)
        {
            movedFrom = new PieceState(chesspiece.pieceType, chesspiece.color, chesspiece.hasMoved, chesspiece.position, chesspiece.key);
        }

        /// <summary>
        /// A null pawn leaves that side's square as it was.
        /// </summary>
        public void SetEnpassantPos(Chesspiece whiteEnpassantPawn, Chesspiece blackEnpassantPawn)
        {
            if (whiteEnpassantPawn != null)
            {
                whiteEnpassantPos = new Position(whiteEnpassantPawn.position);
            }

            if (blackEnpassantPawn != null)
            {
                blackEnpassantPos = new Position(blackEnpassantPawn.position);
            }
        }

        /// <summary>
        /// King and rook are recorded independently; a null one is skipped.
        /// </summary>
        public void SetCastlingPos(Chesspiece king, Chesspiece rook)
        {
            if (king != null)
            {
                kingState = new PieceState(king.pieceType, king.color, king.hasMoved, king.position, king.key);
            }

            if (rook != null)
            {
                rookState = new PieceState(rook.pieceType, rook.color, rook.hasMoved, rook.position, rook.key);
            }
        }
    }
}
