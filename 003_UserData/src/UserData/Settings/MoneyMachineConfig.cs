using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using Core;

namespace UserData.Settings
{
    /// <summary>
    /// Money machine config.
    /// </summary>
    [Serializable]
    public class MoneyMachineConfig : DeviceConfig
    {
        /// <summary>
        /// Время одного роста денег.
        /// </summary>
        [ShowInInspector]
        public Duration Duration { get; set; }

        /// <summary>
        /// Which currency the machine accumulates, up to Capacity.
        /// </summary>
        [ShowInInspector]
        public Currency Currency { get; set; }

        /// <summary>
        /// Количество фукций в прокачке.
        /// </summary>
        [ShowInInspector]
        public int Durability { get; set; }

        /// <summary>
        /// Емкость.
        /// </summary>
        [ShowInInspector]
        public int Capacity { get; set; }

        /// <summary>
        /// Длительность перезарядки после просмотра.
        /// </summary>
        [ShowInInspector]
        public Duration WatchDuration { get; set; }

        /// <summary>
        /// Сколько денег накапливается после просмотра.
        /// </summary>
        [ShowInInspector]
        public int WatchCapacity { get; set; }

        /// <summary>
        /// Defaults apply only when the serializer does not supply the values; Duration and
        /// Capacity have no default here.
        /// </summary>
        public MoneyMachineConfig()
        {
            // Assigns a TimeSpan to a Duration property, so Duration must convert implicitly from
            // TimeSpan.
            WatchDuration = TimeSpan.FromSeconds(50);
            WatchCapacity = 10;
            Durability = 2;
        }

        public override string ToString()
        {
            // Leaves out the watch fields and Durability, so two configs differing only there
            // print the same.
            return base.ToString() + "; Duration=" + Duration + "; Currency=" + Currency + "; Capacity=" + Capacity;
        }
    }
}
