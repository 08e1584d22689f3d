/*
 * Level settings: a serialized board string, a level number, three star thresholds, random-box and
 * critic options, and a list of MasterLevel variants. Columns and Lines are stored in private
 * serialized fields and changed only through UpdateData. UpdateData clamps both to at least 3 and
 * pushes any new size into the first three variants, so the level and its variants share one board
 * size. Clone copies the variants through a serializer round trip so the copy does not share them.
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


namespace UserData.Settings
{
    /// <summary>
    /// Level config.
    /// </summary>
    [Serializable]
    public class LevelConfig : Config, ICloneable
    {
        /// <summary>
        /// Серилизованное представление дски.
        /// </summary>
        /// <value>The content.</value>
        public string Board { get; set; }

        /// <summary>
        /// Номер уровня.
        /// </summary>
        /// <value>The level.</value>
        public int Number { get; set; }

        [ShowInInspector]
        public int FirstStar { get; set; }

        [ShowInInspector]
        public int SecondStar { get; set; }

        [ShowInInspector]
        public int ThirdStar { get; set; }

        [ShowInInspector]
        public int RandomBoxChance { get; set; }

        [ShowInInspector]
        public int RandomBoxLayerCount { get; set; }

        [ShowInInspector]
        public bool IsCritic { get; set; }

        public int CoinsForCrictic { get; set; }

        public int VipId { get; set; }

        [fsProperty]
        private int m_columns = 3;

        public int Columns
        {
            get { return m_columns; }
            // Setting Columns keeps the current Lines and goes through UpdateData, so a value
            // below 3 is stored as 3.
            set { UpdateData(value, Lines); }
        }

        [fsProperty]
        private int m_lines = 3;

        public int Lines
        {
            get { return m_lines; }
            set { UpdateData(Columns, value); }
        }

        /// <summary>
        /// Level complexity (time to pass).
        /// </summary>
        [ShowInInspector]
        public int LifesRequired { get { return MLevels[0].LifesRequired; } }

        /// <summary>
        /// The constructor adds three entries, and UpdateData indexes 0 to 2 while LifesRequired
        /// reads entry 0. Because of this, the list must hold at least three variants before a
        /// resize or a LifesRequired read.
        /// </summary>
        public List<MasterLevel> MLevels { get; set; }

        public LevelConfig()
        {
            FirstStar = 500;
            SecondStar = 700;
            ThirdStar = 100;

            MLevels = new List<MasterLevel>();
            for (int i = 0; i < 3; i++)
            {
                // Each variant starts at 8 by 8, while the level's own fields start at their
                // initial value of 3.
                MLevels.Add(new MasterLevel(8, 8));
            }

            // Trace: the fields start at 3 by 3. Columns = 8 makes the level 8 by 3 and briefly
            // resizes each variant to 8 by 3. Lines = 8 then brings the level and its variants to
            // 8 by 8, reallocating the variants' cell arrays a second time.
            Columns = 8;
            Lines = 8;
        }

        #region ICloneable implementation

        public object Clone()
        {
            // The clone gets its own MLevels list and MasterLevel objects, copied through the
            // serializer.
            var clone = (LevelConfig)MemberwiseClone();
            // Every member declared in this class apart from MLevels is an int, bool or string, so
            // only MLevels needs this extra step.
            clone.MLevels = Serializer.Deserialize<List<MasterLevel>>(Serializer.Serialize(MLevels));
            return clone;
        }

        #endregion

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="columns">Columns.</param>
        /// <param name="lines">Lines.</param>
        private void UpdateData(int columns, int lines)
        {
            // Values below 3 become 3, so Columns = 1 stores 3; larger values pass through
            // unchanged.
            columns = Math.Max(3, columns);
            lines = Math.Max(3, lines);

            // The variants are updated only when the level's own size changes. Setting the current
            // size again leaves them as they are.
            if (lines != Lines || columns != Columns)
            {
                m_columns = columns;
                m_lines = lines;
			    // Only indices 0 to 2 are updated, matching the three variants the constructor
			    // creates.
			    for (int i = 0; i < 3; i++)
			    {
                    MLevels[i].Columns = columns;
                    MLevels[i].Lines = lines;
			    }
            }
        }
    }
}
