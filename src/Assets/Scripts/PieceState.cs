/*
 * Serializable snapshot of a chess piece, holding its type, colour, moved flag, position and key,
 * copied from a live Chesspiece, from separate values, or from another snapshot.
 */
using System;

namespace Assets.Scripts
{
    [Serializable]
    public class PieceState
    {
        public int pieceType { get; set; }
        public int color { get; set; }
        public bool hasMoved { get; set; }

        public Position position { get; set; }
        public int key;

        public PieceState(Chesspiece chesspiece)
        {
            this.pieceType = chesspiece.pieceType;
            this.color = chesspiece.color;
            this.hasMoved = chesspiece.hasMoved;
            this.key = chesspiece.key;
            // Each constructor gives the snapshot its own Position instance, or leaves it null
            // when the source has none, so later changes to the source's Position object do not
            // reach the snapshot.
            if (chesspiece.position != null)
            {
                this.position = new Position(chesspiece.position);
            }
        }

        public PieceState(int pieceType, int color, bool hasMoved, Position position, int key)
        {
            this.pieceType = pieceType;
            this.color = color;
            this.hasMoved = hasMoved;
            if (position != null)
            {
                this.position = new Position(position);
            }
            this.key = key;
        }

        //copy constructor
        public PieceState(PieceState ps)
        {
            this.pieceType = ps.pieceType;
            this.color = ps.color;
            this.hasMoved = ps.hasMoved;
            if (ps.position != null)
            {
                this.position = new Position(ps.position);
            }
            this.key = ps.key;
        }

    }
}
