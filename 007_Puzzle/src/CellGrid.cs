/*
 * Extends the generic cell grid with two extra layers: a jelly grid of the same size and a list of
 * multi-cell objects that sit under the jelly. Game and StepChain copy these grids into one
 * another through CopyFrom, so the extra layers have to travel with the main cells. Cell equality
 * is decided by runtime type plus Id. That rule drives Equals, while the hash folds in the Ids of
 * both the main and jelly layers.
 */
using System.Collections.Generic;
using Core;
using Core.Collections;
using Puzzle.Cells;

namespace Puzzle
{
    public sealed class CellGrid : Grid<ICell>
    {
        /// <summary>
        /// Parallel grid with the same Columns and Lines as the main grid; HasJelly treats a
        /// position as jellied only when this layer holds a JellyCell.
        /// </summary>
        private Grid<ICell> m_jellyLayer = null;
        public Grid<ICell> JellyLayer
        {
            get { return m_jellyLayer; }
        }

        /// <summary>
        /// Each object covers a rectangle of cells that HasUnderJelly expands from its ObjectInfo,
        /// so lookups cost one pass over every object.
        /// </summary>
        private List<UnderJellyObject> m_underJellyLayer = null;
        public List<UnderJellyObject> UnderJellyLayer
        {
            get { return m_underJellyLayer; }
        }

        public CellGrid(int columns, int lines) : base(columns, lines)
        {
            m_jellyLayer = new Grid<ICell>(Columns, Lines);
            m_underJellyLayer = new List<UnderJellyObject>();
        }

        /// <summary>
        /// Every listed index is overwritten with a VoidCell after the base grid is built. Game
        /// passes the level's EmptyCells here, and Move rejects swaps that touch these cells.
        /// </summary>
        public CellGrid(int columns, int lines, Index2D[] empty) : this(columns, lines)
        {
            foreach (var index in empty)
            {
                this[index] = new VoidCell();
            }
        }

        public CellGrid(CellGrid source) : this(source.Columns, source.Lines)
        {
            CopyFrom(source);
        }

        /// <summary>
        /// The base copies the main cells. When the source is a CellGrid, the jelly layer is copied
        /// into this grid's existing jelly grid. The under-jelly list is then rebuilt from fresh
        /// UnderJellyObject copies, so this grid never holds the source's objects.
        /// </summary>
        public override void CopyFrom(Grid<ICell> source)
        {
            base.CopyFrom(source);

            if (source is CellGrid)
            {
                m_jellyLayer.CopyFrom((source as CellGrid).JellyLayer);

                m_underJellyLayer = new List<UnderJellyObject>();
                foreach (var underJellyObject in (source as CellGrid).UnderJellyLayer)
                {
                    m_underJellyLayer.Add(new UnderJellyObject(underJellyObject));
                }
            }
        }

        protected override ICell GetDefaultValue()
        {
            return Cell.Empty;
        }

        /// <summary>
        /// A cell matches another only if both have the same runtime type and the same Id, so two
        /// cells sharing Id 3 but of different classes are unequal.
        /// </summary>
        protected override bool IsItemsEquals(ICell item1, ICell item2)
        {
            return item1.GetType() == item2.GetType() && item1.Id == item2.Id;
        }

        public bool HasUnderJelly(int i, int j)
        {
            return HasUnderJelly(new Index2D(i, j));
        }
        
        public bool HasJelly(int i, int j)
        {
            return JellyLayer[i, j] is JellyCell;
        }
        
        public bool HasJelly(Index2D index)
        {
            return JellyLayer[index] is JellyCell;
        }

        /// <summary>
        /// Scans all under-jelly objects and returns true on the first one whose rectangle contains
        /// the index; an empty list always gives false.
        /// </summary>
        public bool HasUnderJelly(Index2D index)
        {
            foreach (var underJellyObject in m_underJellyLayer)
            {
                var objectInfo = underJellyObject.ObjectInfo;
                for (var i = 0; i < objectInfo.Size.I; i++)
                {
                    for (var j = 0; j < objectInfo.Size.J; j++)
                    {
                        var newIndex = new Index2D(objectInfo.UpLeftPoint.I + i, objectInfo.UpLeftPoint.J - j);
                        if (newIndex == index)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only where a JellyCell covers a position that an under-jelly object also occupies;
        /// the Vip conditions rank such cells as high-priority targets.
        /// </summary>
        public bool HiddenUnderJelly(Index2D index)
        {
            return HasJelly(index) && HasUnderJelly(index);
        }

        public override string ToString()
        {
            var str = "";
            // Rows are printed from the highest J down to 0, so the top text line is the top of
            // the board.
            for (int j = Lines - 1; j >= 0; j--)
            {
                for (int i = 0; i < Columns; i++)
                {
                    // Each value is left-padded with underscores to at least three characters, so
                    // an Id that prints as "7" becomes "[__7] ".
                    var val = this[i, j].ToString();
                    while (val.Length < 3) val = "_" + val;
                    str += "[" + val + "] ";
                }

                str += "\n";
            }

            return str;
        }

        /// <summary>
        /// Compares only the main layer over this grid's indices using IsItemsEquals; jelly and
        /// under-jelly contents are not compared.
        /// </summary>
        public bool Equals(CellGrid obj)
        {
            foreach (var ind in this.Indices())
            {
                if (!this.IsItemsEquals(this[ind], obj[ind])) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Seeded with the cell count, then every main-layer Id and every jelly-layer Id is
                // folded in with multiplier 314159, wrapping on overflow. Example: a 1x1 grid
                // holding Id 5 gives 1*314159+5 = 314164 before the jelly pass.
                var hash = Columns * Lines;

                foreach (var index in this.Indices())
                {
                    hash = hash * 314159 + this[index].Id;
                }

                foreach (var item in JellyLayer.Indices())
                {
                    hash = hash * 314159 + JellyLayer[item].Id;
                }

                return hash;
            }
        }
    }
}
