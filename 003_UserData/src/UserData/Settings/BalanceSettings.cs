/*
 * Configuration classes that make up the game's balance settings: bonuses, shop items, in-app
 * purchases and their promotions, fair and achievement setup, popup names, currency, stars and
 * per-platform image links. ShowInInspector marks editable properties, and fsProperty or fsIgnore
 * control what FullSerializer stores. Constructors fill in defaults and create empty collections,
 * so a new object needs no null checks. Lookups by type use List.Find and return null when no
 * entry matches. Money is the one type with behaviour beyond defaults: it raises an event carrying
 * the change whenever Count changes.
 */
using System;
using System.Collections.Generic;
using Core.Serialization;
using Core.Types;
using UserData.Progress;
using GameData.Settings.Configs;
using Core;
using GameData.Progress;
using FullSerializer;

namespace UserData.Settings
{
    [Serializable]
    public class BonusesSettings
    {
        public List<BonusSettings> Bonuses { get; set; }
        /// <summary>
        /// Returns the first entry with the given BonusType, or null if none; throws if Bonuses has
        /// been set to null.
        /// </summary>
        public BonusSettings this[BonusType bonusType]
            => Bonuses.Find(c => c.BonusType == bonusType);

        public BonusesSettings()
        {
            Bonuses = new List<BonusSettings>();
        }
    }

    [Serializable]
    public class ShopSettings
    {
        public List<BonusShopItem> Bonuses { get; set; }
        public List<SkinConfig> Skins { get; set; }
        public List<BonusesHelpPack> BonusesHelpPacks { get; set; }

        /// <summary>
        /// A priced bundle of shop bonuses identified by its Guid.
        /// </summary>
        [Serializable]
        public class BonusesHelpPack : ICloneable
        {
            public List<BonusShopItem> HelpBonusesPack { get; set; }
            public int Cost { get; set; }
            public string Guid { get; set; }

            public object Clone()
            {
                return new BonusesHelpPack();
            }

            public BonusesHelpPack()
            {
                HelpBonusesPack = new List<BonusShopItem>();
            }
        }

        [Serializable]
        public class BonusShopItem : ICloneable
        {
            [ShowInInspector]
            public BonusType Type { get; set; }
            [ShowInInspector]
            public int Amount { get; set; }
            [ShowInInspector]
            public int Cost { get; set; }
            [ShowInInspector]
            public bool Sale { get; set; }
            public int PrevAmount { get; set; }
            public string Guid { get; set; }

            /// <summary>
            /// A new shop item defaults to DestroyRandomJewels with zero amount and cost and an
            /// empty Guid.
            /// </summary>
            public BonusShopItem()
            {
                Type = BonusType.DestroyRandomJewels;
                Amount = 0;
                Cost = 0;
                Guid = "";
            }

            public BonusShopItem(BonusType type)
            {
                Type = type;
                Amount = 0;
                Cost = 0;
                Guid = "";
            }
            /// <summary>
            /// Builds a new item through the type constructor and copies Amount, Cost and Guid onto
            /// it.
            /// </summary>
            public object Clone()
            {
                var c = new BonusShopItem(Type);
                c.Amount = Amount;
                c.Cost = Cost;
                c.Guid = Guid;
                return c;
            }
        }

        /// <summary>
        /// Every list starts empty, so code can loop over the shop contents of a fresh object.
        /// </summary>
        public ShopSettings()
        {
            Bonuses = new List<BonusShopItem>();
            BonusesHelpPacks = new List<BonusesHelpPack>();
            Skins = new List<SkinConfig>();
        }
    }

    [Serializable]
    public class BonusSettings
    {
        [ShowInInspector(true)]
        public BonusType BonusType { get; set; }
        [ShowInInspector]
        public int StartCount { get; set; }
        [ShowInInspector]
        public int AvailableFrom { get; set; }
        [ShowInInspector]
        public string Name { get; set; }
        [ShowInInspector]
        public string Description { get; set; }
        /// <summary>
        /// A new bonus uses DestroyRandomJewels, is available from 0, has empty texts and leaves
        /// StartCount at 0.
        /// </summary>
        public BonusSettings()
        {
            AvailableFrom = 0;
            BonusType = BonusType.DestroyRandomJewels;
            Name = "";
            Description = "";
        }

        public object Clone()
        {
            return new BonusSettings();
        }
    }

    [Serializable]
    public class InappsSettings
    {
        public List<InappSettings> Inapps { get; set; }
        public List<OfferInappSettings> OfferInapps { get; set; }
        /// <summary>
        /// Keyed by InappActionType. The properties below read fixed keys through the dictionary
        /// indexer, which throws KeyNotFoundException when an entry is absent.
        /// </summary>
        public Dictionary<InappActionType,InappActionSettings> Actions { get; set; }

