/*
 * Holds one chess piece's type, colour, moved flag, key and board square, and ties that state to
 * the piece's sprite and on-screen transform. Rule work is handed off: moved-flag checks and
 * king-attack tests go to the per-type move classes, castling, capture and en passant go to the
 * Board component on the "Game" object, and clicks go to MoveManager. Move updates only the
 * Position grid it is given, and MoveGraphically only moves the transform, so a complete move
 * needs both calls.
 */
using Assets.Scripts;
using UnityEngine;

public class Chesspiece : MonoBehaviour
{
    /// <summary>
    /// These aliases hold the same values as Constant, so Chesspiece.KING and Constant.KING compare
    /// equal.
    /// </summary>
    public const int WHITE_CHESS_PIECE = Constant.WHITE;
    public const int BLACK_CHESS_PIECE = Constant.BLACK;
    public const int KING = Constant.KING;
    public const int QUEEN = Constant.QUEEN;
    public const int BISHOP = Constant.BISHOP;
    public const int KNIGHT = Constant.KNIGHT;
    public const int ROOK = Constant.ROOK;
    public const int PAWN = Constant.PAWN;
    /// <summary>
    /// Set by Init and copied by Copy, but left out of Equals and GetHashCode, so two pieces with
    /// different keys can still compare equal.
    /// </summary>
    public int key;
    // The type of the piece
    public int pieceType { get; set; }

    // The color of the piece
    public int color { get; set; }

    // Whether the piece has moved
    public bool hasMoved { get; set; }

    // The current position of the piece
    public Position position { get; set; }

    // Copy method
    public void Copy(Chesspiece chesspiece)
    {
        // Copies type, colour, moved flag and key only; position, sprite and transform stay those
        // of the target.
        this.pieceType = chesspiece.pieceType;
        this.color = chesspiece.color;
        this.hasMoved = chesspiece.hasMoved;
        this.key = chesspiece.key;
    }

    public void Init(int pieceType, int color, Position pos, int key, bool checkHasMoved = true)
    {
        this.pieceType = pieceType;
        this.color = color;
        // The sprite is looked up on every call through the SpriteManager on the "Game" object, so
        // that object must exist in the scene.
        this.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Game").GetComponent<SpriteManager>().getSprite(pieceType, color);
        position = pos;
        // Shifts x and y by -3.5 from wherever the transform already is and puts z at -3, the same
        // offset and depth that MoveGraphically uses.
        transform.position = new Vector3(transform.position.x - 3.5f, transform.position.y - 3.5f, -3);
        this.key = key;
        // With false, hasMoved keeps its current value instead of being derived from the square.
        if (checkHasMoved)
        {
            IsThePieceHasMoved(pieceType, pos, color);
        }
    }


    public void IsThePieceHasMoved(int pieceType, Position pos, int color)
    {
        // Only king, rook and pawn get the flag from their move classes, using the square and
        // colour; every other type is set to false.
        switch (pieceType)
        {
            case Constant.KING:
                hasMoved = KingMove.IsThePieceHasMoved(pos, color);
                break;
            case Constant.ROOK:
                hasMoved = RookMove.IsThePieceHasMoved(pos, color);
                break;

            case Constant.PAWN:
                hasMoved = PawnMove.IsThePieceHasMoved(pos, color);
                break;
            default:
                hasMoved = false;
                break;
        }

    }

    public void PawnPromotion(Chesspiece chesspiece, int pieceType, bool render = true)
    {
        // The type changes at once, so rule code sees the promoted piece immediately, while the
        // sprite swap is queued through UnityMainThreadDispatcher; with render false the queued
        // action does nothing.
        chesspiece.pieceType = pieceType;
        UnityMainThreadDispatcher.Enqueue(() =>
        {
            if (render)
            {
                chesspiece.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Game").GetComponent<SpriteManager>().getSprite(pieceType, chesspiece.color);
            }
        });
    }

    public void ShortCastle(Chesspiece chesspiece)
    {
        Board board = GameObject.Find("Game").GetComponent<Board>();
        // A piece that is not a king returns before the board is changed.
        if (chesspiece.pieceType != Constant.KING)
        {
            return;
        }
        // The board is updated first, and then the king and the piece now beside it are redrawn on
        // their squares.
        board.BoardShortCastle(board.Positions, chesspiece);
        // Squares depend on orientation. Unflipped, white goes to [0,6] with its partner on [0,5],
        // and black to [7,6] and [7,5]. Flipped, the files are mirrored, so black uses [0,1] and
        // [0,2], and white uses [7,1] and [7,2].
        if (board.isBoardFlipped)
        {
            if (chesspiece.color == Constant.BLACK)
            {
                chesspiece.MoveGraphically(board.Positions[0, 1]);
                // The piece is given the square it already stands on, so this only redraws it
                // there.
                board.Positions[0, 2].piece.MoveGraphically(board.Positions[0, 2]);
                return;
            }
            chesspiece.MoveGraphically(board.Positions[7, 1]);
            board.Positions[7, 2].piece.MoveGraphically(board.Positions[7, 2]);
        }
        else
        {
            if (chesspiece.color == Constant.WHITE)
            {
                chesspiece.MoveGraphically(board.Positions[0, 6]);
                board.Positions[0, 5].piece.MoveGraphically(board.Positions[0, 5]);
                return;
            }
            chesspiece.MoveGraphically(board.Positions[7, 6]);
            board.Positions[7, 5].piece.MoveGraphically(board.Positions[7, 5]);
        }


    }

