/*
 * Move tiles are created by MoveManager and carry what a click needs to play the move. The
 * five-argument Init records the move type and origin square and places the tile without
 * mirroring. The four-argument Init stores only a capture flag and mirrors the tile when the board
 * is flipped. OnMouseDown finds GameState, MoveManager and Board on the "Game" object, then calls
 * Board.SaveState. It then hands off to one helper per move type, which moves the sprite and
 * updates Board.Positions. Afterward it updates the half-move clock, opens the promotion panel or
 * switches the turn, and deletes all tiles.
 */
using Assets.Scripts;
using UnityEngine;

/// <summary>
/// A clickable move tile. It stores the target square and the origin square (fatherPos) and
/// performs the move when clicked.
/// </summary>
public class MoveScript : MonoBehaviour
{
    //Our piece
    private Chesspiece chesspiece;

    //Position of this prefab
    private int row;
    private int col;
    //if this is a normal move or an attack move
    private bool isAttackingPlate;
    /// <summary>
    /// Set only by the five-argument Init; the other overload leaves it at its default value.
    /// </summary>
    private int moveType;
    /// <summary>
    /// Target square copy that also carries moveType.
    /// </summary>
    public Position position;
    /// <summary>
    /// Square the moving piece starts from; OnMouseDown reads the piece from here.
    /// </summary>
    public Position fatherPos;

    public int Row { get => row; set => row = value; }
    public int Col { get => col; set => col = value; }