        /// <summary>
        /// Each property reads one Actions entry; for example, FirstPurchaseBonusMultiplier returns
        /// MoneyMultiplyer of the FirstPurchase entry.
        /// </summary>
        public bool FirstPurchaseBonusEnable { get { return Actions[InappActionType.FirstPurchase].Enable; } }
        public int FirstPurchaseBonusMultiplier { get { return Actions[InappActionType.FirstPurchase].MoneyMultiplyer; } }
        public Duration FirstPurchaseBonusDuration { get { return Actions[InappActionType.FirstPurchase].Duration; } }
        public int EveryPackageBonusMultiplier { get { return Actions[InappActionType.OneTimeEveryInappBonus].MoneyMultiplyer; } }

        public bool RealGiftActionEnable { get { return Actions[InappActionType.RealGift].Enable; } }
        public Duration RealGiftActionDuration { get { return Actions[InappActionType.RealGift].Duration; } }

        [ShowInInspector]
        public Group Group0To1 { get; set; }
        [ShowInInspector]
        public Group Group1To5 { get; set; }
        [ShowInInspector("Group 5 To 10")]
        public Group Group5To10 { get; set; }
        [ShowInInspector("Group 10 To 20")]
        public Group Group10To20 { get; set; }
        [ShowInInspector("Group 20 To Inf")]
        public Group Group20ToInf { get; set; }

        /// <summary>
        /// Seeds Actions with five default entries: the three keys the properties read, plus
        /// SpecialOffer and SpecialOffer2. A freshly built object therefore finds every key those
        /// properties use.
        /// </summary>
        public InappsSettings()
        {
            Inapps = new List<InappSettings>();
            OfferInapps = new List<OfferInappSettings>();
            Actions = new Dictionary<InappActionType, InappActionSettings>();
            Actions.Add(InappActionType.FirstPurchase, new InappActionSettings());
            Actions.Add(InappActionType.OneTimeEveryInappBonus, new InappActionSettings());
            Actions.Add(InappActionType.RealGift, new InappActionSettings());
            Actions.Add(InappActionType.SpecialOffer, new InappActionSettings());
            Actions.Add(InappActionType.SpecialOffer2, new InappActionSettings());

            // Each group pairs a Lives value with a LevelCount; the last group uses int.MaxValue
            // as its level count.
            Group0To1 = new Group(1, 4);
            Group1To5 = new Group(1, 6);
            Group5To10 = new Group(2, 4);
            Group10To20 = new Group(2, 6);
            Group20ToInf = new Group(2, int.MaxValue);
        }

        [Serializable]
        public class Group
        {
            [ShowInInspector]
            public int Lives { get; set; }
            [ShowInInspector]
            public int LevelCount { get; set; }

            public Group(int lives, int levelCount)
            {
                Lives = lives;
                LevelCount = levelCount;
            }
        }
    }

    [Serializable]
    public class InappActionSettings
    {
        [ShowInInspector]
        public bool Enable { get; set; }
        [ShowInInspector]
        public int MoneyMultiplyer { get; set; }
        [ShowInInspector]
        public Duration Duration { get; set; }
        [ShowInInspector]
        public string SpecPackageName { get; set; }

        /// <summary>
        /// Only SpecPackageName gets an explicit default; Enable stays false and MoneyMultiplyer 0
        /// until configured.
        /// </summary>
        public InappActionSettings()
        {
            SpecPackageName = "";
        }
    }

    [Serializable]
    public class InappSettings
    {
        [ShowInInspector]
        public string Key { get; set; }
        [ShowInInspector]
        public string Name { get; set; }
        [ShowInInspector]
        public int Parrots { get; set; }
        [ShowInInspector]
        public string Description { get; set; }
        [ShowInInspector]
        public int PurchaseAmount { get; set; }
        [ShowInInspector]
        public Duration InvulnerabilityDuration { get; set; }
        [ShowInInspector]
        public int PercentProfit { get; set; }
        [ShowInInspector]
        public bool MostPopular { get; set; }
        public string PurchaseGuid { get; set; }

        /// <summary>
        /// A new entry gets literal placeholder texts, PurchaseAmount 1 and a new Duration;
        /// Parrots, PercentProfit and PurchaseGuid keep their type defaults.
        /// </summary>
        public InappSettings()
        {
            Key = "key";
            Name = "name";
            Description = "description";
            PurchaseAmount = 1;
            InvulnerabilityDuration = new Duration();

            MostPopular = false;
        }
    }

    [Serializable]
    public class OfferInappSettings : InappSettings
    {
        /// <summary>
        /// Holds one int per BonusType for this offer, empty by default.
        /// </summary>
        public Dictionary<BonusType, int> Bonuses { get; set; }
        public OfferInappSettings()
        {
            Bonuses = new Dictionary<BonusType, int>();
        }
    }

