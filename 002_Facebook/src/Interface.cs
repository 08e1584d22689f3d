/*
 * Hosts the game's UI windows as children of one singleton behaviour and creates each window from
 * its prefab when it is first asked for. GetPart clones the prefab held by DataManager, parents it
 * here and usually caches it in m_opened by type; that cache is what CloseAll destroys and what
 * IsAnyShown and the Escape handler inspect. The nested Part class is the base for windows. It
 * owns a Canvas that is enabled to show and disabled to hide, can slide its content using
 * InterfaceCurves, and raises start and finish events around each transition. While a slide runs,
 * the event system is switched off.
 */
using Core.Utility;
using GameData.Progress;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;

[SingleBehaviour("scripts/behaviours/interface", true)]
public class Interface : SingleBehaviour<Interface>
{
	[RequireComponent(typeof(Canvas))]
	public abstract class Part : Bundle
	{
		/// <summary>
		/// Optional collider that is enabled when showing starts and disabled when hiding finishes;
		/// a null value is skipped.
		/// </summary>
		public Collider2D block_collider;

		[SerializeField]
		private InterfaceCurves m_curves;

		[SerializeField]
		protected Transform m_content;

		/// <summary>
		/// Read only by Interface.Update: when this is the top shown window, Escape hides it.
		/// </summary>
		[SerializeField]
		private bool m_hideByBackButton;

		[SerializeField]
		private bool m_useFix = true;

		[SerializeField]
		protected bool m_needShadow = true;

		[SerializeField]
		private bool m_playApperSound = true;

		/// <summary>
		/// True while Move runs. CloseAll reads it to turn the event system back on, because
		/// destroying the window stops the coroutine before it can do that itself.
		/// </summary>
		private bool m_moved;

		protected Canvas m_canvas;

		/// <summary>
		/// Count of live instances per GameObject name, raised in Awake and lowered in OnDestroy;
		/// one dictionary is shared by every Part type.
		/// </summary>
		public static Dictionary<string, int> Reperences = new Dictionary<string, int>();

		public bool IsShown
		{
			get
			{
				return this.m_canvas != null && this.m_canvas.enabled;
			}
		}

		public bool IsMoved
		{
			get
			{
				return this.m_moved;
			}
		}

		/// <summary>
		/// Move waits frame by frame while this is false before starting a show slide, so a
		/// subclass can clear it to keep the panel off screen; Awake sets it to true.
		/// </summary>
		protected bool EnableMove { private get; set; }

		public bool Soft
		{
			get
			{
				return this.m_curves != null;
			}
		}

		public float AppearTime
		{
			get
			{
				if (this.m_curves != null)
				{
					return this.m_curves.Time;
				}
				return 0f;
			}
		}

		public Canvas Canvas
		{
			get
			{
				return this.m_canvas;
			}
		}

		public bool HideByBackButton
		{
			get
			{
				return this.m_hideByBackButton;
			}
		}

		public bool IsShowProcess
		{
			get;
			protected set;
		}

		public bool IsHideProcess
		{
			get;
			protected set;
		}

		public event Action OnShowStart;

		public event Action OnShowFinish;

		public event Action OnHideStart;

		public event Action OnHideFinish;

		void ColliderActivate()
		{
			if (block_collider == null)
				return;

			block_collider.enabled = true;
		}

		void ColliderDeactivate()
		{
			if (block_collider == null)
				return;

			block_collider.enabled = false;
		}

		/// <summary>
		/// Windows start hidden because the canvas is disabled here, so IsShown stays false until
		/// ShowInternal enables it. The name counter is created at zero the first time a name is
		/// seen and then incremented, so the first instance of a name ends at 1.
		/// </summary>
		protected virtual void Awake()
		{
			this.m_canvas = base.GetComponent<Canvas>();
			this.m_canvas.worldCamera = Camera.main;
			this.m_canvas.enabled = false;

			if (!Part.Reperences.ContainsKey(name))
			{
				Part.Reperences[name] = 0;
			}

			Part.Reperences[name]++;
			this.EnableMove = true;
		}

