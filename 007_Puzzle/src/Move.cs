/*
 * A player swap described by a cell and the side it moves toward. Equality and hashing treat the
 * same swap seen from either end as one move.
 */
using System;
using Core;

namespace Puzzle
{
    public struct Move
    {
        public Side2D Side { get; set; }
        public Index2D Index { get; set; }

        /// <summary>
        /// Computed from Index and Side on every access rather than stored.
        /// </summary>
        public Index2D Neighbor
        {
            get { return Index[Side]; }
        }

        public Move(Side2D side, Index2D index) : this()
        {
            Side = side;
            Index = index;
        }

        public override string ToString()
        {
            return "Side=" + Side + "; Index=" + Index + "; Neighbor=" + Neighbor;
        }

        #region Equals

        /// <summary>
        /// Equal when both describe the same start and side. They are also equal when the other
        /// move starts at this move's neighbour with the inverted side, so one swap compares equal
        /// from either cell.
        /// </summary>
        public bool Equals(Move other)
        {
            return (Side == other.Side && Index == other.Index)  ||
                (Side.Invert() == other.Side && Neighbor == other.Index);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            return obj is Move && Equals((Move) obj);
        }
        #endregion Equals

        #region Algorithmic methods
        /// <summary>
        /// The hash combines Index and Neighbor symmetrically, so the two equal forms of one
        /// swap hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var neighbor = Neighbor;
                // Example: Index (1,2) and Neighbor (2,2) give (397^2)=399 plus (794^2)=792, which
                // is 1191. Swapping the two cells gives the same sum.
                var hash = (Index.I*397) ^ Index.J;
                hash = hash + ((neighbor.I*397) ^ neighbor.J);
                return hash;
            }
        }
        #endregion Algorithmic methods
    }
}
