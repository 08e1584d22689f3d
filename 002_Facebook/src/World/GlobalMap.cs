/*
 * Runs the world-map screen. On Start it takes the shared GlobalStatus, turns each "CAFE..." child
 * of GLOBAL_MAP into a SceneSubjContainer and shows each café as locked or unlocked, with its
 * stars. Pressing an unlocked café saves and asks MainManager to load it, while pressing a locked
 * one opens the unlock window, where OpenCafe charges diamonds. GlobalStatus stores the cities and
 * cafés in one file and writes defaults when loading fails, and each City starts with its first
 * café open. Each Cafe holds its devices (cash box, bonuses, games, exchange, critic requests),
 * and Cafe.Update advances them by an elapsed time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

namespace World
{
/// <summary>
/// Unity calls Start before the first Update, so CafeGroups exists by the time CheckOrientation's
/// handlers index it.
/// </summary>
public class GlobalMap : MonoBehaviour
{
    [SerializeField]
	UnlockWindow m_unlockWindow;
	[SerializeField]
	Sprite m_emptyStar;
	[SerializeField]
	Sprite m_fullStar;
    #region  global variable
	/// <summary>
	/// Set once in Start, and every other method reads state through it.
	/// </summary>
	GlobalStatus Global { get; set; }
	/// <summary>
	/// Keyed by scene child name, such as "CAFE_3". These are the same keys as City.Cafes, which
	/// lets ButtonPress, OpenCafe and SetStars use one key for both the data and the visuals.
	/// </summary>
	Dictionary<string, SceneSubjContainer> CafeGroups { get; set; }
    #endregion

    /// <summary>
    /// Order matters here: Global must be set before SetGroups and SetStars read it, and SetStars
    /// indexes the CafeGroups that SetGroups builds.
    /// </summary>
    void Start()
    {
		Global = GlobalStatus.I;
		City City = Global.GetCurrentCity;
		SetGroups();
		GoogleAnalyticsV3.getInstance().LogScreen("Global City");
        SetStars();
        MusicManager.Inst.PreloadCafe();
        MusicManager.Inst.NormalVolume();
        MusicManager.Inst.SetCafeMusic();
	}

	/// <summary>
	/// Only children whose names start with "CAFE" become groups. Two children with the same name
	/// would make Dictionary.Add throw.
	/// </summary>
	void SetGroups()
	{
		Dictionary<string, Cafe> cafes = Global.GetCurrentCity.Cafes;
		CafeGroups = new Dictionary<string, SceneSubjContainer>();
		Transform cafe_root = transform.FindChild("GLOBAL_MAP");
		for (int i = 0; i < cafe_root.childCount; ++i)
		{
			Transform child = cafe_root.GetChild(i);
			if (!child.name.StartsWith("CAFE"))
			{
				continue;
			}
		    // A fresh local on each pass, so each button's lambda captures its own key and not the
		    // loop's last value.
		    string cafe_key = child.name;
			CafeGroups.Add(cafe_key, new SceneSubjContainer(child));
			// The listener is added before the city check, so every CAFE child gets a handler,
			// even one without café data.
			CafeGroups[child.name].Btn.GetComponent<Button>().onClick.AddListener(() => { ButtonPress(cafe_key); });
			if (!cafes.ContainsKey(cafe_key))
			{
				continue;
			}
			Cafe c = cafes[cafe_key];
			// A café opened for a time shows locked again once its time is up.
			c.InnerCheck();
			// A locked café gets a grey shadow and a locker. An unlocked one gets a white shadow
			// and its stars redrawn from the saved count.
			if (c.Locked)
			{
				CafeGroups[child.name].SetActive(false);
			}
			else
			{
			    CafeGroups[child.name].SetActive(true);
				CafeGroups[child.name].SetStars(c.Stars, m_emptyStar, m_fullStar);
			}
		}
		SetShop();
		SetUnlock();

	    // The diamond label is found by an absolute scene path and cached for ChangeDiamonds to
	    // refresh later.
	    DiamondsLbl = GameObject.Find("Canvas (1)/HUD/back_progress/LBL").GetComponent<Text>();
	    DiamondsLbl.text = ProfileWrapper.Inst.Wallet[UserData.Settings.Currency.Dimonds].ToString();

		Transform camera = transform.FindChild("Main Camera");
		// The map needs a child named CAFE_1, or this indexer throws KeyNotFoundException.
		camera.GetComponent<AutomaticDrag>().ActivateDrag(camera, camera, CafeGroups["CAFE_1"].Btn);
	}

	ScreenOrientation curOrientation;
	/// <summary>
	/// Repeated values are ignored, so ActivateDrag runs again only when the computed orientation
	/// actually changes. curOrientation starts at the enum default, so the first Update call reruns
	/// the handler whenever that default differs from the computed value.
	/// </summary>
	ScreenOrientation SetOrientation
	{
		set
		{
			if (value == curOrientation)
			{
				return;
			}
			curOrientation = value;
			switch (curOrientation)
			{
				case ScreenOrientation.LandscapeLeft:
					OnLanscape();
					break;
				case ScreenOrientation.Portrait:
					OnPortrait();
					break;
			}
		}
	}

	void CheckOrientation()
	{
		// Width below height counts as Portrait, and anything else, including a square screen,
		// counts as LandscapeLeft. For example, 1080×1920 gives Portrait.
		SetOrientation = Screen.width < Screen.height ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
	}

	/// <summary>
	/// While the unlock window is open, a left-button press whose ray hits no collider carrying
	/// UnlockWindow closes the window. The orientation check runs on every frame.
	/// </summary>
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			if (m_unlockWindow.gameObject.activeSelf)
			{
				Transform camera = transform.FindChild("Main Camera");
				Ray ray = camera.GetComponent<Camera>().ScreenPointToRay( Input.mousePosition );
				// Every hit along 1000 units is examined, not only the nearest, so the window
				// still counts as pressed when another collider lies in front of it.
				RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction, 1000 );
				bool pressedUnlockWindow = false;
				foreach (var hit in hits)
				{
					if (hit.collider != null && hit.collider.GetComponent<UnlockWindow>() != null)
					{
						pressedUnlockWindow = true;
					}
				}
				if (!pressedUnlockWindow)
				{
					CloseUnlock();
				}
			}
		}
		CheckOrientation();
	}

	/// <summary>
	/// Both orientation handlers rerun the same drag setup, anchored on CAFE_1's button.
	/// </summary>
	public void OnPortrait()
	{
		Transform camera = transform.FindChild("Main Camera");
		camera.GetComponent<AutomaticDrag>().ActivateDrag(camera, camera, CafeGroups["CAFE_1"].Btn);
	}

	public void OnLanscape()
	{
		Transform camera = transform.FindChild("Main Camera");
		camera.GetComponent<AutomaticDrag>().ActivateDrag(camera, camera, CafeGroups["CAFE_1"].Btn);
	}

	/// <summary>
	/// CurrentCafeKey is set before branching because OpenCafe later reads it to know which café
	/// the unlock window belongs to.
	/// </summary>
	public void ButtonPress(string key)
	{
	    Global.CurrentCafeKey = key;
		if (Global.GetCurrentCity.Cafes[key].Locked)
		{
			ShowUnlock(key);

			return;
		}
		Global.Save();
        MainManager.Inst.SetCafeToLoad();
	}

	/// <summary>
	/// Turns off the camera's DragTarget so the map can't pan under the window. It hides every
	/// picture under BG/BG and then shows only IMG_&lt;key&gt;. Text comes from the localization
	/// keys "&lt;key&gt;_header" and "&lt;key&gt;_description", for example "CAFE_3_header".
	/// </summary>
	void ShowUnlock(string key)
	{
		Transform camera = transform.FindChild("Main Camera");		
		camera.GetComponent<DragTarget>().enabled = false;
		m_unlockWindow.gameObject.SetActive(true);
		Transform root = m_unlockWindow.transform.FindChild("BG/BG");
		foreach (Transform t in root)
		{
			t.gameObject.SetActive(false);
		}
		root.FindChild("IMG_" + key).gameObject.SetActive(true);

		var localizationKey = key + "_header";
		var localizedString = LocalizationManager.Instance.GetString(localizationKey);
		m_unlockWindow.Header.text = localizedString;

		localizationKey = key + "_description";
		localizedString = LocalizationManager.Instance.GetString(localizationKey);
		m_unlockWindow.Description.text = localizedString;
	}

	GameObject ShopWnd { get; set; }
	/// <summary>
	/// Does nothing until SetShop has assigned ShopWnd.
	/// </summary>
	void ShowShop()
	{
		if (ShopWnd == null)
		{
			return;
		}
		ShopWnd.SetActive(true);
	}

	/// <summary>
	/// Undoes ShowUnlock: the map can be dragged again and the window is hidden.
	/// </summary>
	public void CloseUnlock()
	{
		Transform camera = transform.FindChild("Main Camera");
		camera.GetComponent<DragTarget>().enabled = true;
		m_unlockWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// days picks the price in diamonds: 0 means a permanent opening for 1000, 7 costs 100 and 1
	/// costs 30. Any other value leaves amount at 0 and still goes on to TryResRem and TimeOpen.
	/// </summary>
	public void OpenCafe(int days)
	{
		int amount = 0;
		switch (days)
		{
		case 0:
			amount = 1000;
			break;
		case 7:
			amount = 100;
			break;
		case 1:
			amount = 30;
			break;
		}
		// The price is paid from the profile wallet, which the HUD label shows.
		if (!ProfileWrapper.TryResRem(UserData.Settings.Currency.Dimonds, amount))
		{
			// Without enough diamonds the shop opens, the unlock window stays up and the café's
			// state is untouched.
			ShowShop();
			return;
		}
		Transform camera = transform.FindChild("Main Camera");
		camera.GetComponent<DragTarget>().enabled = true;
		m_unlockWindow.gameObject.SetActive(false);
		// TryResRem has already taken the diamonds from the wallet. This call saves GlobalStatus
		// and redraws the label from the wallet.
		ChangeDiamonds(-amount);
		string key = Global.CurrentCafeKey;
		// 0 opens the café for good. Any other value opens it for days × 86,400 seconds, for
		// example 1 day gives 86,400 seconds, until InnerCheck sees the timer run out.
		if (days == 0)
		{
			Global.GetCurrentCity.Cafes[key].Open();
		}
		else
		{
		    // The duration is in seconds: 604,800 for 7 days.
		    Global.GetCurrentCity.Cafes[key].TimeOpen(days * 24 * 3600);
		}
		// Only the locked look is switched off here. The star row is not redrawn.
		CafeGroups[key].SetActive(true);
		Global.Save();
	}

	/// <summary>
	/// Each of the three buy buttons runs ChangeDiamonds with 10, 100 or 1000. ChangeDiamonds saves
	/// GlobalStatus and shows the wallet's current diamond count.
	/// </summary>
	void SetShop()
	{
		ShopWnd = transform.FindChild("SHOP").gameObject;

        ShopWnd.transform.FindChild("BUY").GetComponent<Button>().onClick.AddListener (() => ChangeDiamonds (10));       
        ShopWnd.transform.FindChild("BUY_1").GetComponent<Button>().onClick.AddListener (() => ChangeDiamonds (100));
        ShopWnd.transform.FindChild("BUY_2").GetComponent<Button>().onClick.AddListener (() => ChangeDiamonds (1000));
	}

	void SetUnlock()
	{
	}
	
	/// <summary>
	/// Copies the profile's CurrentStar into the current café unless it already has 5 stars, then
	/// saves and redraws. It returns early when CurrentCafeKey is null or names no café in the
	/// current city.
	/// </summary>
	void SetStars()
	{
		Cafe cafe = Global.GetCurrentCafe;
		if (cafe == null)
		{
			return;
		}
        if (cafe.Stars == 5)
        {
            return;
        }
        cafe.Stars = ProfileWrapper.Inst.Stars.CurrentStar;

        Global.Save();
		CafeGroups[cafe.Key].SetStars(cafe.Stars, m_emptyStar, m_fullStar);
	}

	/// <summary>
	/// The count is capped at 5: a café at 4 goes to 5, and later calls return without saving.
	/// </summary>
	public void AddStar()
	{
		Cafe cafe = Global.GetCurrentCafe;
		if (cafe == null)
		{
			return;
		}
		if (cafe.Stars == 5)
		{
			return;
		}
		cafe.Stars++;
		Global.Save();
		CafeGroups[cafe.Key].SetStars(cafe.Stars, m_emptyStar, m_fullStar);
	}
	
	Text DiamondsLbl { get; set; }
	GameObject FlyTo { get; set; }
	/// <summary>
	/// The label is rebuilt from the wallet and not from count, so it always shows the stored
	/// balance.
	/// </summary>
	void ChangeDiamonds(int count)
	{
	    Global.Save();
        
        DiamondsLbl.text = string.Empty + ProfileWrapper.Inst.Wallet[UserData.Settings.Currency.Dimonds];
    }

    /* fly between citys*/

    public void FlyToCity (string key)
    {
        // Flying to the city already selected does nothing. Otherwise the new key is saved before
        // MainManager reloads the global map.
        if (key == Global.CurrentCityKey)
        {
            return;
        }
        Global.CurrentCityKey = key;
        Global.Save();       
        MainManager.Inst.SetGlobalToLoad();
    }

    /// <summary>
    /// Starts the first entry of the profile's level list.
    /// </summary>
    public void StartTestLevel()
    {
        var level = ProfileWrapper.Inst.Levels.All[0];
        GameManager.Inst.StartChuzzles(level, null, string.Empty, -1);
    }
}

