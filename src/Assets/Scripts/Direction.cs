/*
 * Represents a step on the board as a row and column offset, with named unit directions and
 * diagonals built by adding them. Addition combines offsets and multiplication scales them, each
 * returning a new Direction rather than changing an operand.
 */
using UnityEngine;
namespace Assets.Scripts
{
    public class Direction
    {
        public int RowDelta { get; set; }
        public int ColumnDelta { get; set; }

        public Direction(int rowDelta, int columnDelta)
        {
            RowDelta = rowDelta;
            ColumnDelta = columnDelta;
        }

        /// <summary>
        /// Row grows going north and column grows going east.
        /// </summary>
        public static readonly Direction NORTH = new Direction(1, 0);
        public static readonly Direction SOUTH = new Direction(-1, 0);
        public static readonly Direction EAST = new Direction(0, 1);
        public static readonly Direction WEST = new Direction(0, -1);

        /// <summary>
        /// Diagonals are sums of unit steps, for example NORTH + EAST gives (1, 1) and SOUTH + WEST
        /// gives (-1, -1).
        /// </summary>
        public static readonly Direction NORTH_EAST = Direction.NORTH + Direction.EAST;
        public static readonly Direction NORTH_WEST = Direction.NORTH + Direction.WEST;
        public static readonly Direction SOUTH_EAST = Direction.SOUTH + Direction.EAST;
        public static readonly Direction SOUTH_WEST = Direction.SOUTH + Direction.WEST;

        public static Direction operator +(Direction direction1, Direction direction2)
        {
            int combinedRowDelta = direction1.RowDelta + direction2.RowDelta;
            int combinedColumnDelta = direction1.ColumnDelta + direction2.ColumnDelta;
            return new Direction(combinedRowDelta, combinedColumnDelta);
        }
        /// <summary>
        /// Scales a step, for example NORTH * 2 gives (2, 0).
        /// </summary>
        public static Direction operator *(Direction direction, int scalar)
        {
            int newRowDelta = direction.RowDelta * scalar;
            int newColumnDelta = direction.ColumnDelta * scalar;
            return new Direction(newRowDelta, newColumnDelta);
        }

    }
}
