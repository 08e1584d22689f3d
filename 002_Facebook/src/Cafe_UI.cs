/*
 * Builds and refreshes the cafe screen by finding named children under the scene object "Canvas"
 * and wrapping groups of them in small helper classes. The constructor finds every window and
 * hides it. It also hides the upgrade and extension panels. It then builds fixed lists of wrappers
 * for the bonus, game, daily, exchange and requirement slots. Callers push game state into those
 * wrappers through SetState, SetVals, SetRec or SetUp. Currency icons come from IcoStorage, which
 * copies sprites from canvas images the first time one is asked for. Every lookup is by hierarchy
 * path, so a renamed or moved child makes FindChild return null and the next member access throws.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using World;
using UserData;
using Object = UnityEngine.Object;

public class Cafe_UI
{
	/// <summary>
	/// Needs an active object named "Canvas" in the scene, because GameObject.Find skips inactive
	/// objects. Child lookups still work after the windows are hidden, because Transform lookups
	/// also search inactive children.
	/// </summary>
	public Cafe_UI()
	{
		Transform canvas = GameObject.Find("Canvas").transform;
		// Screen-space-camera mode with the main camera makes the canvas render through that
		// camera rather than as an overlay.
		canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		canvas.GetComponent<Canvas>().worldCamera = Camera.main;		
		RepairWnd = canvas.FindChild("REPAIR_WND").gameObject;
		BonusWnd = canvas.FindChild("BONUS_WND").gameObject;
		ExchangeWnd = canvas.FindChild("EXCHANGE_WND").gameObject;
		PlayWnd = canvas.FindChild("PLAY_WND").gameObject;
        Play2Wnd = canvas.FindChild("PLAY_2_WND").gameObject;
        DevWnd = canvas.FindChild("NODEV_WND").gameObject;
		RewardWnd = canvas.FindChild("REWARD_WND").gameObject;
        DailyWnd = canvas.FindChild("DAILY_WND").gameObject;
		// Every window starts hidden, so the screen opens with none of them shown until a caller
		// activates one.
		RepairWnd.SetActive(false);
		BonusWnd.SetActive(false);
		ExchangeWnd.SetActive(false);
        DevWnd.SetActive(false);
        Play2Wnd.SetActive(false);
		PlayWnd.SetActive(false);
		RewardWnd.SetActive(false);
        DailyWnd.SetActive(false);
        BonusUpgrade = BonusWnd.transform.FindChild("add_new_slot/NEW_BT_ADD").gameObject;
        ExchangeUpgrade =  ExchangeWnd.transform.FindChild("IMG (1)/NEW_BT_ADD").gameObject; 
        ExchangeExt = ExchangeWnd.transform.FindChild("ADD").gameObject;

        ExchangeExt.SetActive(false);
        // Hides the container around each upgrade button rather than the button itself, so the
        // panel's other contents disappear with it.
        ExchangeUpgrade.transform.parent.gameObject.SetActive(false);
        BonusUpgrade.transform.parent.gameObject.SetActive(false);
        BGroup = new List<BonusGroup>();
		// Bonus and game slots are named from 1 (BONUS_1 to BONUS_3, GAME_1 to GAME_3), while
		// daily items below are named from 0 (ITEM_0 to ITEM_2).
		for (int i = 0; i < 3; i++) {
			BGroup.Add(new BonusGroup(BonusWnd.transform.FindChild("BONUS_" + (i + 1))));
		}
		GGroup = new List<GamesGroup>();	
		for (int i = 0; i < 3; i++) {
			GGroup.Add(new GamesGroup(PlayWnd.transform.FindChild("GAME_" + (i + 1))));
		}
        DGroup = new List<ImgText>();
        for (int i = 0; i < 3; i++)
        {
            DGroup.Add(new ImgText(DailyWnd.transform.FindChild("ITEM_" + i)));
        }
	    // Entries 0 and 1 sit directly in the exchange window. Entries 2 and 3 sit under ADD,
	    // which is ExchangeExt and was hidden above, so they stay invisible until ExchangeExt is
	    // activated.
	    EGroup = new List<ExGroup>(){
            new ExGroup(ExchangeWnd.transform.FindChild("CHANGE_3/normal")),
            new ExGroup(ExchangeWnd.transform.FindChild("CHANGE_4/normal")),
            new ExGroup(ExchangeWnd.transform.FindChild("ADD/CHANGE_1/normal")),
            new ExGroup(ExchangeWnd.transform.FindChild("ADD/CHANGE_2/normal")),
        };

	    CGroup = new List<CriticGroup>();
	    for (int i = 0; i < 3; i++)
	    {
	        CGroup.Add(new CriticGroup(DevWnd.transform.FindChild("CRQ_" + (i + 1))));
	    }
    }

	public GameObject RepairWnd { get; set; }

	public GameObject BonusWnd { get; set; }

	public GameObject ExchangeWnd { get; set; }

	public GameObject PlayWnd { get; set; }

    public GameObject Play2Wnd { get; set; }

	public GameObject DevWnd { get; set; }

    public GameObject DailyWnd { get; set; }

    public GameObject BonusUpgrade { get; set; }

    public GameObject ExchangeUpgrade { get; set; }

    public GameObject ExchangeExt { get; set; }

	public GameObject RewardWnd { get; set; }

	public List<BonusGroup> BGroup { get; set; }

    public List<ExGroup> EGroup { get; set; }
	
	public List<CriticGroup> CGroup { get; set; }

    public List<ImgText> DGroup { get; set; }

	public List<GamesGroup> GGroup { get; set; }

	/// <summary>
	/// Opens the reward window and fills up to three slots, RWD_0 to RWD_2, in argument order. For
	/// example, two resources fill RWD_0 and RWD_1 and hide RWD_2. Resources past the third are not
	/// shown, and a call with no arguments shows the window with all slots hidden.
	/// </summary>
	public void ShowNewRes(params QRec[] resources)
	{
		RewardWnd.SetActive(true);
		for (int i = 0; i < 3; i++)
		{
			var go = RewardWnd.transform.FindChild(("RWD_" + i));
			if (resources.Length <= i)
			{
				go.gameObject.SetActive(false);
			}
			else
			{
				var curres = resources[i];
				go.gameObject.SetActive(true);
                go.FindChild("ICO").GetComponent<Image>().sprite = IcoStorage.GetRes(curres.Type);
                go.FindChild("TXT").GetComponent<Text>().text = "" + curres.Count;
			}
		}
	}
	/// <summary>
	/// Base for slots that have a progress bar, a button with a label and a time text. Derived
	/// constructors must call SetUp before any property is used, since the parameterless
	/// constructor leaves them all null.
	/// </summary>
	public class UIGroup
	{	
	    protected void SetUp(Transform root)
	    {
	        Root = root;
	        PBar = root.FindChild("PBAR").GetComponent<Image>();
	        Btn = root.FindChild("BTN").GetComponent<Button>();
	        // The label is looked up under the button, not under the root, so the button must
	        // contain a TXT child.
	        Txt = Btn.transform.FindChild("TXT").GetComponent<Text>();
            Tm = root.FindChild("TM").GetComponent<Text>();
	    }
		public UIGroup()
		{
			
		}

		public Transform Root { get; protected set; }

		public Image	PBar { get; protected set; }

		protected Button Btn { get; set; }

		protected Text Txt { get; set; }

		public Text Tm { get; set; }

	}

	/// <summary>
	/// The root passed in is a "normal" child, and its sibling "finished" is shown in its place
	/// once the offer is used up.
	/// </summary>
	public class ExGroup
	{
	    private Transform root;
	    public ExGroup(Transform root)
	    {
	        this.root = root;
	    }
        /// <summary>
        /// Normal and finished are always set to opposite visibility. The offer icon goes to ICO_1
        /// with its count in VAL_2, and the demand icon goes to ICO_2 with its count in VAL_1.
        /// </summary>
        public void SetRec(World.ExSet.ExRec rec )
        {
            var img1  = root.FindChild("ICO_1").GetComponent<Image>();
            var txt1 = root.FindChild("VAL_2").GetComponent<Text>();
            var img2  = root.FindChild("ICO_2").GetComponent<Image>();
            var txt2 = root.FindChild("VAL_1").GetComponent<Text>();
            var cond = root.parent.FindChild("finished");
            root.gameObject.SetActive(!rec.Depleted);
            cond.gameObject.SetActive(rec.Depleted);
            if (!rec.Depleted)
            {
                img1.sprite = IcoStorage.GetRes(rec.Offer.Type);
                txt1.text = rec.Offer.Count.ToString();
                img2.sprite =  IcoStorage.GetRes(rec.Demand.Type);
                txt2.text = rec.Demand.Count.ToString();    
            }
            else
            {
                var statRemains =  cond.FindChild("timer").GetComponent<Text>();
                // The timer text does not come from rec. It is read from the current cafe's
                // exchange, so every depleted slot shows the same remaining time.
                statRemains.text = GlobalStatus.I.GetCurrentCafe.Exchange.Current.Remains;
            }
        }
	}
	/// <summary>
	/// Pairs an ICO image and a TXT text under one root. Root is kept so the whole pair can be
	/// shown or hidden.
	/// </summary>
	public class ImgText
	{
        public ImgText(Transform root)
	    {
	        Ico = root.FindChild("ICO").GetComponent<Image>();
	        Txt = root.FindChild("TXT").GetComponent<Text>();
	        Root = root.gameObject;
	    }
        public GameObject Root { get; private set; } 
	    public Image Ico { get; private set; }

        public Text Txt { get; private set; }

        public void SetVals(Sprite ico, string text)
        {
            this.Ico.sprite = ico;
            this.Txt.text = text;
        }
	}

	/// <summary>
	/// Wraps one GAME_n panel. Timer is TXT_TIMER on the panel's parent, so all game groups built
	/// under that parent write to the same text.
	/// </summary>
	public class GamesGroup
	{
		private Text Hider;
		private Text Rq_txt;
		private GameObject Rq_ico;
		private GameObject Completed;
		private GameObject Btn;
		private GameObject Blue;
		private GameObject Green;
		private GameObject IcoComplete;
		private Text Timer;
		private Text Btn_txt;
		private Text Label;
		private Text[] Rewards;
		private Transform root;

		public GamesGroup(Transform root)
		{
			this.root = root;
			Label = root.FindChild("LBL").GetComponent<Text>();
			Rq_ico = root.FindChild("NEEDED/ITEM_0/ICO").gameObject;
			Rq_txt = root.FindChild("NEEDED/ITEM_0/TXT").GetComponent<Text>();
			Completed = root.FindChild("COMPLETE").gameObject;
			Btn = root.FindChild("BTN").gameObject;
			Blue = Btn.transform.FindChild("B").gameObject;
			Green = Btn.transform.FindChild("G").gameObject;
			Btn_txt = root.FindChild("BTN/TXT").GetComponent<Text>();
			IcoComplete = root.FindChild("ICO").gameObject;
			Timer = root.parent.FindChild("TXT_TIMER").GetComponent<Text>();

		    RwdList = new List<ImgText>();
		    // Only two reward slots exist, ITEM_0 and ITEM_1, so game rewards past the second are
		    // never displayed.
		    for (int i = 0; i < 2; i++)
		    {
		        RwdList.Add(new ImgText(root.FindChild("REWARD/ITEM_" + i)));
		    }
		}

	    private List<ImgText> RwdList { get; set; }

	    private readonly Color defaultColor = new Color(0.68235296f, 0.3529412f, 0.47058824f);
	    private readonly Color rewardCompletedColor = Color.gray;
		/// <summary>
		/// Looks up the texts under REWARD again on each call. GetComponentsInChildren skips
		/// inactive objects by default, so the texts of hidden reward slots keep their old color.
		/// The game label gets the same tint.
		/// </summary>
		private void SetRewardColor(Color color)
		{
			Rewards = root.FindChild("REWARD").GetComponentsInChildren<Text>();
            if (Rewards != null && Rewards.Length > 0)
            {
                for (int i = 0; i < Rewards.Length; i++)
                {
                    Rewards[i].color = color;
                }
            }
		    Label.color = color;
		}

		/// <summary>
		/// Hides reward slots beyond the game's reward count.
		/// </summary>
		public void SetVals(World.GameState game)
		{
		    for (int i = 0; i < RwdList.Count; i++)
		    {
		        var curItem = RwdList[i];
                if (game.Rewards.Count <= i)
                {
                    curItem.Root.SetActive(false);
                }
		        else
		        {
		            curItem.Root.SetActive(true);
                    var r = game.Rewards[i];
                    curItem.Txt.text = "" + r.Count;
		            curItem.Ico.sprite = IcoStorage.GetRes(r.Type);
		        }
		    }
		    // None and Started share one look: requirement shown, green "Play" button, no
		    // completion icon. Played keeps the requirement, adds the completion icon and switches
		    // to a blue "Change" button. Depleted greys the rewards and hides the requirement and
		    // the button. Any other state changes nothing after the reward loop.
		    switch (game.CState)
			{
				case World.GameState.State.None:
				case World.GameState.State.Started:
					Rq_txt.gameObject.SetActive(true);
					Rq_ico.SetActive(true);
					Rq_txt.text = "" + game.RqToGather.Count;
					Rq_ico.GetComponent<Image>().sprite = IcoStorage.GetRes(game.RqToGather.Type);
					Completed.SetActive(false);
					Btn.SetActive(true);
					Green.SetActive(true);
					Blue.SetActive(false);
					Btn_txt.text = "Play";
					IcoComplete.SetActive(false);
					SetRewardColor(defaultColor);
					break;
				case World.GameState.State.Played:
                    SetRewardColor(defaultColor);
					Rq_txt.gameObject.SetActive(true);
					Rq_ico.SetActive(true);
					Rq_txt.text = "" + game.RqToGather.Count;
					Rq_ico.GetComponent<Image>().sprite = IcoStorage.GetRes(game.RqToGather.Type);
					IcoComplete.SetActive(true);
					Completed.SetActive(false);
					Btn_txt.text = "Change";
					Btn.SetActive(true);
					Green.SetActive(false);
					Blue.SetActive(true);
					break;
				case World.GameState.State.Depleted:
                    // Green and Blue are left untouched here because their parent button is hidden
                    // anyway.
                    SetRewardColor(rewardCompletedColor);
					Rq_txt.gameObject.SetActive(false);
					Rq_ico.SetActive(false);
					IcoComplete.SetActive(true);
					Completed.SetActive(true);
					Btn.SetActive(false);
					break;
			}
		}

        public void SetTimer(string remains)
		{
			Timer.text = remains;
		}
	}

	public class IcoStorage
	{
		static Sprite coin;

		static Sprite medal;

		static Sprite dimonds;

		public IcoStorage()
		{
		}

		public static Sprite ButtonGray { get; private set; }

		public static Sprite ButtonGreen { get; private set; }

		/// <summary>
		/// ButtonGray and ButtonGreen are set only by InitSprites, so they stay null until GetRes
		/// has run at least once. Keys map to the medal sprite. Any currency not listed returns
		/// null.
		/// </summary>
		public static Sprite GetRes(UserData.Settings.Currency type)
		{
		    if (coin == null)
		    {
		        InitSprites();
		    }
			switch (type)
			{
				case UserData.Settings.Currency.Coins:
					return coin;
				case UserData.Settings.Currency.Keys:
					return medal;
				case UserData.Settings.Currency.Dimonds:
					return dimonds;
				default:
					return null;
			}
		}

		/// <summary>
		/// The guard on coin makes repeated calls cheap. The sprites are copied from images named
		/// COIN, MED, DIMOND, button_gray and button_green directly under Canvas, and they stay
		/// cached for the rest of the run.
		/// </summary>
		static void InitSprites()
		{
		    if (coin != null)
		    {
		        return;
		    }
		    Transform canvas = GameObject.Find("Canvas").transform;
            coin = canvas.FindChild("COIN").GetComponent<Image>().sprite;
            medal = canvas.FindChild("MED").GetComponent<Image>().sprite;
            dimonds = canvas.FindChild("DIMOND").GetComponent<Image>().sprite;
            ButtonGray = canvas.FindChild("button_gray").GetComponent<Image>().sprite;
            ButtonGreen = canvas.FindChild("button_green").GetComponent<Image>().sprite;
		}
	}

	public class BonusGroup : UIGroup
	{
		private static Dictionary<string, int> acf ;

		public BonusGroup(Transform root)
		{
			SetUp(root);
		}

		/// <summary>
		/// Block and Unblock only hide or show the button. They do not change the bar or the texts.
		/// </summary>
		public  void Block()
		{
			Btn.gameObject.SetActive(false);
		}

		public void Unblock()
		{
			Btn.gameObject.SetActive(true);
		}

		/// <summary>
		/// Branches are checked in order: Idle first, then Ready, otherwise in progress. Idle
		/// empties the bar and shows the produce time. Ready fills the bar and shows localized
		/// "ready" and "get". In progress fills the bar to Percent, shows the remaining time and
		/// uses the grey button.
		/// </summary>
		public void SetState(BonusStatus bonus)
		{
			if (bonus.Idle)
			{
			    var result = string.Empty;
                // The label is chosen by the bonus key. Any key other than the three listed leaves
                // the label empty.
                switch (bonus.Key)
                {
                    case "BONUS_1":
			            result = "90";
                        break;
			        case "BONUS_2":
			            result = "175";
                        break;
			        case "BONUS_3":
			            result = "265";
                        break;
			    }
				PBar.fillAmount = 0;
				Tm.text = bonus.ProduceTime;
				Txt.text = result;
                // An idle bonus gets the grey button while another bonus of the current cafe is in
                // progress, and the green one otherwise.
                Btn.image.sprite = GlobalStatus.I.GetCurrentCafe.Bonuses.BonusInProgress ? IcoStorage.ButtonGray : IcoStorage.ButtonGreen;
                // The IMG (1) child under the button is shown only in the idle state and hidden in
                // both other states.
                Btn.transform.FindChild("IMG (1)").gameObject.SetActive(true);
			}
			else if (bonus.Ready)
			{
				PBar.fillAmount = 1;
				Tm.text = LocalizationManager.Instance.GetString("ready");
				Txt.text = LocalizationManager.Instance.GetString("get");
				Btn.image.sprite = IcoStorage.ButtonGreen;
                Btn.transform.FindChild("IMG (1)").gameObject.SetActive(false);
			}
			else
			{
				PBar.fillAmount = bonus.Percent;
				Tm.text = bonus.Remains;
				Txt.text = LocalizationManager.Instance.GetString("get");
				Btn.image.sprite = IcoStorage.ButtonGray;
                Btn.transform.FindChild("IMG (1)").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the daily bonus slot. Clicking its button calls DeviceCtrl.I.GetDailyBonus. The
	/// listener is added in the constructor, so building two instances on the same root adds two
	/// listeners.
	/// </summary>
	public class LevelProgress
	{
	    private Image fillBar;
        private GameObject PBAR;
	    private Text txt_avard;
        private Text timer;
        private Button btn;
		public LevelProgress(Transform root)
		{
			PBAR = root.FindChild("PBAR").gameObject;
		    fillBar = PBAR.GetComponent<Image>();
            txt_avard = PBAR.transform.FindChild("TXT").GetComponent<Text>();
		    // This timer is the root's own TXT. The requirement text is a different TXT that sits
		    // under PBAR.
		    timer = root.transform.FindChild("TXT").GetComponent<Text>();
            btn = root.FindChild("BTN").GetComponent<Button>();
            btn.onClick.AddListener(Get);
		}

	    private void Get()
	    {
	        DeviceCtrl.I.GetDailyBonus();
	    }

	    private World.Daily Subj { get; set; }

	    /// <summary>
	    /// InProgress shows only the timer. Ready and Enabled shows only the button. Ready but not
	    /// Enabled shows only the bar, with the requirement text and RqPercent as its fill. Any
	    /// other state leaves visibility as it was.
	    /// </summary>
	    public void SetValues(World.Daily subj)
	    {
            Subj = subj;
            switch (subj.CState)
	        {
	            case World.CoolDown.State.InProgress:
                    PBAR.SetActive(false);
                    btn.gameObject.SetActive(false);
                    timer.gameObject.SetActive(true);
                    timer.text = subj.Remains;
                    break;
	            case World.CoolDown.State.Ready:
	                if (subj.Enabled)
	                {
                        PBAR.SetActive(false);
                        timer.gameObject.SetActive(false);
                        btn.gameObject.SetActive(true);
	                }
	                else
	                {
	                    PBAR.SetActive(true);
	                    txt_avard.text = subj.RqText;
                        fillBar.fillAmount = subj.RqPercent;
                        timer.gameObject.SetActive(false);
                        btn.gameObject.SetActive(false);
	                }
                    break;
	        }
	    }
	}

    public class CriticGroup
    {

        /// <summary>
        /// Both sprites are static and copied from the first slot that needs them, so all instances
        /// share them afterwards.
        /// </summary>
        private static Sprite device;

        private static Sprite device1;

        public CriticGroup(Transform root)
        {
            Root = root;
        }

        private Transform Root { get; set; }

        void Enable()
        {
            Root.gameObject.SetActive(true);
        }

        public void Disable()
        {
            Root.gameObject.SetActive(false);
        }

        /// <summary>
        /// The slot is enabled before the type switch, so a type other than Device or Jewel shows
        /// the slot with its previous contents.
        /// </summary>
        public void SetUp(World.CriticRq.CriticRec rec)
        {
            Enable();
            switch (rec.Type)
            {
                case World.CriticRq.CriticReqType.Device:
                    SetAsDevice(rec);
                    break;
                case World.CriticRq.CriticReqType.Jewel:
                    SetAsJevel(rec);
                    break;
            }
        }

        /// <summary>
        /// A device requirement always counts as one item, giving "0/1" or "1/1". When it is
        /// completed, the bar fills, the check mark shows, ICO (1) is hidden and raycastTarget is
        /// turned off so the slot's image no longer takes pointer hits.
        /// </summary>
        void SetAsDevice(World.CriticRq.CriticRec rec)
        {
            if (device == null)
            {
                device = Root.parent.FindChild("IMG").GetComponent<Image>().sprite;
            }
            if (device1 == null)
            {
                device1 = Root.parent.FindChild("IMG (1)").GetComponent<Image>().sprite;                
            }
            Root.FindChild("ICO (1)").GetComponent<Image>().sprite = device;
            Root.FindChild("ICO").GetComponent<Image>().sprite = device1;
            Root.FindChild("TXT").GetComponent<Text>().text = "Device";
            var requiredCount = 1;
            var completedCount = rec.Completed ? 1 : 0;
            Root.FindChild("TXT").GetComponent<Text>().text = "" + completedCount + "/" + requiredCount;
            Image bar = Root.FindChild("IMG/PBAR").GetComponent<Image>();
            bar.fillAmount = (completedCount);
            if (completedCount >= 1)
            {
                Root.FindChild("galochka").gameObject.SetActive(true);
                Root.FindChild("ICO (1)").gameObject.SetActive(false);
                Root.GetComponent<Image>().raycastTarget = false;
            }
            else
            {
                Root.FindChild("galochka").gameObject.SetActive(false);
                Root.FindChild("ICO (1)").gameObject.SetActive(true);
                Root.GetComponent<Image>().raycastTarget = true;
            }
        }

        /// <summary>
        /// Finds the first jewel config whose Name equals rec.Key, and First throws if there is
        /// none. Collected is clamped to the range from 0 to Count. For example, Collected 5 with
        /// Count 3 shows "3/3" with a full bar and the check mark.
        /// </summary>
        void SetAsJevel(World.CriticRq.CriticRec rec)
        {
            var jewelConfigs = BalanceWrapper.Inst.GetConfigs<UserData.Settings.JewelConfig>().ToList();            
            var jewelConfig = jewelConfigs.First(arg => arg.Name == rec.Key);
            var jewelRenderer = DataManager.GetBundleByGuid<JewelRenderer>(jewelConfig.Guid);
            if (jewelRenderer == null)
            {
                Debug.LogError(" NOF !!" + rec.Key);
            }
            Root.FindChild("ICO").GetComponent<Image>().sprite = jewelRenderer.Icon;
            var cur =  Mathf.Clamp(rec.Collected, 0, rec.Count);
            Root.FindChild("TXT").GetComponent<Text>().text = "" + cur + "/" + rec.Count;
			Image bar = Root.FindChild("IMG/PBAR").GetComponent<Image>();
	        // The float cast avoids integer division. For example, 2 of 4 gives 0.5, and the
	        // completed look applies only at 1.
	        var tofill = cur/(float) rec.Count;
            bar.fillAmount = tofill;
            if (tofill >= 1)
            {
                Root.FindChild("galochka").gameObject.SetActive(true);
                Root.FindChild("ICO (1)").gameObject.SetActive(false);
                Root.GetComponent<Image>().raycastTarget = false;
            }
            else
            {
                Root.FindChild("galochka").gameObject.SetActive(false);
                Root.FindChild("ICO (1)").gameObject.SetActive(true);
                Root.GetComponent<Image>().raycastTarget = true;
            }   
        }
    }


}
