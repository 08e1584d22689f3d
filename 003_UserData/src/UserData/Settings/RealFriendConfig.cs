using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using UnityEngine;
using Core;
using Utility;

namespace UserData.Settings
{
    /// <summary>
    /// Config for counting real friends statistic (real - invited pers.).
    /// </summary>
    [Serializable]
    public class RealFriendConfig : Config
    {
        public Currency InviteGiftType { get; set; }

        public int InviteGiftCount { get; set; }

        /// <summary>
        /// By default an invite gives 1 coin.
        /// </summary>
        public RealFriendConfig()
        {
            InviteGiftType = Currency.Coins;
            InviteGiftCount = 1;
        }
    }
}