/// <summary>
/// Wraps one café's scene subtree. The constructor needs BTN, SHADOW and GRID/STAR children, and
/// SetActive also needs a "locker" child.
/// </summary>
public class SceneSubjContainer
{
	public SceneSubjContainer(Transform root)
	{
		Root = root;
		Btn = Root.FindChild("BTN");
		Shd = Root.FindChild("SHADOW");
		BuildStars();
	}

    Transform Root { get; set; }
    public Transform Btn { get; private set; }
    public Transform Shd { get; set; }

	List<Transform> Stars { get; set; }
	/// <summary>
	/// The template STAR is hidden and five clones are placed 30 local units apart: clone 0 sits at
	/// the template's spot and clone 4 is 120 units to its right. The scale is reset after
	/// SetParent so each clone matches its parent's scale.
	/// </summary>
	void BuildStars()
	{
		Stars = new List<Transform>();
		Transform star = Root.FindChild("GRID/STAR");
		Transform parent = star.parent;
		star.gameObject.SetActive(false);
		for (int i = 0; i < 5; ++i)
		{
			GameObject copy2 = GameObject.Instantiate(star.gameObject, star.position, star.rotation) as GameObject;
			copy2.transform.SetParent(parent);
			copy2.transform.localScale = Vector3.one;
			copy2.transform.localPosition += Vector3.right*i*30;
			Stars.Add(copy2.transform);
		}
	}

