/*
 * Runs the in-game HUD for a VIP level. Listen hooks the HUD to a board's handler events, and each
 * scored step then becomes floating score texts, win and fail goal counters, and a three-stage
 * dish image. Collected pieces are animated flying into the goal icons. Init must run before steps
 * arrive, because DishCookState indexes the dish stages that SetDataFormRecipeGameBundle stores,
 * and DisplayGoals sizes the bars and builds the goal icons. The shared fields m_gameResult,
 * m_freezeCounters and m_endGame decide which counters may move and whether the game menu can
 * open, and every frame Update re-lays out camera, background and bonus buttons when width and
 * height swap.
 */
using UnityEngine;
using GameHudItems;
using Core.Utility;
using UI.Extensions;
using System;
using GameData.Progress;
using UserData.Progress;
using UserData.Settings;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Puzzle.Steps;

public class VipGameHud : Interface.Part
{
	/// <summary>
	/// Raised from OnGameEndedHandler with the stored result, after the game menu has been hidden.
	/// </summary>
	public event Action<GameResult> OnCompleteScoreCounting;

	[SerializeField]
	private ScoreTextItemSpawner m_scoreTextItemSpawner;

	#region progress

	[SerializeField]
	private ProgressBar m_winProgress;
	[SerializeField]
	private TextCounter m_winText;

	[SerializeField]
	private ProgressBar m_failProgress;
	[SerializeField]
	private TextCounter m_failText;

	[SerializeField]
	private UnityEngine.UI.Image m_friendAvatar;
	[SerializeField]
	private GameObject m_visitor;
	[SerializeField]
	private Transform m_visitorParent;
	[SerializeField]
	private UnityEngine.UI.Image m_dish;
	/// <summary>
	/// Bonus buttons whose clicks are wired to the board's ActivateBonus in Listen; null slots are
	/// removed there before wiring.
	/// </summary>
	[SerializeField]
	private List<BonusItem> m_bonuses = new List<BonusItem>();

	/// <summary>
	/// These three are shown or hidden in Init according to the profile's bonus access for the
	/// current level.
	/// </summary>
	[SerializeField]
	private BonusItem m_bonusHB;
	[SerializeField]
	private BonusItem m_bonusDRJ;
	[SerializeField]
	private BonusItem m_bonusCB;

	[SerializeField]
	private UnityEngine.UI.Button m_settingsButton;

	[SerializeField]
	private GameObject m_winGoalPlace;
	[SerializeField]
	private GameObject m_failGoalPlace;
	[SerializeField]
	private GameObject m_goal;
	[SerializeField]
	private UnityEngine.UI.Image m_goalsIcon;

	[SerializeField]
	private Transform m_dot;

	[SerializeField]
	private Animation m_animationGood;
	[SerializeField]
	private Animation m_animationBad;

	[SerializeField]
	private AnimationClip m_goalUpdate;

	[SerializeField]
	private UnityEngine.UI.Text m_levelNumber;

	[SerializeField]
	private GameObject m_bonusTip;
	[SerializeField]
	private UnityEngine.UI.Text m_bonusTipText;

	/// <summary>
	/// Divisor for the flight time in UpdateGoalAnim: a distance of 800 at speed 1000, with a
	/// random factor of 2, flies in 0.4 s.
	/// </summary>
	[SerializeField]
	private float m_speed = 1000f;

	/// <summary>
	/// Fixed duration of the GetGoals flight, independent of distance.
	/// </summary>
	[SerializeField]
	private float m_goalFlyTime = 0.55f;

    /// <summary>
    /// Assigned only here and in OnGameEndedHandler; the fail counters move only while it is None
    /// or Victory.
    /// </summary>
    private GameResult m_gameResult = GameResult.None;

    /// <summary>
    /// Список целей для победы.
    /// </summary>
    private List<GameObject> m_winGoals = new List<GameObject>();
    /// <summary>
    /// Список целей для поражения.
    /// </summary>
    private List<GameObject> m_failGoals = new List<GameObject>();


	/// <summary>
	/// Dish stage objects of the instantiated recipe bundle; DishCookState reads indices 0, 1 and
	/// 2, so the bundle needs at least three.
	/// </summary>
	private GameObject[] m_dishInGame;
	#endregion progress

	private Board m_board;
	private Recipe m_realRecipe;
	private Level m_level;

	public List<BonusItem> Bonuses
	{
		get
		{
			return this.m_bonuses;
		}
	}

	/// <summary>
	/// Set on the last user step; while true, UpdateGoals stops after the dish update and leaves
	/// both counters as they are.
	/// </summary>
	private bool m_freezeCounters = false;

