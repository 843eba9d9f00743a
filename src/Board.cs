/*
 * Keeps the chess position for the scene: an 8x8 grid of Position squares indexed [row, column],
 * each side's live pieces and captured pieces in Hashtables keyed by piece key, and the game's PGN
 * text, move clocks and undo stacks. The Board* methods change the grid when a move is made, while
 * SaveState records what a move needs to be taken back and UnmakeMiniMove or UnmakeMove restores
 * it, bringing captured pieces back from the graveyards by key. Flipping rotates the grid by 180
 * degrees, so code that reads fixed squares either branches on isBoardFlipped or first rotates
 * back to the White-at-row-0 layout. FEN strings and saved piece lists become pieces through
 * InitPiece and Load_Initialize. Start must run first, because it builds the empty grid and finds
 * the MoveManager, GameState and ErrorPanel that the other methods call.
 */
using Assets.Scripts;
using SimpleFileBrowser;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Position = Assets.Scripts.Position;
using Random = System.Random;
/// <summary>
/// The grid keeps the same Position objects except where InitPiece and Load_Initialize put a new
/// one on a square. Pieces move between these squares, and each piece's position points back at the
/// square that holds it.
/// </summary>
[Serializable]
public class Board: MonoBehaviour
{
    /// <summary>
    /// FEN full-move number. It starts at 1, UpdateFullMoveClock advances it, and
    /// LoadPositionFromFEN and UnmakeMiniMove overwrite it.
    /// </summary>
    public int fullMoveClock = 1;
    /// <summary>
    /// Prefab instantiated for every piece, including the clones that Copy makes for simulations.
    /// </summary>
    public GameObject chesspiece;
    public GameObject board_normal;
    public GameObject board_flipped;
    /// <summary>
    /// With isBoardFlipped false, row 0 is White's back rank and column 0 is the a-file. When
    /// flipped, the contents are rotated 180 degrees, so a piece at (r, c) sits at (7 - r, 7 - c).
    /// </summary>
    public Position[,] Positions = new Assets.Scripts.Position[8, 8];
    public string TEMP = "rnbqk1nr/pppp1p1p/8/4p3/4P2b/1P4p1/PBPPNPPP/R2QKBNR w KQkq - 1 7";
    /// <summary>
    /// Refreshed by SaveCurrentGameState. It starts as the standard opening position.
    /// </summary>
    public string currentFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
    /// <summary>
    /// Live pieces only, as key to Chesspiece. A captured piece moves to its colour's graveyard
    /// table so its object can come back under the same key.
    /// </summary>
    public Hashtable whitePiece = new Hashtable();
    public Hashtable blackPiece = new Hashtable();
    /// <summary>
    /// Captured pieces kept as hidden objects off the board. The undo overload of InitPiece takes
    /// them out again by key, and DeleteBoard destroys them.
    /// </summary>
    public Hashtable whitePieceGraveYard = new Hashtable();
    public Hashtable blackPieceGraveYard = new Hashtable();
    public GameObject squarePrefab;
    /// <summary>
    /// Marks the checked king. It is parked at (-10, -10) when there is no check.
    /// </summary>
    public GameObject highLightSquare;
    /// <summary>
    /// Move text built by MoveToPGN and shortened by RemoveLastMoveFromPGN. pgnNumber is the number
    /// written in front of White's next move.
    /// </summary>
    public string PGN = "";
    public int pgnNumber = 1;
    public GameState gameState;
    /// <summary>
    /// boardStates holds full snapshots for UnmakeMove. miniBoardStates holds one small record per
    /// move for UnmakeMiniMove, and currentMiniBoardStates is the copy that SaveCurrentGameState
    /// takes.
    /// </summary>
    public Stack<BoardState> boardStates = new Stack<BoardState>();
    public Stack<MiniBoardState> miniBoardStates = new Stack<MiniBoardState>();
    public Stack<MiniBoardState> currentMiniBoardStates = new Stack<MiniBoardState>();
    /// <summary>
    /// Holds the pawn of each colour that can now be taken en passant. SaveState, BoardEnpassant
    /// and the FEN methods read it, and both undo paths set it again.
    /// </summary>
    public Assets.EnpasantHandler enpasantHandler = new Assets.EnpasantHandler();
    private MoveManager moveManager;
    public MoveManager MoveManager { get => moveManager; set => moveManager = value; }

    /// <summary>
    /// Position loaded by NewGame.
    /// </summary>
    private const string START_FEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
    /// <summary>
    /// Set whenever a king is created. IsInCheck and BoardToCastlingRight look the kings up by
    /// these keys in the live tables.
    /// </summary>
    public int whiteKingKey, blackKingKey;
    /// <summary>
    /// Tells which layout Positions is in. Castling, PGN letters, FEN output and undo all branch on
    /// it, so it may change only together with FlipBoard, or when a save is loaded as already
    /// flipped.
    /// </summary>
    public bool isBoardFlipped = false;
    public int halfMoveClock = 0;
    public ErrorPanel errorPanel;
    /// <summary>
    /// Side to move of the save being loaded. LoadGameState_PVP and LoadGameState_Analysis read it,
    /// so it must be set before they run. temp_isBoardFlipped plays the same part for the analysis
    /// loader's orientation.
    /// </summary>
    public bool tempIsWhiteTurn = true;
    public bool g_isBoardFlipped;
    public bool inDoubleCheck;
    public bool inSingleCheck;
    public bool isWhiteKingIncheck;
    public bool isBlackKingIncheck;
    public bool temp_isBoardFlipped;
    #region PGN
    #region PGN Utility
    /// <summary>
    /// Appends '#' when both flags are set and '+' for a plain check. checkMate without check adds
    /// nothing. MoveToPGN does not add these signs, so this is called after the move's text is
    /// written.
    /// </summary>
    public void AddCheckToPGN(bool check, bool checkMate)
    {
        if (check)
        {
            if (checkMate)
            {
                PGN += "#";
                Debug.Log("Add Checkmate");
                return;
            }
        }
        if (check)
        {
            PGN += "+";
            Debug.Log("Add Check");
        }
    }
    /// <summary>
    /// Gives the SAN letter for a piece. Pawns and unknown types give ' ', which MoveToPGN reads as
    /// "no letter".
    /// </summary>
    public char PieceTypeToChar(int pieceType)
    {
        char piece = ' ';
        switch (pieceType)
        {
            case (int)PieceType.Knight:
                piece = 'N';
                break;
            case (int)PieceType.Bishop:
                piece = 'B';
                break;
            case (int)PieceType.Rook:
                piece = 'R';
                break;
            case (int)PieceType.Queen:
                piece = 'Q';
                break;
            case (int)PieceType.King:
                piece = 'K';
                break;
            case (int)PieceType.Pawn:
                piece = ' ';
                break;
        }
        return piece;
    }
    /// <summary>
    /// In the flipped layout column 0 is the h-file, so column c gets the letter of 7 - c; for
    /// example, 2 gives 'f'. Values outside 0..7 give ' '.
    /// </summary>
    public char FileToCharFlipped(int file)
    {
        char ch = ' ';
        switch (file)
        {
            case 0:
                ch = 'h';
                break;
            case 1:
                ch = 'g';
                break;
            case 2:
                ch = 'f';
                break;
            case 3:
                ch = 'e';
                break;
            case 4:
                ch = 'd';
                break;
            case 5:
                ch = 'c';
                break;
            case 6:
                ch = 'b';
                break;
            case 7:
                ch = 'a';
                break;
        }
        return ch;
    }
    /// <summary>
    /// Unflipped layout: column 0 is 'a' and column 7 is 'h'. Values outside 0..7 give ' '.
    /// </summary>
    public char FileToChar(int file)
    {
        char ch = ' ';
        switch (file)
        {
            case 0:
                ch = 'a';
                break;
            case 1:
                ch = 'b';
                break;
            case 2:
                ch = 'c';
                break;
            case 3:
                ch = 'd';
                break;
            case 4:
                ch = 'e';
                break;
            case 5:
                ch = 'f';
                break;
            case 6:
                ch = 'g';
                break;
            case 7:
                ch = 'h';
                break;
        }
        return ch;
    }
    /// <summary>
    /// Row 0 of the flipped layout is rank 8, so row 2 gives '6'. Rows outside 0..7 throw.
    /// </summary>
    public char RankToCharFlipped(int rank)
    {
        if (rank < 0 || rank > 7)
        {
            Debug.Log("Rank must be between 0 and 7.");
            throw new ArgumentOutOfRangeException(nameof(rank), "Rank must be between 0 and 7.");
        }
        // Reverse the rank number and convert it to the corresponding character
        int reversedRank = 7 - rank;
        return (char)('1' + reversedRank);
    }
    /// <summary>
    /// Row 0 is rank 1, so row 3 gives '4'. Rows outside 0..7 throw.
    /// </summary>
    public char RankToChar(int rank)
    {
        if (rank < 0 || rank > 7)
        {
            Debug.Log("Rank must be between 0 and 7.");
            throw new ArgumentOutOfRangeException(nameof(rank), "Rank must be between 0 and 7.");
        }

        return (char)('1' + rank);
    }
    /// <summary>
    /// Drops the last space-separated token. MoveToPGN writes White's move and its number as one
    /// token, such as '2.Nf3', so a removed token that holds a '.' also moves pgnNumber back. For
    /// example, '1.e4 e5 2.Nf3' becomes '1.e4 e5' and pgnNumber goes from 3 to 2, while removing
    /// 'e5' leaves the number alone.
    /// </summary>
    public void RemoveLastMoveFromPGN()
    {
        if (string.IsNullOrEmpty(PGN))
        {
            // If the PGN is empty, there's nothing to remove. Just return.
            return;
        }
        // Castling text ends in a space, so trimming first keeps an empty token from being treated
        // as the last move.
        PGN = PGN.Trim();
        string[] pgns = PGN.Split(' ');
        if(pgns.Length == 0)
        {
            //nothing to remove
            return;
        }
        else{
            if(pgns.Last().Contains("."))
            {
                pgnNumber--;
                PGN = string.Join(" ", pgns, 0, pgns.Length - 1);
            }
            else{
                PGN = string.Join(" ", pgns, 0, pgns.Length - 1);
            }
        }
        
    }
    #endregion PGN Utility
    /// <summary>
    /// Appends one move, reading gameState.isWhiteTurn as the side that moves, so it must be called
    /// before the turn switches. White's moves get "N." in front and advance pgnNumber. A rotated
    /// grid uses the flipped converters, so both layouts print the same square. No disambiguation
    /// or check sign is added here.
    /// </summary>
    public void MoveToPGN(int moveType, Position from, Position to, Chesspiece chesspiece, char promtionType = ' ')
    {
        string movString = "";
        // -1 marks a rejected move, so nothing is written, not even the separating space.
        if (moveType == -1)
        {
            //invalid move
            return;
        }
        PGN += " ";
        if (gameState.isWhiteTurn)
        {
            PGN += pgnNumber.ToString() + ".";
            pgnNumber++;
        }
       
        // Castling text gets a trailing space and returns early, skipping the square-building code
        // below.
        if (moveType == (int)MoveType.ShortCastle)
        {
            movString = "O-O";
            PGN += movString + " ";
            return;
        }
        if (moveType == (int)MoveType.LongCastle)
        {
            movString = "O-O-O";
            PGN += movString + " ";
            return;
        }

        // PieceTypeToChar gives ' ' for a pawn, so a pawn move starts with its destination square
        // or, on a capture, its origin file ("exd5").
        // A promotion is a pawn's move, even when the pawn has already been changed.
        char piece = promtionType != ' ' ? ' ' : PieceTypeToChar(chesspiece.pieceType);
        if (piece != ' ')
        {
            movString += piece;
        }

        // Every capture gets its origin file before the 'x', not only a pawn's. An unflipped
        // knight capturing from column 6 onto f3 is written 'Ngxf3'.
        if (moveType == (int)MoveType.Attack || moveType == (int)MoveType.Enpassant)
        {
            if (isBoardFlipped)
            {
                movString += FileToCharFlipped(from.Column).ToString();
                movString += "x";
            }
            else
            {
                movString += FileToChar(from.Column).ToString();
                movString += "x";
            }
        }

        // Example: unflipped, to = (3, 4) gives 'e4'. Flipped, the same square is stored at (4,
        // 3), and FileToCharFlipped(3) = 'e' with RankToCharFlipped(4) = '4' also gives 'e4'.
        if (isBoardFlipped)
        {
            movString += FileToCharFlipped(to.Column).ToString();
            movString += RankToCharFlipped(to.Row).ToString();
        }
        else
        {
            movString += FileToChar(to.Column).ToString();
            movString += RankToChar(to.Row).ToString();
        }
        // The promotion letter is appended as given, for example 'e8=Q'.
        if (promtionType != ' ')
        {
            movString += "=" + promtionType;
        }
        PGN += movString;
    }