		private IEnumerator Fix()
		{
			Camera camera = UnityEngine.Object.FindObjectOfType<Camera>();
			Vector3 startCameraPosition = camera.transform.position;
			if (this.m_content != null)
			{
				float startContentPositionX = this.m_content.position.x;
				while (true)
				{
					float delta = camera.transform.position.x - startCameraPosition.x;
					yield return new WaitForSeconds(0.2f);
					this.m_content.position = new Vector3(startContentPositionX + delta, this.m_content.position.y, this.m_content.position.z);
					yield return null;
				}
			}
			yield break;
		}

		/// <summary>
		/// Returns at once if the canvas is already enabled, so a repeated show neither replays the
		/// sound nor restarts the slide. The canvas is enabled before the slide begins, so the
		/// panel is visible while it moves in. With curves, IsShowProcess is cleared and
		/// OnShowFinish raised from Move's callback; without them, both happen right away.
		/// </summary>
		private void ShowInternal(bool forceWithoutCurves = false)
		{
			if (this.m_canvas.enabled)
			{
				return;
			}

			if (m_playApperSound)
				MusicManager.Inst.PlayOneShot(GeneralSoundType.PopupAppear);

			this.ColliderActivate();
			this.m_canvas.enabled = true;
			ActionUtility.SafeInvoke(this.OnShowStart);

			this.IsShowProcess = true;
			if (this.m_curves != null && !forceWithoutCurves)
			{
				// Slides the content from a local offset of 1536 on y to its rest position; Move
				// itself shows the background once movement is allowed to begin.
				base.StartCoroutine(Move(new Vector3(0f, 1536f), Vector3.zero, new Func<float, float>(this.Appear), delegate
				{
					this.IsShowProcess = false;
					ActionUtility.SafeInvoke(this.OnShowFinish);
				}, true));
			}
			else
			{
				// Move does not run on this path, so the shadow background has to be shown here.
				if (this.m_needShadow)
				{
					GameManager.Inst.ShowBackground(this.m_canvas.sortingOrder, base.gameObject);
				}
				this.IsShowProcess = false;
				ActionUtility.SafeInvoke(this.OnShowFinish);
			}
		}

		/// <summary>
		/// Disables the camera's DragTarget so the scene cannot be dragged behind the window;
		/// ShowWithoutCurves skips this step.
		/// </summary>
		public virtual void Show()
		{
			var dragComponent = UnityEngine.Object.FindObjectOfType<Camera>().GetComponent<DragTarget>();
			dragComponent.enabled = false;

			ShowInternal(false);
		}

		public void ShowWithoutCurves()
		{
			ShowInternal(true);
		}

		/// <summary>
		/// Turns camera dragging back on before hiding starts; HideWithoutCurves leaves dragging as
		/// it is.
		/// </summary>
		public virtual void Hide()
		{
			var dragComponent = UnityEngine.Object.FindObjectOfType<Camera>().GetComponent<DragTarget>();
			dragComponent.enabled = true;

			HideInternal(false);
		}

		public void HideWithoutCurves()
		{
			HideInternal(true);
		}

