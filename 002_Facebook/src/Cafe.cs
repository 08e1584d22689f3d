/*
 * Runs the cafe scene: it keeps one renderer for each profile item and each spawned visitor in two
 * dictionaries, fills them in Start from bought and available items and spawned visitors, and then
 * follows profile events to add, update or destroy them. Item renderers come from PrepareRenderer,
 * which hands out pre-placed table renderers in order and instantiates every other item from its
 * bundle. Visitor renderers are seated at their table's TableRenderer, so a table must be prepared
 * before any visitor using it is shown. Around this, coroutines loop the helper character's idle
 * animations, fly level rewards to the HUD, offer a periodic video bubble over a visitor and
 * animate a newly bought item flying into place.
 */
using System;
using UnityEngine;
using UserData.Progress;
using GameData.Settings.Configs;
using System.Linq;
using System.Collections;
using UserData.Settings;
using System.Collections.Generic;
using UserData;
using Core.Utility;

/// <summary>
/// Registers itself as GameManager.Inst.Cafe in Awake, so other objects can reach it from their own
/// Start.
/// </summary>
public class Cafe : Bundle
{
	/// <summary>
	/// Sprite renderers of one table place; ApplySkin overwrites all six with the matching sprites
	/// from a skin bundle's PSettings.
	/// </summary>
	[Serializable]
	public class TablePlaceSettings
	{
		public SpriteRenderer m_table;
		public SpriteRenderer m_leftChair;
		public SpriteRenderer m_rightChair;
		public SpriteRenderer m_tableShadow;
		public SpriteRenderer m_leftChairShadow;
		public SpriteRenderer m_rightChairShadow;
	}

	/// <summary>
	/// Flight time in seconds used by PlaceItemAnimation; it also sets how long the shrink phase
	/// lasts.
	/// </summary>
	[SerializeField]
	private float m_timeToFly = 1f;

	[SerializeField]
	private Transform m_itemsContainer;
	[SerializeField]
	private List<ParticleSystem> m_xmasPart = new List<ParticleSystem>();

    /// <summary>
    /// Pre-placed table renderers given out in list order to Table items when they first get a
    /// renderer. m_tableInitCounter points at the next free one, so the list needs at least as many
    /// entries as tables that get prepared.
    /// </summary>
    [SerializeField]
    private List<TableRenderer> m_tables = new List<TableRenderer>();
	[SerializeField]
	private List<TablePlaceSettings> m_places = new List<TablePlaceSettings>();

    [SerializeField]
    private GameObject m_vistorSpawn;

    /// <summary>
    /// Delay passed to each visitor renderer's Initialize, raised by m_visitorSkeletonInitTDelta
    /// after every visitor. Visitors shown in Start get 0.05, 0.15, 0.25 s and so on; Start then
    /// resets it to 0, so later spawns get 0, 0.1, 0.2 s and so on.
    /// </summary>
    private float m_visitorSkeletonInitDelay = .05f;
    private float m_visitorSkeletonInitTDelta = .1f;

	private int m_tableInitCounter = 0;

	/// <summary>
	/// Оптимизированный СЛОВАРЬ. нужно ключи а не значения.
	/// </summary>
	private Dictionary<Item, ItemRenderer> m_items		= new Dictionary<Item, ItemRenderer>();

	/// <summary>
	/// Visitor to renderer map; RendererToVisitor has to search it by value.
	/// </summary>
	private Dictionary<Visitor, VisitorRenderer> m_visitors = new Dictionary<Visitor, VisitorRenderer>();

    [SerializeField]
    private SkeletonAnimation m_annaAnimation;
    [SerializeField]
    private Item2D m_annaCollider;
	[SerializeField]
	private SpriteRenderer m_background;
	[SerializeField]
	private SpriteRenderer m_desk;

    /// <summary>
    /// Latest coroutine of the helper's animation loop; PlayAnimation stops it before scheduling
    /// the next idle, so clicks do not pile up extra idle timers.
    /// </summary>
    private Coroutine m_coroutine;
    private Coroutine m_videoBubleCorotine;
	/// <summary>
	/// Only one GettingReward runs at a time; CheckReward stops the running one before starting
	/// another.
	/// </summary>
	private Coroutine m_rewardCorotine = null;

