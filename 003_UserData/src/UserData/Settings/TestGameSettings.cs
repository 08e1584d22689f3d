/*
 * Game-wide tuning values. GeneralSettings gathers lives, timers, starting currency, and ad and
 * notification options, and holds the nested settings objects, including three ScoreSettings and
 * the per-star RewardSettings. ScoreSettings gives points per cleared item plus a modifier step
 * and step cap. BoardSettings holds move cost, hint delay, star points, booster radius and a
 * coins-and-keys Reward for each star. The constructors create every nested settings object, so a
 * fresh instance has none of them null.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Serialization;
using GameData;
using Puzzle.Conditions;
using Utility;
using GameData.Settings;

namespace UserData.Settings
{
    public class GeneralSettings
    {
        [ShowInInspector]
        public int LivesMax { get; set; }

        [ShowInInspector]
        public Duration LiveRespawnIntervasl { get; set; }

        [ShowInInspector]
        public int BubbleShowInterval { get; set; }

        [ShowInInspector]
        public int RandomJewelsCount { get; set; }

        [ShowInInspector]
        public int BlockChance { get; set; }

        [ShowInInspector]
        public int StartCoins { get; set; }

        [ShowInInspector]
        public int StartKeys { get; set; }

        [ShowInInspector]
        public int ShopLevelAccess { get; set; }

        [ShowInInspector]
        public int LiveCoust { get; set; }

        [ShowInInspector]
        public int MainCoinsPercentage { get; set; }

        [ShowInInspector]
        public Duration FriendBonusCD { get; set; }

        [ShowInInspector]
        public int VideoAdsPerDay { get; set; }

        [ShowInInspector]
        public Duration VisitorVideoInterval { get; set; }

        [ShowInInspector]
        public int VisitorVideoPrize { get; set; }

        [ShowInInspector]
        public int FacebookLoginBonusMoney { get; set; }

        [ShowInInspector]
        public string EveningLocalNotification { get; set; }

        [ShowInInspector]
        public int WatchVoiceCount { get; set; }

        public BoardSettings Board { get; set; }
        public List<ScoreSettings> MScore { get; set; }
        public BonusesSettings BonusesSettings { get; set; }
        public InappsSettings InappsSettings { get; set; }
        public ShopSettings ShopSettings { get; set; }
        public PopupSettings PopupSettings { get; set; }
        public AnimationSettings AnimationSettings { get; set; }
        public FairSettings FairSettings { get; set; }
        public AchievementsSettings AchievementsSettings { get; set; }
        public RewardSettings RewardSettings { get; set; }

        public GeneralSettings()
        {
            Board = new BoardSettings();
            // Three ScoreSettings built with the defaults below, such as 10 points per jewel.
            MScore = new List<ScoreSettings>{ new ScoreSettings(), new ScoreSettings(), new ScoreSettings() };
            ShopSettings = new ShopSettings();
            BonusesSettings = new BonusesSettings();
            InappsSettings = new InappsSettings();
            PopupSettings = new PopupSettings();
            AnimationSettings = new AnimationSettings();
            FairSettings = new FairSettings();
            RewardSettings = new RewardSettings();
            AchievementsSettings = new AchievementsSettings();
            EveningLocalNotification = "";
            // Numeric properties not set here, such as LivesMax and StartCoins, stay 0, while the
            // notification text starts empty rather than null.
            WatchVoiceCount = 5;
        }
    }

    [Serializable]
    public class ScoreSettings
    {
        [ShowInInspector]
        public int ScorePerJewel { get; set; }

        [ShowInInspector]
        public int ScorePerFrost { get; set; }

        [ShowInInspector]
        public int ScorePerBox { get; set; }

        [ShowInInspector]
        public int ScorePerChoco { get; set; }

        [ShowInInspector]
        public int ScorePerJelly { get; set; }

        [ShowInInspector]
        public int ScorePerWinConvert { get; set; }

        [ShowInInspector]
        public float ModifierIncrement { get; set; }

        [ShowInInspector]
        public int MaxModifierSteps { get; set; }

        /// <summary>
        /// Every score value gets a non-zero default, so a fresh instance awards points for every
        /// item kind.
        /// </summary>
        public ScoreSettings()
        {
            ScorePerJewel = 10;
            ScorePerFrost = 40;
            ScorePerBox = 80;
            ScorePerChoco = 100;
            ScorePerJelly = 50;
            ScorePerWinConvert = 200;

            ModifierIncrement = 0.5f;
            MaxModifierSteps = 5;
        }
    }

    [Serializable]
    public class BoardSettings
    {
        [ShowInInspector]
        public int FiveMovesCost { get; set; }

        [ShowInInspector]
        public int HelpArrowSeconds { get; set; }

        [ShowInInspector]
        public int PointsPerStar { get; set; }

        [ShowInInspector]
        public int BoomBoosterRadius { get; set; }

        [ShowInInspector]
        public Reward Star1Reward { get; set; }

        [ShowInInspector]
        public Reward Star2Reward { get; set; }

        [ShowInInspector]
        public Reward Star3Reward { get; set; }

        /// <summary>
        /// BoomBoosterRadius starts at 1, and each star's Reward starts at one coin and one key.
        /// </summary>
        public BoardSettings()
        {
            FiveMovesCost = 10;
            HelpArrowSeconds = 5;
            PointsPerStar = 10;
            Star1Reward = new Reward();
            Star2Reward = new Reward();
            Star3Reward = new Reward();
            BoomBoosterRadius = 1;
        }

        /// <summary>
        /// This is a nested class, referred to from outside as BoardSettings.Reward, and is
        /// distinct from RewardInformation in the reward tables.
        /// </summary>
        [Serializable]
        public class Reward
        {
            public Reward()
            {
                Coins = 1;
                Keys = 1;
            }

            [ShowInInspector]
            public int Coins { get; set; }

            [ShowInInspector]
            public int Keys { get; set; }
        }
    }
}