		/// <summary>
		/// Does nothing if the canvas is already disabled. OnHideStart fires at once, but the
		/// collider, canvas and background are switched off only in the finishing action, which
		/// runs after the slide or immediately when there are no curves.
		/// </summary>
		public void HideInternal(bool forceWithoutCurves = false)
		{
			if (!this.m_canvas.enabled)
			{
				return;
			}

			ActionUtility.SafeInvoke(this.OnHideStart);

			this.IsHideProcess = true;

			Action action = delegate
			{
				// If the canvas is already off when the action runs, none of the finishing steps
				// run and OnHideFinish is not raised.
				if (this.m_canvas.enabled)
				{
					ColliderDeactivate();
					this.m_canvas.enabled = false;
					this.IsHideProcess = false;
					ActionUtility.SafeInvoke(this.OnHideFinish);
					if (this.m_needShadow)
					{
						GameManager.Inst.HideBackground(base.gameObject);
					}
				}
			};

			if (this.m_curves != null && !forceWithoutCurves)
			{
				// Hide passes a start of (0,-1536) and an end of zero; because Hide(float) reads
				// the curve backwards, the panel begins at rest and ends at the offset.
				base.StartCoroutine(Move(new Vector3(0f, -1536f), Vector3.zero, new Func<float, float>(this.Hide), action));
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// The result is not clamped, so a curve value above 1 or below 0 overshoots the endpoints:
		/// from (0,0,0) to (0,10,0) with t = 1.2 gives (0,12,0).
		/// </summary>
		public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
		{
			return new Vector3(from.x + ((to.x - from.x) * t), from.y + ((to.y - from.y) * t), from.z + ((to.z - from.z) * t));
		}

		/// <summary>
		/// Places the content at one end in local space, waits a frame, converts both ends to world
		/// space, then interpolates with evaluate over m_curves.Time seconds. The test start.y &gt;
		/// end.y tells a show (start above rest) from a hide, and only the show branch waits for
		/// EnableMove and turns on the background. The event system stays disabled for the whole
		/// run and is re-enabled after the callback.
		/// </summary>
		IEnumerator Move(Vector3 start, Vector3 end, Func<float, float> evaluate, Action callback, bool needPositionHack = false)
		{
			Camera camera = UnityEngine.Object.FindObjectOfType<Camera>();

			Vector3 startCameraPosition = camera.transform.position;

			this.m_moved = true;
			MainManager.Inst.DisabeleEventSystem();

			if (start.y > end.y)
			{
				m_content.localPosition = start;
				yield return 0;

				// difpos is applied through the content's own transform, so the far end is
				// measured from where the content now sits.
				var difpos = end - start;
				start = m_content.position;
				end = m_content.TransformPoint(difpos);
				// Вычисляем конечную позицию
				// Переходим к следующему кадру. В этот момент начается позиционирование

				while (!EnableMove) // Ждём, когда можно начать движение
					yield return 0;

				if (m_needShadow) // Включаем фон после начала
				{
					GameManager.Inst.ShowBackground(this.m_canvas.sortingOrder, base.gameObject);
				}
			}
			else
			{
				m_content.localPosition = end;
				yield return 0;

				var difpos = start - end;
				end = m_content.position;
				start = m_content.TransformPoint(difpos);
				// Вычисляем начальную позицию
				// Позицию установили на конечную. Теперь принудительно переходим к следующему кадру.
			}

			yield return 0;
			// Начинаем анимацию
			float currentTime = 0.0f;
			// unitTime scales elapsed time to the 0..1 range: with Time 0.45 s, 0.225 s elapsed
			// gives evaluate(0.5).
			float unitTime = 1.0f / this.m_curves.Time;

			Vector3 startLocal = start;
			Vector3 endLocal = end;
			while (currentTime < this.m_curves.Time)
			{
				// Both endpoints are shifted by how far the camera has moved on x since the
				// coroutine began, so the panel keeps its place on screen while the camera pans.
				float delta = camera.transform.position.x - startCameraPosition.x;

				start.x = startLocal.x + delta;
				end.x = endLocal.x + delta;
				float t = evaluate(currentTime * unitTime);
				m_content.position = Lerp(start, end, t);
				yield return 0;
				// Time advances only after the frame is yielded, so the last fraction evaluated is
				// below 1; the assignment after the loop puts the content exactly at end.
				currentTime += UnityEngine.Time.deltaTime;
			}

			m_content.position = end;
			ActionUtility.SafeInvoke(callback);
			this.m_moved = false;
			MainManager.Inst.EnableEventSystem();

			yield break;
		}

		private float Appear(float t)
		{
			return this.m_curves.AppearCurve.Evaluate(t);
		}

		private float Hide(float t)
		{
			// Reads the appear curve backwards, so hiding replays the appear motion in reverse.
			return this.m_curves.AppearCurve.Evaluate(1f - t);
		}

		protected virtual void OnDestroy()
		{
			// Balances the increment that Awake made for this name.
			Part.Reperences[this.name]--;
		}
	}

	private Icons m_icons;

	private Loading m_loading;

	/// <summary>
	/// Windows created through GetPart with addToDict true, keyed by their exact type; Icons and
	/// Loading are never stored here.
	/// </summary>
	private Dictionary<Type, Bundle> m_opened = new Dictionary<Type, Bundle>();

	public event Action<string, object> OnWindowShow;

	public event Action<string, string, string, string> OnAction;

	public event Action<int, bool> OnRateLevel;

	public event Action<string, int> OnRateUs;

	public event Action<List<SocialItem>> OnReceiveItem;

	public event Action<RecipeConfig> OnRecipeDescriptionShow;

	public event Action<bool> OnInterviewEvent;

	/// <summary>
	/// The three HUD types are skipped, so a visible HUD on its own does not count as an open
	/// window.
	/// </summary>
	public bool IsAnyShown
	{
		get
		{
			foreach (Bundle current in m_opened.Values)
			{
				Part part = current as Part;
				if (part != null && part.IsShown)
				{
					if (!(part is CafeHud) && !(part is GameHud) && !(part is VipGameHud))
						return true;
				}
			}
			return false;
		}
	}

	public bool ShopAvailable
	{
		get
		{
			// Example: with ShopLevelAccess set to 5, the shop becomes available once CurrentIndex
			// reaches 4.
			return ProfileWrapper.Inst.Levels.CurrentIndex >= BalanceWrapper.Inst.Settings.General.ShopLevelAccess - 1;
		}
	}

	/// <summary>
	/// Searches every Part in the scene, not only m_opened, picks the enabled canvas with the
	/// highest sortingOrder and strips the "(Clone)" suffix Unity adds to instantiated objects;
	/// returns an empty string when nothing is shown.
	/// </summary>
	public string TopWindow
	{
		get
		{
			Part part = (
				from b in UnityEngine.Object.FindObjectsOfType<Part>()
				where b.Canvas.enabled
				orderby b.Canvas.sortingOrder descending
				select b).FirstOrDefault<Part>();
			return (!(part != null)) ? string.Empty : part.name.Replace("(Clone)", string.Empty);
		}
	}

	/// <summary>
	/// Created together with Loading; Init builds both whenever either getter finds its own field
	/// null.
	/// </summary>
	public Icons Icons
	{
		get
		{
			if (this.m_icons == null)
			{
				this.Init();
			}
			return this.m_icons;
		}
	}

	public Loading Loading
	{
		get
		{
			if (this.m_loading == null)
			{
				this.Init();
			}
			return this.m_loading;
		}
	}

	/// <summary>
	/// Only a FairLevelConfig selects the fair variant; null or any other config gets the regular
	/// screen.
	/// </summary>
	public ResultScreen GetResultScreen(LevelConfig levelConfig = null)
	{
		return levelConfig != null && levelConfig is FairLevelConfig ?(ResultScreen) ResultScreenFair:ResultScreen;
	}

	private ResultScreen ResultScreen
	{
		get
		{
			return this.GetPart<ResultScreen>(true);
		}
	}

	private ResultScreenFair ResultScreenFair
	{
		get
		{
			return this.GetPart<ResultScreenFair>(true);
		}
	}

	public AboutRandomBoxWindow AboutRandomBoxWindow
	{
		get
		{
			return this.GetPart<AboutRandomBoxWindow>(true);
		}
	}

	public ShareEggWindow ShareEggWindow
	{
		get
		{
			return this.GetPart<ShareEggWindow>(true);
		}
	}

	public CafeHud CafeHud
	{
		get
		{
			return this.GetPart<CafeHud>(true);
		}
	}

	public GameShop GameShop
	{
		get
		{
			return this.GetPart<GameShop>(true);
		}
	}

	public GameHud GameHud
	{
		get
		{
			return this.GetPart<GameHud>(true);
		}
	}

	public VipGameHud VipGameHud
	{
		get
		{
			return this.GetPart<VipGameHud>(true);
		}
	}

	public RecipeBook RecipeBook
	{
		get
		{
			return this.GetPart<RecipeBook>(true);
		}
	}

	public FairBook FairBook
	{
		get
		{
			return this.GetPart<FairBook>(true);
		}
	}

	public SystemUI SystemUI
	{
		get
		{
			return this.GetPart<SystemUI>(false);
		}
	}

	public StartWindow GetStartGameWindow(LevelConfig levelConfig = null)
	{
		return levelConfig != null && levelConfig is FairLevelConfig ? (StartWindow)StartGameWindowFair : StartGameWindow;
	}

	StartWindow StartGameWindow
	{
		get
		{
			return this.GetPart<StartWindow>(true);
		}
	}

	private StartWindowFair StartGameWindowFair
	{
		get
		{
			return this.GetPart<StartWindowFair>(true);
		}
	}

	public AddMovesWindow AddMovesWindow
	{
		get
		{
			return this.GetPart<AddMovesWindow>(true);
		}
	}

	public RandomBoxDeviceWindow RandomBoxDeviceWindow
	{
		get
		{
			return this.GetPart<RandomBoxDeviceWindow>(true);
		}
	}

	public BonusShopWindow BonusShopWindow
	{
		get
		{
			return this.GetPart<BonusShopWindow>(true);
		}
	}

	public InviteWindow InviteWindow
	{
		get
		{
			return this.GetPart<InviteWindow>(true);
		}
	}

	public SendBonusesWindow SendBonusesWindow
	{
		get
		{
			return this.GetPart<SendBonusesWindow>(true);
		}
	}

	public PostboxWindow PostboxWindow
	{
		get
		{
			return this.GetPart<PostboxWindow>(true);
		}
	}

	public ReceiveLifeWindow ReceiveLifeWindow
	{
		get
		{
			return this.GetPart<ReceiveLifeWindow>(true);
		}
	}

	public ThanksFriendWindow ThanksFriendWindow
	{
		get
		{
			return this.GetPart<ThanksFriendWindow>(true);
		}
	}

	public OvertakeWindow OvertakeWindow
	{
		get
		{
			return this.GetPart<OvertakeWindow>(true);
		}
	}

	public NewRecipeWindow NewRecipeWindow
	{
		get
		{
			return this.GetPart<NewRecipeWindow>(true);
		}
	}

	public RecipeDescriptionNew RecipeDescription
	{
		get
		{
			return this.GetPart<RecipeDescriptionNew>(true);
		}
	}

	public AdWindow AdWindow
	{
		get
		{
			return this.GetPart<AdWindow>(true);
		}
	}

	public SpecialOfferBeginnerPackWindow SpecialOfferWindow
	{
		get
		{
			return this.GetPart<SpecialOfferBeginnerPackWindow>(true);
		}
	}

	public Banner Banner
	{
		get
		{
			return this.GetPart<Banner>(true);
		}
	}

	public FairVictoryWindow FairVictoryWindow
	{
		get
		{
			return this.GetPart<FairVictoryWindow>(true);
		}
	}

	/// <summary>
	/// Both parts are fetched with addToDict false, so neither enters m_opened and CloseAll never
	/// destroys them; the null checks in the Icons and Loading getters keep Init from running again
	/// once the fields are set.
	/// </summary>
	private void Init()
	{
		this.m_loading = this.GetPart<Loading>(false);
		this.m_icons = this.GetPart<Icons>(false);
	}

	/// <summary>
	/// Destroys every cached window. For a window still sliding, the event system is turned back on
	/// here, because its Move coroutine ends with the object before it reaches EnableEventSystem.
	/// </summary>
	public void CloseAll()
	{
		Dictionary<Type, Bundle> dictionary = new Dictionary<Type, Bundle>();
		foreach (Bundle current in this.m_opened.Values)
		{
			Part part = current as Part;
			if (part != null && part.IsMoved)
			{
				MainManager.Inst.EnableEventSystem();
			}
			UnityEngine.Object.Destroy(current.gameObject);
		}
		this.m_opened.Clear();

		this.m_opened = dictionary;
	}

	/// <summary>
	/// Returns the cached instance for T if there is one. Otherwise it clones the prefab
	/// DataManager holds for T, parents it under this object while keeping its world position, and
	/// caches it when addToDict is true. A type that was not cached is instantiated again on the
	/// next call.
	/// </summary>
	private T GetPart<T>(bool addToDict = true) where T : Bundle
	{
		Type typeFromHandle = typeof(T);
		Bundle bundle = null;
		if (!this.m_opened.TryGetValue(typeFromHandle, out bundle))
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(DataManager.GetBundleByType<T>().gameObject);
			gameObject.transform.SetParent(base.transform, true);
			bundle = gameObject.GetComponent<T>();
			if (addToDict)
			{
				this.m_opened.Add(typeFromHandle, bundle);
			}
		}
		return (T)((object)bundle);
	}