    /// <summary>
    /// FEN half-move counter: it resets to 0 on a pawn move or capture and otherwise counts up by
    /// one.
    /// </summary>
    public void UpdateHalfMoveClock(bool isPawnMoveOrCapture)
    {
        if (isPawnMoveOrCapture)
        {
            this.halfMoveClock = 0;
        }
        else
        {
            this.halfMoveClock++;
        }
    }
    /// <summary>
    /// Advances the full-move number only when called with false, so it counts once per pair of
    /// moves.
    /// </summary>
    public void UpdateFullMoveClock(bool isWhiteTurn)
    {
        if (!isWhiteTurn)
        {
            this.fullMoveClock++;
        }
    }

    #endregion PGN
    #region StateTracker
    /// <summary>
    /// BoardToFENString(true) rotates a flipped grid back and forth with rendering, so the pieces
    /// are redrawn twice while isBoardFlipped is set. The history is copied into a separate stack,
    /// so later pushes and pops on miniBoardStates leave currentMiniBoardStates as it is.
    /// </summary>
    public void SaveCurrentGameState()
    {
        this.currentFen = BoardToFENString(true);
        CopyMiniBoardStates(miniBoardStates, currentMiniBoardStates);
    }
    /// <summary>
    /// Enumerating a Stack runs from top to bottom, so destStates ends up reversed while
    /// sourceStack is rebuilt in its old order. Both then hold the same new MiniBoardState copies.
    /// Example: a source of C, B, A (top first) becomes C', B', A', and destStates becomes A', B',
    /// C' with A' on top.
    /// </summary>
    public void CopyMiniBoardStates(Stack<MiniBoardState> sourceStack, Stack<MiniBoardState> destStates)
    {
        if (destStates == null)
        { destStates = new Stack<MiniBoardState>(); }
        destStates.Clear();
        //temporrary stack
        Stack<MiniBoardState> tempStack = new Stack<MiniBoardState>();
        foreach (var mboardState in sourceStack)
        {
            var miniBoardStateCopy = new MiniBoardState(mboardState);
            tempStack.Push(miniBoardStateCopy);
            destStates.Push(miniBoardStateCopy);
        }
        // Push items back from temporaryStack to this.miniBoardStates
        sourceStack.Clear();
        while (tempStack.Count > 0)
        {
            sourceStack.Push(tempStack.Pop());
        }
    }
    public void SaveEnpassant(MiniBoardState miniBoardState, Chesspiece pawn)
    {
        miniBoardState.SetEnpassantPiece(pawn);
    }
    /// <summary>
    /// Stores the king and the rook on the short-side corner of the king's home row. Unflipped,
    /// that corner is (0,7) for White and (7,7) for Black. Flipped, the rotation puts Black's rook
    /// at (0,0) and White's at (7,0). These are the corners BoardShortCastle moves the rook from.
    /// </summary>
    public void SaveShortCastle(MiniBoardState miniBoardState, Chesspiece king)
    {
        if (isBoardFlipped)
        {
            if (king.color == (int)PieceColor.Black)
            {
                miniBoardState.SetCastlingPos(king, Positions[0, 0].piece);
            }
            else
            {
                miniBoardState.SetCastlingPos(king, Positions[7, 0].piece);
            }
        }
        else
        {
            if (king.color == (int)PieceColor.White)
            {
                miniBoardState.SetCastlingPos(king, Positions[0, 7].piece);
            }
            else
            {
                miniBoardState.SetCastlingPos(king, Positions[7, 7].piece);
            }
        }
    }
    /// <summary>
    /// Long-side corner: unflipped, (0,0) for White and (7,0) for Black; flipped, (0,7) for Black
    /// and (7,7) for White. These match the squares BoardLongCastle uses.
    /// </summary>
    public void SaveLongCastle(MiniBoardState miniBoardState, Chesspiece king)
    {
        if (isBoardFlipped)
        {
            if (king.color == (int)PieceColor.Black)
            {
                miniBoardState.SetCastlingPos(king, Positions[0, 7].piece);
            }
            else
            {
                miniBoardState.SetCastlingPos(king, Positions[7, 7].piece);
            }
        }
        else
        {
            if (king.color == (int)PieceColor.White)
            {
                miniBoardState.SetCastlingPos(king, Positions[0, 0].piece);
            }
            else
            {
                miniBoardState.SetCastlingPos(king, Positions[7, 0].piece);
            }
        }
    }
    /// <summary>
    /// Must be called before the move is made, because it reads the mover at fatherPos and, for an
    /// attack, the victim still standing on to. With the clocks, side to move and orientation, it
    /// stores the en passant pawns as they were before the move, which UnmakeMiniMove sets again.
    /// Records go onto miniBoardStates in move order.
    /// </summary>
    public void SaveState(Position fatherPos, Position to, int moveType)
    {
        var miniBoardState = new MiniBoardState(gameState.isWhiteTurn, isBoardFlipped);
        miniBoardState.PreviousFullMoveClock = fullMoveClock;
        miniBoardState.PreviousHalfMoveClock = halfMoveClock;
        miniBoardState.moveType = moveType;
        // The mover's square, hasMoved and type recorded here are what UnmakeNormalMove returns it
        // to.
        miniBoardState.SetMovedFrom(Positions[fatherPos.Row, fatherPos.Column].piece);
        if (moveType == (int)MoveType.Attack)
        {
            miniBoardState.SetAttackedPiece(Positions[to.Row, to.Column].piece);
        }
        miniBoardState.SetEnpassantPos(enpasantHandler.GetWhitePawn(), enpasantHandler.GetBlackPawn());

        // The king is still on its start square here, so the rook is found by the fixed corner
        // lookup in SaveShortCastle and SaveLongCastle.
        if (moveType == (int)MoveType.ShortCastle)
        {
            Chesspiece king = Positions[fatherPos.Row, fatherPos.Column].piece;
            SaveShortCastle(miniBoardState, king);
        }
        if (moveType == (int)MoveType.LongCastle)
        {
            Chesspiece king = Positions[fatherPos.Row, fatherPos.Column].piece;
            SaveLongCastle(miniBoardState, king);
        }
        // The captured pawn stands beside the landing square, so it comes from the handler for the
        // mover's colour rather than from to.
        if (moveType == (int)MoveType.Enpassant)
        {
            SaveEnpassant(miniBoardState, enpasantHandler.GetEnpasantPiece(Positions[fatherPos.Row, fatherPos.Column].piece.color));
        }
        miniBoardStates.Push(miniBoardState);
    }
    /// <summary>
    /// Pops the newest record and puts back the side to move and both clocks. The mover is then
    /// found again by key in its side's live table, and the handler for the record's move type
    /// returns it and revives any captured piece. Any exception is only logged.
    /// </summary>
    public void UnmakeMiniMove()
    {
        try
        {
            if (miniBoardStates.Count == 0)
            {
                Debug.Log("No more moves to unmake");
                return;
            }

            MiniBoardState previousState = miniBoardStates.Pop();
            gameState.isWhiteTurn = previousState.isWhiteTurn;
            halfMoveClock = previousState.PreviousHalfMoveClock;
            fullMoveClock = previousState.PreviousFullMoveClock;
            // The record's squares are in the layout it was saved in, so the grid is rotated back
            // to that layout before any piece moves. Rendering keeps the drawing in step.
            if (previousState.isBoardFlipped != isBoardFlipped)
            {
                FlipBoard(true);
            }
            Chesspiece chesspiece;
            if (previousState.movedFrom.color == (int)PieceColor.White)
            {
                chesspiece = whitePiece[previousState.movedFrom.key] as Chesspiece;
            }
            else
            {
                chesspiece = blackPiece[previousState.movedFrom.key] as Chesspiece;
            }
            // PAWN_SKIP is taken back like a normal move. Its en passant effect is undone by the
            // handler reset below.
            switch (previousState.moveType)
            {
                case (int)MoveType.None:
                case (int)MoveType.PAWN_SKIP:
                    UnmakeNormalMove(previousState, chesspiece);
                    break;
                case (int)MoveType.Attack:
                    UnmakeAttackMove(previousState, chesspiece);
                    break;
                case (int)MoveType.ShortCastle:
                case (int)MoveType.LongCastle:
                    UnmakeCastleMove(previousState, chesspiece);
                    break;
                case (int)MoveType.Enpassant:
                    UnmakeEnpassantMove(previousState, chesspiece);
                    break;
            }
            // En passant is re-armed only after the pieces are back, because the pawn is looked up
            // by its restored square; a side that had none before the move has none again.
            enpasantHandler.ClearEnpasant((int)PieceColor.White);
            enpasantHandler.ClearEnpasant((int)PieceColor.Black);
            if (previousState.whiteEnpassantPos != null)
            {
                enpasantHandler.SetEnpasant(Positions[previousState.whiteEnpassantPos.Row, previousState.whiteEnpassantPos.Column].piece);
            }
            if (previousState.blackEnpassantPos != null)
            {
                enpasantHandler.SetEnpasant(Positions[previousState.blackEnpassantPos.Row, previousState.blackEnpassantPos.Column].piece);
            }
        }
        catch (Exception e)
        {
            Debug.Log("UnMakeMiniMove Exception: " + e.Message);
        }
    }
    /// <summary>
    /// The pawn goes back first. The captured pawn then comes out of the graveyard by key onto its
    /// saved square, which differs from the landing square.
    /// </summary>
    public void UnmakeEnpassantMove(MiniBoardState previousState, Chesspiece chesspiece)
    {
        UnmakeNormalMove(previousState, chesspiece);
        InitPiece(
            previousState.enpassantPiece.pieceType,
            previousState.enpassantPiece.color,
            previousState.enpassantPiece.position.Row,
            previousState.enpassantPiece.position.Column,
            previousState.enpassantPiece.hasMoved,
            previousState.enpassantPiece.key
            );
    }
    /// <summary>
    /// Moves the piece back to the recorded origin square, redraws it and restores hasMoved, so
    /// castling rights see the earlier value. If the type differs from the saved one, the move was
    /// a promotion: the type is reset first and PawnPromotion is then called with Pawn to switch
    /// the piece back.
    /// </summary>
    public void UnmakeNormalMove(MiniBoardState previousState, Chesspiece chesspiece)
    {
        chesspiece.Move(chesspiece.position,
                        this.Positions[previousState.movedFrom.position.Row, previousState.movedFrom.position.Column],
                        Positions, false);
        chesspiece.MoveGraphically(chesspiece.position, true);
        chesspiece.hasMoved = previousState.movedFrom.hasMoved;
        if(chesspiece.pieceType != previousState.movedFrom.pieceType)
        {
            chesspiece.pieceType = previousState.movedFrom.pieceType;
            chesspiece.PawnPromotion(chesspiece, (int)PieceType.Pawn, true);
        }
    }
    /// <summary>
    /// The attacker must leave first, because InitPiece revives the victim onto that same square.
    /// </summary>
    public void UnmakeAttackMove(MiniBoardState previousState, Chesspiece chesspiece)
    {
        UnmakeNormalMove(previousState, chesspiece);
        if (previousState.moveType == ((int)MoveType.Attack))
        {
            this.InitPiece(previousState.attackedPiece.pieceType, previousState.attackedPiece.color,
                previousState.attackedPiece.position.Row, previousState.attackedPiece.position.Column,
                previousState.attackedPiece.hasMoved, previousState.attackedPiece.key);
        }

    }
    /// <summary>
    /// The king comes from the caller and the rook is found by rookState's key in the same colour's
    /// table. Each goes back to its saved square, is redrawn and gets its old hasMoved. The king's
    /// flag comes from movedFrom, which SaveState filled with this king.
    /// </summary>
    public void UnmakeCastleMove(MiniBoardState previousState, Chesspiece king)
    {
        Chesspiece rook;
        if (king.color == (int)PieceColor.White)
        {
            rook = whitePiece[previousState.rookState.key] as Chesspiece;
        }
        else
        {
            rook = blackPiece[previousState.rookState.key] as Chesspiece;
        }
        king.Move(king.position, Positions[previousState.kingState.position.Row, previousState.kingState.position.Column], Positions, false);

        king.MoveGraphically(king.position, true);
        king.hasMoved = previousState.movedFrom.hasMoved;

        rook.Move(rook.position,
            Positions[previousState.rookState.position.Row, previousState.rookState.position.Column], Positions, false);
        rook.MoveGraphically(rook.position , true);
        rook.hasMoved = previousState.rookState.hasMoved;
    }
    /// <summary>
    /// Takes a full snapshot of both sides' live pieces, the side to move and the en passant pawns
    /// for UnmakeMove. Unlike the per-move overload, it needs no move details.
    /// </summary>
    public void SaveState()
    {
        var boardState = new BoardState(gameState.isWhiteTurn, whitePiece, blackPiece);
        boardState.SetEnpassantPos(enpasantHandler.GetWhitePawn(), enpasantHandler.GetBlackPawn());
        boardStates.Push(boardState);
    }
    /// <summary>
    /// Full undo from a BoardState snapshot. The board is emptied, which also destroys the
    /// graveyards, so every saved piece is created again under its own key.
    /// </summary>
    public void UnmakeMove()
    {
        if (boardStates.Count == 0)
        {
            Debug.Log("No more moves to unmake");
            return;
        }
        // Because DeleteBoard runs first, PGN and its numbering, the mini-move stack and the
        // flipped flag are reset too. boardStates is not cleared there, so the pop below still
        // finds the snapshot.
        DeleteBoard();
        //get the last state from the stack
        BoardState boardState = boardStates.Pop();
        gameState.isWhiteTurn = boardState.isWhiteTurn;
        //load the last state
        foreach (var piece in boardState.whitePieces)
        {
            this.Load_Initialize(piece.pieceType, piece.color, piece.position.Row, piece.position.Column, piece.hasMoved, piece.key);
        }
        foreach (var piece in boardState.blackPieces)
        {
            this.Load_Initialize(piece.pieceType, piece.color, piece.position.Row, piece.position.Column, piece.hasMoved, piece.key);
        }
        // En passant pawns are looked up by square, so this has to come after every piece is
        // placed.
        if (boardState.whiteEnpassantPos != null)
        {
            enpasantHandler.SetEnpasant(Positions[boardState.whiteEnpassantPos.Row, boardState.whiteEnpassantPos.Column].piece);
        }
        if (boardState.blackEnpassantPos != null)
        {
            enpasantHandler.SetEnpasant(Positions[boardState.blackEnpassantPos.Row, boardState.blackEnpassantPos.Column].piece);
        }
    }
    #endregion StateTracker
    /// <summary>
    /// Returns the live table itself. Any colour other than white or black gives null.
    /// </summary>
    public Hashtable GetSideMaterial(int color)
    {
        if (color == (int)PieceColor.White)
        {
            return this.whitePiece;
        }
        else if (color == (int)PieceColor.Black)
        {
            return this.blackPiece;
        }
        return null;
    }
    /// <summary>
    /// Works on whichever table is passed in, so a subset of pieces can be used.
    /// </summary>
    public List<Position> GenerateMoves(Hashtable listOfPieces)
    {
        return moveManager.GetAllLegalMoves(listOfPieces);
    }

