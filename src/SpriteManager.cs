/*
 * Returns the piece sprite for a given type and colour from twelve fields set in the Unity
 * Inspector. Callers pass the same Piece and Player constants that the move code uses.
 */
using Assets.Scripts;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
    [SerializeField]
    public Sprite white_king;
    [SerializeField]
    public Sprite white_queen;
    [SerializeField]
    public Sprite white_bishop;
    [SerializeField]
    public Sprite white_knight;
    [SerializeField]
    public Sprite white_rook;
    [SerializeField]
    public Sprite white_pawn;
    [SerializeField]
    public Sprite black_king;
    [SerializeField]
    public Sprite black_queen;
    [SerializeField]
    public Sprite black_bishop;
    [SerializeField]
    public Sprite black_knight;
    [SerializeField]
    public Sprite black_rook;
    [SerializeField]
    public Sprite black_pawn;

    /// <summary>
    /// The colour picks the branch and the piece type picks the field. White and black are the only
    /// colours handled, so any other colour value returns null. An unknown piece type also returns
    /// null, through the explicit default in the white branch and the unset variable in the black
    /// branch. An unassigned Inspector field also comes back as null.
    /// </summary>
    public Sprite getSprite(int pieceType, int color)
    {
        Sprite pieceSprite = null;

        // For example, color Player.WHITE with pieceType Piece.ROOK returns white_rook.
        if (color == Player.WHITE)
        {
            switch (pieceType)
            {
                case Piece.KING:
                    pieceSprite = white_king;
                    break;
                case Piece.QUEEN:
                    pieceSprite = white_queen;
                    break;
                case Piece.BISHOP:
                    pieceSprite = white_bishop;
                    break;
                case Piece.KNIGHT:
                    pieceSprite = white_knight;
                    break;
                case Piece.ROOK:
                    pieceSprite = white_rook;
                    break;
                case Piece.PAWN:
                    pieceSprite = white_pawn;
                    break;
                default:
                    pieceSprite = null;
                    break;
            }
        }
        else if (color == Player.BLACK)
        {
            switch (pieceType)
            {
                case Piece.KING:
                    pieceSprite = black_king;
                    break;
                case Piece.QUEEN:
                    pieceSprite = black_queen;
                    break;
                case Piece.BISHOP:
                    pieceSprite = black_bishop;
                    break;
                case Piece.KNIGHT:
                    pieceSprite = black_knight;
                        break;
                case Piece.ROOK:
                    pieceSprite = black_rook;
                    break;
                case Piece.PAWN:
                    pieceSprite = black_pawn;
                    break;
            }
        }

        return pieceSprite;
	}

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
