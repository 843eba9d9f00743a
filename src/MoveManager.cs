/*
 * Works out and displays the legal moves for one chess piece. PieceMove first calls Delete to
 * clear earlier tiles and lists. It then has the static move class for the piece's type compute
 * candidate squares from Positions and copies them into possibleMoves. GenerateMoves then filters
 * them and spawns a MoveScript tile for each legal one. Filtering plays each candidate on the
 * Board's live array, asks IsInCheck, and undoes it. possibleMoves and legalMoves are shared
 * instance lists, so each call overwrites the previous result.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;

public class MoveManager : MonoBehaviour
{
    public GameObject moveTile;
    public GameObject attackMoveTile;

    public GameObject tempChesspiece;

    /// <summary>
    /// Only indices 0 to _moveTileCount-1 hold live tiles; Delete destroys exactly those and resets
    /// the count to 0.
    /// </summary>
    public GameObject[] moveTilesArray = new GameObject[64];
    private int _moveTileCount;

    private Position[,] copyPositions = new Position[8, 8];

    /// <summary>
    /// Start sets this to board.Positions, so it refers to the same array that FindLegalMoves edits
    /// and restores during simulation.
    /// </summary>
    private Position[,] _positions;

    public int MoveTileCount { get => _moveTileCount; set => _moveTileCount = value; }
    public Position[,] Positions { get => _positions; set => _positions = value; }

    /// <summary>
    /// Candidate moves for the current piece, before king-safety filtering; filled by
    /// GetAllPossibleMoves.
    /// </summary>
    public List<Position> possibleMoves = new List<Position>();
    /// <summary>
    /// Moves from possibleMoves that passed FindLegalMoves; every call that rebuilds moves replaces
    /// this list's contents.
    /// </summary>
    public List<Position> legalMoves = new List<Position>();
    public Board board;

    /// <summary>
    /// Calls PieceMove without rendering for each piece in the table. Each call overwrites
    /// this.legalMoves, so its contents are copied into a local list before the next piece. For
    /// example, pieces with 3, 0 and 5 legal moves give 8 entries. An empty table gives an empty
    /// list. PieceMove also calls Delete, so any tiles on screen are destroyed.
    /// </summary>
    public List<Position> GetAllLegalMoves(Hashtable side)
    {
        List<Position> legalMoves = new List<Position>();
        foreach (DictionaryEntry entry in side)
        {
            Chesspiece chesspiece = (Chesspiece)entry.Value;
            PieceMove(chesspiece, false);
            legalMoves.AddRange(this.legalMoves);
        }

        return legalMoves;
    }

    /// <summary>
    /// Applies one move to copyBoard through the Board routine that matches its moveType. Normal
    /// moves and pawn skips both use BoardMove. A capture removes the target piece before Attack
    /// moves the attacker in. Castling needs only the king. An unknown type is logged and changes
    /// nothing. This method saves no state, so a caller that wants to undo the move must call
    /// board.SaveState first.
    /// </summary>
    public void MakeTempMove(Position possibleMoveTo, Position from, Position[,] copyBoard, Chesspiece chesspiece)
    {
        if (possibleMoveTo.moveType == Position.normalMove)
        {
            board.BoardMove(from, possibleMoveTo, copyBoard, chesspiece);
        }
        else if (possibleMoveTo.moveType == Position.capture)
        {
            board.DeletePiece(possibleMoveTo);
            board.Attack(possibleMoveTo, from, copyBoard);
        }
        else if (possibleMoveTo.moveType == Position.shortCastle)
        {
            board.BoardShortCastle(copyBoard, chesspiece);
        }
        else if (possibleMoveTo.moveType == Position.longCastle)
        {
            board.BoardLongCastle(copyBoard, chesspiece);
        }
        else if (possibleMoveTo.moveType == Position.pawnSkip)
        {
            board.BoardMove(from, possibleMoveTo, copyBoard, chesspiece);
        }
        else if (possibleMoveTo.moveType == Position.enpassant)
        {
            board.BoardEnpassant(from, possibleMoveTo, copyBoard, chesspiece, false);
        }
        else
        {
            Debug.Log("UnsupportedMove: " + possibleMoveTo.moveType);
        }
    }
    /// <summary>
    /// For each candidate, the order is SaveState, then the temporary move on board.Positions, then
    /// IsInCheck for player, then UnmakeMiniMove. If UnmakeMiniMove is skipped or runs without the
    /// matching SaveState, the simulated move stays on the real board. For example, a king with
    /// three candidates, one of them onto an attacked square, leaves two entries in legalMoves.
    /// </summary>
    public void FindLegalMoves(int player, Chesspiece chesspiece)
    {
        //keep the moves from the pieces
        legalMoves.Clear();

        foreach (Position possibleMoveTo in possibleMoves)
        {
            //simulate a move
            board.SaveState(possibleMoveTo.fatherPos, new Position(possibleMoveTo.Row, possibleMoveTo.Column), possibleMoveTo.moveType);
            // The moving piece is read from the board at fatherPos, not taken from the chesspiece
            // argument.
            MakeTempMove(possibleMoveTo, possibleMoveTo.fatherPos, board.Positions, board.Positions[possibleMoveTo.fatherPos.Row, possibleMoveTo.fatherPos.Column].piece);

            //check if the player is in check
            //if not, add the move to the legal moves
            if (!board.IsInCheck(player, board.Positions))
            {
                legalMoves.Add(possibleMoveTo);
            }
            // Undo the move
            board.UnmakeMiniMove();
        }
	}

    public void DeleteTempChesspieces()
    {
        // GameObject.Find returns one object with this exact name, so only that one is destroyed
        // per call.
        GameObject myObj = GameObject.Find("Called from FindLegalMoves(Clone)");
        if (myObj != null)
        {
            Destroy(myObj); // Deletes the GameObject
        }
        else
        {
            Debug.Log("Object not found");
        }
    }

    /// <summary>
    /// Builds the legal moves like PieceMove but spawns no tiles. It returns the shared legalMoves
    /// list itself, so a later move query changes the returned list's contents. For an unmatched
    /// pieceType, possibleMoves stays empty after Delete and the result is empty.
    /// </summary>
    public List<Position> IsThereAnyLegalMove(Chesspiece chesspiece)
    {
        Delete();

        switch (chesspiece.pieceType)
        {
            case Piece.KING:
                KingMove.move(chesspiece, Positions);
                GetAllPossibleMoves(KingMove.getAllPossibleMoves());
                break;
            case Piece.QUEEN:
                QueenMove.move(chesspiece, Positions);
                GetAllPossibleMoves(QueenMove.getAllPossibleMoves());
                break;
            case Piece.BISHOP:
                BishopMove.move(chesspiece, Positions);
                GetAllPossibleMoves(BishopMove.getAllPossibleMoves());
                break;
            case Piece.KNIGHT:
                KnightMove.move(chesspiece, Positions);
                GetAllPossibleMoves(KnightMove.getAllPossibleMoves());
                break;
            case Piece.ROOK:
                RookMove.move(chesspiece, Positions);
                GetAllPossibleMoves(RookMove.getAllPossibleMoves());
                break;
            case Piece.PAWN:
                PawnMove.move(chesspiece, Positions);
                GetAllPossibleMoves(PawnMove.getAllPossibleMoves());
                break;
        }

        //now we have all the possible moves positions
        //next we see which ones are legal
        FindLegalMoves(chesspiece.color, chesspiece);

        return legalMoves;
	}

    /// <summary>
    /// Copies the piece's candidates into possibleMoves and empties legalMoves, so the next
    /// FindLegalMoves works only on this piece's moves.
    /// </summary>
    public void GetAllPossibleMoves(List<Position> allThePiecePossibleMove)
    {
        possibleMoves.Clear();
        legalMoves.Clear();
        foreach (Position pos in allThePiecePossibleMove)
        {
            possibleMoves.Add(pos);
        }
    }

    /// <summary>
    /// Expects possibleMoves to be filled already, as PieceMove does. Each legal move gets a tile
    /// type: capture if the target square holds a piece, otherwise normal. A castle, en passant or
    /// pawn-skip moveType replaces that choice. With render false, the classification still runs
    /// but no tile is created or counted.
    /// </summary>
    public void GenerateMoves(Chesspiece chesspiece, bool render = true)
    {
        FindLegalMoves(chesspiece.color, chesspiece);

        if (legalMoves.Count == 0)
        {
            Debug.Log("No legal moves for the piece");
        }

        GameObject currentMoveTile = null;
        foreach (Position possibleMoveTo in legalMoves)
        {
            if (render)
            {
                // This position is provisional; MoveScript.Init then places the tile in board
                // coordinates.
                currentMoveTile = Instantiate(moveTile, new Vector3(possibleMoveTo.Row, possibleMoveTo.Column, -4), Quaternion.identity);
                currentMoveTile.name = "MoveTile";
            }

            int movePlateType = Position.normalMove;
            // Occupancy decides capture versus normal here. An en passant target square is empty,
            // so it relies on the override below.
            if (Positions[possibleMoveTo.Row, possibleMoveTo.Column].piece != null)
            {
                movePlateType = Position.capture;
            }

            if (possibleMoveTo.moveType == Position.shortCastle)
            {
                movePlateType = Position.shortCastle;
            }
            else if (possibleMoveTo.moveType == Position.longCastle)
            {
                movePlateType = Position.longCastle;
            }
            else if (possibleMoveTo.moveType == Position.enpassant)
            {
                movePlateType = Position.enpassant;
            }
            else if (possibleMoveTo.moveType == Position.pawnSkip)
            {
                movePlateType = Position.pawnSkip;
            }

            if (render) {
                currentMoveTile.GetComponent<MoveScript>().Init(possibleMoveTo.Row, possibleMoveTo.Column, chesspiece, movePlateType, possibleMoveTo.fatherPos);

                // The tile count rises only for rendered tiles, which keeps Delete in step with
                // moveTilesArray.
                moveTilesArray[_moveTileCount] = currentMoveTile;
                _moveTileCount++;
            }
        }
    }

    /// <summary>
    /// Uses the four-argument MoveScript.Init, which sets only a capture flag and no move type or
    /// origin square, and it mirrors the tile when the board is flipped.
    /// </summary>
    public void addPossibleMove(Position pos, Chesspiece chesspiece, bool isAttackingPlate)
    {
        GameObject MoveTileObj = Instantiate(moveTile, new Vector3(pos.Row, pos.Column, -4), Quaternion.identity);

        MoveTileObj.GetComponent<MoveScript>().Init(pos.Row, pos.Column, chesspiece, isAttackingPlate);

        moveTilesArray[_moveTileCount] = MoveTileObj;
        _moveTileCount++;
    }
    
    /// <summary>
    /// Clears both move lists and destroys every tile counted so far, so a new selection starts
    /// from an empty display.
    /// </summary>
    public void Delete()
    {
        Debug.Log("Delete is called!!!");
        possibleMoves.Clear();
        legalMoves.Clear();

        for (int i = 0; i < _moveTileCount; i++)
        {
            Destroy(moveTilesArray[i]);
        }

        numToDelete = _moveTileCount;
        _moveTileCount = 0;
    }

    public void loopThroughPossibleMoves()
    {
        if (_moveTileCount == 0)
        {
            Debug.Log("No possible moves");
            return;
        }
        for (int i = 0; i < _moveTileCount; i++)
        {
            Debug.Log("Possible move at: " + moveTilesArray[i].GetComponent<MoveScript>().Row + ", " + moveTilesArray[i].GetComponent<MoveScript>().Col);
        }
    }

    private int numToDelete;

    /// <summary>
    /// Main entry point for selecting a piece; render defaults to true so tiles are shown.
    /// Unmatched piece types leave only the effects of Delete.
    /// </summary>
    public void PieceMove(Chesspiece chesspiece, bool render = true)
    {
        Delete();

        switch (chesspiece.pieceType)
        {
            case Piece.KING:
                KingMove.move(chesspiece, Positions);
                GetAllPossibleMoves(KingMove.getAllPossibleMoves());
                GenerateMoves(chesspiece, render);
                break;
            case Piece.QUEEN:
                QueenMove.move(chesspiece, Positions);
                GetAllPossibleMoves(QueenMove.getAllPossibleMoves());
                GenerateMoves(chesspiece, render);
                break;
            case Piece.BISHOP:
                BishopMove.move(chesspiece, Positions);
                GetAllPossibleMoves(BishopMove.getAllPossibleMoves());
                GenerateMoves(chesspiece, render);
                break;
            case Piece.KNIGHT:
                KnightMove.move(chesspiece, Positions);
                GetAllPossibleMoves(KnightMove.getAllPossibleMoves());
                GenerateMoves(chesspiece, render);
                break;
            case Piece.ROOK:
                RookMove.move(chesspiece, Positions);
                GetAllPossibleMoves(RookMove.getAllPossibleMoves());
                GenerateMoves(chesspiece, render);
                break;
            case Piece.PAWN:
                PawnMove.move(chesspiece, Positions);
                GetAllPossibleMoves(PawnMove.getAllPossibleMoves());
                GenerateMoves(chesspiece, render);
                break;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        //it needs to find the game and get the positions of the board
        board = GameObject.Find("Game").GetComponent<Board>();
        if (board == null)
        {
            Debug.Log("Board is null");
        }

        // Positions refers to the Board's array rather than a copy, so later board changes are
        // visible here.
        Positions = board.Positions;
        if (Positions == null)
        {
            Debug.Log("Positions is null");
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