	private SkeletonAnimation m_visitorAnimator;

	public FriendConfig Friend
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake();
		// Pools 25 score text spawners once per HUD so floating scores are reused rather than
		// created per step.
		ObjectPoolManager.Inst.InitPool(this.m_scoreTextItemSpawner, 25);
	}

	protected override void OnDestroy()
	{
		// Removes the same handler delegates that Listen added, for the board stored by the latest
		// Listen call.
		if (this.m_board != null)
		{
			this.m_board.Data.Handler.OnSpawnScoreTime -= this.OnSpawnScoreTimeHandler;
			this.m_board.Data.Handler.OnWinStep -= this.HideGameSetting;
			this.m_board.Data.Handler.OnStartGame -= this.OnStartGameHandler;
			this.m_board.Data.Handler.OnGameEnded -= this.OnGameEndedHandler;
			this.m_board.Data.Handler.OnWinJewelConvert -= OnWinJewelConvertHandler;
		}
	}

    /// <summary>
    /// Скрывает кнопку меню игры.
    /// </summary>
	private void HideGameSetting()
	{
        // Reached from OnWinStep and from OnGameEndedHandler, so after a win or end the menu popup
        // closes, the button goes inert and ShowSettings refuses.
        m_endGame = true;
		Popup gameMenu = PopupManager.Inst.GetPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.GameMenuPopup);
		if (gameMenu != null)
		{
			gameMenu.HideNone();
		}
        m_settingsButton.interactable = !m_endGame;
	}

	private void OnSpawnScoreTimeHandler(GameStep gameStep)
	{
		// Counters are applied for this step before the last-step freeze, so the final step's
		// values are still shown.
		ScoreTextItemSpawner.SpawnScore(this.m_scoreTextItemSpawner, gameStep, this.m_board);
		this.UpdateGoals(gameStep);

		if (gameStep.LastUserStep)
		{
			LastUserStepHandler();
		}
	}

	private void OnWinJewelConvertHandler(Core.Index2D index, int score)
	{
		// Each jewel converted at the win adds one to the fail bar and its text.
		m_failProgress.Value++;
		m_failText.SetValue((int)m_failProgress.Value);

		ScoreTextItemSpawner.SpawnScore(this.m_scoreTextItemSpawner, m_board, index, score);
	}

    public void SpawnScoreAtPlace(Core.Index2D index, int score)
    {
        ScoreTextItemSpawner.SpawnScore(this.m_scoreTextItemSpawner, m_board, index, score);
    }

	private void OnStartGameHandler(StartGameStep step)
	{
		this.UpdateGoals(step);
	}

	public void Listen(Board whom, FriendConfig friend)
	{
		if (this.m_board != null)
		{
			// Unhooks bonus clicks from the board passed to the previous Listen call before they
			// are wired to the new one.
			this.m_bonuses.ForEach(c => c.OnClickBonus -= this.m_board.ActivateBonus);
		}
		this.m_board = whom;
		this.Friend = friend;
		this.m_board.Data.Handler.OnSpawnScoreTime += this.OnSpawnScoreTimeHandler;
		this.m_board.Data.Handler.OnWinStep += this.HideGameSetting;
		this.m_board.Data.Handler.OnStartGame += this.OnStartGameHandler;
		this.m_board.Data.Handler.OnGameEnded += this.OnGameEndedHandler;
		this.m_board.Data.Handler.OnWinJewelConvert += this.OnWinJewelConvertHandler;
		this.m_dish.enabled = false;
		// Dropping null slots here keeps this ForEach and the unselect and update loops from
		// hitting a missing bonus.
		m_bonuses.RemoveAll(c => c == null);
		this.m_bonuses.ForEach(c =>
		{
			c.OnClickBonus += whom.ActivateBonus;
		});
		// LoadFriend throws if the avatar has no Spin component.
		StartCoroutine(LoadFriend(friend));
        // Re-enables the menu button for the new game, undoing HideGameSetting.
        m_endGame = false;
        m_settingsButton.interactable = !m_endGame;
	}

	private void OnGameEndedHandler(GameResult result)
	{
		// The result is stored before the event fires, so subscribers and later UpdateGoals calls
		// see it.
		HideGameSetting();
		this.m_gameResult = result;
		this.OnCompleteScoreCounting.SafeInvoke(this.m_gameResult);
	}

	private void LastUserStepHandler()
	{
		// Only the win text is frozen here; the early return in UpdateGoals keeps the fail counter
		// still as well.
		this.m_freezeCounters = true;
		this.m_winText.Freeze();
	}

	public void UnFreeze()
	{
		this.m_freezeCounters = false;
		this.m_winText.UnFreeze();
		this.m_failText.UnFreeze();
		// Integer division: a fail goal count of 7 sets the fail bar and text to 3.
		int maxGoals = this.m_board.Data.Settings.GoalsSettings.VipFailCollectGoal.Count / 2;
		this.m_failProgress.Value = maxGoals;
		this.m_failText.SetValue(maxGoals);
	}

	public void Init(Level level)
	{
		// Looks up the player's recipe for this level and loads its game bundle;
		// SetDataFormRecipeGameBundle throws if that bundle has no in-game images.
		this.m_realRecipe = ProfileWrapper.Inst.Recipes[level];
		this.m_level = level;
		this.m_levelNumber.text = level.Config.GetLevelNumber(null);
		this.m_visitor.gameObject.SetActive(true);
		RecipeGameBundle bundle = DataManager.GetBundleByGuid<RecipeGameBundle>(this.m_realRecipe.Config.GameGuid);
		SetDataFormRecipeGameBundle(bundle);
		m_dish.enabled = false;

		//! bonuses
		m_bonusHB.SetActive(ProfileWrapper.Inst.BonsesAccess(BonusType.HummerBonus, this.m_level.Config.Number, this.m_level.Config is FairLevelConfig));
		m_bonusDRJ.SetActive(ProfileWrapper.Inst.BonsesAccess(BonusType.DestroyRandomJewels, this.m_level.Config.Number, this.m_level.Config is FairLevelConfig));
		m_bonusCB.SetActive(ProfileWrapper.Inst.BonsesAccess(BonusType.CandyBoomb, this.m_level.Config.Number, this.m_level.Config is FairLevelConfig));
	}

	public void DisplayVisitor(Visitor visitor)
	{
		// The current visitor object, including the one assigned in the scene, is destroyed first
		// so only one visitor sits under the parent.
		if (this.m_visitor != null)
		{
			GameObject.Destroy(this.m_visitor);
			this.m_visitor = null;
		}

		this.m_visitorParent.gameObject.SetActive(true);
		VisitorGameBundle visitorInGame = DataManager.GetBundleByGuid<VisitorBundle>(visitor.Config.GameGuid).Game;
		m_visitorParent.rotation = Quaternion.identity;
		var newVis = GameObject.Instantiate(visitorInGame.gameObject);
		newVis.transform.SetParent(this.m_visitorParent);
		// The prefab's position is reused as the local offset under the parent.
		newVis.transform.localPosition = visitorInGame.transform.position;
		newVis.transform.localScale = visitorInGame.transform.localScale; 
		this.m_visitor = newVis;
		// The skeleton animator is kept for the sad, happy and idle animations and for Hide.
		this.m_visitorAnimator = newVis.GetComponent<VisitorGameBundle>().Animator;
		this.m_visitorAnimator.Init();
	}

	public void DisplayGoals(Board board)
	{
		// Icons from an earlier call are destroyed so repeated calls do not stack them.
		m_winGoals.ForEach(g => GameObject.Destroy(g));
		m_failGoals.ForEach(g => GameObject.Destroy(g));
		m_winGoals.Clear();
		m_failGoals.Clear();
		this.m_winProgress.MaxValue = board.Data.Settings.GoalsSettings.VipWinCollectGoals.Count;
		this.m_winProgress.Value = 0;
		this.m_winText.Counter.Reset();
		// Suffix uses F0, so a goal count of 12 shows "/12" after the counter.
		this.m_winText.Suffix = "/" + this.m_winProgress.MaxValue.ToString("F0");

		this.m_failProgress.MaxValue = board.Data.Settings.GoalsSettings.VipFailCollectGoal.Count;
		this.m_failProgress.Value = 0;
		this.m_failText.Counter.Reset();
		this.m_failText.Suffix = "/" + this.m_failProgress.MaxValue.ToString("F0");
		var winGoals = board.Data.Settings.GoalsSettings.VipWinCollectGoals;
		for (var i = 0; i < winGoals.ConfigIds.Count; ++i)
		{
			int jewelConfigId = winGoals.ConfigIds[i];
			// m_goalsIcon is set to this jewel's icon just before m_goal is cloned; clones are
			// added in ConfigIds order, which GetGoals indexes.
			this.m_goalsIcon.sprite = DataManager.GetBundleByGuid<JewelRenderer>(BalanceWrapper.Inst.GetConfig<JewelConfig>(jewelConfigId).Guid).Icon;
			var newGoal = GameObject.Instantiate(m_goal);
			newGoal.transform.SetParent(m_winGoalPlace.transform);
			newGoal.transform.localScale = Vector3.one * 0.8f;
			newGoal.SetActive(true);
			this.m_winGoals.Add(newGoal);
		}
        
		var failGoals = board.Data.Settings.GoalsSettings.VipFailCollectGoal;
        for (var i = 0; i < failGoals.ConfigIds.Count; ++i)
        {
            int jewelConfigId = failGoals.ConfigIds[i];
            this.m_goalsIcon.sprite = DataManager.GetBundleByGuid<JewelRenderer>(BalanceWrapper.Inst.GetConfig<JewelConfig>(jewelConfigId).Guid).Icon;
            var newGoal = GameObject.Instantiate(m_goal);
            newGoal.transform.SetParent(m_failGoalPlace.transform);
            newGoal.transform.localScale = Vector3.one * 0.8f;
            newGoal.SetActive(true);
            this.m_failGoals.Add(newGoal);
        }
    }

	//! анимация цели
	public IEnumerator GetGoals(Transform goalPiece, Transform parent, int index, bool isBad)
	{
		// index must match a position in the list DisplayGoals built, otherwise the list access
		// throws.
		var target = isBad ? m_failGoals[index].transform : m_winGoals[index].transform;
		// The target is converted to screen space, the space the piece moves in once it is
		// parented to the board canvas.
		var endPos = Camera.main.WorldToScreenPoint(target.position);
		var startPos = goalPiece.position;

		goalPiece.SetParent(GameManager.Inst.Board.Canvas.transform);

		// Random.Range with ints excludes the maximum, so the sideways bow is 0 to 299 units; the
		// sine term is zero at start and end and peaks at mid-flight.
		Vector3 offset = Vector3.left * UnityEngine.Random.Range(0, 300);
		float distToTarget = Vector3.Distance(startPos, endPos);
		float timeToMove = m_goalFlyTime;
		float timer = 0f;

		// Once timer passes timeToMove, Lerp clamps to endPos and the sine term is zero, so the
		// distance falls below 5 and the loop ends.
		while (distToTarget > 5f)
		{
			yield return null;
			timer += Time.deltaTime;
			if (timer > 0.2f * timeToMove)
			{
				// The shrink stops once scale reaches 0.4; with the default 0.55 s, at timer 0.4
				// the scale is 1 - 0.65 × (0.2 / 0.275) ≈ 0.53.
				if (goalPiece.localScale.x > 0.4f)
				{
					goalPiece.localScale = (1 - 0.65f * ((timer - 0.2f) / (timeToMove / 2f))) * Vector3.one;
				}
			}

			float perc = timer / timeToMove;
			goalPiece.position = Vector3.Lerp(startPos, endPos, perc);
			goalPiece.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI);
			distToTarget = Vector3.Distance(goalPiece.position, endPos);
		}

		// After arrival the piece is hidden and returned to its parent and start position, then
		// shown again two seconds later.
		target.localScale = Vector3.one * 0.8f;
		goalPiece.gameObject.SetActive(false);
		goalPiece.SetParent(parent);
		goalPiece.position = startPos;
	    goalPiece.localScale = Vector3.one;
		yield return new WaitForSeconds(2f);
		goalPiece.gameObject.SetActive(true);

	}

	public void UpdateGoals(GameStep gameStep)
	{
		// The dish stage is updated even while the counters are frozen.
		UpdateScoreProgress(gameStep);

		if (this.m_freezeCounters)
		{
			return;
		}
        int winCounter = 0;
        // Sums collected counts over all win config ids and caps the sum at the goal count: ids
        // {3,5} with counts 4 and 10 and a goal of 12 show 12.
        foreach (var goal in m_board.Data.Settings.GoalsSettings.VipWinCollectGoals.ConfigIds)
        {
            if (gameStep.Progress.CollectedJewels.ContainsKey(goal))
            {
                winCounter += gameStep.Progress.CollectedJewels[goal];
            }
        }
        winCounter = Mathf.Min(winCounter, this.m_board.Data.Settings.GoalsSettings.VipWinCollectGoals.Count);
        this.m_winProgress.Value = winCounter;
        this.m_winText.SetValue(winCounter);

        int failCounter = 0;
        // Fail jewels are summed the same way and capped just before display.
        foreach (var goal in m_board.Data.Settings.GoalsSettings.VipFailCollectGoal.ConfigIds)
        {
            if (gameStep.Progress.CollectedJewels.ContainsKey(goal))
            {
                failCounter += gameStep.Progress.CollectedJewels[goal];
            }
        }

        // The fail bar moves only while the stored result is Victory or None. None is the starting
        // value, so it moves during play.
        if (m_gameResult == GameResult.Victory || m_gameResult == GameResult.None)
        {
            failCounter = Mathf.Min(failCounter, this.m_board.Data.Settings.GoalsSettings.VipFailCollectGoal.Count);
            this.m_failProgress.Value = failCounter;
            this.m_failText.SetValue(failCounter);
        }
	}

	/// <summary>
	/// At game start the counts come from the board's current progress rather than a step, and
	/// neither the freeze nor the caps apply.
	/// </summary>
	public void UpdateGoals(StartGameStep step)
	{
		int winCounter = 0;
		foreach (var goal in this.m_board.Data.Settings.GoalsSettings.VipWinCollectGoals.ConfigIds)
		{
			if (this.m_board.Game.Progress.CollectedJewels.ContainsKey(goal))
			{
				winCounter += this.m_board.Game.Progress.CollectedJewels[goal];
			}
		}
		this.m_winProgress.Value = winCounter;
		this.m_winText.SetValue(winCounter);

		int failCounter = 0;
		foreach (var goal in this.m_board.Data.Settings.GoalsSettings.VipFailCollectGoal.ConfigIds)
		{
			if (this.m_board.Game.Progress.CollectedJewels.ContainsKey(goal))
			{
				failCounter += this.m_board.Game.Progress.CollectedJewels[goal];
			}
		}

		if (m_gameResult == GameResult.Victory || m_gameResult == GameResult.None)
		{
			this.m_failProgress.Value = failCounter;
			this.m_failText.SetValue(failCounter);
		}
	}

	/// <summary>
	/// isBad is true whenever the id is in the fail list, so an id listed in both goal lists flies
	/// to the bad target.
	/// </summary>
	public void StartGoalAnimation(Sprite sprite, Core.Index2D index, Vector3 pos, int id)
	{
		//Если окно завершения игры уже отображается а условие завершения игры - победа, то анимация не будет отображаться.
		if ((m_gameResult != GameResult.Victory && m_board.Data.Settings.GoalsSettings.VipWinCollectGoals.ConfigIds.Contains(id)) || (m_board.Game.State != Puzzle.GameState.None && m_board.Data.Settings.GoalsSettings.VipFailCollectGoal.ConfigIds.Contains(id)))
		{
			StartCoroutine(UpdateGoalAnim(sprite, index, pos, m_board.Data.Settings.GoalsSettings.VipFailCollectGoal.ConfigIds.Contains(id)));
		}
	}

	private IEnumerator UpdateGoalAnim(Sprite sprite, Core.Index2D index, Vector3 startPos, bool isBad)
	{
		// Round-trips the target's world position through screen space with the main camera to get
		// the world end point.
		Vector3 endPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(isBad ? m_animationBad.transform.position : m_animationGood.transform.position));

		// The cloned dot moves in world space, and a separate UI image on the board canvas follows
		// it by screen projection each frame.
		var dot = (Transform)Instantiate(m_dot, startPos, m_dot.rotation);

		Vector3 offset = Vector3.up * UnityEngine.Random.Range(-170, 170);


		var icon = (new GameObject("icon for " + dot.name)).AddComponent<UnityEngine.UI.Image>();
		icon.material = new Material(Shader.Find("CustomUI/Default"));

	    icon.gameObject.AddComponent<ImageEtc>();

		UnityEngine.Canvas canvas = GameManager.Inst.Board.Canvas;

		icon.sprite = sprite;
		icon.transform.SetParent(canvas.transform);
		icon.transform.position = Camera.main.WorldToScreenPoint(dot.transform.position);

		// Scales the sine's argument; values above 1 make the bow swing to both sides during the
		// flight.
		float numberOfSpine = UnityEngine.Random.Range(1f, 1.5f);

		dot.gameObject.SetActive(true);

		float distToTarget = Vector3.Distance(startPos, endPos);
		// Flight time grows with distance and shrinks with speed and a random factor between 1.5
		// and 2.5.
		float timeToMove = distToTarget / m_speed / UnityEngine.Random.Range(1.5f, 2.5f);
		float timer = 0f;

		while (distToTarget > 5f)
		{
			yield return null;
			timer += Time.deltaTime;

			float perc = timer / timeToMove;
			dot.position = Vector3.Lerp(startPos, endPos, perc);
			dot.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI * numberOfSpine);
			// The icon shrinks from 2× to 0.7× as perc goes from 0 to 1; Lerp clamps once perc
			// passes 1.
			icon.transform.localScale = Vector3.Lerp(Vector3.one * 2f, Vector3.one * 0.7f, perc);
			icon.transform.position = Camera.main.WorldToScreenPoint(dot.transform.position);
			distToTarget = Vector3.Distance(dot.position, endPos);
		}

		Destroy(icon.gameObject);
		Destroy(dot.gameObject);

		// After the dot and icon are destroyed, the goal-update clip plays on the bad or good
		// target, and the coroutine waits for its length.
		if (isBad)
		{
			m_animationBad.clip = m_goalUpdate;
			m_animationBad.Play();
			yield return new WaitForSeconds(m_animationBad.clip.length);
		}
		else
		{
			m_animationGood.clip = m_goalUpdate;
			m_animationGood.Play();
			yield return new WaitForSeconds(m_animationGood.clip.length);
		}
	}

	/// <summary>
	/// False after Listen, true after HideGameSetting; it gates ShowSettings and the menu button.
	/// </summary>
	private bool m_endGame;

    /// <summary>
    /// Показ меню игры.
    /// </summary>
    public void ShowSettings()
	{
		if(m_endGame)
			return;

		PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.GameMenuPopup, null);
	}

	/// <summary>
	/// Deselects every bonus except those of the given category, so the chosen bonus keeps its
	/// selection.
	/// </summary>
	public void UnselectBonuses(BonusType btype)
	{
		foreach (var bonus in this.Bonuses)
		{
			if (bonus.Category != btype)
			{
				bonus.UnselectItem();
			}
		}
	}

	public void UnselectAllBonuses()
	{
		foreach (var bonus in this.Bonuses)
		{
			bonus.UnselectItem();
		}
	}

	public void UpdateBonuses()
	{
		foreach (var bonus in Bonuses)
			bonus.UpdateItem();
	}

	private void SetDataFormRecipeGameBundle(RecipeGameBundle bundle)
	{
		var newDish = GameObject.Instantiate(bundle.gameObject);
		newDish.transform.SetParent(m_dish.transform);
		newDish.transform.localPosition = bundle.gameObject.transform.position;
		newDish.GetComponent<UnityEngine.RectTransform>().sizeDelta = Vector2.zero;
		newDish.transform.localScale = Vector3.one;
		// Throws when the bundle has no in-game images; otherwise all stages are hidden and stage
		// 0 is shown.
		if (bundle.InGame.Length > 0)
		{
			m_dishInGame = newDish.GetComponent<RecipeGameBundle>().InGame;

			foreach (GameObject dish in m_dishInGame)
			{
				dish.SetActive(false);
			}

			m_dishInGame[0].SetActive(true);
		}
		else
		{
			throw new Exception("No InGame image in " + bundle.name);
		}
	}

	void UpdateScoreProgress(GameStep gameStep)
	{
		DishCookState(gameStep);
	}

	/// <summary>
	/// Polls orientation every frame; SetOrientation acts only when it changes.
	/// </summary>
	void Update()
	{
		CheckOrientation();
	}

	private ScreenOrientation curOrientation;

	public GameObject Pv_BonusPortrait;
	public GameObject Pv_BonusLandscape;

	public GameObject bonus_hummer;
	public GameObject bonus_napkins;
	public GameObject bonus_candy;

	public GameObject pBar;

	public GameObject Visitor;

	ScreenOrientation SetOrientation
	{
		set
		{
			// Re-layout runs only on an actual change, so the Find calls below happen once per
			// flip rather than every frame.
			if (value == curOrientation)
				return;
			else
			{
				curOrientation = value;

				switch(curOrientation)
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
	}

	void CheckOrientation()
	{
		// Width less than height counts as portrait; a square or wider screen counts as landscape,
		// so 1080×1920 is portrait.
		SetOrientation = Screen.width < Screen.height ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;

	}

	RectTransform rTrance;
	GameObject BG;
	public Vector3 position;

	public float step;
	void OnPortrait()
	{
		Camera cam = FindObjectOfType<Camera>();

		// Orthographic size follows the aspect ratio: 1920/1080 ≈ 1.78 gives about 706 × 1.03 ×
		// 1.78 ≈ 1293.
		float heightToWidth = (float)Screen.height / (float)Screen.width;
		cam.GetComponent<Camera>().orthographicSize = heightToWidth * 706f * 1.03f;
		cam.transform.localPosition = new Vector3(317f, -62f, -1666f);

		// The background is located by its hierarchy path under the instantiated board bundle.
		BG = GameObject.Find(@"board_01_bundle(Clone)/background");
		BG.transform.localScale = new Vector3(2.6f, 2.6f);
		BG.transform.localPosition = new Vector3(1650f, -72f);

		// Tall screens with a ratio of 1.6 or more get a wider spacing and a higher row.
		if (1.6f <= heightToWidth)
		{
			step = 210f;
			position = new Vector3(150f, 200f);
		}
		else
		{
			step = 190f;
			position = new Vector3(150f, 105f);
		}

		rTrance = Pv_BonusPortrait.GetComponent<RectTransform>();
		rTrance.anchoredPosition = position;

		RectTransform rTranceH = bonus_hummer.GetComponent<RectTransform>();

		rTranceH.anchorMin = rTrance.anchorMin;
		rTranceH.anchorMax = rTrance.anchorMax;
		// Bonuses form a row around the portrait anchor: with step 210 the hammer sits 315 left,
		// the napkins 105 left and the candy 105 right.
		rTranceH.anchoredPosition = rTrance.anchoredPosition + Vector2.left * (step + step / 2);

		RectTransform rTranceCls = bonus_napkins.GetComponent<RectTransform>();

		rTranceCls.anchorMin = rTrance.anchorMin;
		rTranceCls.anchorMax = rTrance.anchorMax;
		rTranceCls.anchoredPosition = rTrance.anchoredPosition + Vector2.left * step / 2;

		RectTransform rTranceC = bonus_candy.GetComponent<RectTransform>();

		rTranceC.anchorMin = rTrance.anchorMin;
		rTranceC.anchorMax = rTrance.anchorMax;
		rTranceC.anchoredPosition = rTrance.anchoredPosition + Vector2.right * step / 2;

		RectTransform rTrancePB = pBar.GetComponent<RectTransform>();
		rTrancePB.localScale = new Vector3(0.8f, 0.8f);
		rTrancePB.anchoredPosition = new Vector3(0f, -80f);

		// The visitor and level number are hidden in portrait and shown again by OnLanscape.
		Visitor.SetActive(false);

		RectTransform rTranceButton = transform.FindChild("settings").GetComponent<RectTransform>();
		rTranceButton.anchoredPosition = new Vector2(70f, 25f);

		var levelNumber = transform.FindChild("level_number").gameObject;
		levelNumber.SetActive(false);

	}

	void OnLanscape()
	{
		Camera cam = FindObjectOfType<Camera>();

		cam.GetComponent<Camera>().orthographicSize = 791.04f;
		cam.transform.localPosition = new Vector3(0f, 0f, -1666f);

		BG = GameObject.Find(@"board_01_bundle(Clone)/background");
		BG.transform.localScale = new Vector3(1.6f, 1.6f);
		BG.transform.localPosition = new Vector3(0f, 0f);
		 
		// This local step shadows the field; the bonuses form a column going down from the anchor,
		// 185 and 370 below it.
		float step = 185f;
		Vector3 rrPos = new Vector3(-485f, -320f);


		RectTransform rTrance = Pv_BonusLandscape.GetComponent<RectTransform>();
		rTrance.anchoredPosition = rrPos;

		RectTransform rTranceH = bonus_hummer.GetComponent<RectTransform>();

		rTranceH.anchorMin = rTrance.anchorMin;
		rTranceH.anchorMax = rTrance.anchorMax;
		rTranceH.anchoredPosition = rTrance.anchoredPosition;

		RectTransform rTranceCls = bonus_napkins.GetComponent<RectTransform>();

		rTranceCls.anchorMin = rTrance.anchorMin;
		rTranceCls.anchorMax = rTrance.anchorMax;
		rTranceCls.anchoredPosition = rTrance.anchoredPosition - Vector2.up * step;

		RectTransform rTranceC = bonus_candy.GetComponent<RectTransform>();

		rTranceC.anchorMin = rTrance.anchorMin;
		rTranceC.anchorMax = rTrance.anchorMax;
		rTranceC.anchoredPosition = rTrance.anchoredPosition - Vector2.up * step * 2;

		RectTransform rTrancePB = pBar.GetComponent<RectTransform>();
		rTrancePB.localScale = new Vector3(0.8f, 0.8f);
		rTrancePB.anchoredPosition = new Vector2(295f, -82f);

		Visitor.SetActive(true);
		var levelNumber = transform.FindChild("level_number").gameObject;
		levelNumber.SetActive(true);

		RectTransform rTranceButton = transform.FindChild("settings").GetComponent<RectTransform>();
		rTranceButton.anchoredPosition = new Vector2(140f, 85f);
	}

	private void DishCookState(GameStep score)
	{
		// All three stages are hidden first so exactly one is visible afterwards.
		m_dishInGame[0].SetActive(false);
		m_dishInGame[1].SetActive(false);
		m_dishInGame[2].SetActive(false);

		// The win condition's progress picks the stage: below 0.5 gives stage 0, below 1 gives
		// stage 1, otherwise stage 2, so 0.75 shows stage 1.
		var prog = score.Data.Win.GetProgress(score.Progress, score.EndGrid);

		if (prog < 0.5f)
		{
			m_dishInGame[0].SetActive(true);
		}
		else if (prog < 1f)
		{
			m_dishInGame[1].SetActive(true);
		}
		else
		{
			m_dishInGame[2].SetActive(true);
		}
	}

	private IEnumerator LoadFriend(FriendConfig friend)
	{
		// The Spin component is required and throws if absent; with a null friend the avatar is
		// left unchanged.
		Spin spin = this.m_friendAvatar.GetComponent<Spin>();
		if (spin == null)
			throw new Exception("Spin class for friend avatar does't exist.");
		if (friend != null)
		{
			if (!spin.enabled)
			{
				spin.enabled = true;
				spin.Prepare();
			}


			// Embedded friends take their icon from a bundle; others are looked up among the
			// network friends by id, and First throws if none matches.
			if (friend.Embedded)
			{
				FriendBundle avatar = DataManager.GetBundleByGuid<FriendBundle>(friend.Guid);
				spin.Reset();
				spin.enabled = false;
				this.m_friendAvatar.sprite = avatar.Icon;
			}
			else
			{
				// The spinner is stopped before the avatar request returns; the callback builds a
				// full-texture sprite with a centred pivot.
				spin.Reset();
				spin.enabled = false;
				User user = MainManager.Inst.SocialManager.Network.Friends.First(a => a.Id == friend.NetworkId);
				user.AvatarRequest((tex) =>
				{
					this.m_friendAvatar.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				});
			}
		}

		yield return null;
	}

	public void StartSadAnimation()
	{
		// Plays only from idle so one visitor animation never cuts into another.
		if (m_visitorAnimator != null && m_visitorAnimator.AnimationName == "idle")
		{
			StartCoroutine(PlayAnimation("sad"));
		}
	}

	public void StartHappyAnimation()
	{
		//ignore visitor joy animation on game loading or game start state
		if (Interface.Inst.Loading.IsLoading || GameManager.Inst.Board.Data.CurrStatistics.Score == 0)
			return;
		if (m_visitorAnimator != null && m_visitorAnimator.AnimationName == "idle")
		{
			// Range(0, 10) yields 0 to 9, so values 6 to 9 pick "joy" four times in ten, and the
			// rest pick "joy2".
			StartCoroutine(PlayAnimation(UnityEngine.Random.Range(0, 10) > 5? "joy" : "joy2"));
		}
	}

	public void ShowBonusTip(string text, Transform bonusIconTransform)
	{
		m_bonusTip.SetActive(true);
		m_bonusTip.transform.position = bonusIconTransform.position;
		// When the text is the same, the setter would change nothing, so BestFit is asked to refit
		// after HideBonusTip shrank the font to 1.
		if (m_bonusTipText.text == text)
		{
			m_bonusTipText.GetComponent<BestFit>().Refit();
		}
		else
		{
			m_bonusTipText.text = text;
		}
	}

	public void HideBonusTip()
	{
		m_bonusTip.SetActive(false);
		// The font size is reset so the next ShowBonusTip fits the text again.
		m_bonusTipText.fontSize = 1;
	}

	public override void Hide()
	{
		// m_visitorAnimator is set only by DisplayVisitor, so that must have run before Hide.
		m_visitorAnimator.gameObject.SetActive(false);
		base.Hide();
	}

	private IEnumerator PlayAnimation(string animName)
	{
		// Switches the animation and restarts it; a non-idle animation waits its duration from the
		// skeleton data, then returns to idle.
		m_visitorAnimator.AnimationName = animName;
		m_visitorAnimator.Reset();
		if (animName != "idle")
		{
			yield return new WaitForSeconds(m_visitorAnimator.Skeleton.Data.Animations.Find(a => a.Name == animName).Duration);
			m_visitorAnimator.AnimationName = "idle";
		}
	}
}