	/// <summary>
	/// Each Generate method only forwards its arguments to the matching event through
	/// ActionUtility.SafeInvoke, so windows can report without holding references to subscribers.
	/// </summary>
	public void GenerateShowEvent(string type, object par)
	{
		ActionUtility.SafeInvoke(this.OnWindowShow, type, par);
	}

	public void GenerateActionEvent(string uiName, string uiAction, string uiType, string uiLocation)
	{
		ActionUtility.SafeInvoke(this.OnAction, uiName, uiAction, uiType, uiLocation);
	}

	public void GenerateRateLevelEvent(int rating, bool ifRated)
	{
		ActionUtility.SafeInvoke(this.OnRateLevel, rating, ifRated);
	}

	public void GenerateRateUsEvent(string result, int rating)
	{
		ActionUtility.SafeInvoke(this.OnRateUs, result, rating);
	}

	public void GenerateReceiveItemEvent(List<SocialItem> list)
	{
		ActionUtility.SafeInvoke(this.OnReceiveItem, list);
	}

	public void GenerateRecipeDescriptionShowEvent(RecipeConfig recipeConfig)
	{
		ActionUtility.SafeInvoke(this.OnRecipeDescriptionShow, recipeConfig);
	}

	public void GenerateInterviewEvent(bool value)
	{
		ActionUtility.SafeInvoke(this.OnInterviewEvent, value);
	}

