using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using UnityEngine;
using Utility;

namespace UserData.Settings
{
    /// <summary>
    /// Fair level config.
    /// </summary>
    [Serializable]
    public class FairLevelConfig : LevelConfig
    {
    }
}
