/*
 * Device settings that add two integers, a booster count and a booster identifier, to
 * DeviceConfig.
 */
using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;

namespace UserData.Settings
{
    [Serializable]
    public class BoosterDeviceConfig : DeviceConfig
    {
        public int BoosterCount { get; set; }
        public int BoosterId { get; set; }
    }
}