    /// <summary>
    /// Maps column to x and row to y, shifted by 3.5 so the 8x8 board is centred on the origin: row
    /// 0, column 0 lands at (-3.5, -3.5) and row 7, column 7 at (3.5, 3.5). fatherPos is stored as
    /// a new Position built from the argument.
    /// </summary>
    public void Init(int row, int col, Chesspiece chesspiece, int moveType, Position fatherPos)
    {
        transform.position = new Vector3(col - 3.5f, row - 3.5f, -4f);

        this.chesspiece = chesspiece;
        this.Row = row;
        this.Col = col;
        this.moveType = moveType;
        this.fatherPos = new Position(fatherPos);
        this.position = new Position(row, col);
        this.position.moveType = moveType;

        if (moveType == Position.capture)
        {
            // Capture tiles are tinted red at about 55% alpha.
            this.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f, 0.54901963f);
        }
    }

    public void Init(int row, int col, Chesspiece chesspiece, bool isAttackingPlate)
    {
        if (GameObject.Find("Game").GetComponent<Board>().g_isBoardFlipped)
        {
            // Mirrors through the board centre, so column 0 lands at x = 3.5 instead of -3.5.
            transform.position = new Vector3(((col - 3.5f) * -1), ((row - 3.5f) * -1), -4f);
        }
        else
        {
            transform.position = new Vector3(col - 3.5f, row - 3.5f, -4f);
        }

        this.chesspiece = chesspiece;
        this.Row = row;
        this.Col = col;
        this.isAttackingPlate = isAttackingPlate;

        if (isAttackingPlate)
        {
            this.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f, 0.54901963f);
        }
    }

    /// <summary>
    /// Moves the piece from its own recorded position to this tile, both on the board array and on
    /// screen.
    /// </summary>
    public void Move(Chesspiece chesspiece, Board boardObj)
    {
        chesspiece.Move(chesspiece.position, new Position(Row, Col), boardObj.Positions);
        chesspiece.MoveGraphically(new Position(Row, Col));
    }

    public void Move()
    {
        Board boardObj = GameObject.Find("Game").GetComponent<Board>();
        chesspiece.Move(chesspiece.position, new Position(Row, Col), boardObj.Positions);
        chesspiece.MoveGraphically(new Position(Row, Col));
    }

    /// <summary>
    /// The piece is read again from the board at fatherPos. If the square is empty, the click
    /// returns before any state is saved.
    /// </summary>
    public void OnMouseDown()
    {
        GameState gameState = GameObject.Find("Game").GetComponent<GameState>();
        MoveManager moveManager = GameObject.Find("Game").GetComponent<MoveManager>();
        Board boardObj = GameObject.Find("Game").GetComponent<Board>();
        Chesspiece chesspiece = boardObj.Positions[fatherPos.Row, fatherPos.Column].piece;

        if (chesspiece == null)
        {
            Debug.Log("Chesspiece is null at father pos: " + fatherPos.Row + " " + fatherPos.Column);
            return;
        }

        // The board is saved before the move helper changes it, matching the order that
        // FindLegalMoves uses.
        boardObj.SaveState(fatherPos, new Position(row, col), moveType);

        switch (moveType)
        {
            case Position.normalMove:
                NormalMove(fatherPos, new Position(row, col), boardObj.Positions, boardObj.Positions[fatherPos.Row, fatherPos.Column].piece, boardObj);
                break;

            case Position.capture:
                AttackMove(fatherPos, new Position(row, col), boardObj.Positions, boardObj);
                break;

            case Position.shortCastle:
                ShortCastle(boardObj.Positions, boardObj.Positions[fatherPos.Row, fatherPos.Column].piece, boardObj);
                break;

            case Position.longCastle:
                LongCastle(boardObj.Positions, boardObj.Positions[fatherPos.Row, fatherPos.Column].piece, boardObj);
                break;

            case Position.enpassant:
                EnpassantMove(fatherPos, new Position(row, col), boardObj.Positions, boardObj.Positions[fatherPos.Row, fatherPos.Column].piece, boardObj);
                break;

            case Position.pawnSkip:
                PawnSkip(fatherPos, new Position(row, col), boardObj.Positions, boardObj.Positions[fatherPos.Row, fatherPos.Column].piece, boardObj);
                break;

            default:
                Debug.Log("Invalid move type");
                break;
        }

        //update the half move clock if the piece is a pawn or the move is a capture
        if (chesspiece.pieceType == Piece.PAWN)
        {
            boardObj.UpdateHalfMoveClock(true);
        }
        else if (moveType == Position.capture)
        {
            boardObj.UpdateHalfMoveClock(true);
        }
        else
        {
            boardObj.UpdateHalfMoveClock(false);
        }

        Debug.Log("Half move clock: " + boardObj.halfMoveClock);

        // The destination square is read after the move helper runs. A pawn on its last rank opens
        // the promotion panel with the move details, and SwitchTurn is not called in that branch.
        if (boardObj.Positions[row, col].piece.pieceType == Piece.PAWN && IsAbleToPromote(boardObj.Positions[row, col].piece, boardObj))
        {
            OpenPromotionPanel(boardObj.Positions[row, col].piece, moveType, fatherPos, new Position(row, col));
        }
        else
        {
            gameState.SwitchTurn(moveType, fatherPos, new Position(row, col), chesspiece);
        }

        //the chesspiece has moved
        chesspiece.hasMoved = true;

        //delete the move plates
        moveManager.Delete();
    }

    /// <summary>
    /// The last rank depends on orientation. Unflipped, white promotes on row 7 and black on row 0;
    /// flipped, the rows swap. The check uses the pawn's own position field, not this tile's Row.
    /// </summary>
    public bool IsAbleToPromote(Chesspiece pawn, Board boardObj)
    {
        bool isAbleToPromote = false;

        if (boardObj.isBoardFlipped)
        {
            if (pawn.color == Player.WHITE && pawn.position.Row == 0)
            {
                isAbleToPromote = true;
            }
            else if (pawn.color == Player.BLACK && pawn.position.Row == 7)
            {
                isAbleToPromote = true;
            }
        }
        else
        {
            if (pawn.color == Player.WHITE && pawn.position.Row == 7)
            {
                isAbleToPromote = true;
            }
            else if (pawn.color == Player.BLACK && pawn.position.Row == 0)
            {
                isAbleToPromote = true;
            }
        }

        return isAbleToPromote;
    }

    /// <summary>
    /// Under the same rank rules as IsAbleToPromote, promotes straight to a queen without opening
    /// the panel.
    /// </summary>
    public void PawnPromotion(Chesspiece pawn, Board boardObj)
    {

        if (boardObj.isBoardFlipped)
        {
            if (pawn.color == Player.WHITE && pawn.position.Row == 0)
            {
                pawn.PawnPromotion(pawn, Piece.QUEEN, true);
            }
            else if (pawn.color == Player.BLACK && pawn.position.Row == 7)
            {
                pawn.PawnPromotion(pawn, Piece.QUEEN, true);
            }
        }
        else
        {
            if (pawn.color == Player.WHITE && pawn.position.Row == 7)
            {
                pawn.PawnPromotion(pawn, Piece.QUEEN, true);
            }
            else if (pawn.color == Player.BLACK && pawn.position.Row == 0)
            {
                pawn.PawnPromotion(pawn, Piece.QUEEN, true);
            }
        }
    }

    /// <summary>
    /// Refuses a missing piece or a non-pawn. Otherwise the sprite moves first, then BoardEnpassant
    /// updates the array, then the piece now at the destination is marked as moved.
    /// </summary>
    public void EnpassantMove(Position from, Position to, Position[,] board, Chesspiece chesspiece, Board boardObj)
    {
        if (chesspiece == null)
        {
            Debug.Log("Piece is null");
            return;
        }

        if (chesspiece.pieceType != Piece.PAWN)
        {
            Debug.Log("Enpassant can only be done by a pawn");
            return;
        }

        boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column));
        boardObj.BoardEnpassant(from, to, board, chesspiece, false);
        boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
    }

    /// <summary>
    /// Chooses king and rook squares by orientation and colour. Unflipped white: the king goes to
    /// (0,6) and the rook goes from (0,7) to (0,5). Flipped black: the king goes to (0,1) and the
    /// rook goes from (0,0) to (0,2). Sprites move to the target squares before BoardShortCastle
    /// changes the array.
    /// </summary>
    public void ShortCastle(Position[,] board, Chesspiece king, Board boardObj)
    {
        if (king.pieceType != Piece.KING)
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
            if (king.color == Player.BLACK)
            {
                king.MoveGraphically(board[0, 1]);
                board[0, 0].piece.MoveGraphically(board[0, 2]);
            }
            else
            {
                king.MoveGraphically(board[7, 1]);
                board[7, 0].piece.MoveGraphically(board[7, 2]);
            }
        }
        else
        {
            if (king.color == Player.WHITE)
            {
                king.MoveGraphically(board[0, 6]);
                board[0, 7].piece.MoveGraphically(board[0, 5]);
            }
            else
            {
                king.MoveGraphically(board[7, 6]);
                board[7, 7].piece.MoveGraphically(board[7, 5]);
            }
        }

       boardObj.BoardShortCastle(board, king);
       king.hasMoved = true;
    }

    /// <summary>
    /// Mirrors ShortCastle for the other wing. Unflipped white: the king goes to (0,2) and the rook
    /// goes from (0,0) to (0,3). Flipped black: the king goes to (0,5) and the rook goes from (0,7)
    /// to (0,4).
    /// </summary>
    public void LongCastle(Position[,] board, Chesspiece king, Board boardObj)
    {
        if (king.pieceType != Piece.KING)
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
            if (king.color == Player.BLACK)
            {
                king.MoveGraphically(board[0, 5]);
                board[0, 7].piece.MoveGraphically(board[0, 4]);
            }
            else
            {
                king.MoveGraphically(board[7, 5]);
                board[7, 7].piece.MoveGraphically(board[7, 4]);
            }
        }
        else
        {
            if (king.color == Player.WHITE)
            {
                king.MoveGraphically(board[0, 2]);
                board[0, 0].piece.MoveGraphically(board[0, 3]);
            }
            else
            {
                king.MoveGraphically(board[7, 2]);
                board[7, 0].piece.MoveGraphically(board[7, 3]);
            }
        }

        boardObj.BoardLongCastle(board, king);
        king.hasMoved = true;
    }

    public void PawnSkip(Position from, Position to, Position[,] board, Chesspiece chesspiece, Board boardObj)
    {
        boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column));

        // The pawn is registered with the board's en passant handler before BoardMove moves it.
        boardObj.enpasantHandler.SetEnpasant(chesspiece);

        boardObj.BoardMove(from, to, board, chesspiece);
        boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
    }

    /// <summary>
    /// The captured piece is removed with DeletePiece before Attack moves the attacker onto its
    /// square.
    /// </summary>
    public void AttackMove(Position from, Position to, Position[,] board, Board boardObj)
    {
        boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column));
        boardObj.DeletePiece(to);
        boardObj.Attack(to, from, board);
        boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
    }

    public void NormalMove(Position from, Position to, Position[,] board, Chesspiece chesspiece, Board boardObj)
    {
        boardObj.Positions[from.Row, from.Column].piece.MoveGraphically(new Position(to.Row, to.Column));
        boardObj.BoardMove(from, to, board, chesspiece);
        boardObj.Positions[to.Row, to.Column].piece.hasMoved = true;
    }

    /// <summary>
    /// Uses this tile's Row rather than the piece's position. Flipped, black promotes on row 7 and
    /// white on row 0; unflipped, the reverse. If the piece is not on its last rank, the turn
    /// switches with no arguments.
    /// </summary>
    public void PromotingPawn(Chesspiece chesspiece, Board board, GameState gameState)
    {
        if (chesspiece != null)
        {
            if (board.isBoardFlipped)
            {
                if (chesspiece.color == Player.BLACK && Row == 7)
                {
                    OpenPromotionPanel(chesspiece);
                }
                else if (chesspiece.color == Player.WHITE && Row == 0)
                {
                    OpenPromotionPanel(chesspiece);
                }
                else
                {
                    gameState.SwitchTurn();
                }
            }
            else
            {
                if (chesspiece.color == Player.WHITE && Row == 7)
                {
                    OpenPromotionPanel(chesspiece);
                }
                else if (chesspiece.color == Player.BLACK && Row == 0)
                {
                    OpenPromotionPanel(chesspiece);
                }
                else
                {
                    gameState.SwitchTurn();
                }
            }
        }
        else
        {
            Debug.Log("Chesspiece is null");
        }

    }

    /// <summary>
    /// Defaults of -1 and null mark a call without move details. If the Game object has no
    /// PawnPromotionManager, nothing further happens: no panel opens and the turn is not switched.
    /// </summary>
    public void OpenPromotionPanel(Chesspiece pawn, int moveType = -1, Position from = null, Position to = null)
    {
        PawnPromotionManager pawnPromotionManager = GameObject.Find("Game").GetComponent<PawnPromotionManager>();
        Debug.Log("Piece world position: " + pawn.transform.position);

        if (pawnPromotionManager != null)
        {
            pawnPromotionManager.Init(pawn, moveType, new Position(from), new Position(to));
        }
	}

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
