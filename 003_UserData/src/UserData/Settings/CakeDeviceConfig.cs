/*
 * Device settings that add an integer reward and a Duration interval, both shown in the inspector,
 * to DeviceConfig.
 */
using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using Core;

namespace UserData.Settings
{
    [Serializable]
    public class CakeDeviceConfig : DeviceConfig
    {
        [ShowInInspector]
        public int Reward { get; set; }

        [ShowInInspector]
        public Duration Interval { get; set; }
    }
}