	/// <summary>
	/// The inactive branch greys the shadow and shows the locker but leaves the shadow's active
	/// flag as it was.
	/// </summary>
	public void SetActive(bool active)
	{
		Image img = Shd.GetComponent<Image>();
		if (active)
		{
			Shd.gameObject.SetActive(true);
			img.color = Color.white;
			Root.FindChild("locker").gameObject.SetActive(false);
		}
		else
		{
			img.color = Color.gray;
			Root.FindChild("locker").gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// All five stars are shown: the first count use the full sprite and the rest use the empty
	/// one. For example, 3 gives stars 0–2 full and 3–4 empty. count must stay within 0–5 to index
	/// inside the five clones.
	/// </summary>
	public void SetStars(int count, Sprite empty, Sprite full)
	{
		for (int i = 0; i < count; ++i)
		{
		    Stars[i].GetComponent<Image>().sprite = full;
			Stars[i].gameObject.SetActive(true);
		}
		for (int i = count; i < 5; ++i)
		{
			Stars[i].GetComponent<Image>().sprite = empty;
			Stars[i].gameObject.SetActive(true);
		}
	}
}

/// <summary>
/// A lazily created singleton holding every city and café, saved as one object at path.
/// </summary>
public class GlobalStatus
{
	static GlobalStatus instance = null;
    public GlobalStatus() { }

	static string path = Application.persistentDataPath+ "/global";
    public int Dimonds { get; set; }
    public string CurrentCityKey { get; set; }
	public string CurrentCafeKey { get; set; }
	/// <summary>
	/// Returns null, not throwing, when no café key is set or the key is missing from the current
	/// city.
	/// </summary>
	public Cafe GetCurrentCafe
	{
		get
		{
			Cafe cafe;
			return CurrentCafeKey != null && GetCurrentCity.Cafes.TryGetValue(CurrentCafeKey, out cafe) ? cafe : null;
		}
	}
	/// <summary>
	/// Throws when CurrentCityKey is not a key of Citys.
	/// </summary>
	public City GetCurrentCity { get { return Citys[CurrentCityKey]; } }
    public Dictionary<string, City> Citys { get; set; }
	/// <summary>
	/// On first access the state is loaded from the file. A null result is turned into an
	/// exception, so a missing file, unreadable data and null all fall into the catch, which builds
	/// the defaults and writes them at once.
	/// </summary>
	public static GlobalStatus I
	{
		get
		{
		    if (instance == null)
		    {
				try
				{
					instance = Core.Serialization.Serializer.LoadFromFile<GlobalStatus>(path) ?? throw new FormatException(path);
				}
				catch (Exception)
				{
					instance = new GlobalStatus();
					instance.Default();
					instance.Save();
				}
		    }
            return instance;
		}
	}

	public void Save()
	{
		Core.Serialization.Serializer.SaveToFile(path, this, false);
	}

	/// <summary>
	/// Two cities: york with CAFE_1–CAFE_8 and vegas with CAFE_1–CAFE_5. Dimonds is copied from the
	/// profile wallet, and york is the starting city.
	/// </summary>
	void Default()
	{
	    Citys = new Dictionary<string, City>
	    {
            {"york", new City("york", 7)},
			{"vegas", new City("vegas", 4)}
	    };
	    Dimonds = ProfileWrapper.Inst.Wallet[UserData.Settings.Currency.Dimonds];
		CurrentCityKey = "york";
	}
    
}

public class City
{
    public City() { }
    /// <summary>
    /// Builds cafes_couunt + 1 cafés keyed from CAFE_1 upward. For example, ("vegas", 4) gives
    /// CAFE_1–CAFE_5. Only CAFE_1 starts open.
    /// </summary>
    public City(string key, int cafes_couunt)
    {
        this.Key = key;
        Cafes = new Dictionary<string, Cafe>();
	    Debug.Log(Key);
	    for (int i = 0; i < cafes_couunt+1; ++i)
        {
            string c_key = "CAFE_" + (i + 1);
			Debug.Log(c_key);
            var c = new Cafe(c_key);
            if (i == 0)
            {
                c.Open();
            }
            Cafes.Add(c_key, c);
        }     
    }

    public string Key { get; private set; }
    public Dictionary<string, Cafe> Cafes { get; private set; }

    /// <summary>
    /// True as soon as any café is not Locked, and a TimeOpened café counts too. A city with no
    /// cafés returns false.
    /// </summary>
    public bool IsFlyAvailable
    {
        get
        {
            int openedCount = 0;
            foreach (var c in Cafes.Values)
            {
                if (c.CState != Cafe.State.Locked)
                {
                    ++openedCount;
                }
                if (openedCount >= 1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/// <summary>
/// Locked is true only for State.Locked. A TimeOpened café counts as open until InnerCheck finds
/// its timer ready.
/// </summary>
public class Cafe
{
    public enum State { Locked, TimeOpened, Opened };
    public Cafe() { }

    /// <summary>
    /// A new café starts locked with 0 stars. The games and daily bonus run on a 23:59:59 interval.
    /// </summary>
    public Cafe(string key)
    {
        Key = key;
	    Stars = 0;
        CState = State.Locked;
        CashDevice = new CashBox();
        CashDevice.Init();

        Exchange = new ExGroup(string.Empty);
        Bonuses = new BonusGroup(string.Empty);
        Games = new GamesGroup(new TimeSpan(23, 59, 59));
        DBonus = new Daily(new TimeSpan(23, 59, 59));
        CriticList = (new CriticRq.Collection()).List;
    }

    public string Key { get; set; }
	public bool Locked
	{
	    get { return CState == State.Locked ? true : false; }
	}
    public int Stars { get; set; }
    public CashBox CashDevice { get; set; }
    public Daily DBonus { get; set; }
    public BonusGroup Bonuses { get; private set; }
    public GamesGroup Games { get; private set; }
    public ExGroup Exchange { get; private set; }
    public Dictionary<int, CriticRq> CriticList { get; set; }
    public CriticRq CurrentCritic { get; set; }

    /// <summary>
    /// The attribute marks this private timer for FullSerializer, so it is serialized together with
    /// the café.
    /// </summary>
    [FullSerializer.fsProperty]
    private CoolDown TempTimer { get; set; }
    public State CState { get; private set; }
    public void Open()
    {
	    CState = State.Opened;
    }
	/// <summary>
	/// Replaces any earlier timer. TimeSpan takes seconds above 59, so 604,800 becomes 7 days.
	/// </summary>
	public void TimeOpen(int seconds)
	{
		CState = State.TimeOpened;
	    TempTimer = new CoolDown(new TimeSpan(0, 0, seconds));
	    TempTimer.Start();
	}

	/// <summary>
	/// Returns straight away for Locked and Opened cafés, so a permanent opening never runs out.
	/// </summary>
	public void InnerCheck()
	{
		if (CState != State.TimeOpened)
		{
			return;
		}
		TempTimer.Check();
		// When the time is up the café locks again.
		if (TempTimer.Ready)
		{
			CState = State.Locked;
		}
	}

	/// <summary>
	/// Passes the same elapsed time to the five devices in a fixed order.
	/// </summary>
	public void Update(float dTime)
    {        
        CashDevice.Update(dTime);
        DBonus.Update(dTime);
        Games.Update(dTime);
        Bonuses.Update(dTime);
        Exchange.Update(dTime);
    }

}

#region бонус выполнения задания на реквест

/// <summary>
/// A request is complete only when each of its records is complete.
/// </summary>
public class CriticRq
{
    /// <summary>
    /// Ten fixed requests, keyed 11 to 101 in steps of 10. Device records name an item plus an
    /// alternate, and jewel records name an amount to collect.
    /// </summary>
    public class Collection
    {
        public Dictionary<int, CriticRq> List { get; set; }

        public Collection ()
        {
            List = new Dictionary<int, CriticRq>();
            
            var rq = new CriticRq(
                new CriticRec("blueberry", 50),
                new CriticRec("raspberry", 100));
            List.Add(11, rq);

            rq = new CriticRq(
                new CriticRec("cashbox", string.Empty),
                new CriticRec("blueberry", 230),
                new CriticRec("chocolate", 200));
            List.Add(21, rq);

            rq = new CriticRq(
                new CriticRec("blueberry", 590),
                new CriticRec("apple", 200),
                new CriticRec("jewel_honey", 300));
            List.Add(31, rq);

            rq = new CriticRq(
                new CriticRec("kitchen_shelf", "music_device"),
                new CriticRec("blueberry", 1250),
                new CriticRec("jewel_honey", 750));
            List.Add(41, rq);

            rq = new CriticRq(
                new CriticRec("blueberry", 1490),
                new CriticRec("cherry", 460));
            List.Add(51, rq);

            rq = new CriticRq(
                new CriticRec("music_device", "coffee_mashine"),
                new CriticRec("blueberry", 2450),
                new CriticRec("jewel_honey", 1800));
            List.Add(61, rq);

            rq = new CriticRq(
                new CriticRec("jewel_milk", 360),
                new CriticRec("strawberry", 500));
            List.Add(71, rq);

            rq = new CriticRq(
                new CriticRec("coffee_mashine", "exchange"),
                new CriticRec("jewel_milk", 820),
                new CriticRec("jewel_honey", 2570));
            List.Add(81, rq);

            rq = new CriticRq(
                new CriticRec("jewel_milk", 1970),
                new CriticRec("nut", 420),
                new CriticRec("strawberry", 820));
            List.Add(91, rq);

            rq = new CriticRq(
                new CriticRec("exchange", string.Empty),
                new CriticRec("jewel_milk", 4370),
                new CriticRec("nut", 1520));
            List.Add(101, rq);  
        }
    }

	public enum CriticReqType { Device, Jewel  }

    public class CriticRec
    {
        public CriticRec () { }
        /// <summary>
        /// (key, int) builds a Jewel record with an empty AltKey. (key, string) builds a Device
        /// record with Count 0.
        /// </summary>
        public CriticRec (string key, int count) :this (CriticReqType.Jewel, key, string.Empty, count) {}
        public CriticRec (string key, string altkey) : this (CriticReqType.Device, key, altkey, 0) { }

        public CriticRec (CriticReqType type, string key, string altkey, int count)
        {
            Type = type;
            Key = key;
            AltKey = altkey;
            Count = count;
            Collected = 0;
        }

		public CriticReqType Type { get; private set; }
		public string Key { get; private set; }
		public string AltKey { get; private set; }
		public int Count { get; private set; }
		public int Collected { get; set; }

        /// <summary>
        /// A Device record is complete when the scene holds an object named key + "(Clone)" or
        /// AltKey + "(Clone)", the name Unity gives instantiated copies. A Jewel record needs
        /// Collected ≥ Count: 50 collected against 50 completes it.
        /// </summary>
        public bool Completed
        {
            get 
            {
                switch (Type)
                {
                    case CriticReqType.Device:
                        {
                            if (GameObject.Find(Key + "(Clone)") != null)
                            {
                                return true;
                            }
                            if (GameObject.Find(AltKey + "(Clone)") != null)
                            {
                                return true;
                            }
                            return false;
                        }
                    case CriticReqType.Jewel:
                        {
                            
                            return (Count <= Collected) ? true : false;
                        }
                }
                return true;
            }
        }
    }

    public List<CriticRec> Records { get; private set; }

    public CriticRq () { }
	public CriticRq(params CriticRec[] records)
    {
		Records = records.ToList();
    }

    /// <summary>
    /// Returns true for an empty record list.
    /// </summary>
    public bool Completed
    {
        get
        {
            foreach (var e in Records)
            {
                if (!e.Completed)
                {
                    return false;
                }
            }
            return true;
        }
    }

	/// <summary>
	/// Adds count to every Jewel record with a matching key, and skips Device records even when
	/// their key matches. For example, with blueberry 230, two calls of 100 reach 200, which is
	/// still short, and a further 30 reaches 230, which completes it.
	/// </summary>
	public void JewelCollected (string key, int count)
	{
		foreach (var e in Records)
		{
			if (e.Type == CriticReqType.Device)
			{
				continue;
			}
			if (e.Key != key)
			{
				continue;
			}
			e.Collected += count;
		}
	}
}

#endregion

/// <summary>
/// Shows one randomly chosen exchange set at a time and draws a new one whenever the current set's
/// cooldown is ready.
/// </summary>
public class ExGroup : IUpgradable
{
    public ExGroup () { }
    public ExGroup (string param)
    {
        Level = new DeviceLevel(1);
        List = new ExSet.ExCollection();

        SetExchange();
    }

    public DeviceLevel Level { get; private set; }
    public ExSet.ExCollection List { get; private set; }
    /// <summary>
    /// The new draw may pick the same set again, and it starts that set over.
    /// </summary>
    public void Update(float deltaT)
    {
        Current.Update(deltaT);
        if (Current.Ready)
        {
            SetExchange();
        }
    }
    private void SetExchange()
    {
        // The int overload excludes its upper bound, so with five sets idx lies between 0 and 4.
        int idx = UnityEngine.Random.Range(0, List.Collection.Count);
        Current = List.Collection[idx];
        Current.Start();
    }
    public ExSet Current { get; set; }
}

public class ExSet : CoolDown
{
    public ExSet () { }
    public ExSet(params ExRec[] table) : base ( new TimeSpan(23, 59, 59))
    {
	    Table = table.ToList();
    }

    public List<ExRec> Table { get; set; }
    /// <summary>
    /// Clears Depleted on every record, so each trade in the set can be used again.
    /// </summary>
    protected override void OnStart()
    {
        foreach (var r in Table)
        {
            r.Depleted = false;
        }
    }

    /// <summary>
    /// Five fixed sets of four trades. In every ExRec the player pays Demand and receives Offer:
    /// the first trade of set #1 pays 1 Energy for 5 Coins. Collection is an instance field, so
    /// each collection builds its own ExSet objects.
    /// </summary>
    public class ExCollection
    {
        public List<ExSet> Collection = new List<ExSet>()
        {
            new ExSet(// #1

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 5),
				    new QRec(UserData.Settings.Currency.Energy, 1)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 10),
				    new QRec(UserData.Settings.Currency.Coins, 240)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 50),
				    new QRec(UserData.Settings.Currency.Energy, 3)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 1),
				    new QRec(UserData.Settings.Currency.Coins, 4))),


            new ExSet(// #2

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 10),
				    new QRec(UserData.Settings.Currency.Energy, 3)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 10),
				    new QRec(UserData.Settings.Currency.Coins, 220)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 45),
				    new QRec(UserData.Settings.Currency.Energy, 3)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 2),
				    new QRec(UserData.Settings.Currency.Coins, 8))),


            new ExSet(// #3

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 3),
				    new QRec(UserData.Settings.Currency.Coins, 12)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 40),
				    new QRec(UserData.Settings.Currency.Energy, 3)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 10),
				    new QRec(UserData.Settings.Currency.Coins, 20)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 15),
				    new QRec(UserData.Settings.Currency.Energy, 2))),


            new ExSet(// #4

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 4),
				    new QRec(UserData.Settings.Currency.Coins, 32)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 30),
				    new QRec(UserData.Settings.Currency.Energy, 4)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 7),
				    new QRec(UserData.Settings.Currency.Coins, 56)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 20),
				    new QRec(UserData.Settings.Currency.Energy, 3))),


            new ExSet(// #5

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 5),
				    new QRec(UserData.Settings.Currency.Coins, 40)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 25),
				    new QRec(UserData.Settings.Currency.Energy, 3)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Energy, 6),
				    new QRec(UserData.Settings.Currency.Coins, 48)),

			    new ExRec(
				    new QRec(UserData.Settings.Currency.Coins, 10),
				    new QRec(UserData.Settings.Currency.Energy, 3))),
        };	 
    }

    public class ExRec
    {
		public ExRec() { }
        public ExRec (QRec offer, QRec demand)
        {
            Depleted = false;
            Offer = offer;
            Demand = demand;
        }
        public QRec Offer { get; private set; }
        public QRec Demand { get; private set; }
        public bool Depleted { get; set; }
        /// <summary>
        /// False once the trade is used or while the profile can't pay Demand.
        /// </summary>
        public bool Enabled { get { return (Depleted || !CanPerform) ? false : true; } }
        public bool CanPerform { get { return ProfileWrapper.CanResRem(Demand); } }
        /// <summary>
        /// Each trade works at most once per round. Depleted is set before any currency moves. The
        /// wallet is changed directly, because CanPerform has already checked that Demand can be
        /// paid.
        /// </summary>
        public void Perform()
        {
            if (Depleted)
            {
                return;
            }
            if (!CanPerform)
            {
                return;
            }
            Depleted = true;
            
			DeviceCtrl.I.ShowGetExchangeWindow(Offer.Type, Offer.Count, null);

			ProfileWrapper.Inst.Wallet[Demand.Type] -= Demand.Count;
			ProfileWrapper.Inst.Wallet[Offer.Type] += Offer.Count;
			ProfileWrapper.Save();
        }
    }
}

