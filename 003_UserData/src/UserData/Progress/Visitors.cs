/*
 * Keeps the list of active visitors and picks the config each new visitor gets. InternalInitialize
 * must run first: it stores the profile and balance, builds the non-VIP config pool, rebinds
 * configs and status handlers on listed visitors, and revalidates PrevVisitor. SpawnVisitor
 * creates a visitor through NewVisitor, seats it, subscribes to its status changes and raises
 * OnVisitorSpawned. Remove takes a visitor out, remembers it as PrevVisitor and raises
 * OnVisitorRemoved. Status changes of listed visitors are relayed through OnVisitorStatusChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameData.Progress;
using UserData.Progress;
using UserData.Settings;

namespace UserData.Progress
{
    public class Visitors
    {
        private Profile profile;
        #region public events
        public event System.Action<Visitor> OnVisitorSpawned;
        public event System.Action<Visitor> OnVisitorRemoved;
        public event System.Action<Visitor, VisitorStatus> OnVisitorStatusChanged; 
        #endregion

        #region public properties
        public List<Visitor> All { get; set; }
        public Visitor this[int visitorId] { get { return All.Find(c => c.ConfigId == visitorId); } }
        public Visitor this[VisitorConfig config] { get { return this[config.Id]; } }
        public Visitor this[Level level] { get { return All.Find(c => c.Level == level); } }
        /// <summary>
        /// Reads c.Level.Config, so a visitor with a null Level met before a match throws.
        /// </summary>
        public Visitor this[LevelConfig config] { get { return All.Find(c => c.Level.Config == config); } }

        /// <summary>
        /// Lazily yields visitors whose status is any of those given; an empty argument list yields
        /// nothing.
        /// </summary>
        public IEnumerable<Visitor> this[params VisitorStatus[] visitorStatus]
        {
            get
            {
                return All.Where(c => visitorStatus.Contains(c.Status));
            }
        }        
        #endregion

        #region constructor
        public Visitors()
        {
            All = new List<Visitor>();       
            PrevVisitor = null;
        }
        #endregion

        #region properties
        public Visitor PrevVisitor { get; set; }
        #endregion

        #region public methods
        public Visitor SpawnVisitor(Level level, Table table, int place)
        {
            // No visitor is spawned for device recipes, and the caller gets null.
            if (profile.Recipes[level].Config.IsDeviceRecipe)
                return null;
            var newVisitor = NewVisitor(level);
            newVisitor.Table = table;
            newVisitor.TablePlace = place;
            // The constructor already set Spawned, so this raises no event; the handler is
            // attached only afterwards anyway.
            newVisitor.Status = VisitorStatus.Spawned;
            newVisitor.OnVisitorChangeStatus += OnVisitorStatusChangedHandler;
            ActionUtility.SafeInvoke(OnVisitorSpawned, newVisitor);
            return newVisitor;
        }

        public Visitor NewVisitor(Level level)
        {
            // Critic levels use the config named by VipId, and other levels take a balanced pick
            // from GetVisitor. Either way the visitor joins All before it is returned.
            var config = level.Config.IsCritic
                ? m_balance.GetConfig<VisitorConfig>(level.Config.VipId)
                : GetVisitor();

            var visitor = new Visitor(config.Id);
            visitor.Config = config;
            visitor.Level = level;
            All.Add(visitor);
            return visitor;
        }

        /// <summary>
        /// Counts how many current non-VIP visitors use each pool config, adds one for
        /// PrevVisitor's config, then picks at random among the least used. Example: pool A, B, C
        /// with A and B listed and PrevVisitor C gives 1, 1, 1, so any may come; with PrevVisitor A
        /// instead, counts 2, 1, 0 pick C. The pool must be non-empty, since Min throws on an empty
        /// sequence.
        /// </summary>
        private VisitorConfig GetVisitor()
        {
            var visitorsDict = new Dictionary<VisitorConfig, int>();

            foreach (var visitor in m_visitors)
            {
                visitorsDict[visitor] = 0;
            }

            foreach (var visitor in All.Where(c=>!c.Config.IsVip))
            {
                visitorsDict[visitor.Config]++;
            }

            if (PrevVisitor != null && visitorsDict.ContainsKey(PrevVisitor.Config))
            {
                visitorsDict[PrevVisitor.Config]++;
            }

            var minCount = visitorsDict.Min(a => a.Value);
            var minVisitors = visitorsDict.Where(a => a.Value == minCount).ToArray();

            // Ties are broken by the Random extension using the shared m_random.
            return minVisitors.Random(m_random).Key;
        }

        #endregion

        #region internal methods
        internal void InternalInitialize(Balance balance, Profile profile)
        {
            this.profile = profile;
            m_balance = balance;
            // The pool excludes VIP configs; critics get theirs by VipId instead.
            m_visitors = m_balance.GetConfigs<VisitorConfig>().ToList().Where(c => !c.IsVip).ToList();
            foreach (var visitor in All)
            {
                // Config is taken again from the balance by ConfigId because GetVisitor reads
                // Config.IsVip and uses it as a key.
                visitor.Config = m_balance.GetConfig<VisitorConfig>(visitor.ConfigId);
                visitor.OnVisitorChangeStatus += OnVisitorStatusChangedHandler;
            }

            // PrevVisitor is dropped if its config is no longer in the pool; otherwise its Config
            // is rebound to the pool's instance so GetVisitor finds it among its keys.
            if (PrevVisitor != null && m_visitors.Find(c => c.Id == PrevVisitor.ConfigId) == null)
            {
                PrevVisitor = null;
            }
            else if (PrevVisitor != null)
            {
                PrevVisitor.Config = m_visitors.Find(c => c.Id == PrevVisitor.ConfigId);
            }
        }
        #endregion

        #region private methods
        private void OnVisitorStatusChangedHandler(Visitor visitor, VisitorStatus old)
        {
            // Remove does not detach this handler, so a removed visitor that changes status ends
            // up here and throws.
            if (!All.Contains(visitor))
            {
                throw new System.Exception("Visitor changed status, but he is not found in Visitors list!");
            }

            ActionUtility.SafeInvoke(OnVisitorStatusChanged, visitor, old);
        }

        /// <summary>
        /// Removing an unlisted visitor throws. A removed visitor becomes PrevVisitor, which weighs
        /// against its config in the next GetVisitor pick.
        /// </summary>
        public void Remove(Visitor visitor)
        {
            if (!All.Contains(visitor))
            {
                throw new System.Exception("Trying remove nonexistent visitor!");
            }
            PrevVisitor = visitor;
            All.Remove(visitor);
            ActionUtility.SafeInvoke(OnVisitorRemoved, visitor);
        }
        #endregion

        #region private fields

        private Balance m_balance = null;
        private List<VisitorConfig> m_visitors = null;
        private System.Random m_random = new System.Random();
        #endregion
    }
}