    public void LongCastle(Chesspiece chesspiece)
    {

        Board board = GameObject.Find("Game").GetComponent<Board>();
        if (chesspiece.pieceType != Constant.KING)
        {
            return;
        }
        board.BoardLongCastle(board.Positions, chesspiece);
        // Mirror of ShortCastle. Unflipped, white goes to [0,2] with its partner on [0,3], and
        // black to [7,2] and [7,3]. Flipped, black uses [0,5] and [0,4], and white uses [7,5] and
        // [7,4].
        if (board.isBoardFlipped)
        {
            if (chesspiece.color == Constant.BLACK)
            {
                chesspiece.MoveGraphically(board.Positions[0, 5]);
                board.Positions[0, 4].piece.MoveGraphically(board.Positions[0, 4]);
                return;
            }
            chesspiece.MoveGraphically(board.Positions[7, 5]);
            board.Positions[7, 4].piece.MoveGraphically(board.Positions[7, 4]);
        }
        else
        {
            if (chesspiece.color == Constant.WHITE)
            {
                chesspiece.MoveGraphically(board.Positions[0, 2]);
                board.Positions[0, 3].piece.MoveGraphically(board.Positions[0, 3]);
                return;
            }
            chesspiece.MoveGraphically(board.Positions[7, 2]);
            board.Positions[7, 3].piece.MoveGraphically(board.Positions[7, 3]);
        }
    }
    // Attack method

    public void Attack(Position atkPos)
    {
        Board board = GameObject.Find("Game").GetComponent<Board>();
        // The piece on atkPos is deleted before Board.Attack is called with the target and this
        // piece's square; only then is the sprite moved to atkPos.
        board.DeletePiece(atkPos);
        // Perform the attack
        board.Attack(atkPos, this.position, board.Positions);
        MoveGraphically(atkPos);
    }

    public void EnPassant(Position from, Position to, Position[,] board, Chesspiece chesspiece)
    {
        Board b = GameObject.Find("Game").GetComponent<Board>();
        // This only forwards to Board.BoardEnpassant with its last flag false; no sprite is moved
        // here.
        b.BoardEnpassant(from, to, board, chesspiece, false);
    }
    public void MoveGraphically(Position pos, bool callingFromMainThread = true)
    {
        // Places the sprite from the square alone: x is column minus 3.5 and y is row minus 3.5.
        // For example, [0,0] lands at (-3.5,-3.5) and [7,7] at (3.5,3.5).
        transform.position = new Vector3(pos.Column - 3.5f, pos.Row - 3.5f, -3);
    }

    public void Move(Position from, Position to, Position[,] board, bool loadGameState = false)
    {
        // So the method will be used for both minimax and graphical move;
        // if loadGameState is true, then the method is called from the game state loading

        if (!loadGameState)
        {
            // Normal path: clear the origin, put this piece on the destination, overwriting
            // whatever was there, and point position at that grid entry.
            board[from.Row, from.Column].piece = null;
            board[to.Row, to.Column].piece = this;
            position = board[to.Row, to.Column];
            return;
        }
        // During a load, the origin is cleared only if it still holds this piece, so another piece
        // already placed there by the load is kept.
        if (board[from.Row, from.Column].piece == this)
        {
            board[from.Row, from.Column].piece = null;
        }

        board[to.Row, to.Column].piece = this;
        position = board[to.Row, to.Column];
    }

    public void OnMouseDown()
    {
        GameState gameState = GameObject.Find("Game").GetComponent<GameState>();
        MoveManager MoveManager = GameObject.Find("Game").GetComponent<MoveManager>();
        // Clicks are ignored when it is not this piece's side to move, after game over, or while
        // paused.
        if (color != gameState.currentPlayer || gameState.isGameOver || gameState.pausing)
        {
            return;
        }
        MoveManager.PieceMove(this);
    }

    public bool CanCaptureOpponentKing(Position[,] board)
    {
        bool atk = false;
        // Dispatches to the move class for this type; any other value leaves the result false.
        switch (pieceType)
        {
            case Constant.KING:
                atk = KingMove.CanCaptureOpponentKing(this, board);
                break;
            case Constant.QUEEN:
                atk = QueenMove.CanCaptureOpponentKing(this, board);
                break;
            case Constant.BISHOP:
                atk = BishopMove.CanCaptureOpponentKing(this, board);
                break;
            case Constant.KNIGHT:
                atk = KnightMove.CanCaptureOpponentKing(this, board);
                break;
            case Constant.ROOK:
                atk = RookMove.CanCaptureOpponentKing(this, board);
                break;
            case Constant.PAWN:
                atk = PawnMove.CanCaptureOpponentKing(this, board);
                break;
        }
        return atk;
    }

    public override bool Equals(object obj)
    {
        // Check if the object is another Chesspiece instance
        if (obj == null || GetType() != obj.GetType()) return false;

        // Objects of the same runtime type with matching type, colour and an equal square count as
        // equal.
        Chesspiece other = (Chesspiece)obj;

        // Compare relevant fields except hasMoved and key
        return pieceType == other.pieceType && color == other.color &&
               position.Equals(other.position);
    }

    // Override GetHashCode() since Equals() is overridden
    public override int GetHashCode()
    {
        // Combine relevant fields' hash codes
        unchecked
        {
            // Uses the usual 17/31 combination over the same three fields that Equals compares, so
            // equal pieces hash alike; a null position adds 0.
            int hash = 17;
            hash = hash * 31 + pieceType.GetHashCode();
            hash = hash * 31 + color.GetHashCode();
            hash = hash * 31 + (position != null ? position.GetHashCode() : 0);
            return hash;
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
