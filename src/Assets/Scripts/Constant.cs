namespace Assets.Scripts
{
    /// <summary>
    /// Piece kinds and colours as plain ints, the same numbers as PieceType. Player and Piece reach
    /// these constants under the names their callers use.
    /// </summary>
    public class Constant
    {
        public const int KING = 1;
        public const int QUEEN = 2;
        public const int BISHOP = 3;
        public const int KNIGHT = 4;
        public const int ROOK = 5;
        public const int PAWN = 6;
        public const int WHITE = 8;
        public const int BLACK = 16;
    }

    public class Player : Constant
    {
    }

    public class Piece : Constant
    {
    }
}
