/*
 * Visitor settings that hold a VIP flag and a text game identifier. Clone returns a shallow
 * MemberwiseClone copy, which shares any reference members inherited from Config.
 */
using System;
using FullSerializer;
using GameData.Settings;
using GameData.Progress;

namespace UserData.Settings
{
    [Serializable]
    public class VisitorConfig : Config, ICloneable
    {
        public bool IsVip { get; set; }
        public string GameGuid { get; set; }

        #region ICloneable implementation

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
