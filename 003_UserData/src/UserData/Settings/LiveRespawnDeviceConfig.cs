/*
 * Device settings that add one Duration, the redeem time shown in the inspector, to DeviceConfig.
 */
using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using Core;


namespace UserData.Settings
{
    [Serializable]
    public class LiveRespawnDeviceConfig : DeviceConfig
    {
        [ShowInInspector]
        public Duration TimeRedeem { get; set; }
    }
}
