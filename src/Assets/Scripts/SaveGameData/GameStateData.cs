/*
 * Holds a serializable snapshot of a chess game: the play mode and AI settings, side to move,
 * board orientation, the FEN and PGN strings, and per-side lists of PieceState for live and
 * captured pieces. AddToPieces and AddToGraveYard fill those lists from a Board's non-generic
 * piece collections. The parameterless constructor creates no lists, so every list must be
 * assigned before either Add method runs. The MoveType, PieceType and PieceColor enums give the
 * integer codes that the move and board code pass around as plain ints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;


namespace Assets.Scripts.SaveGameData
{
    [DataContract]
    public class GameStateData
    {
        [DataMember]
        public bool isAgainstAi;

        [DataMember]
        public int aiPlayerColor;

        [DataMember]
        public int humanPlayerColor;

        [DataMember]
        public int stockFishDepth;

        [DataMember]
        public bool isBoardFlipped;

        [DataMember]
        public bool isAnalysisBoard;

        [DataMember]
        public bool isWhiteTurn { get; set; }

        [DataMember]
        public String FEN { get; set; }

        [DataMember]
        public String PGN { get; set; }

        [DataMember]
        public int pgnNumber { get; set; }

        [DataMember]
        public List<MiniBoardState> MiniBoardStates { get; set; }

        [DataMember]
        public List<PieceState> WhitePieceGraveyard { get; set; }

        [DataMember]
        public List<PieceState> BlackPieceGraveyard { get; set; }

        [DataMember]
        public List<PieceState> WhitePieces { get; set; }

        [DataMember]
        public List<PieceState> BlackPieces { get; set; }

        /// <summary>
        /// The initializer takes effect when the object is built with new; it is the only member
        /// here with a default other than the type's own.
        /// </summary>
        [DataMember]
        public bool keepWhitePerspective = true;

        /// <summary>
        /// Leaves every List property null, so calling AddToPieces or AddToGraveYard before
        /// assigning them throws NullReferenceException.
        /// </summary>
        public GameStateData() { }

        /// <summary>
        /// Walks whitePiece and then blackPiece as DictionaryEntry pairs and appends one PieceState
        /// per value, in the collection's enumeration order. It appends rather than replaces, so a
        /// second call duplicates every entry. The first value that is not a Chesspiece throws,
        /// leaving the lists partly filled.
        /// </summary>
        public void AddToPieces(Board boardObj)
        {
            // Iterate over the DictionaryEntry elements
            foreach (DictionaryEntry entry in boardObj.whitePiece)
            {
                // Cast the Value to Chesspiece
                if (entry.Value is Chesspiece chesspiece)
                {
                    WhitePieces.Add(new PieceState(chesspiece));
                }
                else
                {
                    throw new InvalidCastException("Element in whitePiece is not of type Chesspiece.");
                }
            }

            // Iterate over the DictionaryEntry elements
            foreach (DictionaryEntry entry in boardObj.blackPiece)
            {
                // Cast the Value to Chesspiece
                if (entry.Value is Chesspiece chesspiece)
                {
                    BlackPieces.Add(new PieceState(chesspiece));
                }
                else
                {
                    throw new InvalidCastException("Element in blackPiece is not of type Chesspiece.");
                }
            }
        }

        /// <summary>
        /// Works like AddToPieces over the two graveyard collections, but builds each PieceState
        /// from the piece's type, color, hasMoved flag, position and key instead of passing the
        /// piece itself.
        /// </summary>
        public void AddToGraveYard(Board boardObj)
        {
            foreach (DictionaryEntry entry in boardObj.whitePieceGraveYard)
            {
                if (entry.Value is Chesspiece chesspiece)
                {
                    WhitePieceGraveyard.Add(new PieceState(chesspiece.pieceType, chesspiece.color,
                        chesspiece.hasMoved, chesspiece.position, chesspiece.key));
                }
                else
                {
                    throw new InvalidCastException("Element in whitePieceGraveYard is not of type Chesspiece.");
                }
            }

            // Iterate over the DictionaryEntry elements
            foreach (DictionaryEntry entry in boardObj.blackPieceGraveYard)
            {
                // Cast the Value to Chesspiece
                if (entry.Value is Chesspiece chesspiece)
                {
                    BlackPieceGraveyard.Add(new PieceState(
                        chesspiece.pieceType,
                        chesspiece.color,
                        chesspiece.hasMoved,
                        chesspiece.position,
                        chesspiece.key
                        ));
                }
                else
                {
                    throw new InvalidCastException("Element in blackPieceGraveYard is not of type Chesspiece.");
                }
            }
        }

    }
}

namespace Assets.Scripts
{
    /// <summary>
    /// The lower-case names are aliases that share values with the upper-case ones, for example
    /// None and NORMAL are both 0. PAWN_SKIP has no alias, and DEFAULT (-1) is the "no move
    /// recorded" value used by StockFishInterpreter.
    /// </summary>
    public enum MoveType
    {
        DEFAULT = -1,
        NORMAL = 0,
        ATTACK = 1,
        SHORT_CASTLE = 2,
        LONG_CASTLE = 3,
        EN_PASSANT = 4,
        PAWN_SKIP = 5,
        None = 0,
        Attack = 1,
        ShortCastle = 2,
        LongCastle = 3,
        Enpassant = 4
    }

    /// <summary>
    /// Piece kinds run 1 to 6, while 8 and 16 are color codes equal to PieceColor.White and
    /// PieceColor.Black. Piece colors elsewhere are compared against PieceType.WHITE.
    /// </summary>
    public enum PieceType
    {
        KING = 1,
        QUEEN = 2,
        BISHOP = 3,
        KNIGHT = 4,
        ROOK = 5,
        PAWN = 6,
        WHITE = 8,
        BLACK = 16,
        King = 1,
        Queen = 2,
        Bishop = 3,
        Knight = 4,
        Rook = 5,
        Pawn = 6
    }

    public enum PieceColor
    {
        White = 8,
        Black = 16
    }
}