    public class FriendBonusSettings : BonusSettings
    {
        [ShowInInspector]
        public int ScoreByStep { get; set; }
        /// <summary>
        /// Keeps the base defaults and sets ScoreByStep to 1000.
        /// </summary>
        public FriendBonusSettings() : base()
        {
            ScoreByStep = 1000;
        }
    }

    [Serializable]
    public class AnimationSettings
    {
        [ShowInInspector]
        public int JewelDestroy { get; set; }
        [ShowInInspector]
        public int GoodJewelDestroy { get; set; }
        [ShowInInspector]
        public int BadJewelDestroy { get; set; }

        [ShowInInspector]
        public int BadToGoodRate { get; set; }
        [ShowInInspector]
        public int GoodToBadRate { get; set; }

        /// <summary>
        /// All three destroy values default to 10 and both rates to 2.
        /// </summary>
        public AnimationSettings()
        {
            JewelDestroy = 10;
            BadJewelDestroy = 10;
            GoodJewelDestroy = 10;
            GoodToBadRate = 2;
            BadToGoodRate = 2;
        }
    }

    [Serializable]
    public class FairSettings
    {
        /// <summary>
        /// The true flag makes any code that uses this property fail to compile; the message points
        /// to the per-platform FairActionImage in PlatformSettings.
        /// </summary>
        [ObsoleteAttribute("Use Setting.Platforms[platfromType].FairActionImage insted", true)]
        public string FairActionFbImage { get; set; } = "";
        public string FairActionUniqueName { get; set; }
        public Duration FairActionDuration { get; set; }
        public string FairActionEnd { get; set; }
        /// <summary>
        /// Parsed on every read with the exact yyyyMMdd pattern and invariant culture, so any other
        /// format throws FormatException. fsIgnore keeps this derived value out of saved data,
        /// leaving FairActionEnd as the stored form.
        /// </summary>
        [fsIgnore]
        public DateTime FairActionEndDate { get { return DateTime.ParseExact(FairActionEnd, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture); } }
        
        public int FairActionBonusCount { get; set; }
        public string FairActionRealGift { get; set; }

        public FairSettings()
        {
            FairActionEnd = "20160301";
        }
    }

    [Serializable]
    public class AchievementsSettings
    {
        /// <summary>
        /// AchievementsData.Clear creates one progress entry per element of this list, in list
        /// order.
        /// </summary>
        public List<AchievementSettings> Achievments = new List<AchievementSettings>();
    }

    [Serializable]
    public class AchievementSettings
    {
        [ShowInInspector]
        public AchievementType AchievementType { get; set; }
        [ShowInInspector]
        public string Key { get; set; }
        [ShowInInspector]
        public int Count { get; set; }

        /// <summary>
        /// Count defaults to 1, so an unconfigured achievement completes on the first progress step
        /// of at least 1.
        /// </summary>
        public AchievementSettings()
        {
            Key = "";
            Count = 1;
        }
    }

    /// <summary>
    /// Each property holds the name of one tutorial or popup; none has a default, so unset ones are
    /// null.
    /// </summary>
    public class PopupSettings
    {
        public string StartGameTutorial { get; set; }
        public string FirstLevelTutorial { get; set; }
        public string ResultScreenTutorial { get; set; }
        public string FirstVisitorTutorial { get; set; }
        public string CandyTutorial { get; set; }
        public string CriticLevelTutorial { get; set; }

        public string NewRecipeTutorial { get; set; }
        public string RecipeBookTutorial { get; set; }
        public string BoxesTutorial { get; set; }
        public string FriendChoiceTutorial { get; set; }
        public string FriendStepsBonusAppearTutorial { get; set; }
        public string FriendInviteTutorial { get; set; }
        public string OpenShopTutorial { get; set; }
        public string InShopTutorial { get; set; }
        public string JellyTutorial { get; set; }
        public string SuperEggTutorial { get; set; }
        public string StartBoosterOnFieldStartTutorial { get; set; }
        public string RocketTutorial { get; set; }
        public string HBonusAppearTutorial { get; set; }
        public string RBonusAppearTutorial { get; set; }
        public string DRJBonusAppearTutorial { get; set; }
        public string CBBonusAppearTutorial { get; set; }
        public string HBonusDescriptionTutorial { get; set; }
        public string RBonusDescriptionTutorial { get; set; }
        public string FSDescriptionTutorial { get; set; }
        public string DRJBonusDescriptionTutorial { get; set; }
        public string CBBonusDescriptionTutorial { get; set; }
        public string BunnyTutorial { get; set; }
        public string DownJewelTutorial { get; set; }
        public string ChocolateTutorial { get; set; }
        public string IceTutorial { get; set; }
        public string RandomboxDeviceTutorial { get; set; }
        public string RecipeDescriptionTutorial { get; set; }
        public string TurnsTutorial { get; set; }
        public string CashboxTutorial { get; set; }
        public string RandomBoxBuyTutorial { get; set; }
        public string AddMovesWindow { get; set; }


