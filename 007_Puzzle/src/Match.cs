/*
 * A group of grid positions that matched together, tagged with a match type and the axis and point
 * of the move that produced it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core;
using Puzzle.Helpers;

namespace Puzzle
{
    public class Match
    {
        private List<Index2D> m_indices = null;
        public List<Index2D> Indices { get { return m_indices; } }

        private int m_type = -1;
        public int Type { get { return m_type; } }

        /// <summary>
        /// Derived from the current index list, so it grows as Add appends positions.
        /// </summary>
        public int Lenght { get { return Indices.Count; } }

        public Match(IEnumerable<Index2D> indices, int type)
        {
            m_indices = new List<Index2D>(indices);
            m_type = type;
        }

        public bool HasIndex(Index2D index)
        {
            return CellHelper.HasIndex(m_indices, index);
        }

        public bool HasIndex(int i, int j)
        {
            return CellHelper.HasIndex(m_indices, i, j);
        }
        
        /// <summary>
        /// Appends only positions not already present, keeping the list free of duplicates and
        /// preserving order.
        /// </summary>
        public void Add(IEnumerable<Index2D> range)
        {
            foreach (var index in range)
            {
                if(!Indices.Contains(index))
                {
                    Indices.Add(index);
                }
            }
        }

        public override string ToString()
        {
            var str = new StringBuilder();

            foreach (var item in m_indices)
            {
                // Every entry, including the last, is followed by ", ".
                str.Append(item + ", ");
            }

            return str.ToString();
        }

        /// <summary>
        /// Set from outside after construction; the constructor leaves these at their defaults.
        /// </summary>
        public Axis2D LastMoveAxis { get; set; }
        

        public Index2D LastMovePoint { get; set; }
    }
}
