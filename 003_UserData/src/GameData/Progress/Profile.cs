/*
 * Holds one player's saved progress and connects its parts. Load deserializes a profile from a
 * stream or builds a new one, then Initialize passes the balance and the profile to each part. On
 * a fresh profile it also seeds the starting coins, keys and bonus counts, and it hooks Update to
 * the connector so items and lives advance each tick; Delete removes that hook. BonsesAccess,
 * SetBonusesAvaliable and EndSession read the balance stored by Initialize, so Initialize must run
 * first. The same file holds the friend-facing score snapshot, star progress, tutorial flags and
 * the record of received prizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Serialization;
using Core.Utility;
using Puzzle.Steps;
using FullSerializer;
using GameData.Settings;
using UserData.Progress;
using UserData.Settings;

namespace GameData.Progress
{
    public class Profile
    {
        public string UniqueUserId { get; set; }

        public string CafeSkin { get; set; }

        public string FacebookName { get; set; }

        public int Id { get; set; }

        public bool FacebookConnected { get; set; }

        public Wallet Wallet { get; set; }

        public Bonuses Bonuses { get; set; }

        public Levels Levels { get; set; }

        public Rewards Rewards { get; set; }

        public Items Items { get; set; }

        public Recipes Recipes { get; internal set; }

        public DateTime NextTimeRecipesLikesUpdate { get; internal set; }

        /// <summary>
        /// Not serialized, so it is an empty dictionary again after every load.
        /// </summary>
        [fsIgnore]
        public Dictionary<int, int> StartBoosters { get; set; }

        public Visitors Visitors { get; set; }

        public Stars Stars { get; set; }

        public Lives Lives { get; set; }

        public Session Session { get; set; }

        public Tutorial Tutorial { get; set; }

        public GameSettings GameSettings { get; set; }

        public Visits Visits { get; set; }

        public Addresses Addresses { get; set; }

        public AdViewsData AdViewsData { get; set; }

        public PurchasesData PurchasesData { get; set; }

        public RealGiftsData RealGiftsData { get; set; }

        public FairData FairData { get; set; }

        public AchievementsData AchievementsData { get; set; }

        public RandomBoxData RandomBoxData { get; set; }

        public FriendsData Friends { get; set; }

        public Popups Popups { get; set; }

        public Gifts Gifts { get; set; }

        public Wear Wear { get; set; }

        public List<int> LocalNotifications { get; set; }

        /// <summary>
        /// Set by Initialize and used again by Delete to unsubscribe the same Update handler.
        /// </summary>
        private IGameConnector m_connector = null;

        /// <summary>
        /// Assigned near the end of Initialize; until then every method that reads balance settings
        /// through this field fails.
        /// </summary>
        private Balance m_balance = null;

        public event Action<UserData.Settings.ShopSettings.BonusShopItem> OnBuyBonus;


        public Profile()
        {
            UniqueUserId = Guid.NewGuid().ToString().Replace("-", "");
            CafeSkin = "141b1646b9761734bbecafc82fb6915e";
            Id = -1;
            Wallet = new Wallet();
            Items = new Items();
            Recipes = new Recipes();
            // A new profile schedules its first recipe likes update one day ahead; Initialize
            // reschedules it once this time has passed.
            NextTimeRecipesLikesUpdate = DateTime.Now + new TimeSpan(1, 0, 0, 0);
            Visitors = new Visitors();
            Stars = new Stars();
            Lives = new Lives();
            Levels = new Levels();
            Bonuses = new Bonuses();
            Tutorial = new Tutorial();
            GameSettings = new GameSettings();
            Session = null;
            Popups = new Popups();
            Visits = new Visits();
            AdViewsData = new AdViewsData();
            PurchasesData = new PurchasesData();
            RealGiftsData = new RealGiftsData();
            FairData = new FairData();
            RandomBoxData = new RandomBoxData();
            Friends = new FriendsData();
            StartBoosters = new Dictionary<int, int>();
            Gifts = new Gifts();
            Addresses = new Addresses();
            Wear = new Wear();
            Rewards = new Rewards();
        }

        /// <summary>
        /// Undoes the OnUpdate subscription made in Initialize, so items and lives stop ticking for
        /// a discarded profile.
        /// </summary>
        public void Delete()
        {
            if (m_connector != null)
            {
                m_connector.OnUpdate -= Update;
            }
        }


        public bool BuyItem(ItemConfig config)
        {
            // Both conditions must hold: enough keys for the price and the item currently
            // Available. Otherwise nothing changes and false is returned.
            if (Wallet.HasMoneyForPrice(Currency.Keys, config.Price)
                && Items[config].Status == ItemStatus.Available)
            {
                Items.BuyItem(config);
                Wallet.RemoveMoney(Currency.Keys, config.Price);
                return true;
            }

            return false;
        }


        /// <summary>
        /// A bonus can be refused on tutorial grounds first. For example, HummerBonus with isFair
        /// false, number 3, AvailableFrom 5 and neither tutorial flag set returns false. Otherwise
        /// access is granted if the bonus is already marked available, or if the level numbered
        /// AvailableFrom is cleared or available. Because the Tutorial indexer reads true whenever
        /// tutorials are disabled, those early refusals never happen in that case.
        /// </summary>
        public bool BonsesAccess(BonusType bonus, int number, bool isFair)
        {
            BonusSettings settings = m_balance.Settings.General.BonusesSettings[bonus];
            if (settings != null)
            {
                switch (bonus)
                {
                    case BonusType.OneTypeKiller:
                    case BonusType.PlusNFriendSteps:
                        //no tutorial for it
                        break;
                    case BonusType.HummerBonus:
                        if (isFair && !Tutorial[TutorialType.HummerBonusAppear] && !Tutorial[TutorialType.HummerBonusDescription])
                        {
                            return false;
                        }

                        if (!isFair && number < settings.AvailableFrom && !Tutorial[TutorialType.HummerBonusAppear] && !Tutorial[TutorialType.HummerBonusDescription])
                        {
                            return false;
                        }

                        break;
                    case BonusType.ReplaceBonus:
                        if (isFair && !Tutorial[TutorialType.ReplaceBonusAppear] && !Tutorial[TutorialType.ReplaceBonusDescription])
                        {
                            return false;
                        }

                        if (!isFair && number < settings.AvailableFrom && !Tutorial[TutorialType.ReplaceBonusAppear] && !Tutorial[TutorialType.ReplaceBonusDescription])
                        {
                            return false;
                        }

                        break;
                    case BonusType.DestroyRandomJewels:
                        if (isFair && !Tutorial[TutorialType.DestroyRandomJewelsBonusAppear] && !Tutorial[TutorialType.DestroyRandomJewelsBonusDescription])
                        {
                            return false;
                        }

                        if (!isFair && number < settings.AvailableFrom && !Tutorial[TutorialType.DestroyRandomJewelsBonusAppear] && !Tutorial[TutorialType.DestroyRandomJewelsBonusDescription])
                        {
                            return false;
                        }

                        break;
                    case BonusType.CandyBoomb:
                        if (isFair && !Tutorial[TutorialType.CandyBonusAppear] && !Tutorial[TutorialType.CandyBonusDescription])
                        {
                            return false;
                        }

                        if (!isFair && number < settings.AvailableFrom && !Tutorial[TutorialType.CandyBonusAppear] && !Tutorial[TutorialType.CandyBonusDescription])
                        {
                            return false;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException("bonus", bonus, null);
                }

                // Throws, rather than returning false, when no level has the AvailableFrom number,
                // so the level list and the bonus settings must agree.
                Level lvl = Levels.All.Find(l => l.Config.Number == settings.AvailableFrom);
                if (lvl == null)
                {
                    throw new Exception("In Profile  has no level with number " + settings.AvailableFrom);
                }

                return Bonuses[bonus].Avaliable || lvl.Status == LevelStatus.Cleard || lvl.Status == LevelStatus.Available;
            }

            throw new Exception("In Balance settings has no settings for " + bonus + " type");
        }

        /// <summary>
        /// Calls BonsesAccess with isFair true, which throws for bonus types with no level or
        /// settings. Flags are only set when access is currently refused. OneTypeKiller and
        /// PlusNFriendSteps have no tutorial flags, so only their availability flag is set.
        /// </summary>
        public void SetBonusesAvaliable(BonusType type)
        {
            // Passes the bonus's own AvailableFrom as the number, so for non-fair checks the level
            // threshold test cannot refuse by itself.
            if (!BonsesAccess(type, m_balance.Settings.General.BonusesSettings[type].AvailableFrom, true))
            {
                Bonuses[type].Avaliable = true;
                switch (type)
                {
                    case BonusType.HummerBonus:
                        Tutorial[TutorialType.HummerBonusAppear] = true;
                        Tutorial[TutorialType.HummerBonusDescription] = true;
                        break;
                    case BonusType.ReplaceBonus:
                        Tutorial[TutorialType.ReplaceBonusAppear] = true;
                        Tutorial[TutorialType.ReplaceBonusDescription] = true;
                        break;
                    case BonusType.DestroyRandomJewels:
                        Tutorial[TutorialType.DestroyRandomJewelsBonusAppear] = true;
                        Tutorial[TutorialType.DestroyRandomJewelsBonusDescription] = true;
                        break;
                    case BonusType.CandyBoomb:
                        Tutorial[TutorialType.CandyBonusAppear] = true;
                        Tutorial[TutorialType.CandyBonusDescription] = true;
                        break;
                    case BonusType.OneTypeKiller:
                    case BonusType.PlusNFriendSteps:
                        //no tutorial for it
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
            }
        }

        /// <summary>
        /// Marks both tutorial steps of a bonus as seen without touching its availability or count;
        /// unknown types throw.
        /// </summary>
        public void TurnOffTutorialForBonus(BonusType type)
        {
            switch (type)
            {
                case BonusType.HummerBonus:
                    Tutorial[TutorialType.HummerBonusAppear] = true;
                    Tutorial[TutorialType.HummerBonusDescription] = true;
                    break;
                case BonusType.ReplaceBonus:
                    Tutorial[TutorialType.ReplaceBonusAppear] = true;
                    Tutorial[TutorialType.ReplaceBonusDescription] = true;
                    break;
                case BonusType.DestroyRandomJewels:
                    Tutorial[TutorialType.DestroyRandomJewelsBonusAppear] = true;
                    Tutorial[TutorialType.DestroyRandomJewelsBonusDescription] = true;
                    break;
                case BonusType.CandyBoomb:
                    Tutorial[TutorialType.CandyBonusAppear] = true;
                    Tutorial[TutorialType.CandyBonusDescription] = true;
                    break;
                case BonusType.OneTypeKiller:
                    //no tutorial for it
                    break;
                case BonusType.PlusNFriendSteps:
                    //no tutorial for it
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        public bool BuyBonuses(UserData.Settings.ShopSettings.BonusShopItem bonus)
        {
            // Prices in the shop are in coins, unlike BuyItem which charges keys.
            Money cost = new Money(Currency.Coins);
            cost.Count = bonus.Cost;

            //if profile has coins to buy Pack
            if (Wallet.HasMoneyForPrice(cost))
            {
                // The count is raised before the coins are taken, and the event fires only after
                // both, so handlers see the updated wallet.
                Bonuses[bonus.Type].Count += bonus.Amount;
                //remove money
                Wallet.RemoveMoney(cost);
                //invoke events
                OnBuyBonus.SafeInvoke(bonus);

                return true;
            }

            return false;
        }

        public bool BuyBonusesHelpPack(UserData.Settings.ShopSettings.BonusesHelpPack bonus)
        {
            Money cost = new Money(Currency.Coins);
            cost.Count = bonus.Cost;
            //if profile has coins to buy Pack
            if (Wallet.HasMoneyForPrice(cost))
            {
                // Each bonus in the pack is added and announced in turn; the coins are removed
                // once for the whole pack after the loop.
                foreach (var item in bonus.HelpBonusesPack)
                {
                    Bonuses[item.Type].Count += item.Amount;
                    //invoke event
                    OnBuyBonus.SafeInvoke(item);
                }

                //remove money
                Wallet.RemoveMoney(cost);
                return true;
            }

            return false;
        }



        public void Initialize(Balance balance, bool loaded, IGameConnector connector)
        {
            m_connector = connector;
            if (connector != null)
            {
                connector.OnUpdate += Update;
            }

            // Starting coins, keys, life timer and bonus counts apply only to a profile that was
            // not loaded, so saved values are never overwritten.
            if (!loaded)
            {
                //first initialize
                Wallet.GetMoney(Currency.Coins).Count = balance.Settings.General.StartCoins;
                Wallet.GetMoney(Currency.Keys).Count = balance.Settings.General.StartKeys;
                Lives.ResetTimeToMin();

                foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
                {
                    BonusSettings settings = balance.Settings.General.BonusesSettings[type];
                    if (settings != null)
                    {
                        Bonuses[type].Count = settings.StartCount;
                    }
                }
            }

            // A deserialized profile can carry null for these parts, so they are created here
            // before the part initialization below uses them.
            if (PurchasesData == null)
            {
                PurchasesData = new PurchasesData();
            }

            if (RealGiftsData == null)
            {
                RealGiftsData = new RealGiftsData();
            }

            if (FairData == null)
            {
                FairData = new FairData();
            }

            if (RandomBoxData == null)
            {
                RandomBoxData = new RandomBoxData();
            }

            if (AchievementsData == null)
            {
                AchievementsData = new AchievementsData();
            }

            // Every part is initialized even on a loaded profile, because each part receives the
            // balance and the profile here.
            Visits.InternalInitialize(balance, this);
            Items.InternalInitialize(balance, this, loaded);
            Recipes.InternalInitialize(balance, this);
            Visitors.InternalInitialize(balance, this);
            Stars.InternalInitialize(balance, this);
            Wallet.InternalInitialize();
            Bonuses.InternalInitialize(this);
            Levels.InternalInitialize(balance, this);
            Levels.FairLevels.InternalInitialize(balance, this);
            Rewards.InternalInitialize(balance);
            Lives.InternalInitialize(balance, this);
            Friends.InternalInitialize(balance);
            AdViewsData.InternalInitialize();
            PurchasesData.InternalInitialize(balance);
            RealGiftsData.InternalInitialize(balance, this);
            FairData.InternalInitialize(balance, this);
            AchievementsData.InternalInitialize(balance);
            // Runs after Levels is initialized, since it compares visitors against the current
            // level.
            RemoveUselessVisitor();

            if (DateTime.Now > NextTimeRecipesLikesUpdate)
            {
                var rnd = new System.Random();
                // Random.Next excludes its upper bound, so the new delay is between 24 and 47
                // whole hours.
                NextTimeRecipesLikesUpdate = DateTime.Now + new TimeSpan(0, rnd.Next(24, 48), 0, 0);
            }

            foreach (Currency currency in Enum.GetValues(typeof(Currency)))
            {
                Wallet.GetMoney(currency);
            }

            // Stored before EndSession below, which passes this balance to Session.Finish.
            m_balance = balance;

            // A session still present at this point is closed as AppClose with no puzzle progress
            // and no help.
            if (Session != null)
            {
                EndSession(null, GameResult.AppClose, Puzzle.HelpType.None);
            }

            AchievementsData.SetProgress(AchievementType.DaysInGame, Visits.UniqDaysCount);
        }


        /// <summary>
        /// A null stream, or a stream that deserializes to null, yields a new profile, or null when
        /// createNewIfNot is false. The loaded flag tells Initialize whether to apply first-start
        /// defaults.
        /// </summary>
        public static Profile Load(System.IO.StreamReader stream, Balance balance, IGameConnector connector, bool createNewIfNot = true)
        {
            Profile profile = null;
            bool loaded = false;

            if (stream != null)
            {
                profile = Serializer.LoadFromStream<Profile>(stream);
                if (profile != null)
                {
                    loaded = true;
                }
            }

            if (profile == null)
            {
                if (createNewIfNot)
                {
                    profile = new Profile();
                }
                else
                {
                    return null;
                }
            }
            profile.Initialize(balance, loaded, connector);

            return profile;
        }

        /// <summary>
        /// Replaces any current session without finishing it.
        /// </summary>
        public void StartSession(Level level)
        {
            Session = new Session();
            Session.Start(this, level);
        }

        /// <summary>
        /// Finishes the session with the stored balance and then clears it; helpType is not used
        /// here.
        /// </summary>
        public void EndSession(Puzzle.Progress progress, GameResult finishType, Puzzle.HelpType helpType)
        {
            Session.Finish(this, m_balance, progress, finishType);
            Session = null;
        }

        public string ToJsonString()
        {
            return Serializer.Serialize(this, true);
        }


        private void Update(float delta)
        {
            Items.Update(delta);
            Lives.Update(delta);
        }

        /// <summary>
        /// Removes a visitor only when there is a current level, the visitor's level number is
        /// lower than the current one, not all levels are cleared, and the visitor's level is not
        /// Available. With no current level nothing is removed.
        /// </summary>
        private void RemoveUselessVisitor()
        {
            List<Visitor> visitorsToRemove = Visitors.All.Where(visitor => Levels.Current != null &&
                                                                           visitor.Level.Config.Number <
                                                                           Levels.Current.Config.Number && !Levels.AllCleared 
                                                                           && visitor.Level.Status != LevelStatus.Available).ToList();

            foreach (var visitor in visitorsToRemove)
            {
                Visitors.Remove(visitor);
            }
        }
    }

    /// <summary>
    /// A small serializable snapshot of a profile: current star, best score per level config id,
    /// and current level index.
    /// </summary>
    public class ProfilePreview
    {
        public int CurrentStar { get; private set; }

        /// <summary>
        /// Private but marked fsProperty so the scores are written to and read back from JSON.
        /// </summary>
        [fsProperty]
        private readonly Dictionary<int, int> m_levelsScores;

        public int CurrentIndex { get; private set; }

        public ProfilePreview(Profile source)
        {
            CurrentStar = source.Stars.CurrentStar;

            m_levelsScores = new Dictionary<int, int>();
            foreach (Level level in source.Levels.All)
            {
                m_levelsScores[level.ConfigId] = level.BestScore;
            }

            CurrentIndex = source.Levels.CurrentIndex;
        }

        public List<UserData.Settings.FriendLevelResult> Levels
        {
            // Builds a new list from the dictionary on each read, so changes to the returned list
            // do not reach the snapshot.
            get { return m_levelsScores.Select(a => new UserData.Settings.FriendLevelResult(a.Key, a.Value)).ToList(); }
        }

        public int GetScore(int levelId)
        {
            // Levels missing from the snapshot score 0.
            return m_levelsScores.ContainsKey(levelId) ? m_levelsScores[levelId] : 0;
        }
    }


    /// <summary>
    /// Tracks progress points toward the star thresholds in the balance settings and sets flags
    /// when a star or the last star is reached.
    /// </summary>
    public class Stars
    {
        public bool GetNewStar { get; set; }

        public int CurrentStar { get; set; }

        public int Progress { get; set; }

        public int TotalStarProgress { get; set; }

        public bool GetAllStar { get; set; }

        private Balance m_balance = null;

        public Stars()
        {
            GetNewStar = false;
            GetAllStar = false;
            CurrentStar = 0;
            Progress = 0;
            TotalStarProgress = 0;
        }


        /// <summary>
        /// Carries leftover points across several stars in one call. With thresholds 10 and 20 at
        /// star 0 and no progress, AddPoint(35) gives star 1, then star 2 with 5 points left, and
        /// sets GetAllStar. Once the last star is reached, further points only accumulate in
        /// Progress.
        /// </summary>
        public void AddPoint(int point)
        {
            Progress += point;

            while (CurrentStar < m_balance.Settings.Stars.Count && Progress >= m_balance.Settings.Stars[CurrentStar].PointToLevelUp)
            {
                Progress -= m_balance.Settings.Stars[CurrentStar].PointToLevelUp;
                if (CurrentStar < m_balance.Settings.Stars.Count)
                {
                    CurrentStar++;
                    GetNewStar = true;
                    if (CurrentStar == m_balance.Settings.Stars.Count)
                    {
                        GetAllStar = true;
                    }
                }
                else
                {
                    GetAllStar = true;
                    GetNewStar = true;
                }
            }
        }

        /// <summary>
        /// Drops one star, discards partial progress and clears both flags; the star never goes
        /// below 0.
        /// </summary>
        public void RemoveStar()
        {
            Progress = 0;
            CurrentStar--;
            GetNewStar = false;
            GetAllStar = false;
            if (CurrentStar < 0)
            {
                CurrentStar = 0;
            }
        }

        internal void InternalInitialize(Balance balance, Profile profile)
        {
            m_balance = balance;
        }
    }

    public class Tutorial
    {
        [fsProperty]
        private Dictionary<TutorialType, bool> m_tutorials = new Dictionary<TutorialType, bool>();

        [fsIgnore]
        public bool IsEnabled { get; set; }

        public int FriendChoiseLevel { get; set; }


        /// <summary>
        /// Reads true when a step is marked done or when tutorials are disabled, so callers treat
        /// disabled tutorials as already seen.
        /// </summary>
        public bool this[TutorialType type]
        {
            get
            {
                // IsEnabled is not serialized, so after a load it stays false, and every step
                // reads as done, until something sets it.
                return m_tutorials[type] || !IsEnabled;
            }
            set
            {
                m_tutorials[type] = value;
            }
        }

        public Tutorial()
        {
            Clear();
        }

        /// <summary>
        /// Resets every TutorialType to false. Each enum value gets a key, so the indexer getter
        /// does not miss on any defined type.
        /// </summary>
        public void Clear()
        {
            m_tutorials = new Dictionary<TutorialType, bool>();
            TutorialType[] tutorialTypes = (TutorialType[])Enum.GetValues(typeof(TutorialType));
            foreach (TutorialType type in tutorialTypes)
            {
                m_tutorials.Add(type, false);
            }
        }
    }

    /// <summary>
    /// A list of prizes received, each tagged with the device that gave it, with filters by device
    /// and by device and type.
    /// </summary>
    public class Wear
    {
        public enum Device
        {
            Randombox,
            Cashbox,
            Voice
        }

        public enum PrizeType
        {
            NapkinBonus,
            ReplaceBonus,
            HummerBonus,
            Life,
            Coins
        }

        public class Prize
        {
            public Device Device { get; set; }
            public PrizeType Type { get; set; }
            public int Count { get; set; }

            internal Prize(Device device, PrizeType type, int count)
            {
                Device = device;
                Type = type;
                Count = count;
            }
        }

        [fsProperty]
        private List<Prize> m_received;
        public List<Prize> Received { get { return m_received; } set { m_received = value; } }

        public Wear()
        {
            m_received = new List<Prize>();
        }

        public IEnumerable<Prize> this[Device device]
        {
            get { return m_received.Where(c => c.Device == device); }
        }

        public IEnumerable<Prize> this[Device device, PrizeType type]
        {
            get { return m_received.Where(c => c.Device == device && c.Type == type); }
        }

        /// <summary>
        /// Counts distinct prize types across all devices. For example, two HummerBonus prizes and
        /// one Coins prize give 2.
        /// </summary>
        public int ShortCount { get { return m_received.Select(t => t.Type).Distinct().Count(); } }

        public void AddPrize(Device device, PrizeType type, int count)
        {
            m_received.Add(new Prize(device, type, count));
        }
    }
}
