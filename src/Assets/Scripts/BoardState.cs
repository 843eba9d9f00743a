/*
 * Snapshots a position into plain PieceState lists, one per colour, together with whose turn it is
 * and each side's recorded en passant square. Each entry copies the type, colour, moved flag,
 * position and key of a Chesspiece held as a Hashtable value.
 */
using System.Collections;
using System. Collections. Generic;
using UnityEngine;
namespace Assets.Scripts
{
    public class BoardState
    {
        public List<PieceState> whitePieces = new List<PieceState>();
        public List<PieceState> blackPieces = new List<PieceState>();
        public Position whiteEnpassantPos;
        public Position blackEnpassantPos;
        public bool isWhiteTurn;

        public BoardState()
        {

        }

        /// <summary>
        /// Hashtable keys are ignored; only the values are read, and each value must be a
        /// Chesspiece or the cast throws.
        /// </summary>
        public BoardState(bool isWhiteTurn, Hashtable whitePieces, Hashtable blackPieces)
        {
            this.isWhiteTurn = isWhiteTurn;
            foreach (DictionaryEntry pair in whitePieces)
            {
                Chesspiece chesspiece = (Chesspiece)pair.Value;
                this.whitePieces.Add(new PieceState(chesspiece.pieceType, chesspiece.color, chesspiece.hasMoved, chesspiece.position, chesspiece.key));
            }

            foreach (DictionaryEntry pair in blackPieces)
            {
                Chesspiece chesspiece = (Chesspiece)pair.Value;
                this.blackPieces.Add(new PieceState(chesspiece.pieceType, chesspiece.color, chesspiece.hasMoved, chesspiece.position, chesspiece.key));
            }
        }

        /// <summary>
        /// A null pawn leaves that side's square unchanged, which is null on a fresh instance.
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

    }
}
