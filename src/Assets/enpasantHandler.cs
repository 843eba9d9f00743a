/*
 * Tracks, for each colour, at most one pawn that may be captured en passant. SetEnpasant stores a
 * pawn in its colour's slot and logs its square. The opponent later calls GetEnpasantPos or
 * GetEnpasantPiece with its own colour and gets the other colour's stored pawn. Slots are emptied
 * by colour through ResetEnpassant or ClearEnpasant, or by piece key through ClearEnpassant.
 */
using UnityEngine;
using Assets.Scripts;


namespace Assets
{
    public class EnpasantHandler
    {
        /// <summary>
        /// These codes are compared with Chesspiece.color and pieceType, so they must match how
        /// those fields are encoded.
        /// </summary>
        private const int WHITE = 8;
        private const int BLACK = 16;
        private const int PAWN = 6;

        /// <summary>
        /// Null when that colour has no pawn open to en passant capture.
        /// </summary>
        Chesspiece whitePawn; //white
        Chesspiece blackPawn; //black

        public Chesspiece GetWhitePawn(){
            
            return whitePawn;

        }

        public Chesspiece GetBlackPawn(){
            
            return blackPawn;

        }

        public void ResetEnpassant(int color){
            
            // Any colour other than WHITE clears the black slot.
            if(color == WHITE){
                whitePawn = null;
            }
            else
                blackPawn = null;
        }

        


        //sets-----------

        public void SetEnpasant(Chesspiece pawn){
            
            // Null or non-pawn pieces are ignored and both slots stay unchanged.
            if(pawn != null && pawn.pieceType == PAWN){
                
                if(pawn.color == WHITE){
                    whitePawn = pawn;
                }
                else
                    blackPawn = pawn;


                PrintEnpasantPos(pawn.color);

            }


        }

        //return the pos of a pawn that can be taken
        public Position GetEnpasantPos(int color){
            
            Position pos;

            // A white caller gets the black pawn because en passant captures the opponent's pawn;
            // a stored pawn without a position yields null.
            if(color == WHITE){
                if(blackPawn == null || blackPawn.position == null){
                    return null;
                }

                pos = blackPawn.position;

            }
            else{
                if(whitePawn == null || whitePawn.position == null){
                    return null;
                }

                pos = whitePawn.position;
            }

            return pos;
            
        }

        public Chesspiece GetEnpasantPiece(int color){
            
            Chesspiece pawn;

            // Same lookup as GetEnpasantPos, but returns the piece instead of its square.
            if(color == WHITE){
                if(blackPawn == null || blackPawn.position == null){
                    return null;
                }

                pawn = blackPawn;

            }
            else{
                if(whitePawn == null || whitePawn.position == null){
                    return null;
                }

                pawn = whitePawn;
            }

            return pawn;
            
        }




        public void ClearEnpassant(Chesspiece pawn){

            if(pawn == null){
                return;
            }

            if(pawn.color == WHITE){
                // The slot is cleared only when its pawn has the same key, so passing another pawn
                // of that colour leaves the stored one in place.
                if(whitePawn != null && whitePawn.key == pawn.key)
                    whitePawn = null;
            }
            else{
                if(blackPawn != null && blackPawn.key == pawn.key){
                    blackPawn = null;
                }
            }
        }

        //for debug
        public void PrintEnpasantPos(int color){

            // Logs only when color is exactly WHITE or BLACK; any other value prints nothing.
            if(color == WHITE && whitePawn != null){
                Debug.Log("Enpasant pos: " + whitePawn.position.Row.ToString() + " " +whitePawn.position.Column.ToString());
            }

            if(color == BLACK && blackPawn != null){
                Debug.Log("Enpasant pos: " + blackPawn.position.Row.ToString() + " " +blackPawn.position.Column.ToString());
            }

        }

        //reset---------------
        public void ClearEnpasant(int color){

            if(color == WHITE){
                whitePawn = null;
            }
            else
                blackPawn = null;
        }


        
    }
}