	/// <summary>
	/// Escape is handled only while MainManager allows input. If any window or popup is shown, only
	/// the topmost by sortingOrder is considered, and it closes only if it has HideByBackButton
	/// set; otherwise the key press has no effect. If nothing is shown, the level index is above 1
	/// and no loading is running, the quit popup is offered instead.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && MainManager.Inst.InputEnabled)
		{
			if (this.IsAnyShown || PopupManager.Inst.IsShowingPopup)
			{
				// Popups are merged in as Parts so that windows and popups share one ranking by
				// sortingOrder; for example, a popup at order 200 outranks a window at 100.
				List<Part> list = (from bundle in this.m_opened.Values.ToList().FindAll((Bundle a) => a != null && (a as Part).IsShown) select bundle as Part).ToList<Part>();
				list.AddRange((from a in PopupManager.Inst.AllPopups.Values.ToList().FindAll((Popup a) => a != null && a.IsShown)
							   select a).Cast<Part>());
				list = list.OrderByDescending((Part c) => c.Canvas.sortingOrder).ToList<Part>();
				// Regular windows close through the full Hide, which also turns camera dragging
				// back on, while popups close through HideNone.
				if (list[0].HideByBackButton && !(list[0] is Popup))
				{
					((Interface.Part)list[0]).Hide();
				}
				else if (list[0].HideByBackButton)
				{
					((Popup)((object)list[0])).HideNone();
				}
			}
			else if (ProfileWrapper.Inst.Levels.CurrentIndex > 1 && !this.Loading.IsLoading)
			{
				PopupManager.Inst.ShowPopup<Popup>(BalanceWrapper.Inst.Settings.General.PopupSettings.QuitGamePopup, null);
			}
		}
	}
}
