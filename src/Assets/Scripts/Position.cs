/*
 * A board square and a move record in one class. Row and Column locate the square, piece holds its
 * occupant, and moveType, fatherPos and eveluationValue describe a generated move to that square.
 */
using UnityEngine;

namespace Assets.Scripts {
    [System.Serializable]
    public class Position {
        public int Row {
            get;
            set;
        }
        public int Column {
            get;
            set;
        }
        public Chesspiece piece {
            get;
            set;
        }
        /// <summary>
        /// Stays -1 until a move generator assigns one of the constants below.
        /// </summary>
        public int moveType = -1;
        public const int normalMove = 0;
        public const int capture = 1;
        public const int shortCastle = 2;
        public const int longCastle = 3;
        public const int enpassant = 4;
        public const int pawnSkip = 5;
        public Position fatherPos;

        public int eveluationValue;

        /// <summary>
        /// Copies only the location and moveType; piece, fatherPos and eveluationValue keep their
        /// defaults.
        /// </summary>
        public Position(Position pos) {
            Row = pos.Row;
            Column = pos.Column;
            moveType = pos.moveType;
        }

        public Position(int row, int column) {
            Row = row;
            Column = column;
        }

        /// <summary>
        /// Returns a new Position without any bounds check; the move generators test the result
        /// with isOnBoard before indexing.
        /// </summary>
        public static Position operator +(Position position, Direction direction) {
            return new Position(position.Row + direction.RowDelta, position.Column + direction.ColumnDelta);
        }
    }
}
