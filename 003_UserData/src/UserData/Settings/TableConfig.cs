using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;

namespace UserData.Settings
{
    /// <summary>
    /// Table config.
    /// </summary>
    [Serializable]
    public class TableConfig : ItemConfig
    {
        /// <summary>
        /// Количество мест для сидения.
        /// </summary>
        [ShowInInspector]
        public int PlacesCount { get; set; }

        /// <summary>
        /// Extends the ItemConfig summary with the seat count.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + "; PlacesCount=" + PlacesCount;
        }
    }
}