/// <summary>
/// Pays out one coin per collection until its durability is used up.
/// </summary>
public class CashBox : CoolDown
{
    /// <summary>
    /// Two collections are allowed before the box counts as damaged.
    /// </summary>
    private const int DURABILITY_MAX = 2;
	public CashBox() { }
	public CashBox (TimeSpan interval) : base ( interval ) {}

    public bool Damaged { get; private set; }
	/// <summary>
	/// Needs to be called after construction so the durability starts full, as the Cafe constructor
	/// does.
	/// </summary>
	public void Init ()
	{
		Damaged = false;
		Durability = DURABILITY_MAX;
	}
    public int Durability { get; set; }
    /// <summary>
    /// With a durability of 2, the first collection leaves 1 and restarts the cooldown. The second
    /// leaves 0 and marks the box Damaged without restarting, until Repair is called.
    /// </summary>
    public void GetCash()
    {
        ProfileWrapper.Inst.Wallet[UserData.Settings.Currency.Coins]++;
        ProfileWrapper.Save();

        --Durability;
        if (Durability <= 0)
        {
            Damaged = true;
        }
        else
        {
            Start();        
        }        
    }

    /// <summary>
    /// Repair restores full durability, so the box works again, and restarts the cooldown in one
    /// step.
    /// </summary>
    public void Repair ()
    {
        Damaged = false;
        Durability = DURABILITY_MAX;
        Start();
    }
}

