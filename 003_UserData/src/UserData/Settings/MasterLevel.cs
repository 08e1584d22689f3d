/*
 * One playable variant of a level: a move count, goal lists, and per-cell maps of cell type, layer
 * count, jewel id and booster id for a Columns by Lines board. The four maps are flat arrays
 * indexed i * Lines + j, where i runs over columns and j over lines. UpdateData reallocates all
 * four maps, and replaces the down-jewel target list, whenever the size changes, which discards
 * their contents. Callers therefore set the size before filling cells. OfType turns matching cells
 * into board coordinates, and DownTargets decodes the stored target indices.
 */
using System;
using FullSerializer;
using GameData.Settings;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Serialization;
using UnityEngine;
using UserData.Settings;
using Puzzle.Conditions;

namespace UserData.Settings
{
    [Serializable]
    public class MasterLevel : ICloneable
    {
        /// <summary>
        /// Columns goes through UpdateData while m_lines is still 0, so that call clamps lines to 3
        /// and allocates; the Lines assignment then reallocates at the real size. For example, (8,
        /// 8) first builds 8 by 3 arrays of 24 cells, then 8 by 8 arrays of 64.
        /// </summary>
        public MasterLevel(int columns, int rows)
        {
            Columns = columns;
            Lines = rows;
            Turns = 10;
            LifesRequired = 1;

            Jewels = new List<int>();
            CollectGoals = new List<CollectGoalConfig>();
            Goals = new List<ConditionType>();
            UnderJellyGoals = new List<Index2D>();

        }

        /// <summary>
        /// The constructor leaves this null, as it does VipFailCollectGoal and DownJewelGoal.
        /// </summary>
        public VipCollectGoalConfig VipWinCollectGoal { get; set; }

        public VipCollectGoalConfig VipFailCollectGoal { get; set; }

        public int Turns { get; set; }

        [ShowInInspector]
        public int LifesRequired { get; set; }

        [fsProperty]
        private int m_columns;

        public int Columns
        {
            get { return m_columns; }
            set { UpdateData(value, Lines); }
        }

        [fsProperty]
        private int m_lines;

        public int Lines
        {
            get { return m_lines; }
            set { UpdateData(Columns, value); }
        }

        [fsProperty]
        private CellType[] m_selected = null;

        public CellType[] Selected
        {
            get { return m_selected; }
            set
            {
                m_selected = value;
            }
        }

        [fsProperty]
        private int[] m_layerCount = null;

        public int[] LayerCount
        {
            get { return m_layerCount; }
            set
            {
                m_layerCount = value;
            }
        }

        /// <summary>
        /// Holds flat indices that DownTargets decodes as index % Columns and index / Columns.
        /// UpdateData replaces it with an empty list on any resize.
        /// </summary>
        [fsProperty]
        private List<int> m_downJewelTargets = new List<int>();

        public List<int> DownJewelTargets
        {
            get { return m_downJewelTargets; }
            set
            {
                m_downJewelTargets = value;
            }
        }

        /// <summary>
        /// Cell (i, j) lives at i * Lines + j, so with 8 lines cell (2, 5) is element 21. i and j
        /// are not checked separately; only the resulting flat index is bounded by the array.
        /// </summary>
        public CellType this[int i, int j]
        {
            get { return Selected[i * Lines + j]; }
            set
            {
                Selected[i * Lines + j] = value;
            }
        }

        public void SetLayerCount(int i, int j, int count)
        {
            // Negative counts are stored as 1, so SetLayerCount(0, 0, -2) writes 1, while zero is
            // kept as zero.
            m_layerCount[i * Lines + j] = count >= 0 ? count : 1;
        }

        public int GetLayerCount(int i, int j)
        {
            return m_layerCount[i * Lines + j];
        }

        /// <summary>
        /// Level goals (win condition).
        /// </summary>
        /// <value>The goals.</value>
        public List<ConditionType> Goals { get; set; }

        public List<CollectGoalConfig> CollectGoals { get; set; }

        public DownJewelGoalConfig DownJewelGoal { get; set; }

        public List<Index2D> UnderJellyGoals { get; set; }

        /// <summary>
        /// Jewels to collect.
        /// </summary>
        /// <value>The jewels.</value>
        public List<int> Jewels { get; set; }

        [fsProperty]
        private int[] m_jewelsMap = null;

        public int[] JewelsMap
        {
            get { return m_jewelsMap; }
            set { m_jewelsMap = value; }
        }

        [fsProperty]
        private int[] m_boosterMap = null;

        public int[] BoosterMap
        {
            get { return m_boosterMap; }
            set { m_boosterMap = value; }
        }

        /// <summary>
        /// The jewel and booster maps use the same layout as Selected. After a resize every slot
        /// holds -1.
        /// </summary>
        public void SetJewelMap(int i, int j, int id)
        {
            m_jewelsMap[i * Lines + j] = id;
        }

        public int GetJewelMap(int i, int j)
        {
            return m_jewelsMap[i * Lines + j];
        }

        public void SetBoosterMap(int i, int j, int id)
        {
            m_boosterMap[i * Lines + j] = id;
        }

        public int GetBoosterMap(int i, int j)
        {
            return m_boosterMap[i * Lines + j];
        }

        #region ICloneable implementation

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // This is a shallow copy. The clone shares the same arrays, lists and goal objects
            // with this instance, so editing a cell in one shows in the other until a resize gives
            // one of them new arrays.
            return MemberwiseClone();
        }

        #endregion

        /// <summary>
        /// Scans columns, then lines, and reports y flipped: j becomes Lines - j - 1, so with 8
        /// lines a stored j of 0 comes out as y = 7. The result list is filled before it is
        /// returned.
        /// </summary>
        public IEnumerable<Index2D> OfType(CellType type)
        {
            var result = new List<Index2D>();
            for (int i = 0; i < Columns; i++)
            {
                for (int j = 0; j < Lines; j++)
                {
                    if (this[i, j] == type)
                    {
                        result.Add(new Index2D(i, Lines - j - 1));
                    }
                }
            }
            return result;
        }

        public IEnumerable<Index2D> DownTargets()
        {
            foreach (int index in DownJewelTargets)
            {
                // Decodes using Columns as the row width, whereas the cell maps use Lines. With 8
                // columns, index 19 gives (3, 2).
                yield return new Index2D(index % Columns, index / Columns);
            }
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="columns">Columns.</param>
        /// <param name="lines">Lines.</param>
        private void UpdateData(int columns, int lines)
        {
            // Uses the same clamp to at least 3 as LevelConfig, so a size of 0 becomes 3.
            columns = Math.Max(3, columns);
            lines = Math.Max(3, lines);

            // An unchanged size keeps all cell data; any change drops it.
            if (lines != Lines || columns != Columns)
            {
                m_columns = columns;
                m_lines = lines;
                // Selected starts with every cell at CellType's zero value, and LayerCount starts
                // at 0.
                Selected = new CellType[Columns * Lines];
                LayerCount = new int[Columns * Lines];
                DownJewelTargets = new List<int>();
                JewelsMap = new int[LayerCount.Length];
                BoosterMap = new int[LayerCount.Length];
                // The jewel and booster maps are sized from LayerCount.Length, which is the same
                // Columns * Lines, and every slot is set to -1.
                for (int i = 0; i < JewelsMap.Length; ++i)
                {
                    JewelsMap[i] = -1;
                    BoosterMap[i] = -1;
                }
            }
        }
    }
}
