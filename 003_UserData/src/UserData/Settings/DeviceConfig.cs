using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using GameData;
using UnityEngine;

namespace UserData.Settings
{
    /// <summary>
    /// Device config.
    /// </summary>
    [Serializable]
    public class DeviceConfig : ItemConfig
    {
    }
}