public class BonusStatus : CoolDown
{
    public bool Idle { get; private set; }
    /// <summary>
    /// Requires both that the bonus has been started (not Idle) and that its cooldown is ready.
    /// </summary>
    public bool Available { get { return (!Idle && Ready) ? true : false; } }
    public string Key { get; private set; }

    public bool Blocked;
    public List<QRec> OpenRqList = new List<QRec>()
    {
        new QRec(UserData.Settings.Currency.Coins, 100),
        new QRec(UserData.Settings.Currency.Coins, 300),
        new QRec(UserData.Settings.Currency.Coins, 500),
    };
    /// <summary>
    /// bonusAmounts and bonusPrices are keyed by the bonus key; a key missing from them throws in
    /// TryStart.
    /// </summary>
    static Dictionary<string, int> bonusAmounts = new Dictionary<string, int>
    {
        { "BONUS_1", 3 },
        { "BONUS_2", 3 },
        { "BONUS_3", 3 },
    };

    /// <summary>
    /// The coins TryStart charges. bonusAmounts is only reported to analytics.
    /// </summary>
    static Dictionary<string, int> bonusPrices = new Dictionary<string, int>
    {
        { "BONUS_1", 90 },
        { "BONUS_2", 175 },
        { "BONUS_3", 265 },
    };

