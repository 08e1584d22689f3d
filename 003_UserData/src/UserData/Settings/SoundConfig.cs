/*
 * A sound settings type that adds no members of its own to Config.
 */
using System;
using FullSerializer;
using GameData.Settings;

namespace UserData.Settings
{
    [Serializable]
    public class SoundConfig : Config
    {
    }
}
