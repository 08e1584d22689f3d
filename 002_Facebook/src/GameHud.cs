/*
 * Runs the heads-up display for a puzzle level: score counter, remaining turns, progress bar with
 * star effects, goal panels, bonus buttons, a dish picture that advances through stages as score
 * grows, the visitor character and the friend-bonus avatar. Listen binds the HUD to a board,
 * subscribing to board and step-handler events and recording particle baselines. Init then
 * configures it for a level, and DisplayGoals and DisplayVisitor build the goal panels and
 * visitor. During play, board events flow through UpdateGoals and UpdateScoreProgress into the
 * counters, progress bar and dish stage. When the game ends the settings button is locked and
 * OnCompleteScoreCounting fires once the score counter finishes. Every frame, Update re-lays out
 * the HUD and camera when screen orientation changes, lights the third star at full progress and
 * rescales the progress particles.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Utility;
using GameData;
using GameData.Progress;
using GameHudItems;
using Puzzle.Steps;
using UI.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// Компонент, отвечающий за Hud
/// </summary>
public class GameHud : Interface.Part
{
    /// <summary>
    /// Floating "+N" label that FriendBonusToStepCounterCoroutine flies from the friend bonus to
    /// the turns counter; it is hidden in Awake and between flights.
    /// </summary>
    [SerializeField] private Text m_friendBonusText;
    /// <summary>
    /// Bonus buttons whose clicks Listen wires to the board's ActivateBonus; the unselect and
    /// update methods iterate this list.
    /// </summary>
    [SerializeField] private List<BonusItem> m_bonuses = new List<BonusItem>();
    [SerializeField] private RoundItem m_roundItem;
    [SerializeField] private TextCounter m_score;
    [SerializeField] private TextCounter m_turns;
    [SerializeField] private GameObject m_turnsBlock;
    [SerializeField] private ScoreTextItemSpawner m_scoreTextItemSpawner;
    [SerializeField] private float m_firstStar = 0.3f;
    [SerializeField] private float m_secondStar = 0.6f;
    [SerializeField] private float m_thirdStar = 1;
    [SerializeField] private ProgressBar m_progress;
    [SerializeField] private Image m_friendBonusAvatar;
    /// <summary>
    /// Star objects. Update switches on the third one in non-fair levels when progress reaches
    /// full, and Hide stops the particles under each of them.
    /// </summary>
    [SerializeField] private GameObject[] m_stars = new GameObject[3];
    [SerializeField] private GameObject m_visitor;                        // Компонент визитёра
    [SerializeField] private Transform m_visitorParent;                        // Компонент визитёра
    [SerializeField] private Image m_dish;
    [SerializeField] private Button m_settingsButton;
    [SerializeField] private BonusItem m_bonusHB;                              // Бонус молот
    [SerializeField] private BonusItem m_bonusFB;                              // Бонус смена формы
    [SerializeField] private BonusItem m_bonusRB;                              // Бонус радуга
    [SerializeField] private BonusItem m_bonusDRJ;                             //  Бонус - бриллиант
    [SerializeField] private BonusItem m_bonusCB;                              // Бонус - Бомба
    /// <summary>
    /// Template that DisplayGoals clones when a level needs more goal panels than m_goals already
    /// holds; clones get the template's parent and scale.
    /// </summary>
    [SerializeField] private GoalItem m_goalItemPrefab;                       // Префаб 
    [SerializeField] private GoalItem m_scoreGoal;
    /// <summary>
    /// Pool of goal panels reused across levels. Surplus panels are deactivated rather than
    /// destroyed, and the Goals property returns only the active ones.
    /// </summary>
    [SerializeField] private List<GoalItem> m_goals = new List<GoalItem>();
    /// <summary>
    /// Centre and spacing used by DisplayGoals to lay the score panel and goal panels out in one
    /// row.
    /// </summary>
    [SerializeField] private Vector3 m_centerGoalPos = Vector3.zero;   // Позиция панели очков  \с открытыми панелями
    [SerializeField] private float m_goalTransformDelta = 0f;
    [SerializeField] private float m_goalFlyTime = 0.6f;                           // Время перемещения панелей целей

    [SerializeField] private Text m_levelNumber;
    [SerializeField] private ParticleSystem m_particleWhite;
    [SerializeField] private ParticleSystem m_particleYellow;
    [SerializeField] private GameObject m_bonusTip;
    [SerializeField] private Text m_bonusTipText;

    /// <summary>
    /// Raised with the stored game result once the score counter has finished counting after the
    /// game ends.
    /// </summary>
    public event System.Action<Puzzle.Steps.GameResult> OnCompleteScoreCounting;

    /// <summary>
    /// Result kept between OnGameEndedHandler and the counter-complete callback that reports it.
    /// </summary>
    private Puzzle.Steps.GameResult m_result = Puzzle.Steps.GameResult.Victory;

    public UserData.Settings.FriendConfig Friend { get; private set; }

    /// <summary>
    /// Dish stage images from the instantiated recipe bundle. Index 0 is the starting stage, the
    /// stages up to Length-2 cover score below the level's first-star value, and the last stage is
    /// the finished dish.
    /// </summary>
    GameObject[] m_dishInGame;

    private Board m_board;
    private Recipe m_realRecipe;
    private UserData.Progress.Level m_level;

    /// <summary>
    /// Particle baselines captured from the white system in Listen. ResetParticle scales both
    /// particle systems from these values every frame.
    /// </summary>
    private Vector3 m_startParticlePos = new Vector3();
    private int m_startMaxParticle;
    private float m_startEmissionRate;

    /// <summary>
    /// Score most recently shown, so that jewel-conversion deltas at the win add to it instead of
    /// replacing it.
    /// </summary>
    private int m_lastRoundScore = 0;

    /// <summary>
    /// Orientation whose layout was last applied; SetOrientation does nothing while the computed
    /// orientation equals it.
    /// </summary>
    private ScreenOrientation curOrientation;



    /// <summary>
    /// Scene references and values used only by OnPortrait and OnLanscape to move the bonus
    /// buttons, progress bar, goals, turns block and visitor; step and position are recomputed on
    /// each portrait layout.
    /// </summary>
    public GameObject Pv_BonusPortrait;
    public GameObject Pv_BonusLandscape;
    public GameObject bonus_hummer;
    public GameObject bonus_napkins;
    public GameObject bonus_candy;
    public GameObject pBar;
    public GameObject Visitor;
    public GameObject panel;
    public GameObject goals;
    public GameObject move;
    RectTransform rTrance;
    public Vector3 position;
    public float step;
    GameObject BG;


    /// <summary>
    /// Pools 15 floating score texts for the spawner and initialises the in-game shop before any
    /// level is shown.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_friendBonusText.gameObject.SetActive(false);
        ObjectPoolManager.Inst.InitPool(m_scoreTextItemSpawner, 15);
        Interface.Inst.GameShop.Init();
    }

    /// <summary>
    /// Removes the same handlers Listen added; this is skipped when Listen never ran and m_board is
    /// still null.
    /// </summary>
    protected override void OnDestroy()
    {
        m_friendBonusAvatar.gameObject.SetActive(false);
        if (m_board != null)
        {
            m_board.OnNextTurn -= HandleOnNextTurn;
            m_board.OnGoalChanged -= HandleOnGoalChanged;
            m_board.Data.Handler.OnSpawnScoreTime -= OnSpawnScoreTimeHandler;
            m_board.Data.Handler.OnWinStep -= HideGameSetting;
            m_board.Data.Handler.OnChocoStep -= OnChocoStepHandler;
            m_board.Data.Handler.OnStartGame -= OnStartGameHandler;
            m_board.Data.Handler.OnGameEnded -= OnGameEndedHandler;
            m_board.Data.Handler.OnConvertFriendBonus -= OnConvertFriendBonusHandler;
            m_board.Data.Handler.OnWinJewelConvert -= OnWinJewelConvertHandler;
        }
    }

    /// <summary>
    /// A scoring step first pops floating score text, then refreshes the score counter, progress
    /// bar, dish and every goal panel from the step's progress.
    /// </summary>
    private void OnSpawnScoreTimeHandler(GameStep gameStep)
    {
        // метод респавнит текст очков  
        ScoreTextItemSpawner.SpawnScore(m_scoreTextItemSpawner, gameStep, m_board);

        UpdateGoals(gameStep);
    }

    /// <summary>
    /// Chocolate steps only refresh the chocolate-cells panel, if one is active, passing the new
    /// grid and no progress object.
    /// </summary>
    private void OnChocoStepHandler(ChocoCaptureStep chocoStep)
    {
        if (m_goals != null)
        {
            GoalItem goalItem = Goals.FirstOrDefault(a => a.ConditionType == Puzzle.Conditions.ConditionType.ChocolateCells);
            if (goalItem != null)
            {
                goalItem.UpdateGoal(chocoStep.EndGrid,null);
            }
        }
    }

    /// <summary>
    /// Friend-bonus leftovers converted to score at the end refresh that bonus item's count and set
    /// the score display to the new total.
    /// </summary>
    private void OnConvertFriendBonusHandler(int score)
    {
        m_bonusFB.GetComponent<BonusItem>().UpdateItem();
        UpdateScoreProgress(score);
    }

    /// <summary>
    /// Each jewel converted at the win adds its score to the last shown total and pops floating
    /// text at that cell.
    /// </summary>
    private void OnWinJewelConvertHandler(Core.Index2D index, int score)
    {
        UpdateConvertScore(score);
        ScoreTextItemSpawner.SpawnScore(m_scoreTextItemSpawner, m_board, index, score);
    }

    public void SpawnScoreAtPlace(Core.Index2D index, int score)
    {
        ScoreTextItemSpawner.SpawnScore(m_scoreTextItemSpawner, m_board, index, score);
    }

    /// <summary>
    /// A new game clears the end-of-game lock set by HideGameSetting, so the settings button works
    /// again, and refreshes goals from the start grid.
    /// </summary>
    void OnStartGameHandler(Puzzle.Steps.StartGameStep step)
    {
        m_endGame = false;
        m_settingsButton.interactable = !m_endGame;
        UpdateGoals(step);
    }

    /// <summary>
    /// Bonus clicks are detached from the previous board first, so one click cannot activate a
    /// bonus on two boards. Init must also run before the first Update, because Update reads
    /// m_level.Config.
    /// </summary>
    public void Listen(Board whom, UserData.Settings.FriendConfig friend)
    {
        if (m_board != null)
        {
            Bonuses.ForEach(c => c.OnClickBonus -= m_board.ActivateBonus);
        }
        m_board = whom;
        Friend = friend;

        m_board.OnNextTurn += HandleOnNextTurn;
        m_board.OnGoalChanged += HandleOnGoalChanged;
        m_board.Data.Handler.OnSpawnScoreTime += OnSpawnScoreTimeHandler;
        m_board.Data.Handler.OnWinStep += HideGameSetting;
        m_board.Data.Handler.OnChocoStep += OnChocoStepHandler;
        m_board.Data.Handler.OnStartGame += OnStartGameHandler;
        m_board.Data.Handler.OnGameEnded += OnGameEndedHandler;
        m_board.Data.Handler.OnConvertFriendBonus += OnConvertFriendBonusHandler;
        m_board.Data.Handler.OnWinJewelConvert += OnWinJewelConvertHandler;
        m_dish.enabled = false;

        Bonuses.ForEach(c => c.OnClickBonus += whom.ActivateBonus);

        LoadFriend(friend);

        // Both particle systems later take their position, emission and count from these
        // white-system values.
        m_startParticlePos = m_particleWhite.transform.localPosition;

        m_startMaxParticle = m_particleWhite.maxParticles;
        m_startEmissionRate = m_particleWhite.emissionRate;
    }

    /// <summary>
    /// Finds the recipe for the level, shows the level badge unless the recipe is the music device,
    /// and shows the turns counter only when the current master level has a Turns goal. It then
    /// builds the dish, resets progress to 0 out of 1 and sets each bonus button's visibility from
    /// the profile's access check for this level number and level kind.
    /// </summary>
    public void Init(UserData.Progress.Level level)
    {
        m_realRecipe = ProfileWrapper.Inst.Recipes[level];
        m_level = level;

        // включение иконки уровня
        m_levelNumber.transform.parent.gameObject.SetActive(m_realRecipe.Config.Id != Recipes.MusicDeviceId);
        m_levelNumber.text = m_level.Config.GetLevelNumber();

        int masterLevel = level.MasterLevel;
        // Goals and turns come from the master-level entry picked by the level's MasterLevel
        // index.
        MasterLevel master = level.Config.MLevels[masterLevel];
        bool isItFair = m_level.Config as FairLevelConfig != null;

        if (master.Goals.Contains(Puzzle.Conditions.ConditionType.Turns))
        {
            m_turns.SetValue(master.Turns);
            m_turnsBlock.SetActive(true);
        }
        else
        {
            m_turnsBlock.SetActive(false);
        }

        RecipeGameBundle recipeBundle = DataManager.GetBundleByGuid<RecipeGameBundle>(m_realRecipe.Config.GameGuid);

        SetDataFormRecipeGameBundle(recipeBundle);
        m_dish.enabled = false;
        m_progress.MaxValue = 1f;
        m_progress.Value = 0;



        m_friendBonusAvatar.gameObject.SetActive(ProfileWrapper.Inst.BonsesAccess(BonusType.PlusNFriendSteps, m_level.Config.Number, m_level.Config is FairLevelConfig));

        m_bonusHB.SetActive(ProfileWrapper.Inst.BonsesAccess(BonusType.HummerBonus,m_level.Config.Number, m_level.Config is FairLevelConfig));
        m_bonusRB.SetActive(ProfileWrapper.Inst.BonsesAccess(BonusType.ReplaceBonus ,m_level.Config.Number, m_level.Config is FairLevelConfig));
        m_bonusDRJ.SetActive(ProfileWrapper.Inst.BonsesAccess(BonusType.DestroyRandomJewels, m_level.Config.Number, m_level.Config is FairLevelConfig));
        m_bonusCB.SetActive(ProfileWrapper.Inst.BonsesAccess(BonusType.CandyBoomb, m_level.Config.Number, m_level.Config is FairLevelConfig));


        // Fair levels hide the friend bonus, its container and the avatar, whatever the access
        // check above returned.
        if (isItFair)
        {
            m_bonusFB.SetActive(false);
            m_bonusFB.transform.parent.gameObject.SetActive(false);
            m_friendBonusAvatar.gameObject.SetActive(false);
        }
    }

    // Метод вывода визитера
    public void DisplayVisitor(Visitor visitor)
    {
        // A null visitor leaves the current visitor in place.
        if (visitor == null)
        {
            return;
        }

        if (m_visitor != null)
        {
            Destroy(m_visitor);
            m_visitor = null;
        }

        // Fair levels load a fixed visitor prefab from Resources synchronously. Other levels load
        // the visitor's bundle asynchronously, so it only appears when the callback runs.
        if (m_level.Config is FairLevelConfig)
        {
            GameObject prefab = Resources.Load("bundles/visitors/molly") as GameObject;
            VisitorBundle bundle = prefab.GetComponent<VisitorBundle>();
            VisitorGameBundle visitorGameBundle = bundle.Game;

            InitVisitorAfterLoad(visitorGameBundle);
        }
        else
        {
            DataManager.GetBundleByGuidAsync<VisitorBundle>(visitor.Config.GameGuid, (bundle) =>
            {
                VisitorGameBundle visitorGameBundle = bundle.Game;
                InitVisitorAfterLoad(visitorGameBundle);
            });
        }
    }

    /// <summary>
    /// Activates and un-rotates the visitor holder, then places the clone using the bundle's world
    /// position as the local offset. The animator kept here is used by the sad and happy animations
    /// and by Hide.
    /// </summary>
    void InitVisitorAfterLoad(VisitorGameBundle visitorGameBundle)
    {
        m_visitorParent.gameObject.SetActive(true);
        m_visitorParent.rotation = Quaternion.identity;

        GameObject visitor = Instantiate(visitorGameBundle.gameObject);
        visitor.transform.SetParent(m_visitorParent);
        visitor.transform.localPosition = visitorGameBundle.transform.position;
        visitor.transform.localScale = visitorGameBundle.transform.localScale;

        m_visitor = visitor;

        m_visitorAnimator = visitor.GetComponent<VisitorGameBundle>().Animator;
        m_visitorAnimator.Init();
    }

    // Метод вывода целей
    public void DisplayGoals(Board board)
    {
        m_scoreGoal.Init(Puzzle.Conditions.ConditionType.Score, board);

        int index = 0;
        int masterLevel = m_level.MasterLevel;
        MasterLevel master = m_level.Config.MLevels[masterLevel];
        
        foreach (var goal in master.Goals.Where(GoalToShow))
        {
            if (goal != Puzzle.Conditions.ConditionType.Collect)
            {
                #region Обычные цели из списка на экране
                if (index >= m_goals.Count)
                {
                    GameObject goalItem = Instantiate(m_goalItemPrefab.gameObject);
                    goalItem.SetActive(true);
                    goalItem.transform.SetParent(m_goalItemPrefab.transform.parent);
                    goalItem.transform.localScale = m_goalItemPrefab.transform.localScale;

                    // This offset of 200 units per index is provisional; the centring loop below
                    // sets the final anchoredPosition.
                    goalItem.transform.localPosition = m_goalItemPrefab.transform.localPosition + index * new Vector3(200f, 0f, 0f);
                    GoalItem goaltItem = goalItem.GetComponent<GoalItem>();

                    m_goals.Add(goaltItem);

                    goaltItem.Init(goal, board);
                }
                else
                {
                    m_goals[index].Init(goal, board);
                    m_goals[index].gameObject.SetActive(true);
                }
                index++;
                #endregion
            }
            else
            {
                // for collect
                foreach (Puzzle.Conditions.CollectGoal collectGoal in board.Data.Settings.GoalsSettings.CollectGoals)
                {
                    if (collectGoal.Count <= 0)
                        continue;

                    #region Добавление колекционных целей
                    if (index >= m_goals.Count)
                    {
                        GameObject goalItem = Instantiate(m_goalItemPrefab.gameObject);
                        goalItem.SetActive(true);
                        goalItem.transform.SetParent(m_goalItemPrefab.transform.parent);
                        goalItem.transform.localScale = m_goalItemPrefab.transform.localScale;
                        goalItem.transform.localPosition = m_goalItemPrefab.transform.localPosition + index * new Vector3(200f, 0f, 0f);
                        GoalItem goaltItem = goalItem.GetComponent<GoalItem>();
                        goaltItem.Init(collectGoal, board);
                        m_goals.Add(goaltItem);
                    }
                    else
                    {
                        m_goals[index].Init(collectGoal, board);
                        m_goals[index].gameObject.SetActive(true);
                    }
                    index++;
                    #endregion
                }
            }
        }
        for (; index < m_goals.Count; index++)
            m_goals[index].gameObject.SetActive(false);

        List<Transform> trans = new List<Transform>();
        trans.Add(m_scoreGoal.transform);
        // Goals is read after the surplus panels are deactivated, so only panels shown for this
        // level take part in the layout.
        foreach (GoalItem item in Goals)
        {
            trans.Add(item.transform);
        }

        // Each offset is (i - (n-1)/2) times the spacing. For example, with three panels and
        // spacing D the offsets are -D, 0 and +D; with two panels they are -0.5D and +0.5D.
        for (int i = 0; i < trans.Count; i++)
        {
            (trans[i] as RectTransform).anchoredPosition = m_centerGoalPos + new Vector3((-trans.Count /2f + 0.5f + i) * m_goalTransformDelta, 0f, 0f);
        }
    }

    /// <summary>
    /// Set when the game is won or ended. It disables the settings button and makes ShowSettings do
    /// nothing until the next StartGame step clears it.
    /// </summary>
    bool m_endGame = false;
    
    public void HideGameSetting()
    {
        // скрыть кнопку настроек
        m_endGame = true;
        m_settingsButton.interactable = !m_endGame;
        // Also closes the game menu popup if it is open, so it cannot stay on screen after the
        // game ends.
        Popup popup = PopupManager.Inst.GetPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.GameMenuPopup);
        if (popup != null)
        {
            // скрыть меню (popup-окошко)
            popup.HideNone();
        }
    }

    private void OnGameEndedHandler(Puzzle.Steps.GameResult result)
    {
        // скрыть кнопку настроек
        HideGameSetting();
        m_result = result;

        // The end result is reported only after the score counter finishes its animation. The
        // handler is added each time the game ends, replacing any earlier subscription.
        m_score.OnCompleteCount -= OnCompleteCountHandler;
        m_score.OnCompleteCount += OnCompleteCountHandler;
        m_score.WaitEndCallback();
    }

    private void OnCompleteCountHandler()
    {
        ActionUtility.SafeInvoke(OnCompleteScoreCounting, m_result);
    }

    /// <summary>
    /// Turns and Score already have their own counter and panel, and Cocoon and CollectRandom goals
    /// get no panel at all.
    /// </summary>
    private bool GoalToShow(Puzzle.Conditions.ConditionType conditionType)
    {
        // функция проверки видимости
        if (conditionType == Puzzle.Conditions.ConditionType.Turns)
        {
            return false;
        }
        if (conditionType == Puzzle.Conditions.ConditionType.Score)
        {
            return false;
        }
        if (conditionType == Puzzle.Conditions.ConditionType.Cocoon)
        {
            return false;
        }
        if (conditionType == Puzzle.Conditions.ConditionType.CollectRandom)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The start-step overload reads progress from the board's game rather than from the step, and
    /// it leaves the score counter and dish untouched.
    /// </summary>
    public void UpdateGoals(StartGameStep startGameStep)
    {
        m_scoreGoal.UpdateGoal(startGameStep.EndGrid, m_board.Game.Progress);
        
        if (Goals != null)
        {
            foreach (GoalItem goal in Goals)
            {
                goal.UpdateGoal(startGameStep.EndGrid, m_board.Game.Progress);
            }
        }
    }

    /// <summary>
    /// Example: last shown score 1200 plus delta 50 gives 1250, which becomes the new stored score,
    /// so successive conversions accumulate.
    /// </summary>
    public void UpdateConvertScore(int delta)
    {
        UpdateScoreProgress(m_lastRoundScore + delta);
    }

    public void UpdateGoals(GameStep gameStep)
    {
        UpdateScoreProgress(gameStep.Progress.Score);
        m_scoreGoal.UpdateGoal(gameStep.EndGrid, gameStep.Progress);

        if (Goals != null)
        {
            foreach (GoalItem goal in Goals)
            {
                goal.UpdateGoal(gameStep.EndGrid, gameStep.Progress);
            }
        }
    }

    /// <summary>
    /// Builds a new list on every call that contains only active panels, so its count follows the
    /// current level's goals.
    /// </summary>
    public List<GoalItem> Goals
    {
        get { return m_goals.Where(a => a.gameObject.activeSelf).ToList(); }
    }

    public List<BonusItem> Bonuses
    {
        get { return m_bonuses; }
    }

    public RoundItem RoundItem
    {
        get { return m_roundItem; }
    }

    public GoalItem ScoreGoal
    {
        get { return m_scoreGoal; }
    }

    public float GoalFlyTime
    {
        get { return m_goalFlyTime; }
    }

    public void ShowSettings()
    {
        if (m_endGame)
            return;

        PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.GameMenuPopup);
    }

    /// <summary>
    /// Keeps any selection of the given type and unselects every other bonus.
    /// </summary>
    public void UnselectBonuses(BonusType btype)
    {
        
        foreach (BonusItem item in Bonuses)
        {
            if(item.Category != btype)
                item.UnselectItem();
        }
    }

    public void UnselectAllBonuses()
    {
        foreach (BonusItem item in Bonuses)
        {
                item.UnselectItem();
        }
    }

    public void UpdateBonuses()
    {
        foreach (BonusItem item in Bonuses)
            item.UpdateItem();
    }

    /// <summary>
    /// Skipped while the loading screen is up. The particle origin moves to the middle of the
    /// filled part of the bar. For example, with a 400-unit bar at fill 0.25 it shifts 400 × 0.75 /
    /// 2 = 150 units left. Scale, emission rate and particle cap all shrink with the fill, so an
    /// empty bar emits nothing.
    /// </summary>
    void ResetParticle()
    {
        if (Interface.Inst.Loading.IsLoading)
        {
            return;
        }

        Vector3 newPos = m_startParticlePos;

        float fillAmount = m_progress.GetComponent<Image>().fillAmount;
        newPos.x -= m_progress.GetComponent<RectTransform>().rect.width * (1f - fillAmount) / 2;

        m_particleWhite.transform.localPosition = newPos;
        m_particleWhite.transform.localScale = Vector3.one * fillAmount;
        m_particleWhite.emissionRate = m_startEmissionRate * fillAmount;
        m_particleWhite.maxParticles = (int) (m_startMaxParticle * fillAmount);

        m_particleYellow.transform.localPosition = newPos;
        m_particleYellow.transform.localScale = Vector3.one * fillAmount;
        m_particleYellow.emissionRate = m_particleWhite.emissionRate = m_startEmissionRate * fillAmount;
        m_particleYellow.maxParticles = (int) (m_startMaxParticle * fillAmount);
    }

    void SetDataFormRecipeGameBundle(RecipeGameBundle bundle)
    {
        // The dish clone is parented under m_dish; a zero sizeDelta makes its size equal to the
        // area spanned by its anchors.
        GameObject dish = Instantiate(bundle.gameObject);
        dish.transform.SetParent(m_dish.transform);
        dish.transform.localPosition = bundle.gameObject.transform.position;
        dish.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        dish.transform.localScale = Vector3.one;

        // Only the first stage is shown at the start. A bundle with no stages throws here, since
        // the dish logic always indexes the first and last stages.
        if (bundle.InGame.Length > 0)
        {
            m_dishInGame = dish.GetComponent<RecipeGameBundle>().InGame;

            foreach (GameObject a in m_dishInGame)
                a.SetActive(false);
            m_dishInGame[0].SetActive(true);
        }
        else
            throw new System.Exception("No InGame image in " + bundle.name);

    }

    /// <summary>
    /// Stores the board's new goal value as the progress bar maximum.
    /// </summary>
    private void HandleOnGoalChanged(int goal)
    {
        m_progress.MaxValue = goal;
    }

    /// <summary>
    /// The five-turns warning starts when exactly 5 turns remain, or fewer while it is not already
    /// pulsing, but only if the level is not yet won. It is cancelled if turns rise above 5 again,
    /// for example after bonus turns are added. A board score of 0 resets the dish to its first
    /// stage.
    /// </summary>
    public void HandleOnNextTurn(int currentTurn)
    {
        if (currentTurn == 5 || (currentTurn < 5 && RoundItem.Pulsing == false))
        {
            if (m_board.Game.WinProgress < 1f)
            {
                RoundItem.FiveTurnsLeft();
            }
        }
        else if (RoundItem.Pulsing == true && currentTurn > 5)
        {
            RoundItem.FalseAlarm();
        }

        if (m_board.CurrentScore == 0)
        {
            foreach (GameObject dish in m_dishInGame)
            {
                dish.SetActive(false);
            }
            DishCookState(1); //m_dishInGame is not null here
        }

        m_turns.SetValue(currentTurn);
    }

    /// <summary>
    /// The bar shows score divided by the score goal in normal levels and score divided by the
    /// first-star value in fair levels, clamped to 0..1. For example, 1500 out of a 3000 goal gives
    /// 0.5. A score of 0 is passed to the dish logic as 1.
    /// </summary>
    private void UpdateScoreProgress(int roundScore)
    {
        m_lastRoundScore = roundScore;
        m_score.SetValue(roundScore);

        if (!(m_level.Config is FairLevelConfig))
        {
            float fillAmplitude = (float)roundScore / m_board.Data.Settings.GoalsSettings.ScoreGoal;
            fillAmplitude = Mathf.Clamp01(fillAmplitude);
            m_progress.Value = fillAmplitude;
        }
        else
        {
            m_progress.Value = Mathf.Clamp01((float)roundScore / m_level.Config.FirstStar);
        }

        if (m_dishInGame.Length > 0)
        {
            var check = roundScore == 0 ? 1 : roundScore;
            DishCookState(check);
        }
    }
    
    /// <summary>
    /// The third star is switched on once; its active state stops the board's happy animation from
    /// being restarted on every frame after progress stays at 1.
    /// </summary>
    private void Update()
    {
        CheckOrientation();

        if (!(m_level.Config is FairLevelConfig))
        {
            if (m_progress.Value >= 1f && !m_stars[2].activeInHierarchy)
            {
                m_board.StartHappyAnimation();
                m_stars[2].SetActive(true);

            }
        }

        ResetParticle();
    }

    /// <summary>
    /// Below the first-star value the stage index is round((Length-2) × score / FirstStar). For
    /// example, with 6 stages, FirstStar 1000 and score 500 the index is round(4 × 0.5) = 2, so
    /// stage 1 and stage 0 are hidden and stage 2 is shown. At or above FirstStar every stage is
    /// hidden except the last.
    /// </summary>
    private void DishCookState(float score)
    {
        m_dishInGame[0].SetActive(true);

        if (score < m_level.Config.FirstStar)
        {
            m_dish.enabled = false;
            float percent = Mathf.Clamp01((score / m_level.Config.FirstStar));
            int valueInPercent = Mathf.RoundToInt((m_dishInGame.Length - 2) * percent);
            if (valueInPercent > 0)
            {
                m_dishInGame[valueInPercent - 1].SetActive(false);
                m_dishInGame[0].SetActive(false);
            }

            m_dishInGame[valueInPercent].SetActive(true);
        }
        else
        {
            foreach (var dish in m_dishInGame)
            {
                dish.SetActive(false);
            }
            m_dishInGame[m_dishInGame.Length - 1].SetActive(true);
        }
    }

    /// <summary>
    /// An embedded friend gets its icon from its bundle asynchronously. Otherwise the friend is
    /// looked up among the social network friends by network id, and First throws if none matches.
    /// The avatar texture is then wrapped in a sprite with a centred pivot.
    /// </summary>
    void LoadFriend(FriendConfig friend)
    {
        if (friend != null)
        {
            if (friend.Embedded)
            {
                DataManager.GetBundleByGuidAsync<FriendBundle>(friend.Guid, (friendBundle) =>
                {
                    m_friendBonusAvatar.sprite = friendBundle.Icon;
                });
            }
            else
            {
                User user = MainManager.Inst.SocialManager.Network.Friends.First(a => a.Id == friend.NetworkId);

                user.AvatarRequest((tex) =>
                {
                    m_friendBonusAvatar.sprite =
                        Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                });
            }
        }
    }

    /// <summary>
    /// The label flies from the friend bonus button to the turns counter over 0.5 s. Its path is a
    /// straight lerp plus an upward arc, offset × sin(π × t), which peaks at mid-flight at a random
    /// height of 200 to 299 units. One turn is added when the flight ends.
    /// </summary>
    public IEnumerator FriendBonusToStepCounterCoroutine()
    {
        BonusItem friendBonus = Bonuses.First(a => a.Category == BonusType.PlusNFriendSteps);

        Vector3 offset = Vector3.up * UnityEngine.Random.Range(200, 300);

        float timer = 0f;
        float timeToMove = 0.5f;

        m_friendBonusText.gameObject.SetActive(true);
        m_friendBonusText.transform.position = friendBonus.transform.position;
        m_friendBonusText.text =
            "+" + ProfileWrapper.Inst.Bonuses[BonusType.PlusNFriendSteps].Count;

        while (timer < timeToMove)
        {
            yield return null;

            timer += Time.deltaTime;
            float perc = Mathf.Clamp01(timer / timeToMove);
            m_friendBonusText.transform.position = Vector3.Lerp(friendBonus.transform.position,
                                                       m_turns.transform.position, perc) +
                                                   offset * Mathf.Sin(Mathf.PI * perc);
        }

        m_roundItem.AddTurn();
        m_friendBonusText.gameObject.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Replaces the avatar with the friend currently chosen in this level's start-game window.
    /// </summary>
    public void ShowFriendBonusAvatar()
    {
        m_friendBonusAvatar.sprite =
            Interface.Inst.GetStartGameWindow(m_level.Config).GetCurrentFriend();
    }

    SkeletonAnimation m_visitorAnimator;

    /// <summary>
    /// Reacts only from idle, so a reaction never cuts off another one.
    /// </summary>
    public void StartSadAnimation()
    {
        if (m_visitorAnimator != null)
        {
            if(m_visitorAnimator.GetComponent<SkeletonAnimation>().AnimationName =="idle")
                StartCoroutine(PlayAnimation("sad"));
        }
    }

    /// <summary>
    /// Skipped while loading and while the board's statistics score is still 0. From idle, if the
    /// skeleton has a "joy2" animation, a roll of 6 to 9 out of 0 to 9 (4 in 10) picks "joy" and
    /// the rest pick "joy2"; otherwise "joy" plays.
    /// </summary>
    public void StartHappyAnimation()
    {
        if (Interface.Inst.Loading.IsLoading)
            return;
        //убираеv анимацию, если происходит "свапание " бонуса со 
        //второй фишкой 
        if (GameManager.Inst.Board.Data.CurrStatistics.Score == 0)
        { return; }

        if (m_visitorAnimator != null)
        {
            if (m_visitorAnimator.GetComponent<SkeletonAnimation>().AnimationName == "idle")
            {
                if (m_visitorAnimator.Skeleton.Data.Animations.Any(a => a.name == "joy2"))
                {
                    StartCoroutine(PlayAnimation(UnityEngine.Random.Range(0, 10) > 5 ? "joy" : "joy2"));
                }
                else
                {
                    StartCoroutine(PlayAnimation("joy"));
                }
            }
        }
    }
        

    /// <summary>
    /// Reset restarts the skeleton with the new animation. Non-idle animations are held for their
    /// own duration and then return to idle, which lets the idle checks above allow the next
    /// reaction.
    /// </summary>
    private IEnumerator PlayAnimation(string animName)
    {
        m_visitorAnimator.AnimationName = animName;
        m_visitorAnimator.Reset();

        if (animName != "idle")
        {
            yield return new WaitForSeconds(
                m_visitorAnimator.Skeleton.Data.Animations.Find(a => a.Name == animName).Duration);

            m_visitorAnimator.AnimationName = "idle";
            m_visitorAnimator.Reset();
        }
    }

    public void ShowBonusTip(string text, Transform bonusIconTransform)
    {
        // Tips are shown only while the board is idle or waiting for destruction, not during
        // moves.
        if (GameManager.Inst.Board.State != BoardState.Idle && GameManager.Inst.Board.State != BoardState.WaitForDestroy)
            return;   
        
        m_bonusTip.SetActive(true);
        m_bonusTip.transform.position = bonusIconTransform.position;

        // When the text is unchanged it is not reassigned, so BestFit is asked to refit it
        // explicitly.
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
        // The font size is reset to 1 while the tip is hidden, before the next ShowBonusTip sets
        // its text.
        m_bonusTipText.fontSize = 1;
    }

    /// <summary>
    /// Stops every particle system under the progress bar and the stars. Hiding the visitor is
    /// wrapped in try/catch because the animator is only set once a visitor has loaded.
    /// </summary>
    public override void Hide()
    {
        List<ParticleSystem> list = m_progress.GetComponentsInChildren<ParticleSystem>().ToList();

        foreach (GameObject star in m_stars)
        {
            list.AddRange(star.GetComponentsInChildren<ParticleSystem>().ToList());
        }

        list.ForEach(c => c.Stop());

        try
        {
            m_visitorAnimator.gameObject.SetActive(false);

        }
        catch (System.Exception e)
        {
            Debug.Log("error:> " + GetType() + " " + e.Message);
        }
        
        base.Hide();
    }

    /// <summary>
    /// Applies a layout only when the orientation actually changes; orientations other than
    /// LandscapeLeft and Portrait change nothing.
    /// </summary>
    ScreenOrientation SetOrientation
    {
        set
        {
            if (value == curOrientation)
                return;

            curOrientation = value;

            switch (curOrientation)
            {
                case ScreenOrientation.LandscapeLeft:
                    {
                        OnLanscape();
                        break;
                    }

                case ScreenOrientation.Portrait:
                    {
                        OnPortrait();
                        break;
                    }
            }
        }
    }

    void CheckOrientation()
    {
        // Portrait is chosen only when the screen is taller than wide; a square screen counts as
        // landscape.
        SetOrientation = (Screen.width < Screen.height) ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
    }

    /// <summary>
    /// Camera dragging is turned off and the orthographic size follows the aspect ratio. For
    /// example, 1920×1080 gives a ratio of about 1.778 and a size of about 1.778 × 706 × 1.03 ≈
    /// 1293. The background is looked up by its scene path on every call.
    /// </summary>
    void OnPortrait()
    {
        Camera cam = FindObjectOfType<Camera>();
        DragTarget drag = cam.GetComponent<DragTarget>();
        float ratio = (float)Screen.height / (float)Screen.width;

        drag.enabled = false;

        cam.GetComponent<Camera>().orthographicSize = ratio * 706 * 1.03f;
        cam.transform.localPosition = new Vector3(0, -62, -1666);

        BG = GameObject.Find("board_01_bundle(Clone)/background");
        BG.transform.localScale = new Vector3(2.6f, 2.6f);
        BG.transform.localPosition = new Vector3(1623, -72);

        RectTransform pBarTrance = pBar.GetComponent<RectTransform>();



        // On taller screens (ratio 1.59 or more) the panels move down by 60 × ratio. At 1.778 that
        // is about 107 units, so the progress bar sits at y ≈ -297.
        float offset = -60 * ratio;

        if (ratio >= 1.59f)
        {
            step = 210;
            position = new Vector3(120, 125 * ratio);
            panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(000, -175);
            pBarTrance.anchoredPosition = new Vector3(-420, -190 + offset);
            move.GetComponent<RectTransform>().anchoredPosition = new Vector3(150, -150 + offset);
            goals.GetComponent<RectTransform>().anchoredPosition = new Vector3(-900, -755 + offset);
        }
        else
        {
            step = 190;
            position = new Vector3(120, 85 * ratio);
            panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(000, -000);
            pBarTrance.anchoredPosition = new Vector3(-420, -190);
            move.GetComponent<RectTransform>().anchoredPosition = new Vector3(150, -150);
            goals.GetComponent<RectTransform>().anchoredPosition = new Vector3(-900, -755);
        }

        rTrance = Pv_BonusPortrait.GetComponent<RectTransform>();
        rTrance.anchoredPosition = position;

        rTrance.anchorMax = new Vector2(0.5f, 0);
        rTrance.anchorMin = new Vector2(0.5f, 0);

        // The bonus buttons share the bottom-centre anchor of the portrait bonus anchor and sit at
        // -1.5, -0.5 and +0.5 steps from it; with step 210 that is -315, -105 and +105 units.
        RectTransform hummer = bonus_hummer.GetComponent<RectTransform>();
        hummer.anchorMin = rTrance.anchorMin;
        hummer.anchorMax = rTrance.anchorMax;
        hummer.anchoredPosition = rTrance.anchoredPosition + (Vector2.left * (step + (step / 2)));

        RectTransform napkins = bonus_napkins.GetComponent<RectTransform>();
        napkins.anchorMin = rTrance.anchorMin;
        napkins.anchorMax = rTrance.anchorMax;
        napkins.anchoredPosition = rTrance.anchoredPosition + Vector2.left * step / 2;

        RectTransform candy = bonus_candy.GetComponent<RectTransform>();
        candy.anchorMin = rTrance.anchorMin;
        candy.anchorMax = rTrance.anchorMax;
        candy.anchoredPosition = rTrance.anchoredPosition + Vector2.right * step / 2;

        pBarTrance.anchorMax = new Vector2(1, 1);
        pBarTrance.anchorMin = new Vector2(1, 1);

        // Portrait hides the visitor and the level badge and moves the settings button.
        Visitor.SetActive(false);
        var el = transform.FindChild("settings").GetComponent<RectTransform>();
        el.anchoredPosition = new Vector2(70,25);

        var leveel = transform.FindChild("level_number").gameObject;
        leveel.SetActive(false);

    }

    /// <summary>
    /// Landscape turns camera dragging back on with a fixed orthographic size and background. The
    /// bonus buttons are stacked 185 units apart below the landscape anchor, at y -320, -505 and
    /// -690. The local position here hides the portrait field of the same name.
    /// </summary>
    void OnLanscape()
    {
        Camera cam = FindObjectOfType<Camera>();
        DragTarget drag = cam.GetComponent<DragTarget>();

        drag.enabled = true;

        cam.GetComponent<Camera>().orthographicSize = 791.04f;
        cam.transform.localPosition = new Vector3(0, 0, -1666);

        BG = GameObject.Find("board_01_bundle(Clone)/background");
        BG.transform.localScale = new Vector3(1.6f, 1.6f);
        BG.transform.localPosition = new Vector3(0, 0);

        float offset = 185;

        Vector3 position = new Vector3(-485, -320);

        RectTransform pTrance = Pv_BonusLandscape.GetComponent<RectTransform>();
        pTrance.anchoredPosition = position;

        panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0);

        RectTransform hummer = bonus_hummer.GetComponent<RectTransform>();
        hummer.anchorMin = pTrance.anchorMin;
        hummer.anchorMax = pTrance.anchorMax;
        hummer.anchoredPosition = pTrance.anchoredPosition;

        RectTransform napkins = bonus_napkins.GetComponent<RectTransform>();
        napkins.anchorMin = pTrance.anchorMin;
        napkins.anchorMax = pTrance.anchorMax;
        napkins.anchoredPosition = pTrance.anchoredPosition - (Vector2.up * offset );

        RectTransform candy = bonus_candy.GetComponent<RectTransform>();
        candy.anchorMin = pTrance.anchorMin;
        candy.anchorMax = pTrance.anchorMax;
        candy.anchoredPosition = pTrance.anchoredPosition - Vector2.up * offset * 2;

        RectTransform pBarTrance = pBar.GetComponent<RectTransform>();

        pBarTrance.anchorMax = new Vector2(0.5f, 1);
        pBarTrance.anchorMin = new Vector2(0.5f, 1);
        pBarTrance.anchoredPosition = new Vector2(-105,-72);

        panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0);
        move.GetComponent<RectTransform>().anchoredPosition = new Vector3(150, -150);
        goals.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1050, -755);
        Visitor.SetActive(true);

        // The level badge is shown again under the same music-device rule as in Init.
        var leveel = transform.FindChild("level_number").gameObject;
        leveel.SetActive(m_realRecipe.Config.Id != Recipes.MusicDeviceId);

        var el = transform.FindChild("settings").GetComponent<RectTransform>();
        el.anchoredPosition = new Vector2(140, 85);
    }
}