    public BonusStatus () { }
	/// <summary>
	/// A new bonus starts Idle, so its first Interact tries to buy it.
	/// </summary>
	public BonusStatus (string key, TimeSpan interval) : base ( interval )
    {
        Key = key;
        Idle = true;
    }

    /// <summary>
    /// For each known key the price is taken with TryResRem. On success the spending is logged, and
    /// on failure a message window opens and the method returns with Idle still true.
    /// </summary>
    void TryStart()
    {
        int idx = Convert.ToInt32( Key.Remove(0, 6)) - 1;

        switch (Key)
        {
            case "BONUS_1":
                if (ProfileWrapper.TryResRem(UserData.Settings.Currency.Coins, bonusPrices[Key]))
				{
                    PuzzleAnalyticsManager.Inst.InGameSpendings("CreateBonus", Key, bonusAmounts[Key], UserData.Settings.Currency.Coins, bonusPrices[Key]);
				}
				else
				{
					DeviceCtrl.I.ShowNoEnoughMoneyWindow();
					return;
				}
                break;
            case "BONUS_2":
                if (ProfileWrapper.TryResRem(UserData.Settings.Currency.Coins, bonusPrices[Key]))
				{
                    PuzzleAnalyticsManager.Inst.InGameSpendings("CreateBonus", Key, bonusAmounts[Key], UserData.Settings.Currency.Coins, bonusPrices[Key]);
				}
				else
				{
					DeviceCtrl.I.ShowNoEnoughMoneyWindow();
					return;
				}
                break;
            case "BONUS_3":
                if (ProfileWrapper.TryResRem (UserData.Settings.Currency.Coins, bonusPrices[Key]))
				{
                    PuzzleAnalyticsManager.Inst.InGameSpendings("CreateBonus", Key, bonusAmounts[Key], UserData.Settings.Currency.Coins, bonusPrices[Key]);
				}
				else
				{
					DeviceCtrl.I.ShowNoEnoughMoneyWindow();
					return;
				}
                break;
        }
        // After a paid start Idle is cleared and the cooldown begins, so Interact waits for Ready
        // before paying out.
        Idle = false;
        Start();
    }

    /// <summary>
    /// Idle tries to start. Not Idle and Ready collects. A cooldown still running does nothing.
    /// GlobalStatus is saved after every call, including ones that changed nothing.
    /// </summary>
    public void Interact ()
    {
        if (Idle)
        {
            TryStart();
        }
        else if (Ready && !Idle)
        {
            TryGet();
        }
		GlobalStatus.I.Save();
    }

    /// <summary>
    /// Idle becomes true only when the bonus window invokes its callback, so the bonus stays
    /// collectable until then.
    /// </summary>
    void TryGet ()
    {
        switch (Key)
        {
            case "BONUS_1":
                {
					DeviceCtrl.I.ShowGetBonusWindow (GameData.Progress.BonusType.OneTypeKiller, () => Idle = true);
                    break;
                }
            case "BONUS_2":
                {
				    DeviceCtrl.I.ShowGetBonusWindow (GameData.Progress.BonusType.ReplaceBonus, () => Idle = true);
                    break;
                }
            case "BONUS_3":
                {
				    DeviceCtrl.I.ShowGetBonusWindow (GameData.Progress.BonusType.HummerBonus, () => Idle = true);
                    break;
                }
            default:
                Debug.LogError("Error");
                break;
        }
    }
}
}
