using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using Core;

namespace UserData.Settings
{
    /// <summary>
    /// Random box device config.
    /// </summary>
    [Serializable]
    public class RandomBoxDeviceConfig : DeviceConfig
    {
        /// <summary>
        /// Уровень, до которого можно апгрейдить.
        /// </summary>
        [ShowInInspector]
        public int Level { get; set; }

        /// <summary>
        /// Время КД после ручного открытия.
        /// </summary>
        [ShowInInspector]
        public Duration Duration { get; set; }

        /// <summary>
        /// Время КД после открытия за бубелгам.
        /// </summary>
        [ShowInInspector]
        public Duration WatchDuration { get; set; }

        /// <summary>
        /// Not set in the constructor, so it stays 0 unless the data supplies it.
        /// </summary>
        [ShowInInspector]
        public int MovePrice { get; set; }

        /// <summary>
        /// Only WatchDuration gets a default; Duration and Level start at zero.
        /// </summary>
        public RandomBoxDeviceConfig()
        {
            WatchDuration = TimeSpan.FromSeconds(50);
        }
    }
}