        public string AddressVerificationPopup { get; set; }
        public string GetStarWindow { get; set; }
        public string AddLivePopup { get; set; }
        public string GetItemPopup { get; set; }
        public string GameMenuPopup { get; set; }
        public string LevelGoalPopup { get; set; }
        public string NoInternetPopup { get; set; }
        public string LevelRatePopup { get; set; }
        public string RateUsPopup { get; set; }
        public string SendFeedbackPopup { get; set; }
        public string BuyHelpPackPopup { get; set; }
        public string ConflictWindow { get; set; }
        public string NewProfileWindow { get; set; }
        public string ShopButtonPopup { get; set; }
        public string QuitGamePopup { get; set; }
        public string RecipeDonePopup { get; set; }
        public string RewardPopup { get; set; }
        /// <summary>
        /// Plain Obsolete only produces a compile warning, unlike the error flag used in
        /// FairSettings.
        /// </summary>
        [Obsolete]
        public string AddCoinsWindow { get; set; }
        public string ExclampText { get; set; }
        public string PurchaseResultPopup { get; set; }
        public string FairActionPopup { get; set; }
    }

    [Serializable]
    public class Money
    {
        /// <summary>
        /// Internal, so only code in this assembly can subscribe; handlers receive the Money
        /// instance and the signed change.
        /// </summary>
        internal event Action<Money, int> OnMoneyCountChanged;

        [ShowInInspector]
        [fsProperty]
        public int Count { get { return m_count; }
            // The event fires before m_count is updated, so a handler that reads Count still sees
            // the old value. Changing 50 to 80 passes +30, and setting the same value raises
            // nothing.
            set
            {
                if (m_count != value)
                {
                    Core.Utility.ActionUtility.SafeInvoke(OnMoneyCountChanged, this, value - m_count);
                    m_count = value;
                }
            }
        }
        [ShowInInspector]
        public Currency Type { get; set; }

        private int m_count = 0;

        /// <summary>
        /// Defaults the currency to Coins.
        /// </summary>
        public Money() : this(Currency.Coins)
        {
        }

        public Money(Currency type)
        {
            // m_count is already 0 here, so this assignment raises no event.
            Count = 0;
            Type = type;
        }

        /// <summary>
        /// Prints the count followed by the currency name in parentheses, so 30 coins print as
        /// 30(Coins).
        /// </summary>
        public override string ToString()
        {
            return Count + "("+Type+")";
        }
    }

    [Serializable]
    public class Star
    {
        public int PointToLevelUp { get; set; }
        public GeneralReward Reward { get; set; }

        /// <summary>
        /// A new star needs 10 points and carries a new GeneralReward.
        /// </summary>
        public Star()
        {
            PointToLevelUp = 10;
            Reward = new GeneralReward();
        }
    }

    public class PlatformSettings
    {
        public List<PlatfromUrls> Urls { get; set; }

        /// <summary>
        /// Returns the first entry for the platform, or null if none.
        /// </summary>
        public PlatfromUrls this[PlatformType platform] => Urls.Find(c => c.Platform == platform);

        public PlatformSettings()
        {
            Urls = new List<PlatfromUrls>();
        }
        
        public class PlatfromUrls
        {
            /// <summary>
            /// Image and group links default to empty strings rather than null.
            /// </summary>
            [ShowInInspector]
            public string GroupUrl { get; set; } = "";
            [ShowInInspector]
            public string FairActionImage { get; set; } = "";
            [ShowInInspector]
            public string LevelLeaderImage { get; set; } = "";
            [ShowInInspector]
            public string RecipeBossImage { get; set; } = "";
            [ShowInInspector]
            public string NewStarImage { get; set; } = "";
            [ShowInInspector]
            public string EggImage { get; set; } = "";

            public PlatformType Platform { get; set; }

            public Dictionary<RecipeConfig, string> RecipesUrls { get; set; }
            public Dictionary<ItemConfig, string> DevicessUrls { get; set; }

            /// <summary>
            /// Chains to PlatformType.Undefined and gets the same empty dictionaries.
            /// </summary>
            public PlatfromUrls() : this(PlatformType.Undefined) { }

            public PlatfromUrls(PlatformType platform)
            {
                Platform = platform;
                RecipesUrls = new Dictionary<RecipeConfig, string>();
                DevicessUrls = new Dictionary<ItemConfig, string>();
            }
        }
    }
}