	public event Action<VisitorRenderer> OnVisitorSpawned;

	/// <summary>
	/// Gates the hello animation on resume; Start switches it on once the scene is set up.
	/// </summary>
	public bool EnableHello
	{
		get; set;
	}

    private void Awake()
    {
        var canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.worldCamera = Camera.main;
        }

        GameManager.Inst.Cafe = this;
    }
    
    /// <summary>
    /// Bought items are prepared synchronously here, so tables already have renderers when spawned
    /// visitors are shown below. ShowVisitor looks up m_items[visitor.Table] and would throw
    /// otherwise. Available items are prepared inactive once their bundle has loaded.
    /// </summary>
    private void Start()
    {
		GoogleAnalyticsV3.getInstance().LogScreen("Cafe Molli");

		foreach (var item in ProfileWrapper.Inst.Items[ ItemStatus.Bought ])
        {
            PrepareRendererByStatus(item);
        }

        foreach (var item in ProfileWrapper.Inst.Items[ItemStatus.Available])
        {
            PrepareRendererByStatus(item);
        }

        // Simulating each system for a little longer than its duration before Play makes the
        // particles appear already running instead of starting empty.
        m_xmasPart.ForEach(c => { c.Simulate(c.duration + 1); });
        m_xmasPart.ForEach(c => c.Play());

        // Subscribes to events.
        ProfileWrapper.Inst.Items.OnItemStatusChanged += OnItemStatusChangedHandler;
        ProfileWrapper.Inst.Visitors.OnVisitorSpawned += OnVisitorSpawnedHandler;
        m_annaCollider.OnDown += OnClickAnnaCollider;

        // Show visitors.
        var currentLevelVisitors = ProfileWrapper.Inst.Visitors[VisitorStatus.Spawned].ToList();
		// Set after the first level-2 visitor has been moved to the middle place, so that at most
		// one such visitor is moved per Start.
		var criticIsNotPlaced = false;
        currentLevelVisitors.ForEach(visitor =>
            {
                if (visitor.Table == null)
                {
                    // A visitor without a table can't be placed in the cafe.
                    ProfileWrapper.Inst.Visitors.Remove(visitor);
                }
                else
                {
					// When the current level index is not 2, the first visitor of level number 2
					// is moved to the middle place before being shown.
					if (ProfileWrapper.Inst.Levels.CurrentIndex != 2 && visitor.Level.Config.Number == 2 && !criticIsNotPlaced)
					{
						ProfileWrapper.Inst.Levels.ForcePlaceVisitorToMiddlePlace(visitor);
						criticIsNotPlaced = true;
					}
                    ShowVisitor(visitor);
                }
            });

        // The Start batch is staggered; visitors spawned later begin again from zero delay.
        m_visitorSkeletonInitDelay = 0;


        // PlayAnimation waits until this initialisation reports Inited before switching
        // animations.
        m_annaAnimation.Init();

        GameManager.Inst.FirstLaunch = false;

		// With no config, this restores the saved skin, if one is stored.
		this.ApplySkin();

		EnableHello = true;

		m_videoBubleCorotine = StartCoroutine(VisitorVideoCoroutine());
	}

    /// <summary>
    /// Responds only while the current animation name contains "idle", which matches both idle and
    /// idle2, so clicks during helper_active or hello are ignored.
    /// </summary>
    private void OnClickAnnaCollider(Item2D item)
    {
        if(m_annaAnimation.AnimationName.Contains("idle"))
        {
			StartCoroutine(PlayAnimation("helper_active"));

            MusicManager.Inst.PlayOneShot(CafeSoundType.MollyClickVoice, CafeSoundType.MollyClickVoice1,CafeSoundType.MollyClickVoice2,CafeSoundType.MollyClickVoice3);
        }
        
    }

    /// <summary>
    /// Unsubscribes from the long-lived profile wrappers, so their events no longer call into this
    /// destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        StopCoroutine("SpawnVisitors");

        ProfileWrapper.Inst.Items.OnItemStatusChanged -= OnItemStatusChangedHandler;
        ProfileWrapper.Inst.Visitors.OnVisitorSpawned -= OnVisitorSpawnedHandler;
        m_annaCollider.OnDown -= OnClickAnnaCollider;
    }
    
	private void OnItemStatusChangedHandler(Item item, ItemStatus old)
    {
        // An item leaving Available is prepared hidden, so PlaceItemAnimation can reveal it.
        PrepareRendererByStatus(item, old == ItemStatus.Available);
    }

    private void OnVisitorSpawnedHandler(Visitor visitor)
    {
        ShowVisitor(visitor);
    }

    /// <summary>
    /// Routes by current status. Available: the renderer is made inactive after the bundle load
    /// finishes, so PreviewItem can find it later. Bought: active and opaque, and hidden when
    /// isNew. Obsolete: destroyed. Any other status is ignored.
    /// </summary>
    private void PrepareRendererByStatus(Item item, bool isNew = false)
    {
        switch (item.Status)
        {
            case ItemStatus.Available:
                // The loaded bundle is not used in the callback; the renderer is prepared only
                // after loading completes.
                DataManager.GetBundleByGuidAsync<Bundle>(item.Config.Guid, 
                    bundle => 
                    { 
                        PrepareRenderer(item, false); 
                    });
                break;
            case ItemStatus.Bought:
                PrepareRenderer(item, true, 1.0f, isNew);
                break;
            case ItemStatus.Obsolete:
                // remove state
                RemoveDevice(item);
                break;
        }
    }

	/// <summary>
	/// A non-null config applies that skin and saves its guid in the profile. A null config
	/// reapplies the saved guid. An empty saved guid leaves the scene's own sprites in place.
	/// </summary>
	public void ApplySkin( SkinConfig config = null )
	{
		if (config != null)
		{
			var bundle = DataManager.GetBundleByGuid<SkinBundle>(config.Guid);
			
			m_background.sprite = bundle.Icon;
			m_desk.sprite = bundle.DeskIcon;
			foreach (var place in m_places)
			{
				place.m_leftChair.sprite = bundle.PSettings.m_leftChair;
				place.m_rightChair.sprite = bundle.PSettings.m_rightChair;
				place.m_table.sprite = bundle.PSettings.m_table;
				place.m_leftChairShadow.sprite = bundle.PSettings.m_leftChairShadow;
				place.m_rightChairShadow.sprite = bundle.PSettings.m_rightChairShadow;
				place.m_tableShadow.sprite = bundle.PSettings.m_tableShadow;
			}
			
			// The profile is only saved when a skin is chosen explicitly.
			ProfileWrapper.Inst.CafeSkin = config.Guid;
			ProfileWrapper.Save ();
		}
		else if (ProfileWrapper.Inst.CafeSkin != string.Empty)
		{
			var bundle = DataManager.GetBundleByGuid<SkinBundle>( ProfileWrapper.Inst.CafeSkin );
			
			
			m_background.sprite = bundle.Icon;
			m_desk.sprite = bundle.DeskIcon;
			foreach (var place in m_places)
			{
				place.m_leftChair.sprite = bundle.PSettings.m_leftChair;
				place.m_rightChair.sprite = bundle.PSettings.m_rightChair;
				place.m_table.sprite = bundle.PSettings.m_table;
				place.m_leftChairShadow.sprite = bundle.PSettings.m_leftChairShadow;
				place.m_rightChairShadow.sprite = bundle.PSettings.m_rightChairShadow;
				place.m_tableShadow.sprite = bundle.PSettings.m_tableShadow;
			}
		}
	}

	/// <summary>
	/// With a visitor and an unpaid reward, it starts the animated GettingReward. Otherwise it
	/// marks every reward flag paid without animation and refreshes the level progress. Any
	/// exception is logged and swallowed.
	/// </summary>
	public void CheckReward(VisitorRenderer visitor = null)
	{
		try{
			var profile = ProfileWrapper.Inst;
			var balance = BalanceWrapper.Inst;
			
			var level = profile.Levels[profile.Levels.PrevLevelId];
			
			var score = profile.Levels.PrevLevelAchievedScore;
			if (!profile.Levels.PrevLevelRewardWasPayed && visitor != null) 
			{
				if( m_rewardCorotine != null ) StopCoroutine( m_rewardCorotine );
				m_rewardCorotine = StartCoroutine( GettingReward( visitor ) );
			}
			else
			{
				if(!profile.Levels.PrevLevelRewardWasPayed) 
				{
					ProfileWrapper.Inst.Levels.PrevLevelRewardWasPayed = true;
					ProfileWrapper.Inst.Levels.PrevLevelCoinsRewardWasPayed = true;
					ProfileWrapper.Inst.Levels.PrevLevelKeysRewardWasPayed = true;
					ProfileWrapper.Inst.Levels.PrevLevelStarsRewardWasPayed = true;
					ProfileWrapper.Inst.Levels.PrevLevelRewardWasPayed = true;
				}

				SingleBehaviour<Interface>.Inst.CafeHud.DisplayLevelProgress();
			}


		}catch(Exception e)
		{
			Debug.LogError("error:> " + GetType() + " " + e.Message);
		}
	}

	/// <summary>
	/// Decides which rewards to fly to the HUD. i counts them, and counter gives each one its slot.
	/// Example: a critic level played for the first time, all three stars newly reached, and coins,
	/// keys and stars all unpaid give i = 3. The coins get slot 0, the keys slot 1 and the stars
	/// slot 2, each with a total of 3, and the stars carry 3 × PointsPerStar.
	/// </summary>
	private IEnumerator GettingReward( VisitorRenderer visitor )
	{
		var profile = ProfileWrapper.Inst;
		var balance = BalanceWrapper.Inst;
		
		var level = profile.Levels[profile.Levels.PrevLevelId];
		
		var score = profile.Levels.PrevLevelAchievedScore;

		var counter = 0;
		var coroutines = new List<Coroutine>();
		int point = 0;
		int i = 0;
		bool sendSweetypie = false;
		bool sendStars = false;
		bool sendTokens = false;

		if (profile.Levels.PrevLevelFirstTimePlayed && level.Config.IsCritic && !profile.Levels.PrevLevelCoinsRewardWasPayed)
		{
			sendSweetypie = true;
			i++;
		}
		
		// Each star counts only if the score reaches its threshold and the level has not earned it
		// yet. For example, a score between SecondStar and ThirdStar with the first star already
		// held adds one PointsPerStar.
		if (score >= level.Config.FirstStar && !level.FirstStar)
		{
			point += balance.Settings.General.Board.PointsPerStar;
		}
		if (score >= level.Config.SecondStar && !level.SecondStar)
		{
			point += balance.Settings.General.Board.PointsPerStar;
		}
		// Keys are sent only together with a newly reached third star.
		if (score >= level.Config.ThirdStar && !level.ThirdStar)
		{
			point += balance.Settings.General.Board.PointsPerStar;

			if(!profile.Levels.PrevLevelKeysRewardWasPayed)
			{
				sendTokens = true;
				i++;
			}
		}
		
		if (point != 0 && !profile.Levels.PrevLevelStarsRewardWasPayed)
		{
			sendStars = true;
			i++;
		}



		if (sendSweetypie)
		{
			coroutines.Add(StartCoroutine(SingleBehaviour<Interface>.Inst.CafeHud.FlyAwayCoins(level.Config.CoinsForCrictic, visitor, counter++, i)));
		}

		if(sendTokens)
		{
			coroutines.Add(StartCoroutine(SingleBehaviour<Interface>.Inst.CafeHud.FlyAwayKeys( 1, visitor, counter++, i)));
		}
		
		if (sendStars)
		{
			coroutines.Add(StartCoroutine(SingleBehaviour<Interface>.Inst.CafeHud.FlyAwayStars( point, visitor, counter++, i)));
		}

        // Once all levels are cleared there is no level-up popup, only a progress refresh. A VIP
        // visitor triggers the critic variant.
        if (!ProfileWrapper.Inst.Levels.AllCleared)
        {
		    coroutines.Add(RendererToVisitor(visitor).Config.IsVip ? StartCoroutine(SingleBehaviour<Interface>.Inst.CafeHud.CriticLevelUp()) : StartCoroutine(SingleBehaviour<Interface>.Inst.CafeHud.LevelUp()));        
		}
        else
        {
            SingleBehaviour<Interface>.Inst.CafeHud.DisplayLevelProgress();
        }

		// All reward coroutines already run in parallel; yielding each one in turn waits until the
		// slowest has finished.
		foreach (var coroutine in coroutines)
		{
			yield return coroutine;
		}

		// The overall paid flag becomes true only if the coins, keys and stars flags are all true
		// after the animations; this method itself sets none of the three.
		if (profile.Levels.PrevLevelCoinsRewardWasPayed && 
		    profile.Levels.PrevLevelKeysRewardWasPayed && 
		    profile.Levels.PrevLevelStarsRewardWasPayed) 
		{
			ProfileWrapper.Inst.Levels.PrevLevelRewardWasPayed = true;
		}

		SingleBehaviour<Interface>.Inst.CafeHud.DisplayLevelProgress();
	}

    /// <summary>
    /// Requires a loaded renderer and Available status. A PrevLevelId other than -1 names the
    /// previous level of this item, whose renderer is deactivated so the preview replaces it. The
    /// preview is shown active at 0.5 transparency. RemovePreview undoes both.
    /// </summary>
    public ItemRenderer PreviewItem(Item device)
    {
        if (!m_items.ContainsKey(device))
            throw new Exception("Can't preview Item '" + device.Config.Name + "' becouse he doesn't loaded");

        if (device.Status != ItemStatus.Available)
            throw new Exception("Can't preview Item '" + device.Config.Name + "' becouse he doesn't available");

        if (device.Config.PrevLevelId != -1)
        {
            var prev = ProfileWrapper.Inst.Items[device.Config.PrevLevelId];
            PrepareRenderer(prev, false);
        }

        PrepareRenderer(device, true, 0.5f);

        return m_items[device];
    }

    /// <summary>
    /// Restores both the item and its previous level to whatever their status prescribes.
    /// </summary>
    public void RemovePreview(Item item)
    {
        if (item.Status != ItemStatus.Available)
            throw new Exception("Can't preview Item '" + item.Config.Name + "' becouse he doesn't available");

        if (item.Config.PrevLevelId != -1)
        {
            var prev = ProfileWrapper.Inst.Items[item.Config.PrevLevelId];
            PrepareRendererByStatus(prev);
        }

        PrepareRendererByStatus(item);
    }

    public ItemRenderer GetRenderer(Item item)
    {
        if (!m_items.ContainsKey(item))
            throw new Exception("Renderer for Item '" + item.Config.Name + "' doesn't loaded");

        return m_items[item];
    }

    public VisitorRenderer GetRenderer(Visitor item)
    {
        if (!m_visitors.ContainsKey(item))
            throw new Exception("Renderer for Visitor '" + item.Config.Name + "' doesn't loaded");

        return m_visitors[item];
    }

    /// <summary>
    /// Only drops the dictionary entry; the renderer's GameObject is left alone.
    /// </summary>
    public void RemoveVisitorRenderer(VisitorRenderer renderer)
    {
        if (m_visitors.ContainsKey(renderer.Visitor))
        {
            m_visitors.Remove(renderer.Visitor);
        }
    }

    public bool IsRendererLoaded(Visitor visitor)
    {
        return m_visitors.ContainsKey(visitor);
    }

    /// <summary>
    /// A linear search by value that throws for an unknown renderer.
    /// </summary>
    public Visitor RendererToVisitor(VisitorRenderer visitorRenderer)
    {
        if (m_visitors.ContainsValue(visitorRenderer))
        {
            return m_visitors.FirstOrDefault(x => x.Value == visitorRenderer).Key;
        }
        else
        {
            throw new Exception("Visitor Renderer doesn't exist!");
        }
    }

    /// <summary>
    /// Returns null instead of throwing, unlike GetRenderer(Visitor); VisitorVideoCoroutine polls
    /// on this null.
    /// </summary>
    public VisitorRenderer VisitorToRenderer(Visitor visitor)
    {
        if (m_visitors.ContainsKey(visitor))
        {
            return m_visitors[visitor];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Reuses an existing renderer or creates one and calls Init once. It then applies the
    /// visibility, active state and transparency on every call.
    /// </summary>
    private void PrepareRenderer(Item item, bool activate, float transparent = 1.0f, bool newItem = false)
    {
        ItemRenderer renderer = null;

        if (m_items.ContainsKey(item))
        {
            renderer = m_items[item];
        }
        else
        {
            if (item is Table)
            {
                renderer = m_tables[m_tableInitCounter];
                m_tableInitCounter++;
            }
            else
            {
                renderer = UnityEngine.Object.Instantiate(DataManager.GetBundleByGuid<ItemBundle>(item.Config.Guid).MainAsset) as ItemRenderer;

                // SetParent keeps the world transform, so the prefab's local position is saved
                // first and restored after, placing the item at its authored spot inside
                // m_itemsContainer.
                var transform = renderer.Transform;
                var oldLocalPosition = transform.localPosition;
                transform.SetParent(m_itemsContainer);
                transform.localScale = transform.lossyScale;
                transform.localPosition = oldLocalPosition;
            }

            m_items.Add(item, renderer);
            renderer.Init(item);
        }

        // A newly bought item starts hidden, including a money machine's canvas, until
        // PlaceItemAnimation reveals it.
        renderer.ChangeVisible(!newItem);
        if (renderer is MoneyMachineRenderer)
        {
            (renderer as MoneyMachineRenderer).ChangeVisibleCanvas(!newItem);
        }

        renderer.gameObject.SetActive(activate);
        renderer.SetTransparent(transparent);
    }

    private void RemoveDevice(Item item)
    {
        // The dictionary indexer throws KeyNotFoundException for an item that never got a
        // renderer.
        var renderer = m_items[item];
        m_items.Remove(item);
        Destroy(renderer.gameObject);
    }

    /// <summary>
    /// Instantiates the visitor's cafe prefab under the spawn object and seats it at its table's
    /// renderer. Dictionary.Add throws if this visitor is already shown.
    /// </summary>
    private void ShowVisitor(Visitor visitor)
    {   
        var visitorBundle = DataManager.GetBundleByGuid<VisitorBundle>(visitor.Config.Guid);

        var rendererTemplate = visitorBundle.Cafe;
        var renderer = Instantiate(rendererTemplate.MainAsset);

        renderer.Transform.SetParent(m_vistorSpawn.transform);
        renderer.Transform.localScale = Vector3.one;

		// Throws KeyNotFoundException if the table was never prepared, and the check below throws
		// if its renderer is not a TableRenderer.
		var item = m_items[visitor.Table];
		TableRenderer table = item as TableRenderer;
        if (table == null)
            throw new Exception("Renderer for " + visitor.Table + " is not TableRenderer.");

		renderer.Initialize(visitor, table, m_visitorSkeletonInitDelay);
        m_visitorSkeletonInitDelay += m_visitorSkeletonInitTDelta;

        m_visitors.Add(visitor, renderer);

        // Raised only after the renderer is registered, so handlers can already look it up with
        // GetRenderer.
        ActionUtility.SafeInvoke(OnVisitorSpawned, renderer);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Plays hello on resume, but only after the StartCafe tutorial flag is set.
        if (!pauseStatus && EnableHello && ProfileWrapper.Inst.Tutorial[TutorialType.StartCafe])
        {
			StartCoroutine(PlayAnimation("hello"));
            MusicManager.Inst.PlayOneShot(CafeSoundType.HelloVoice, CafeSoundType.HelloVoice1);
        }
    }

    /// <summary>
    /// Waits one frame and for initialisation, switches the animation and restarts it. It then
    /// schedules the next idle 0.1 s before this animation ends. For example, a 2.0 s helper_active
    /// is followed by an idle at 1.9 s.
    /// </summary>
    private IEnumerator PlayAnimation(string animName)
    {
        yield return null;
        while (!m_annaAnimation.Inited)
            yield return null;

        m_annaAnimation.AnimationName = animName;
        m_annaAnimation.Reset();

        yield return null;
        if (m_annaAnimation.AnimationName == "idle")
            m_annaAnimation.Reset();

        if (m_coroutine == null)
        {
            m_coroutine = StartCoroutine(PlayIdleAnimation(
                m_annaAnimation.Skeleton.Data.Animations.Find(a => a.Name == animName).Duration - 0.1f));
        }
        else
        {
            StopCoroutine(m_coroutine);
            m_coroutine = StartCoroutine(PlayIdleAnimation(
                m_annaAnimation.Skeleton.Data.Animations.Find(a => a.Name == animName).Duration - 0.1f));
        }
    }

    /// <summary>
    /// After a non-idle animation, Random.Range(0, 10) yields 0 to 9, so values 6 to 9 pick "idle"
    /// (40%) and the rest pick "idle2" (60%). After an idle, the two idles alternate. Each idle
    /// schedules the next one through PlayAnimation, so the loop never ends on its own.
    /// </summary>
    private IEnumerator PlayIdleAnimation(float delay = 0)
    {
        var name = string.Empty;
        yield return new WaitForSeconds(delay);
        if (m_annaAnimation.AnimationName != "idle" && m_annaAnimation.AnimationName != "idle2")
        {
            name = UnityEngine.Random.Range(0, 10) > 5 ? "idle" : "idle2";
        }
        else
        {
            name = m_annaAnimation.AnimationName == "idle" ? "idle2" : "idle";
        }

        m_coroutine = StartCoroutine(PlayAnimation(name));
    }

    /// <summary>
    /// Every 5 s it checks the time since the last visitor video. Once the interval has passed, a
    /// video is available and today's views are under the limit, it picks a random visitor not
    /// currently in the cake device's list and shows the bubble over it. Before that, it sleeps for
    /// the remaining time. For example, a 10-minute interval with 7 minutes passed sleeps 3
    /// minutes.
    /// </summary>
    private IEnumerator VisitorVideoCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(5);

            var delta = DateTime.Now - ProfileWrapper.Inst.AdViewsData.LastVisitorVideoTime;
            if (delta > BalanceWrapper.Inst.Settings.General.VisitorVideoInterval)
            {
                if (AdWrapper.HasVideo() && ProfileWrapper.Inst.AdViewsData.ViewsToday() < BalanceWrapper.Inst.Settings.General.VideoAdsPerDay)
                {
                    var cakeDevice = ProfileWrapper.Inst.Items.All.FirstOrDefault(a => a is CakeDevice);
                    var candidates = new List<Visitor>();

                    for (int i = 1; i < ProfileWrapper.Inst.Visitors.All.Count; i++)
                    {
                        var visitor = ProfileWrapper.Inst.Visitors.All[i];
                        if (!(cakeDevice as CakeDevice).CurrentCakeVisitors.Contains(visitor))
                            candidates.Add(visitor);
                    }
                    
                    if (candidates.Count > 0)
                    {
                        var selected = candidates.Random(new System.Random());
                        // Polls every 5 s until the chosen visitor has a renderer that reports
                        // Placed.
                        while (VisitorToRenderer(selected) == null || !VisitorToRenderer(selected).Placed)
                        {
                            yield return new WaitForSeconds(5);
                        }
                        SingleBehaviour<Interface>.Inst.CafeHud.ShowVideoBubble(VisitorToRenderer(selected));
                    }
                }
            }
            else
            {
                yield return new WaitForSeconds((float)(BalanceWrapper.Inst.Settings.General.VisitorVideoInterval - delta).TotalSeconds);
            }
            
            yield return null;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException if the item has no renderer.
    /// </summary>
    public void SetClicable(bool isClicable, Item item)
    {
        m_items[item].SetClicable(isClicable);
    }

    /// <summary>
    /// Flies a bought item's renderer from the icon's world position to its place, with input
    /// disabled meanwhile. PlayGetHuge reports its own duration through timer, which is waited out
    /// before the flight starts.
    /// </summary>
    public IEnumerator PlaceItemAnimation(Item item, Vector3 icon)
    {
        var itemRenderer = m_items[item];
        itemRenderer.SetClicable(false);
        MainManager.Inst.DisabeleEventSystem();
        if (itemRenderer is MoneyMachineRenderer)
        {
            (itemRenderer as MoneyMachineRenderer).ChangeVisibleCanvas(false);
        }
        itemRenderer.ChangeVisible(true, 50);
        Vector3 endPos = m_items[item].Transform.position;
        Vector3 startPos = icon;
        // Arc direction up and to the left, with a random length from 200 to 449 units.
        Vector3 offset = new Vector3(-1, 0.6f, 0) * UnityEngine.Random.Range(200, 450);
        float distToTarget = Vector3.Distance(startPos, endPos);
        var timeToMove = m_timeToFly;
        
        float timer = 0;
        itemRenderer.Transform.position = startPos;
        itemRenderer.PlayGetHuge(out timer);
        yield return new WaitForSeconds(timer);
        if (itemRenderer is MoneyMachineRenderer)
        {
            (itemRenderer as MoneyMachineRenderer).ChangeVisibleCanvas(false);
        }
        timer = 0;
        if (itemRenderer is MoneyMachineRenderer)
        {
            (itemRenderer as MoneyMachineRenderer).ChangeVisibleCanvas(false);
        }
        // Runs until the item is within 5 units of its place and its scale is no longer above 1.
        // Lerp clamps at 1 and the arc term falls to 0 at timeToMove, so the position always ends
        // exactly on endPos.
        while (distToTarget > 5 || itemRenderer.Transform.localScale.x > 1)
        {
            yield return null;
            timer += Time.deltaTime;

            if (timer > 0.2f * timeToMove)
            {
                if (itemRenderer.Transform.localScale.x > 1)
                {
                    // With timeToMove = 1 the scale is 2.2 at timer 0.2 and reaches 1.0 at 0.7,
                    // which ends the shrinking.
                    itemRenderer.Transform.localScale = (2.2f - 1.2f * (((timer - 0.2f) / (timeToMove / 2)))) * Vector3.one;
                }
            }
            if (distToTarget > 5)
            {
                float perc = timer / timeToMove;
                itemRenderer.Transform.position = Vector3.Lerp(startPos, endPos, perc);
                // The sine arc offset is 0 at the start and the end and at its largest halfway
                // through the flight; the tilt below follows the same curve, up to 10 degrees.
                itemRenderer.Transform.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI);
                Quaternion q = new Quaternion();
                q.eulerAngles = new Vector3(0, 10, -10) * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI);

                itemRenderer.Transform.rotation = q;
                distToTarget = Vector3.Distance(itemRenderer.Transform.position, endPos);
            }

        }
        // Resets scale and rotation, restores the sort order, makes the item clickable again and
        // re-enables input before any tutorial is shown.
        itemRenderer.Transform.localScale = Vector3.one;
        Quaternion q1 = new Quaternion();
        q1.eulerAngles = Vector3.zero;
        itemRenderer.Transform.localRotation = q1;
        itemRenderer.SetOriginalOrder();
        itemRenderer.SetClicable(true);
        MainManager.Inst.EnableEventSystem();
        if (itemRenderer is MoneyMachineRenderer)
        {
            (itemRenderer as MoneyMachineRenderer).ChangeVisibleCanvas(true);
            (itemRenderer as MoneyMachineRenderer).ShowTutorial();
        } 
        else if (itemRenderer is RandomBoxDeviceRenderer)
        {
            (itemRenderer as RandomBoxDeviceRenderer).ShowTutorial();
        } 
        // Waits until no interface window or popup is shown before the final toggle of the event
        // system.
        while (SingleBehaviour<Interface>.Inst.IsAnyShown || PopupManager.Inst.IsShowingPopup)
        {
            yield return null;
        }
        MainManager.Inst.DisabeleEventSystem();
        MainManager.Inst.EnableEventSystem();
    }
}