    /// <summary>
    /// Unknown colours give an empty list rather than null.
    /// </summary>
    public List<Position> GetAllLegalMovesForSide(int color)
    {
        List<Position> legalMoves = new List<Position>();
        if (color == (int)PieceColor.White)
        {
            legalMoves = this.moveManager.GetAllLegalMoves(this.whitePiece);
            return legalMoves;
        }
        else if (color == (int)PieceColor.Black)
        {
            legalMoves = this.moveManager.GetAllLegalMoves(this.blackPiece);
            return legalMoves;
        }
        return legalMoves;
    }
    /// <summary>
    /// Exchanges the pieces that two squares hold and repoints each piece's position to its new
    /// square. The Position objects themselves stay where they are in the grid. If both squares are
    /// empty, nothing happens.
    /// </summary>
    public void Swap(Position originalPos, Position newPos)
    {
        Chesspiece chesspieceOriginal = originalPos.piece;
        if(originalPos.piece != null && newPos.piece!=null)
        {
            originalPos.piece = newPos.piece;
            originalPos.piece.position = originalPos;
            //
            newPos.piece = chesspieceOriginal;
            newPos.piece.position = newPos;
        }else if(originalPos.piece == null && newPos.piece!=null)
        {
            originalPos.piece = newPos.piece;
            newPos.piece.position = originalPos;
            newPos.piece = null;
        }
        else if(originalPos.piece != null && newPos.piece == null)
        {
            newPos.piece = originalPos.piece;
            originalPos.piece.position = newPos;
            originalPos.piece = null;
        }

    }
    #region Mirroring
    /// <summary>
    /// Swaps column j with 7 - j in every row. j only runs to 3, so each pair is swapped once; a
    /// second swap would undo the first.
    /// </summary>
    public void MirrorHorizontal(Position[,] Positions)
    {
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                Swap(Positions[i,j], Positions[i, 7 - j]);
                
            }
        }
    }
    /// <summary>
    /// Does the same for rows: row i with row 7 - i, with i up to 3. After MirrorHorizontal, this
    /// rotates the grid by 180 degrees.
    /// </summary>
    public void MirrorVertical(Position[,] Positions)
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                Swap(Positions[i, j], Positions[7 - i, j]);
            }
        }
    }

    /// <summary>
    /// Reflects each live piece's x through the board centre at the origin, along with the
    /// highlight's x. For example, 2.5 becomes -2.5. The logical grid is not changed.
    /// </summary>
    public void MirrorBoardHorizontally()
    {
        foreach (Chesspiece p in whitePiece.Values)
        {
            p.transform.localPosition = new Vector3(p.transform.position.x * -1, p.transform.position.y, p.transform.position.z);
        }
        foreach (Chesspiece p in blackPiece.Values)
        {
            p.transform.localPosition = new Vector3(p.transform.position.x * -1, p.transform.position.y, p.transform.position.z);
        }
        if (highLightSquare != null)
        {
            highLightSquare.transform.localPosition = new Vector3(highLightSquare.transform.position.x * -1, highLightSquare.transform.position.y, highLightSquare.transform.position.z);
        }
    }
    /// <summary>
    /// Same reflection on y: a piece at y = -3.5 goes to 3.5. Only the drawing moves, not the grid.
    /// </summary>
    public void MirrorBoardVertically()
    {
        foreach(Chesspiece p in whitePiece.Values)
        {
            p.transform.localPosition = new Vector3(p.transform.position.x, p.transform.position.y * -1, p.transform.position.z );
        }
        foreach (Chesspiece p in blackPiece.Values)
        {
            p.transform.localPosition = new Vector3(p.transform.position.x, p.transform.position.y * -1, p.transform.position.z );
        }
        if(highLightSquare!=null)
        {
            highLightSquare.transform.localPosition = new Vector3(highLightSquare.transform.position.x, highLightSquare.transform.position.y * -1, highLightSquare.transform.position.z);
        }
    }
    /// <summary>
    /// Rotates the logical grid 180 degrees and toggles isBoardFlipped; for example, a white king
    /// at (0,4) ends at (7,3). With render, each live piece is redrawn on its new square, while
    /// graveyard pieces are left alone. Calling it twice restores the first layout, which
    /// BoardToFENString and the loaders rely on.
    /// </summary>
    public void FlipBoard(bool render = true)
    {
        MirrorHorizontal(Positions);
        MirrorVertical(Positions);
        isBoardFlipped = !isBoardFlipped;
        if (render)
        {
            foreach (DictionaryEntry pieceEntry in whitePiece)
            {
                Chesspiece piece = (Chesspiece)pieceEntry.Value;
                piece.MoveGraphically(piece.position, true);
            }
            foreach (DictionaryEntry pieceEntry in blackPiece)
            {
                Chesspiece piece = (Chesspiece)pieceEntry.Value;
                piece.MoveGraphically(piece.position, true);
            }
        }

    }
    #endregion Mirroring
    /// <summary>
    /// Moves the king and rook through Chesspiece.Move on the given grid. Unflipped, White's king
    /// goes to (0,6) and the rook from (0,7) to (0,5). Flipped, the same squares rotated give
    /// (0,1), and (0,0) to (0,2), for Black. Row 7 holds the other side's squares. A rook must
    /// stand on the corner square.
    /// </summary>
    public void BoardShortCastle(Position[,] board, Chesspiece chesspiece)
    {
        try
        {
            if (isBoardFlipped == true)
            {
                if (chesspiece.color == (int)PieceColor.Black)
                {
                    chesspiece.Move(chesspiece.position, board[0, 1], board);
                    board[0, 0].piece.Move(board[0, 0], board[0, 2], board);
                }
                else
                {
                    chesspiece.Move(chesspiece.position, board[7, 1], board);
                    board[7, 0].piece.Move(board[7, 0], board[7, 2], board);
                }

            }
            else
            {
                if (chesspiece.color == (int)PieceColor.White)
                {
                    chesspiece.Move(chesspiece.position, board[0, 6], board);
                    board[0, 7].piece.Move(board[0, 7], board[0, 5], board);
                }
                else
                {
                    chesspiece.Move(chesspiece.position, board[7, 6], board);
                    board[7, 7].piece.Move(board[7, 7], board[7, 5], board);
                }
            }
        }
        catch (UnityEngine.UnityException uex)
        {
            Debug.Log("Error: " + uex.Message);
            
        }
    }
    /// <summary>
    /// Unflipped, the king goes to (0,2) and the rook from (0,0) to (0,3). Flipped, the king goes
    /// to (0,5) and the rook from (0,7) to (0,4), since each column c becomes 7 - c. Row 7 is used
    /// for the side at the top.
    /// </summary>
    public void BoardLongCastle(Position[,] board, Chesspiece chesspiece)
    {
        try
        {
            if (isBoardFlipped == true)
            {
                if (chesspiece.color == (int)PieceColor.Black)
                {
                    chesspiece.Move(chesspiece.position, board[0, 5], board);
                    board[0, 7].piece.Move(board[0, 7], board[0, 4], board);
                }
                else
                {
                    chesspiece.Move(chesspiece.position, board[7, 5], board);
                    board[7, 7].piece.Move(board[7, 7], board[7, 4], board);
                }
            }
            else
            {
                if (chesspiece.color == (int)PieceColor.White)
                {
                    chesspiece.Move(chesspiece.position, board[0, 2], board);
                    board[0, 0].piece.Move(board[0, 0], board[0, 3], board);
                }
                else
                {
                    chesspiece.Move(chesspiece.position, board[7, 2], board);
                    board[7, 0].piece.Move(board[7, 0], board[7, 3], board);
                }
            }

        }
        catch (UnityEngine.UnityException uex)
        {
            Debug.Log("Error: " + uex.Message);
        }
    }
    /// <summary>
    /// Only rewrites the given grid and the piece's position, with no drawing, no capture
    /// bookkeeping and no Move call, so it can run on a copied grid. Whatever stood on to is simply
    /// overwritten.
    /// </summary>
    public void BoardMove(Position from, Position to, Position[,] board, Chesspiece chesspiece)
    {
        try
        {
            board[from.Row, from.Column].piece = null;
            board[to.Row, to.Column].piece = chesspiece;
            chesspiece.position = board[to.Row, to.Column];
        }
        catch (UnityEngine.UnityException uex)
        {
            Debug.Log("Error: " + uex.Message);
        }
    }
    /// <summary>
    /// The landing square is empty in en passant, so the captured pawn comes from the handler. In a
    /// simulation only the given board loses it. If the handler has no pawn, the method returns
    /// before chesspiece.position is updated.
    /// </summary>
    public void BoardEnpassant(Position from, Position to, Position[,] board, Chesspiece chesspiece, bool isSimulate = false)
    {
        try
        {
            board[from.Row, from.Column].piece = null;
            board[to.Row, to.Column].piece = chesspiece;

            Chesspiece enpassantPiece = enpasantHandler.GetEnpasantPiece(chesspiece.color);
            if (enpassantPiece != null)
            {
                // On the live board, DeletePiece must run first: it reads the pawn's colour from
                // its square, which DestroyPieceObject then clears while sending the pawn to the
                // graveyard.
                if (!isSimulate)
                {
                    DeletePiece(enpassantPiece.position);
                    DestroyPieceObject(board[enpassantPiece.position.Row, enpassantPiece.position.Column].piece);
                }
                else
                {
                    // A copied board holds a clone of the pawn, so only that board's square is
                    // cleared; the live board, tables and graveyard stay as they are.
                    Destroy(board[enpassantPiece.position.Row, enpassantPiece.position.Column].piece.gameObject);
                    board[enpassantPiece.position.Row, enpassantPiece.position.Column].piece = null;
                }
            }
            else
            {
                Debug.Log("Enpassant piece is null");
                return;
            }
            
            chesspiece.position = board[to.Row, to.Column];
        }
        catch (UnityEngine.UnityException uex)
        {
            Debug.Log("Error: " + uex.Message);

        }
    }
    /// <summary>
    /// Moves a captured piece off screen to (-10, -10, -3) instead of destroying it. It then clears
    /// the piece's square on the live grid, nulls its position and files it in its colour's
    /// graveyard by key so undo can bring it back. A pawn is also removed from en passant. The live
    /// tables are not changed here; BoardEnpassant and LoadPieces remove the piece from them
    /// separately.
    /// </summary>
    public void DestroyPieceObject(Chesspiece chesspiece)
    {
        if (chesspiece.pieceType == (int)PieceType.Pawn)
        {
            enpasantHandler.ClearEnpassant(chesspiece);
        }
        chesspiece.gameObject.transform.position = new Vector3(-10, -10, -3);
        Positions[chesspiece.position.Row, chesspiece.position.Column].piece = null;
        chesspiece.position = null;
        if (chesspiece.color == (int)PieceColor.White)
        {
            // Hashtable.Add throws if this key is already in the graveyard.
            this.whitePieceGraveYard.Add(chesspiece.key, chesspiece);
        }else{
            this.blackPieceGraveYard.Add(chesspiece.key, chesspiece);
        }
    }
    /// <summary>
    /// The target goes to the graveyard before the attacker moves, which frees the square. The
    /// attacker is then recorded on atkPos and Move is called from CurrentPos to atkPos.
    /// </summary>
    public void Attack(Position atkPos, Position CurrentPos, Position[,] board)
    {
        DestroyPieceObject(board[atkPos.Row, atkPos.Column].piece);
        board[atkPos.Row, atkPos.Column].piece = null;


        board[atkPos.Row, atkPos.Column].piece = CurrentPos.piece;
        board[CurrentPos.Row, CurrentPos.Column].piece.Move(CurrentPos, atkPos, board,false);

    }
    /// <summary>
    /// Asks each live piece of the other side whether it can take the king on the given grid,
    /// stopping at the first yes. The pieces come from the live tables even when board is a copy. A
    /// colour other than white or black gives false.
    /// </summary>
    public bool IsInCheck(int player, Position[,] board)
    {
        bool check = false;
        if (player == (int)PieceColor.White)
        {
            foreach (DictionaryEntry piece in blackPiece)
            {
                check = ((Chesspiece)piece.Value).CanCaptureOpponentKing(board);
                if (check)
                {
                    break;
                }

            }
        }
        else if (player == (int)PieceColor.Black)
        {
            foreach (DictionaryEntry piece in whitePiece)
            {
                check = ((Chesspiece)piece.Value).CanCaptureOpponentKing(board);
                if (check)
                {
                    break;
                }
            }
        }

        return check;
    }
    /// <summary>
    /// Fills boardTobeCopy with new Position objects and a new piece object for each occupied
    /// square, so simulations can move pieces without touching the source grid. Each clone ends up
    /// pointing at its own square in the copy. The clones are real scene objects, so
    /// DeleteCopyBoard has to destroy them afterwards.
    /// </summary>
    public void Copy(Position[,] boardTobeCopy, Position[,] orginalBoard)
    {
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                boardTobeCopy[i,j] = new Position(orginalBoard[i,j]);
                if (orginalBoard[i,j].piece != null)
                {
                    GameObject tempPicece = Instantiate(chesspiece, new Vector3(i, j, -1), Quaternion.identity);
                    tempPicece.GetComponent<Chesspiece>().Copy(orginalBoard[i, j].piece);
                    // This link to the source square is temporary. It is replaced once the clone
                    // is placed on the copy below.
                    tempPicece.GetComponent<Chesspiece>().position = orginalBoard[i, j];
                    tempPicece.GetComponent<Chesspiece>().hasMoved = orginalBoard[i, j].piece.hasMoved;
                    var chesspieceTemp = tempPicece.GetComponent<Chesspiece>();
                    // The name only tells clones apart in the scene hierarchy.
                    tempPicece.name = $"Copy Piece key:{chesspieceTemp.key}| {chesspieceTemp.pieceType} {chesspieceTemp.color} " +
                        $"{chesspieceTemp.position.Row} {chesspieceTemp.position.Column}";
                    boardTobeCopy[i,j].piece = tempPicece.GetComponent<Chesspiece>();
                    boardTobeCopy[i, j].piece.position = boardTobeCopy[i, j];
                }
            }
        }
    }
    /// <summary>
    /// Clones the live Positions the same way as the other overload, but this one does not set
    /// hasMoved itself.
    /// </summary>
    public void Copy(Position[,] boardTobeCopy)
    {
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                boardTobeCopy[i, j] = new Position(Positions[i, j]);
                if (Positions[i, j].piece != null)
                {
                    GameObject tempPicece = Instantiate(chesspiece, new Vector3(i, j, -1), Quaternion.identity);
                    tempPicece.GetComponent<Chesspiece>().Copy(Positions[i, j].piece);
                    tempPicece.GetComponent<Chesspiece>().position = Positions[i, j];
                    boardTobeCopy[i, j].piece = tempPicece.GetComponent<Chesspiece>();
                    boardTobeCopy[i, j].piece.position = boardTobeCopy[i, j];
                }
            }
        }
    }
    /// <summary>
    /// Parks the highlight at (-10, -10, -1), the spot where Start creates it. The work is queued
    /// on UnityMainThreadDispatcher, so it runs on the main thread later, not during this call.
    /// </summary>
    public void RemoveHighlightSquare()
    {
        UnityMainThreadDispatcher.Enqueue(() =>
        {
            try
            {
                if (highLightSquare != null)
                {
                    highLightSquare.transform.position = new Vector3(-10, -10, -1);
                }
            }catch (NullReferenceException nex)
            {
                Debug.Log("Error: " + nex.Message);
            }
        });
    }
    #region checks and collisions
    /// <summary>
    /// Scans all 64 squares and returns a new Position with only the coordinates, not the grid's
    /// own square object. It returns null when no piece has the key, and a later match overwrites
    /// an earlier one.
    /// </summary>
    public Position FindPos(int key, Position[,] board)
    {
        Position pos = null;
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (board[i, j].piece != null && board[i, j].piece.key == key)
                {
                    pos = new Position(i, j);
                }
            }
        }
        return pos;
    }
    /// <summary>
    /// Checks the live grid and moves the highlight: with no check it is cleared, and with a check
    /// it goes onto the king's square. Squares map to world space as x = Column - 3.5 and y = Row -
    /// 3.5, the same centring CreatGraphicalBoard uses; a king at (0, 4) gives (0.5, -3.5, -1).
    /// </summary>
    public bool IsInCheck(int player, bool addToPGN = false)
    {
        bool check = IsInCheck(player, Positions);
        if (!check)
        {
            RemoveHighlightSquare();
            return check;
        }
        if (player == (int)PieceColor.White)
        {
            // The king is found by key, so its key must be in the live table.
            Chesspiece kingTemp = whitePiece[whiteKingKey] as Chesspiece;
            highLightSquare.transform.position = new Vector3(kingTemp.position.Column - 3.5f, kingTemp.position.Row - 3.5f, -1);
        }
        else if (player == (int)PieceColor.Black)
        {
            Chesspiece kingTemp = blackPiece[blackKingKey] as Chesspiece;
            highLightSquare.transform.position = new Vector3(kingTemp.position.Column - 3.5f, kingTemp.position.Row - 3.5f, -1);
        }
        return check;
    }
    /// <summary>
    /// Removes the piece on atkPos from its side's live table only; the square still holds it. The
    /// square must not be empty.
    /// </summary>
    public void DeletePiece(Position atkPos)
    {
        if (Positions[atkPos.Row, atkPos.Column].piece.color == (int)PieceColor.White)
        {
            whitePiece.Remove(Positions[atkPos.Row, atkPos.Column].piece.key);
            Debug.Log("Total number of white piece: " + whitePiece.Count);

        }
        else if (Positions[atkPos.Row, atkPos.Column].piece.color == (int)PieceColor.Black)
        {
            blackPiece.Remove(Positions[atkPos.Row, atkPos.Column].piece.key);
            Debug.Log("Total number of black piece: " + blackPiece.Count);
        }
    }

    public bool isPositionEmpty(Position pos)
    {
        return isPositionEmpty(pos.Row, pos.Column);
    }
    public bool isOnBoard(Position pos)
    {
        return isOnBoard(pos.Row, pos.Column);
    }
    /// <summary>
    /// When the square is taken, the occupant's type and colour are logged.
    /// </summary>
    public bool isPositionEmpty(int rank, int file)
    {
        bool check = false;
        if (Positions[rank, file].piece == null)
        {
            check = true;
        }
        else
        {
            Debug.Log("Position is not empty: " + rank + " " + file + " The position is ocupied by: " +
                Positions[rank, file].piece.pieceType + " " + Positions[rank, file].piece.color);
        }
        return check;
    }
    /// <summary>
    /// Bounds test only: rank and file must both be in 0..7.
    /// </summary>
    public bool isOnBoard(int rank, int file)
    {
        bool check = false;
        if (rank >= 0 && rank < 8 && file >= 0 && file < 8)
        {
            check = true;
        }
        return check;
    }

    #endregion
    #region InitializePieceHalper
    /// <summary>
    /// Gives each square its own Position carrying its row and column. Start calls this so the grid
    /// holds squares before any piece is placed.
    /// </summary>
    public void createEmptyBoard()
    {
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                this.Positions[i, j] = new Position(i, j);
                this.Positions[i, j].piece = null;
            }
        }
    }
    /// <summary>
    /// Key for a piece made from FEN, built from its type, colour and start square. For example,
    /// type 3, colour 1, rank 1, file 4 gives 300 + 100 + 10 + 4 = 414. The key stays with the
    /// piece as it moves and is how the tables, graveyards and undo records find it.
    /// </summary>
    public int GenerateKey(int pieceType, int color, int rank, int file)
    {
        return pieceType * 100 + color * 100 + rank * 10 + file;
    }

    /// <summary>
    /// Brings a captured piece back. The object with this key moves from the graveyard to the live
    /// table, is placed on (rank, file), redrawn and given hasMoved. If its type differs, the type
    /// is set to pieceType and PawnPromotion updates the piece. The key must be in the matching
    /// graveyard. Errors are only logged.
    /// </summary>
    public void InitPiece(int pieceType, int color, int rank, int file, bool hasMoved, int key)
    {
        try
        {
            Chesspiece tempPiece = null;
            if (color == (int)PieceColor.White)
            {
                tempPiece = this.whitePieceGraveYard[key] as Chesspiece;
                whitePiece.Add(key, tempPiece);
                whitePieceGraveYard.Remove(key);
            }
            else
            {
                tempPiece = this.blackPieceGraveYard[key] as Chesspiece;
                blackPiece.Add(key, tempPiece);
                blackPieceGraveYard.Remove(key);
            }
            tempPiece.position = this.Positions[rank, file];
            this.Positions[rank, file].piece = tempPiece;
            tempPiece.MoveGraphically(tempPiece.position, true);
            tempPiece.hasMoved = hasMoved;
            if (tempPiece.pieceType != pieceType)
            {
                tempPiece.pieceType = pieceType;
                tempPiece.PawnPromotion(tempPiece, pieceType, true);
            }
            return;
        }
        catch(Exception e)
        {
            Debug.Log("Error: " + e.Message);
            return;
        }
    }
    /// <summary>
    /// Creates a new piece for FEN loading. The square gets a new Position object, the piece gets a
    /// key from GenerateKey and joins its side's live table, and a king also sets whiteKingKey or
    /// blackKingKey. Hashtable.Add throws on a repeated key; nothing here catches it, so it reaches
    /// LoadPositionFromFEN's handler.
    /// </summary>
    public void InitPiece(int pieceType, int color, int rank, int file)
    {
        this.Positions[rank, file] = new Position(rank, file);
        int key = GenerateKey(pieceType, color, rank, file);
        GameObject obj = Instantiate(chesspiece, new Vector3(file, rank, -1), Quaternion.identity);
        obj.GetComponent<Chesspiece>().Init(pieceType, color, this.Positions[rank, file], key);
        obj.GetComponent<Chesspiece>().position = this.Positions[rank, file];
        obj.name = string.Format("Piece key:{0}| {1} {2} {3} {4}", key, pieceType, color, rank, file);
        this.Positions[rank, file].piece = obj.GetComponent<Chesspiece>();
        if (color == (int)PieceColor.White)
        {
            this.whitePiece.Add(key, obj.GetComponent<Chesspiece>());
            if (pieceType == (int)PieceType.King)
            {
                whiteKingKey = obj.GetComponent<Chesspiece>().key;
                if (!whitePiece.ContainsKey(whiteKingKey))
                {
                    Debug.Log("white king is not put in the hashtable");
                }
            }
        }
        else if (color == (int)PieceColor.Black)
        {
            this.blackPiece.Add(key, obj.GetComponent<Chesspiece>());
            if (pieceType == (int)PieceType.King)
            {
                blackKingKey = obj.GetComponent<Chesspiece>().key;
                if (!blackPiece.ContainsKey(blackKingKey))
                {
                    Debug.Log("Black king is not put in the hashtable");
                }
            }
        }
    }
    #endregion InitializePieceHalper
    #region FEN
    /// <summary>
    /// Builds the FEN piece field for the unflipped layout: rows 7 down to 0, each read from column
    /// 0 to 7, with runs of empty squares written as digits. A row holding only a white pawn on
    /// column 4 gives '4P3', and an empty row gives '8'. White letters are upper case, and the
    /// trailing '/' is cut at the end.
    /// </summary>
    public string BoardToChar()
    {
        string boardString = "";
        var pieceTypeToChar = new Dictionary<int, char>
        {
            { (int)PieceType.King, 'k' },
            { (int)PieceType.Queen, 'q' },
            { (int)PieceType.Bishop, 'b' },
            { (int)PieceType.Knight, 'n' },
            { (int)PieceType.Rook, 'r' },
            { (int)PieceType.Pawn, 'p' },
        };
        int emptyCount = 0;
        for (int i = 7; i >= 0; i--)
        {
            for (int j = 0; j < 8; j++)
            {
                if (Positions[i, j].piece == null)
                {
                    emptyCount++;
                }
                else
                {
                    if (emptyCount > 0)
                    {
                        boardString += emptyCount.ToString();
                        emptyCount = 0;
                    }
                    // A pieceType outside the six in the map throws KeyNotFoundException.
                    char pieceChar = pieceTypeToChar[Positions[i, j].piece.pieceType];
                    if (Positions[i, j].piece.color == (int)PieceColor.White)
                    {
                        boardString += char.ToUpper(pieceChar);
                    }
                    else
                    {
                        boardString += char.ToLower(pieceChar);
                    }
                }
            }
            //we need to account for the last empty count
            if (emptyCount > 0)
            {
                boardString += emptyCount.ToString();
                emptyCount = 0;
            }
            boardString += "/";
        }
        // Remove the last '/' character
        boardString = boardString.Remove(boardString.Length - 1, 1);
        return boardString;
    }
    /// <summary>
    /// Reads castling rights from the pieces in the unflipped layout. A side keeps a right while
    /// its king, found by key, and the rook on that corner are unmoved. For example, an unmoved
    /// White king and h1 rook with a moved a1 rook, and a moved Black king, give 'K'. No rights
    /// give '-'.
    /// </summary>
    public string BoardToCastlingRight()
    {
        string castlingRight = "";
        // The Hashtable indexer returns null for a missing key, so a king absent from the live
        // table just yields no rights for that side.
        Chesspiece whiteKing = whitePiece[whiteKingKey] as Chesspiece;
        if (whiteKing != null)
        {
            if (!whiteKing.hasMoved)
            {
                if (this.Positions[0, 7].piece != null && this.Positions[0, 7].piece.pieceType == (int)PieceType.Rook
                    && this.Positions[0, 7].piece.color == (int)PieceColor.White && !this.Positions[0, 7].piece.hasMoved)
                {
                    castlingRight += "K";
                }
                if (this.Positions[0, 0].piece != null && this.Positions[0, 0].piece.pieceType == (int)PieceType.Rook
                    && this.Positions[0, 0].piece.color == (int)PieceColor.White && !this.Positions[0, 0].piece.hasMoved)
                {
                    castlingRight += "Q";
                }
            }
        }
        Chesspiece blackKing = blackPiece[blackKingKey] as Chesspiece;
        if (blackKing != null)
        {
            if (!blackKing.hasMoved)
            {
                if (this.Positions[7, 7].piece != null && this.Positions[7, 7].piece.pieceType == (int)PieceType.Rook
                    && this.Positions[7, 7].piece.color == (int)PieceColor.Black && !this.Positions[7, 7].piece.hasMoved)
                {
                    castlingRight += "k";
                }
                if (this.Positions[7, 0].piece != null && this.Positions[7, 0].piece.pieceType == (int)PieceType.Rook
                    && this.Positions[7, 0].piece.color == (int)PieceColor.Black && !this.Positions[7, 0].piece.hasMoved)
                {
                    castlingRight += "q";
                }
            }
        }
        if (castlingRight == "")
        {
            castlingRight = "-";
        }
        return castlingRight;
    }
    /// <summary>
    /// Writes the FEN en passant target from the opponent's stored pawn, in the unflipped layout.
    /// Rows are 0-based, so a white pawn on row 3 has its target at rank Row = 3 ('e3'), and a
    /// black pawn on row 4 has it at rank Row + 2 = 6 ('d6'). No stored pawn gives '-'.
    /// </summary>
    public string BoardToEnpassantPos(bool isWhiteTurn)
    {
        string enpassantPos = "";
        Chesspiece enpassantPiece;
        if (isWhiteTurn)
        {
            enpassantPiece = enpasantHandler.GetBlackPawn();
        }
        else
        {
            enpassantPiece = enpasantHandler.GetWhitePawn();
        }
        if (enpassantPiece != null)
        {
            char file;
            switch (enpassantPiece.position.Column)
            {
                case 0:
                    file = 'a';
                    break;
                case 1:
                    file = 'b';
                    break;
                case 2:
                    file = 'c';
                    break;
                case 3:
                    file = 'd';
                    break;
                case 4:
                    file = 'e';
                    break;
                case 5:
                    file = 'f';
                    break;
                case 6:
                    file = 'g';
                    break;
                case 7:
                    file = 'h';
                    break;
                default:
                    file = ' ';
                    break;
            }
            // If the stored pawn's colour matches neither case, the result is an empty string.
            if ((!isWhiteTurn) && enpassantPiece.color == (int)PieceColor.White)
            {
                enpassantPos = file.ToString() + enpassantPiece.position.Row.ToString();
            }
            else if (isWhiteTurn && enpassantPiece.color == (int)PieceColor.Black)
            {
                enpassantPos = file.ToString() + (enpassantPiece.position.Row + 2).ToString();
            }
        }
        else
        {
            enpassantPos = "-";
        }
        return enpassantPos;
    }
    /// <summary>
    /// Builds the six FEN fields. The helpers read fixed squares of the White-at-row-0 layout, so a
    /// flipped grid is rotated back for the duration and rotated again afterwards. With render
    /// true, the pieces are redrawn both times.
    /// </summary>
    public string BoardToFENString(bool render = true)
    {
        // This local hides the field. It records whether the temporary rotation must be undone at
        // the end.
        bool isBoardFlipped = false;
        string fenString = "";
        if (this.isBoardFlipped)
        {
            isBoardFlipped = true;
            FlipBoard(render);
        }
        fenString += BoardToChar();
        //adding side to move
        fenString += " ";
        if (gameState.isWhiteTurn)
        {
            fenString += "w";
        }
        else
        {
            fenString += "b";
        }
        fenString += " ";
        // Add castling rights
        fenString += BoardToCastlingRight();
        fenString += " ";
        // Add en passant target square
        fenString += BoardToEnpassantPos(gameState.isWhiteTurn);
        fenString += " ";
        //Adding halfmove clock
        fenString += halfMoveClock.ToString();
        fenString += " ";
        //Adding fullmove number
        fenString += fullMoveClock.ToString();
        if (isBoardFlipped)
        {
            FlipBoard(render);
        }
        Debug.Log("FEN: " + fenString);
        return fenString;
    }
    #endregion FEN
    #region GrapicalSave

    /// <summary>
    /// Creates one piece from saved data with its saved key and hasMoved. With inGraveYard, the
    /// object is parked off screen with no square and filed in the graveyard, ready for InitPiece
    /// to revive. Otherwise it is placed like InitPiece's FEN overload: the square gets a new
    /// Position, and a king records its key. Errors are logged per piece, so one bad entry does not
    /// stop the rest.
    /// </summary>
    public void Load_Initialize(int pieceType, int color, int rank, int file, bool hasMoved, int key, bool inGraveYard = false)
    {
        try
        {
            GameObject obj;
            if (inGraveYard)
            {
                obj = Instantiate(chesspiece, new Vector3(-10, -10, 3), Quaternion.identity);
                obj.GetComponent<Chesspiece>().Init(pieceType, color, null, key, false);
                obj.GetComponent<Chesspiece>().hasMoved = hasMoved;
                obj.GetComponent<Chesspiece>().position = null;
                if (color == (int)PieceColor.White)
                {
                    this.whitePieceGraveYard.Add(key, obj.GetComponent<Chesspiece>());
                }
                else if (color == (int)PieceColor.Black)
                {
                    this.blackPieceGraveYard.Add(key, obj.GetComponent<Chesspiece>());
                }
            }
            else
            {
                this.Positions[rank, file] = new Position(rank, file);
                obj = Instantiate(chesspiece, new Vector3(file, rank, -1), Quaternion.identity);
                obj.GetComponent<Chesspiece>().Init(pieceType, color, this.Positions[rank, file], key);
                obj.GetComponent<Chesspiece>().hasMoved = hasMoved;
                obj.GetComponent<Chesspiece>().position = this.Positions[rank, file];
                obj.name = string.Format("Piece key:{0}| {1} {2} {3} {4}", key, pieceType, color, rank, file);
                this.Positions[rank, file].piece = obj.GetComponent<Chesspiece>();
                if (color == (int)PieceColor.White)
                {
                    this.whitePiece.Add(key, obj.GetComponent<Chesspiece>());
                    if (pieceType == (int)PieceType.King)
                    {
                        whiteKingKey = obj.GetComponent<Chesspiece>().key;
                        if (!whitePiece.ContainsKey(whiteKingKey))
                        {
                            Debug.Log("white king is not put in the hashtable");
                        }
                    }
                }
                else if (color == (int)PieceColor.Black)
                {
                    this.blackPiece.Add(key, obj.GetComponent<Chesspiece>());
                    if (pieceType == (int)PieceType.King)
                    {
                        blackKingKey = obj.GetComponent<Chesspiece>().key;
                        if (!blackPiece.ContainsKey(blackKingKey))
                        {
                            Debug.Log("Black king is not put in the hashtable");
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error: " + e.Message);
        }
    }
    /// <summary>
    /// Live pieces are placed before the graveyards are filled. Graveyard entries pass -10, -10 as
    /// their square, which Load_Initialize ignores when inGraveYard is set.
    /// </summary>
    public void InitializeLoadedPieces(List<PieceState> WhitePieces, List<PieceState> BlackPieces,
                                    List<PieceState> w_graveyard, List<PieceState> b_graveyard,
                                    string enpassantPos = "")
    {
        try
        {

            foreach (PieceState state in WhitePieces)
            {
                Load_Initialize(state.pieceType, state.color, state.position.Row, state.position.Column, state.hasMoved, state.key);
            }
            foreach (PieceState state in BlackPieces)
            {
                Load_Initialize(state.pieceType, state.color, state.position.Row, state.position.Column, state.hasMoved, state.key);
            }


            foreach (PieceState state in w_graveyard)
            {
                Load_Initialize(state.pieceType, state.color, -10, -10, state.hasMoved, state.key, true);
            }
            foreach (PieceState state in b_graveyard)
            {
                Load_Initialize(state.pieceType, state.color, -10, -10, state.hasMoved, state.key, true);
            }
        }catch (Exception e)
        {
            Debug.Log("Error: " + e.Message);
            Debug.Log("Error: " + e.StackTrace);
        }
    }
    /// <summary>
    /// Reuses pieces already on the board instead of creating new ones. Each saved live piece found
    /// by key is given its saved type if needed, moved to its saved square and redrawn; saved
    /// graveyard pieces are taken out of the live table and sent to the graveyard. Saved live
    /// pieces whose key is not in the table are skipped.
    /// </summary>
    private void LoadPieces(List<PieceState> WhitePieces, List<PieceState> BlackPieces,
                                    List<PieceState> w_graveyard, List<PieceState> b_graveyard,
                                    string enpassantPos = "")
    {
        Chesspiece chesspiece;
        foreach(var state in WhitePieces)
        {
            if (whitePiece.ContainsKey(state.key))
            {
                chesspiece = whitePiece[state.key] as Chesspiece;
                if (chesspiece.pieceType != state.pieceType)
                {
                    chesspiece.PawnPromotion(chesspiece, state.pieceType, true);
                }
                chesspiece.Move(chesspiece.position, Positions[state.position.Row, state.position.Column], this.Positions, true);
                chesspiece.MoveGraphically(chesspiece.position);
                chesspiece.hasMoved = state.hasMoved;
            }
        }
        foreach (var state in BlackPieces)
        {
            if (blackPiece.ContainsKey(state.key))
            {
                chesspiece = blackPiece[state.key] as Chesspiece;
                if (chesspiece.pieceType != state.pieceType)
                {
                    chesspiece.PawnPromotion(chesspiece, state.pieceType, true);
                }
                chesspiece.Move(chesspiece.position, Positions[state.position.Row, state.position.Column], this.Positions, true);
                chesspiece.MoveGraphically(chesspiece.position);
                chesspiece.hasMoved = state.hasMoved;
            }
                
        }
        foreach (var state in w_graveyard)
        {
            // Graveyard keys are looked up in the live table, so those pieces must still be on the
            // board when this runs.
            chesspiece = whitePiece[state.key] as Chesspiece;
            if (chesspiece.pieceType != state.pieceType)
            {
                chesspiece.PawnPromotion(chesspiece, state.pieceType, true);
            }
            whitePiece.Remove(state.key);
            // Removed from the table first; DestroyPieceObject then parks the piece and files it
            // under the same key.
            DestroyPieceObject(chesspiece);
            chesspiece.hasMoved = state.hasMoved;
        }
        foreach(var state in b_graveyard)
        {
            chesspiece = blackPiece[state.key] as Chesspiece;
            if (chesspiece.pieceType != state.pieceType)
            {
                chesspiece.PawnPromotion(chesspiece, state.pieceType, true);
            }
            blackPiece.Remove(chesspiece.key);
            DestroyPieceObject(chesspiece);

            chesspiece.hasMoved = state.hasMoved;
        }
    }
    /// <summary>
    /// Loads a saved game onto an empty board. When the saved side to move is Black, the flag is
    /// set to flipped before any piece is placed, so the saved squares are taken as already in the
    /// rotated layout.
    /// </summary>
    public void LoadGameState_PVP(List<PieceState> WhitePieces, List<PieceState> BlackPieces,
                                    List<PieceState> w_graveyard, List<PieceState> b_graveyard,
                                    string enpassantPos = "")
    {
        if(tempIsWhiteTurn == false)
        {
            gameState.isWhiteTurn = false;
            gameState.currentPlayer = (int)PieceColor.Black;
            isBoardFlipped = true;
        }
        InitializeLoadedPieces(WhitePieces, BlackPieces, w_graveyard, b_graveyard, enpassantPos);
        // The en passant square is read in the unflipped layout, so on a flipped board the grid is
        // rotated, the pawn assigned and the grid rotated back.
        if (enpassantPos != "")
        {
            if (isBoardFlipped)
            {
                FlipBoard(true);
                AssignEnpassantPosition(enpassantPos, tempIsWhiteTurn);
                FlipBoard(true);
            }
            else
            {
                AssignEnpassantPosition(enpassantPos, tempIsWhiteTurn);
            }
        }
    }
    public void LoadGameState_Analysis(List<PieceState> WhitePieces, List<PieceState> BlackPieces,
                                       List<PieceState> w_graveyard, List<PieceState> b_graveyard,
                                       string enpassantPos = "",
                                       bool isAgainstAi = false, int aiPlayerColor = 0, int humanPlayerColor = 0,
                                       int stockFishDepth = 5,
                                       bool isAnalysisBoard = false, bool keepWhitePerspective = true)
    {
        // Orientation comes from the save's own flag rather than from the side to move, unlike
        // LoadGameState_PVP. The four perspective checks below only log.
        isBoardFlipped = temp_isBoardFlipped;
       
        if (tempIsWhiteTurn == false)
        {
            gameState.isWhiteTurn = false;
            gameState.currentPlayer = (int)PieceColor.Black;
        }
        InitializeLoadedPieces(WhitePieces, BlackPieces, w_graveyard, b_graveyard, enpassantPos);
        if (tempIsWhiteTurn == true && keepWhitePerspective == true)
        { 
            Debug.Log("White turn and white perspective"); 
        }
        if (tempIsWhiteTurn == false && keepWhitePerspective == false)
        {
            Debug.Log("Black turn and black perspective");
        }
        if (tempIsWhiteTurn == false && keepWhitePerspective == true)
        {
            Debug.Log("Black turn and white perspective");
            
        }
        if (tempIsWhiteTurn == true && keepWhitePerspective == false)
        {
            Debug.Log("White turn and black perspective");
        }
        // Same rotate, assign and rotate-back sequence as in the PVP loader, because
        // AssignEnpassantPosition reads unflipped squares.
        if (enpassantPos != "")
        {
            if (isBoardFlipped)
            {
                FlipBoard(true);
                AssignEnpassantPosition(enpassantPos, tempIsWhiteTurn);
                FlipBoard(true);
            }
            else
            {
                AssignEnpassantPosition(enpassantPos, tempIsWhiteTurn);
            }
        }
    }
    /// <summary>
    /// Chooses a loader and then configures GameState. On a board already in analysis mode, both
    /// kinds of save load without AI at a fixed skill level of 20, with the perspective following
    /// the side to move. Otherwise a non-AI save uses the analysis or PVP loader according to its
    /// flag, and an AI save uses the PVP loader and copies its AI colours and depth, which also
    /// sets the skill level.
    /// </summary>
    public void LoadGameState(List<PieceState> WhitePieces, List<PieceState> BlackPieces,
                              List<PieceState> w_graveyard, List<PieceState> b_graveyard,
                              string enpassantPos = "",
                              bool isAgainstAi = false, int aiPlayerColor = 0, int humanPlayerColor = 0, 
                              int stockFishDepth = 5,
                              bool isAnalysisBoard = false, bool keepWhitePerspective = true)
    {
        if(gameState.isAnalysisBoard == true)
        {
            if (!isAnalysisBoard)
            {
                Debug.Log("Loading from a file that is not for analysis");
                this.LoadGameState_PVP(WhitePieces, BlackPieces, w_graveyard, b_graveyard, enpassantPos);
                gameState.SetAgainstAI(false);
                // The perspective follows the side to move that the loader has just set.
                if (!gameState.isWhiteTurn)
                {
                    gameState.keepWhitePerspective = false;
                }
                else
                {
                    gameState.keepWhitePerspective = true;
                }
                gameState.PerspectiveManager();
                gameState.SetSkillLevel(20);
                gameState.FlipBoardGraphically();
            }
            else
            {
                Debug.Log("Loading from a file that is for analysis");
                LoadGameState_Analysis(WhitePieces, BlackPieces, 
                                       w_graveyard, b_graveyard,
                                       enpassantPos,
                                       isAgainstAi, aiPlayerColor, humanPlayerColor, stockFishDepth,
                                       isAnalysisBoard, keepWhitePerspective);
                gameState.SetAgainstAI(false);
                if (!gameState.isWhiteTurn)
                {
                    gameState.keepWhitePerspective = false;
                }
                else
                {
                    gameState.keepWhitePerspective = true;
                }
                gameState.PerspectiveManager();
                gameState.SetSkillLevel(20);
                gameState.FlipBoardGraphically();
            }
        }
        else
        {
            if (!isAgainstAi)
            {
                if (isAnalysisBoard)
                {
                    LoadGameState_Analysis(WhitePieces, BlackPieces,
                                           w_graveyard, b_graveyard,
                                           enpassantPos,
                                           isAgainstAi, aiPlayerColor, humanPlayerColor, stockFishDepth,
                                           isAnalysisBoard, keepWhitePerspective);
                    gameState.SetAgainstAI(false);
                }
                else
                {
                    LoadGameState_PVP(WhitePieces, BlackPieces, w_graveyard, b_graveyard, enpassantPos);
                    gameState.SetAgainstAI(false);
                }
                // Every path ends with PerspectiveManager and FlipBoardGraphically, so the view
                // matches the loaded orientation.
                gameState.PerspectiveManager();
                gameState.FlipBoardGraphically();
            }
            else
            {
                LoadGameState_PVP(WhitePieces, BlackPieces, w_graveyard, b_graveyard, enpassantPos);
                gameState.SetAgainstAI(isAgainstAi);
                gameState.aiPlayerColor = aiPlayerColor;
                gameState.humanPlayerColor = humanPlayerColor;
                gameState.stockFishDepth = stockFishDepth;
                gameState.SetSkillLevel(stockFishDepth);
                gameState.PerspectiveManager();
                gameState.FlipBoardGraphically();
            }
        }
        
    }
    #endregion GrapicalSave
    #region LoadPosition
    /// <summary>
    /// Expects all six space-separated FEN fields, with the pieces placed on an already empty
    /// board. Missing fields or an unknown piece letter throw, the error is shown on the error
    /// panel and false is returned. Pieces placed before the failure stay on the board.
    /// </summary>
    public bool LoadPositionFromFEN(string fen)
    {
        try
        {
            string[] fenParts = fen.Split(' ');
            string pos = fenParts[0];
            string turn = fenParts[1];
            string castling = fenParts[2];
            string enpassant = fenParts[3];
            string halfMove = fenParts[4];
            string fullMove = fenParts[5];
            // The clocks are parsed before any piece is placed, so a bad number fails while the
            // board is still empty.
            halfMoveClock = int.Parse(halfMove);
            fullMoveClock = int.Parse(fullMove);
            var pieceCharToType = new Dictionary<char, int>
            {
                { 'k', (int)PieceType.King },
                { 'q', (int)PieceType.Queen },
                { 'b', (int)PieceType.Bishop },
                { 'n', (int)PieceType.Knight },
                { 'r', (int)PieceType.Rook },
                { 'p', (int)PieceType.Pawn }
            };
            // Placement starts at row 7 (rank 8), file 0. A '/' moves down one row and a digit
            // skips that many files, so in '4P3' the pawn lands on file 4.
            int file = 0;
            int rank = 7;
            foreach (char c in pos)
            {
                if (c == '/')
                {
                    file = 0;
                    rank--;
                }
                else if (Char.IsDigit(c))
                {
                    file += (int)Char.GetNumericValue(c);
                }
                else
                {
                    // Lower-case letters are Black. An unknown letter throws KeyNotFoundException
                    // from the map, which is caught below.
                    int pieceType = pieceCharToType[Char.ToLower(c)];
                    int color = Char.IsLower(c) ? (int)PieceColor.Black : (int)PieceColor.White;
                    InitPiece(pieceType, color, rank, file);
                    file++;
                }
            }
            // Castling rights and the en passant pawn are assigned while the grid is still in the
            // unflipped layout they assume. Only after that is the grid rotated for Black to move,
            // putting Black's side at row 0.
            AssignCastlingRights(castling);
            if (turn == "w")
            {
                gameState.isWhiteTurn = true;
                gameState.currentPlayer = (int)PieceColor.White;
            }
            else
            {
                gameState.isWhiteTurn = false;
                gameState.currentPlayer = (int)PieceColor.Black;
            }
            
            AssignEnpassantPosition(enpassant,gameState.isWhiteTurn);
            if (!gameState.isWhiteTurn)
            {
                FlipBoard(true);
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("Error: " + e.Message);
            errorPanel.SetErrorPanel(e.Message);
            return false;
        }
    }

    /// <summary>
    /// Turns a FEN target such as 'e3' into the pawn that made the move and registers it with the
    /// handler. rankChar gives the 1-based rank. With White to move, the black pawn is at row rank
    /// - 2 (row 4 for 'd6'); with Black to move, the white pawn is at row rank (row 3 for 'e3').
    /// Strings shorter than two characters, such as '-', are ignored. Squares are read in the
    /// unflipped layout.
    /// </summary>
    public void AssignEnpassantPosition(string enpassant, bool isWhiteTurn)
    {
        if (enpassant.Length < 2)
        {
            return;
        }
        int row = 0;
        int col = 0;
        char fileChar = enpassant[0];
        char rankChar = enpassant[1];
        if (!int.TryParse(rankChar.ToString(), out row))
        {
            Debug.Log("Failed to convert row to int");
        }
        // Convert file character to column index
        switch (fileChar)
        {
            case 'a':
                col = 0;
                break;
            case 'b':
                col = 1;
                break;
            case 'c':
                col = 2;
                break;
            case 'd':
                col = 3;
                break;
            case 'e':
                col = 4;
                break;
            case 'f':
                col = 5;
                break;
            case 'g':
                col = 6;
                break;
            case 'h':
                col = 7;
                break;
            // An unknown file letter leaves col at 0.
            default:
                break;
        }
        if (isWhiteTurn)
        {
            Chesspiece enpassantPiece = Positions[row - 2, col].piece;
            // The square must hold a pawn of the side that just moved. Otherwise nothing is set
            // and the mismatch is logged.
            if (enpassantPiece != null && enpassantPiece.color == (int)PieceColor.Black && enpassantPiece.pieceType == (int)PieceType.Pawn)
            {
                enpasantHandler.SetEnpasant(enpassantPiece);
            }
            else
            {
                Debug.Log("Enpassant pawn is null: " + enpassant);
            }
        }
        else
        {
            Chesspiece enpassantPiece = Positions[row, col].piece;
            if (enpassantPiece != null && enpassantPiece.color == (int)PieceColor.White && enpassantPiece.pieceType == (int)PieceType.Pawn)
            {
                enpasantHandler.SetEnpasant(enpassantPiece);
            }
            else
            {
                Debug.Log("Enpassant pawn is null: " + enpassant);
            }
        }

    }

    /// <summary>
    /// Maps FEN castling letters onto hasMoved flags at the unflipped home squares. A right clears
    /// the flag on the king at column 4 and on that corner's rook; a missing right marks only the
    /// rook as moved. For 'Kq', White's e1 king and h1 rook are unmoved and the a1 rook moved,
    /// while Black's e8 king and a8 rook are unmoved and the h8 rook moved. Empty squares are
    /// skipped.
    /// </summary>
    public void AssignCastlingRights(string castling)
    {
        if (castling.Contains("K"))
        {
            if (Positions[0, 4].piece != null)
            {
                Positions[0, 4].piece.hasMoved = false;
            }
            if (Positions[0, 7].piece != null)
            {
                Positions[0, 7].piece.hasMoved = false;
            }
        }else{
            if (Positions[0, 7].piece != null)
            {
                Positions[0, 7].piece.hasMoved = true;
            }
        }
        if (castling.Contains("Q"))
        {
            if (Positions[0, 4].piece != null)
            {
                Positions[0, 4].piece.hasMoved = false;
            }
            if (Positions[0, 0].piece != null)
            {
                Positions[0, 0].piece.hasMoved = false;
            }
        }else{
            if (Positions[0, 0].piece != null)
            {
                Positions[0, 0].piece.hasMoved = true;
            }
        }
        if (castling.Contains("k"))
        {
            if (Positions[7, 4].piece != null)
            {
                Positions[7, 4].piece.hasMoved = false;
            }
            if (Positions[7, 7].piece != null)
            {
                Positions[7, 7].piece.hasMoved = false;
            }
        }
        else
        {
            if (Positions[7, 7].piece != null)
            {
                Positions[7, 7].piece.hasMoved = true;
            }
        }
        if (castling.Contains("q"))
        {
            if (Positions[7, 4].piece != null)
            {
                Positions[7, 4].piece.hasMoved = false;
            }
            if (Positions[7, 0].piece != null)
            {
                Positions[7, 0].piece.hasMoved = false;
            }
        }
        else
        {
            if (Positions[7, 0].piece != null)
            {
                Positions[7, 0].piece.hasMoved = true;
            }
        }
    }
    /// <summary>
    /// Destroys the clone objects that Copy created and empties their squares, leaving the Position
    /// objects in place. It is meant for grids filled by Copy; on the live grid it would destroy
    /// objects the tables still hold.
    /// </summary>
    public static void DeleteCopyBoard(Position[,] copyBoard)
    {
        // Destroy the pieces on the copy board first
        if (copyBoard == null)
        {
            Debug.Log("The board is null");
            return;
        }
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (copyBoard[i, j].piece != null)
                {
                    Destroy(copyBoard[i, j].piece.gameObject);
                    copyBoard[i, j].piece = null;
                }
            }
        }
    }
    /// <summary>
    /// Clearing must come first, because the FEN loader adds to the tables, and Hashtable.Add
    /// throws on keys that are already there.
    /// </summary>
    public void NewGame()
    {
        DeleteBoard();
        LoadPositionFromFEN(START_FEN);
    }
    /// <summary>
    /// Resets the board for a new position. PGN, orientation, turn, highlight, move manager and
    /// mini-move history are cleared, and the piece objects on squares and in the graveyards are
    /// destroyed. The Position squares survive for reuse. boardStates is kept, which UnmakeMove
    /// depends on because it calls this before popping a snapshot. The move clocks are not reset
    /// here.
    /// </summary>
    public void DeleteBoard()
    {
        PGN = "";
        pgnNumber = 1;
        isBoardFlipped = false;
        gameState.FlipBoardGraphically();
        gameState.isWhiteTurn = true;
        gameState.currentPlayer = (int)PieceColor.White;
        RemoveHighlightSquare();
        moveManager.Delete();
        miniBoardStates.Clear();
        // Live objects are destroyed through their squares below, so these tables are only
        // cleared. Graveyard objects have no square and are destroyed through their tables.
        whitePiece.Clear();
        blackPiece.Clear();
        foreach (DictionaryEntry pieceEntry in whitePieceGraveYard)
        {
            Destroy((pieceEntry.Value as Chesspiece).gameObject);
        }
        foreach (DictionaryEntry pieceEntry in blackPieceGraveYard)
        {
            Destroy((pieceEntry.Value as Chesspiece).gameObject);
        }
        whitePieceGraveYard.Clear();
        blackPieceGraveYard.Clear();
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (Positions[i, j].piece != null)
                {
                    Destroy(Positions[i, j].piece.gameObject);
                    Positions[i, j].piece = null;
                }
            }
        }
    }
    #endregion LoadPosition
    #region MouseInputHandler
    // Start is called before the first frame update
    void Start()
    {
        // The grid must exist before anything places a piece. GameObject.Find looks up the 'Game'
        // and 'PanelScripts' objects by name in the scene.
        createEmptyBoard();
        moveManager = GameObject.Find("Game").GetComponent<MoveManager>();
        gameState = GameObject.Find("Game").GetComponent<GameState>();
        errorPanel = GameObject.Find("PanelScripts").GetComponent<ErrorPanel>();
        if (errorPanel == null)
        {
            Debug.Log("ErrorPanel is null");
        }
        if(moveManager == null)
        {
            Debug.Log("MoveManager is null");
        }
        if(gameState == null)
        {
            Debug.Log("GameState is null");
        }
        // The highlight is created once, off screen, and is only moved from then on.
        highLightSquare = Instantiate(squarePrefab, new Vector3(-10, -10, -1), Quaternion.identity);
    }
    /// <summary>
    /// Prefab for the 64 background tiles that CreatGraphicalBoard draws.
    /// </summary>
    public GameObject tilePrefab;
    private Color lightColor = new Color(0.93333334f, 0.93333334f, 0.8235294f, 1);
    private Color darkColor = new Color(0.4627451f, 0.5882353f, 0.3372549f, 1);
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0)) // Check if the left mouse button is pressed
        {
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

            if (hit.collider != null && hit.collider.gameObject.CompareTag("Chesspiece")) // Check if the object hit is a chesspiece
            {
            }
        }
    }

    /// <summary>
    /// Draws 64 tiles centred on the origin, with tile (row i, column j) at (j - 3.5, i - 3.5); the
    /// check highlight uses the same offset. The lower-left tile (0, 0) has an even sum, so it is
    /// passed as lightTile and DrawTile paints it with darkColor.
    /// </summary>
    public void CreatGraphicalBoard()
    {
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                bool lightTile = (i + j) % 2 == 0;
                DrawTile(j - 3.5f, i - 3.5f, lightTile);
            }


        }
    }

    /// <summary>
    /// Subtracting -3.5 turns the centred coordinates back into indices for the name, so (-3.5,
    /// -3.5) is named 'Tile 0, 0'. Tiles flagged lightTile get darkColor and the rest get
    /// lightColor.
    /// </summary>
    public void DrawTile(float x, float y, bool lightTile)
    {
        GameObject tile = Instantiate(tilePrefab, new Vector3(x, y, 0), Quaternion.identity);
        tile.name = $"Tile {x - -3.5f}, {y - -3.5f}";
        if (lightTile)
        {
            Debug.Log("Light Tile");
            tile.GetComponent<SpriteRenderer>().material.color = darkColor;
        }
        else
        {
            Debug.Log("Dark Tile");
            tile.GetComponent<SpriteRenderer>().material.color = lightColor;
        }
    }
    #endregion MouseInputHandler
    /// <summary>
    /// Logs every square of any grid, occupied or not, row by row: 64 lines per call.
    /// </summary>
    public void PrintBoard(Position[,] board)
    {
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (board[i, j].piece != null)
                {
                    Debug.Log("Piece at position " + i + ", " + j + ": " + board[i, j].piece.pieceType + " " + board[i, j].piece.color);
                }
                else
                {
                    Debug.Log("No piece at position " + i + ", " + j);
                }
            }
        }
    }
}
