/*
 * Runs one match-three round as a Unity component. StartGame lays out the cell grid, registers the
 * BoardData modules and subscribes to their events, and then NewGame builds a Game and plays its
 * opening steps. Moves from the input module, bonus taps and forced results are each turned into
 * step lists by Game, and ProcessSteps plays them through the handler module while State stays
 * Prepare. State gates the entry points: forced results need Idle, and jewel taps act only in Lock
 * or WaitForDestroy. Handler events update the score, turns and end result and are passed on
 * through the public events. A per-frame coroutine shows a move hint after a set idle time, and
 * orientation changes move the background, field and cells.
 */
using Core;
using Puzzle;
using Puzzle.Cells;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UserData.Progress;
using System.Linq;
using Puzzle.Steps;
using Core.Utility;
using GameData.Progress;
using Core.Collections;
using Puzzle.Conditions;
using UserData.Settings;
using UserData;

public class Board : Bundle
{
    /// <summary>
    /// Raised with the running total after each score report from the handler, and with 0 when a
    /// new game starts.
    /// </summary>
    public event Action<int> OnRoundScoreChanged;
    /// <summary>
    /// Raised with the current TurnBalance whenever turns are added or the handler reports the next
    /// turn.
    /// </summary>
    public event Action<int> OnNextTurn;
    /// <summary>
    /// Raised with CurrentGoal once per NewGame, after the settings for the level are initialised.
    /// </summary>
    public event Action<int> OnGoalChanged;
    /// <summary>
    /// Raised after OnGameEndedHandler has applied the result's effects on lives and counters and
    /// set State to Ended.
    /// </summary>
    public event Action<GameResult> OnGameEnded;

    private OrientationChangeNotifier orientationChangeNotifier = new OrientationChangeNotifier();
    /// <summary>
    /// True while the cell positions carry the landscape x offset. It keeps the offset from being
    /// added or removed twice when the same orientation is reported again.
    /// </summary>
    private bool m_lastOrientation = false;

    #region Scene references

    [SerializeField]
    private BoardData m_data = new BoardData();
    [SerializeField]
    private Sprite m_downJewelTargetSprite;
    [SerializeField]
    private GameObject m_field;

    [SerializeField]
    private List<DestroyRandomJewelRenderer> m_napkinBonus = new List<DestroyRandomJewelRenderer>();

    [SerializeField]
    private GameObject m_background;
    [SerializeField]
    private GameObject m_boardBody;
    [SerializeField]
    private GameObject m_boom;
    [SerializeField]
    private GameObject m_cursor;
    [SerializeField]
    private GameObject m_boosterCombineEffect;
    [SerializeField]
    private Canvas m_canvas;
    [SerializeField]
    private OneTypeKillerRenderer m_oneTypeKillerBonus;
    [SerializeField]
    private HummerBonusRenderer m_hummerBonusRenderer;
    [SerializeField]
    private ReplaceRenderer m_replaceBonus;
    #endregion
    
    /// <summary>
    /// Gates input and bonuses: Idle accepts actions, Prepare is held while steps or bonus
    /// animations play, Lock and WaitForDestroy make jewel taps act, and Ended stays until
    /// RestoreGame.
    /// </summary>
    private BoardState m_state;
    private Game m_game;
    /// <summary>
    /// Score summed from handler reports since the last NewGame.
    /// </summary>
    private int m_roundScore;
    private Animator m_visitorAnimator;
    /// <summary>
    /// Seconds spent in Idle without a hint shown. HelpCoroutine compares it with the configured
    /// hint delay.
    /// </summary>
    private float m_idleTime;

    /// <summary>
    /// For the replace bonus, holds the first tapped index until a second cell is tapped. It also
    /// holds every jewel whose select animation must be stopped.
    /// </summary>
    private List<Index2D> m_replacedJewel = new List<Index2D>();
    /// <summary>
    /// Bonus chosen by the last ActivateBonus. OnJewelDownHandler reads it when State is
    /// WaitForDestroy.
    /// </summary>
    private BonusType m_bonusType = BonusType.PlusNFriendSteps;
    
    /// <summary>
    /// Once set, nothing here clears it, so the fair-level TempFail call runs at most once for each
    /// Board instance.
    /// </summary>
    private bool m_firstJewelDestroyed;

    private List<Module> m_modules = new List<Module>();
    
    /// <summary>
    /// True while a hint animation is on the board. HideHelpArrow clears it.
    /// </summary>
    private bool m_helpShow = false;
    /// <summary>
    /// Field scale saved by StartGame. NewGame restores it after the field is generated at unit
    /// scale.
    /// </summary>
    private Vector3 m_size = new Vector3();
    private int mLvl;
    /// <summary>
    /// Master-level config picked in StartGame. Its Turns value is the starting turn count, so
    /// TurnBalance == config.Turns means no turn has been spent.
    /// </summary>
    MasterLevel config;
    
    /// <summary>
    /// Jewel id that a tap puts in place while State is Lock, and -1 otherwise.
    /// </summary>
    private int m_currentId = -1;
    
    /// <summary>
    /// Moves the background, the field and every cell to suit the aspect ratio. Cells shift right
    /// by the same offset on landscape and back on portrait. For example, a cell of a non-critic
    /// level at x = 0 goes to 317 and then back to 0.
    /// </summary>
    private void OnChangeOrientation(ScreenOrientation orientation)
    {
        // A width/height ratio above 1 is treated as landscape.
        if ((float) Screen.width / Screen.height > 1) //horizontal
        {
            Background.GetComponent<Transform>().position = Vector3.zero;
            Background.GetComponent<Transform>().localScale = new Vector3(1.6f, 1.6f, 1.0f);
            m_field.GetComponent<Transform>().position = new Vector3(-92.0f, 67.0f);
            int CriticDist = Data.Level.Config.IsCritic ? 10 : 317;
            // Shift only when coming from portrait, so repeated landscape reports leave the cells
            // where they are.
            if (!m_lastOrientation)
            {
                for (int i = 0; i < Columns; ++i)
                {
                    for (int j = 0; j < Lines; ++j)
                    {
                        Vector3 newPosition = m_data.Cells[i, j].Position;
                        newPosition.x += CriticDist;
                        m_data.Cells[i, j].SetPosition(newPosition);
                    }
                }
                
                m_lastOrientation = true;
            }

        }
        else //vertical
        {
            Background.GetComponent<Transform>().position = new Vector3(1623.0f, -72.0f, 0.0f);
            Background.GetComponent<Transform>().localScale = new Vector3(2.6f, 2.6f, 1.0f);
            // Here CriticDist is the field's x position, while CriticPos matches the landscape
            // offset, so the cells return to their portrait x exactly.
            int CriticDist = Data.Level.Config.IsCritic ? -102 : -409;
            int CriticPos = Data.Level.Config.IsCritic ? 10 : 317;
            m_field.GetComponent<Transform>().position = new Vector3(CriticDist, 67.0f);

            if (m_lastOrientation)
            {
                for (int i = 0; i < Columns; ++i)
                {
                    for (int j = 0; j < Lines; ++j)
                    {
                        Vector3 newPosition = m_data.Cells[i, j].Position;
                        newPosition.x -= CriticPos;
                        m_data.Cells[i, j].SetPosition(newPosition);
                    }
                }

                m_lastOrientation = false;
            }

        }
    }



    #region Properties

    public Puzzle.Game Game
    {
        get { return m_game; }
    }

    /// <summary>
    /// Reads the level config, so it is valid only after StartGame has set Data.Level.
    /// </summary>
    public int Columns
    {
        get { return Data.Level.Config.Columns; }
    }

    public int Lines
    {
        get { return Data.Level.Config.Lines; }
    }

    public BoardData Data
    {
        get { return m_data; }
        set { m_data = value; }
    }

    public BoardState State
    {
        get { return m_state; }
        set { m_state = value; }
    }

    public int StartedMasterLevel { get; set; }

    /// <summary>
    /// Reads Settings, which NewGame initialises for the current level and recipe.
    /// </summary>
    public int CurrentGoal
    {
        get
        {
            return m_data.Settings.GoalsSettings.ScoreGoal;
        }
    }

    public int CurrentScore
    {
        get { return m_roundScore; }
    }

    public ExclamText ExclamText { get; private set; }

    /// <summary>
    /// Decided once in StartGame. When true, no life is spent at start or given back at the end.
    /// </summary>
    public bool InvulnerabilityMode { get; private set; }

    #endregion

    #region Public methods

    /// <summary>
    /// Ignored unless the board is Idle, so it cannot cut into steps or an animation that is
    /// playing.
    /// </summary>
    public void ForceWin(int score)
    {
        if (State != BoardState.Idle)
        {
            return;
        }

        StartCoroutine(ProcessSteps(m_game.ForceWin(score)));
    }

    public void ForceFail()
    {
        if (State != BoardState.Idle)
        {
            return;
        }

        StartCoroutine(ProcessSteps(m_game.ForceFail()));
    }

    /// <summary>
    /// Lowers both the board's TurnBalance and the game's progress count, but raises no OnNextTurn.
    /// </summary>
    public void RemoveTurn(int number = 1)
    {
        m_data.TurnBalance -= number;
        m_game.Progress.AddTurns(-number);
    }

    /// <summary>
    /// A null list means the game has nothing to play for the interrupt, so no coroutine is
    /// started.
    /// </summary>
    public void ForceInterrupt()
    {
        List<Puzzle.Steps.Step> steps = m_game.Interrupt();
        if (steps != null)
        {
            StartCoroutine(ProcessSteps(steps));
        }
    }

    /// <summary>
    /// Gives a finished round more play. Normal levels add count to the board balance, the game and
    /// the fail TurnCondition, so 0 turns left with count 5 gives TurnBalance 5. Critic levels
    /// restore the VIP fail condition and unfreeze the VIP HUD instead.
    /// </summary>
    public void RestoreGame(int count, AddMovesType addMovesType)
    {
        if(addMovesType == AddMovesType.Ads)
        {
            Data.Settings.HelpType = HelpType.None;
        }

        if (!Data.Level.Config.IsCritic)
        {
            m_data.TurnBalance += count;

            m_game.Restore(count);

            TurnCondition condition = m_game.GameData.Fail.GetCondition<TurnCondition>();

            condition.AddTurns(count, addMovesType);
        }
        else
        {
            m_game.VipRestore();
            Interface.Inst.VipGameHud.UnFreeze();
            var condition = m_game.GameData.Fail.GetCondition<VipFailCondition>();
            condition.Restore(addMovesType);
        }
        // Set directly rather than through ProcessSteps, so the board leaves Ended and accepts
        // input again.
        m_state = BoardState.Idle;

        ActionUtility.SafeInvoke(OnNextTurn, m_data.TurnBalance);
    }

    /// <summary>
    /// Fair levels restart from the first fair level in the profile, while other levels restart the
    /// current one.
    /// </summary>
    public void RestartGame(string reason)
    {
        if(GameManager.Inst.Board.Data.Level.Config is FairLevelConfig)
        {
            Interface.Inst.GetStartGameWindow(GameManager.Inst.Board.Data.Level.Config).Init(ProfileWrapper.Inst.Levels.FairLevels.All[0], reason);
        }
        else
        {
            Interface.Inst.GetStartGameWindow(GameManager.Inst.Board.Data.Level.Config).Init(GameManager.Inst.Board.Data.Level, reason);
        }
        Interface.Inst.GetStartGameWindow(GameManager.Inst.Board.Data.Level.Config).Show();

        // Each handler removes both subscriptions, so whichever fires first detaches the other and
        // they do not pile up across restarts.
        Interface.Inst.GetStartGameWindow(GameManager.Inst.Board.Data.Level.Config).OnHideFinish += OnExitStartGameHandler;
        Interface.Inst.GetStartGameWindow(GameManager.Inst.Board.Data.Level.Config).OnStartGameClicked += OnStartGameClickedHandler;
    }

    private void OnStartGameClickedHandler(Level level, FriendConfig friend, string startFrom)
    {
        Interface.Inst.GetStartGameWindow(level.Config).OnHideFinish -= OnExitStartGameHandler;
        Interface.Inst.GetStartGameWindow(level.Config).OnStartGameClicked -= OnStartGameClickedHandler;
        GameManager.Inst.RestartChuzzles(level, friend, startFrom);
        Interface.Inst.GetStartGameWindow(level.Config).Hide();
    }

    private void OnExitStartGameHandler()
    {
        ProfileWrapper.Inst.Levels.FairLevels.PlayedFromBook = false;
        Interface.Inst.GetStartGameWindow(Data.Level.Config).OnHideFinish -= OnExitStartGameHandler;
        Interface.Inst.GetStartGameWindow(Data.Level.Config).OnStartGameClicked -= OnStartGameClickedHandler;
        GameManager.Inst.FinishChuzzles();
        Interface.Inst.GetStartGameWindow(Data.Level.Config).Hide();
    }

    /// <summary>
    /// Prepares the board for a level. Data.Level must be set before Columns and Lines are read,
    /// every module must be added before InitModules, and the events must be subscribed before
    /// NewGame so the opening jewels get their tap handler. A restart keeps the current visitor.
    /// </summary>
    public void StartGame(Level level, bool restart = false)
    {
        if (!restart)
        {
            m_data.Visitor = ProfileWrapper.Inst.Visitors[level];
        }

        m_data.Recipe = ProfileWrapper.Inst.Recipes[level];

        mLvl = level.MasterLevel;
        StartedMasterLevel = mLvl;
        config = level.Config.MLevels[mLvl];

        m_data.Level = level;
        // The round starts with the turn count of the selected master level.
        m_data.TurnBalance = config.Turns;

        m_lastOrientation = (float) Screen.width / Screen.height > 1;
        orientationChangeNotifier.OrientationChanged += OnChangeOrientation;
        orientationChangeNotifier.Initialize();

        GoogleAnalyticsV3.getInstance().LogScreen("Mach3_level_:" + level.Config.Number + "_mlvl_:" + level.MasterLevel);

        // The field is built at unit scale. The saved scale is put back by NewGame after
        // generation.
        m_size = m_field.transform.localScale;
        m_field.transform.localScale = Vector3.one;

        m_data.BestScore = 0;

        #region Prepare lists

        m_data.Chocolates = new Grid<GameObject>(Columns, Lines);

        m_data.ChocoCells = new Grid<BoardCell>(Columns, Lines);

        m_data.Cells = new Grid<BoardCell>(Columns, Lines);

        m_data.Jewels = new Grid<JewelRenderer>(Columns, Lines);

        m_data.JellyJewels = new Grid<JewelRenderer>(Columns, Lines);

        m_data.UnderJellyJewels = new Dictionary<Index2D, JewelRenderer>();

        // Offsets that centre the grid on the grid transform. With 7 columns and Size 80 this
        // gives -240, so column x runs from -240 to 240.
        float halfWidth = -(Columns - 1) * m_data.Size * 0.5f;
        float halfHeight = -(Lines - 1) * m_data.Size * 0.5f;

        for (int i = 0; i < Columns; i++)
        {
            float x = halfWidth + i * m_data.Size;
            for (int j = 0; j < Lines; j++)
            {
                float y = halfHeight + j * m_data.Size;
                m_data.Cells[i, j] = new BoardCell(m_data.Grid.Transform.position + new Vector3(x, y));
                m_data.Cells[i, j].Index = new Index2D(i, j);
            }
        }

        m_data.Mask.ValueChanged();

        m_data.CurrStatistics = new Progress();
        m_data.PrevStatistics = new Progress();

        #endregion

        // Hides the bonus renderers until their bonus is used.
        m_napkinBonus.ForEach(n => n.gameObject.SetActive(false));
        m_oneTypeKillerBonus.gameObject.SetActive(false);

        // Modules are kept in this order, and InitModules calls Init in the same order.
        AddModule(m_data.Spawner);
        AddModule(m_data.Handler);
        AddModule(m_data.Input);
        AddModule(m_data.Mask);
        AddModule(m_data.FieldGenerator);
        InitModules();

        // Pre-fills the pool with two combine effects for CombineBooster.
        ObjectPoolManager.Inst.InitPool(m_boosterCombineEffect, 2);

        m_data.Spawner.OnJewelSpawned += OnJewelSpawnedHandler;
        m_data.Handler.OnAddScore += OnAddScoreHandler;
        m_data.Handler.OnGameEnded += OnGameEndedHandler;
        m_data.Handler.OnNewGame += OnNewGameHandler;
        m_data.Handler.OnNextTurn += OnNextTurnHandler;
        m_data.Input.OnMove += OnMoveHandler;
        m_data.Handler.OnJewelsDestroyed += OnJewelsDestroyedHandler;

        NewGame();

        // Starts the idle hint loop. It runs for the life of this component.
        if (!m_helpShow)
        {
            StartCoroutine(HelpCoroutine());
        }

        // A normal start spends one life. OnGameEndedHandler gives it back on victory, or on an
        // interrupt before any turn is spent.
        if (ProfileWrapper.Inst.Lives.IsInvulnerabilityMode)
        {
            InvulnerabilityMode = true;
        }
        else
        {
            InvulnerabilityMode = false;
            ProfileWrapper.Inst.Lives.RemoveLive();
        }

        PuzzleAnalyticsManager.Inst.ResetMovesData();
        // Records how many moves the opening board offers.
        PuzzleAnalyticsManager.Inst.AddAvgMoves(Matching.FindMoves(m_game.Grid).Count);
    }



    /// <summary>
    /// Polls for orientation changes and updates every cell each frame. Cells is null until
    /// StartGame runs.
    /// </summary>
    private void Update()
    {
        orientationChangeNotifier.CheckOrientation();
        if (m_data.Cells != null)
        {
            for (int i = 0; i < m_data.Cells.Columns; ++i)
            {
                for (int j = 0; j < m_data.Cells.Lines; ++j)
                {
                    m_data.Cells[i, j].Update();
                }
            }
        }
    }

    public void StartSadAnimation()
    {
        if (Data.Level.Config.IsCritic)
        {
            Interface.Inst.VipGameHud.StartSadAnimation();
        }
        else
        {
            Interface.Inst.GameHud.StartSadAnimation();
        }
    }

    public void StartHappyAnimation()
    {
        if (Data.Level.Config.IsCritic)
        {
            Interface.Inst.VipGameHud.StartHappyAnimation();
        }
        else
        {
            Interface.Inst.GameHud.StartHappyAnimation();
        }
    }

    #endregion

    /// <summary>
    /// Plays the merge of a match into one booster. It spawns a copy of the cell's jewel at each
    /// other matched index, moves them all to index at the same time and waits for every move. The
    /// pooled effect is released 0.7 s later without waiting.
    /// </summary>
    public IEnumerator CombineBooster(Index2D index, ICell cell, Match match)
    {
        List<Coroutine> coroutines = new List<Coroutine>();
        float timeToCombine = 0.2f;

        GameObject go = ObjectPoolManager.Inst.Get(m_boosterCombineEffect, m_data.Cells[index].Position);
        go.SetActive(true);

        foreach (var ind in match.Indices)
        {
            if (ind != index)
            {
                var jr = m_data.Spawner.Spawn(m_data.Cells[ind].Position, cell);
                // A spawned copy drops any block so that only the jewel flies in.
                if (jr.Block != null)
                    jr.DestroyBlock();
                coroutines.Add(StartCoroutine(CombineBoosterJewelAnim(jr, m_data.Cells[index].Position, timeToCombine)));
            }
        }

        foreach (Coroutine coroutine in coroutines)
        {
            yield return coroutine;
        }

        // Not awaited, so the caller can go on while the effect finishes.
        StartCoroutine(TurnOffExplosion(go));
    }

    private IEnumerator TurnOffExplosion(GameObject go)
    {
        yield return new WaitForSeconds(0.7f);

        go.SetActive(false);
        ObjectPoolManager.Inst.Release(go);
    }

    /// <summary>
    /// Moves the jewel from its position to endPos over timeToCombine seconds while it shrinks. The
    /// scale factor is 1 at perc 0 and 0.2 at perc 1. The jewel then plays its appear animation.
    /// </summary>
    private IEnumerator CombineBoosterJewelAnim(JewelRenderer jr, Vector3 endPos, float timeToCombine)
    {
        yield return null;

        float timer = 0.0f;

        Vector3 startPos = jr.transform.position;
        Vector3 size = jr.transform.localScale;

        while (timer < timeToCombine)
        {
            yield return null;

            timer += Time.deltaTime;

            float perc = timer / timeToCombine;

            jr.transform.position = Vector3.Lerp(startPos, endPos, perc);
            jr.transform.localScale = size * (0.2f + 0.8f * Mathf.Sin(Mathf.PI * 0.5f * (1 - perc)));
        }

        yield return null;

        StartCoroutine(jr.PlayAppear(false, true));
    }

    /// <summary>
    /// destroyed maps jewel ids to the number destroyed in one batch. On critic levels the config's
    /// recipe indices are turned into winning and failing jewel ids. The HUD turns happy when good
    /// jewels outweigh bad ones by GoodToBadRate, and sad when mostly bad jewels fell. For example,
    /// 12 destroyed with 2 failing and a rate of 5 gives 10 / 5 = 2, which passes the first check.
    /// </summary>
    private void OnJewelsDestroyedHandler(Dictionary<int, int> destroyed)
    {
        // Destruction reported during loading changes neither the HUD nor the first-destruction
        // flag.
        if (Interface.Inst.Loading.IsLoading)
        {
            return;
        }

        if (!m_firstJewelDestroyed)
        {
            if(GameManager.Inst.Board.Data.Level.Config is FairLevelConfig)
            {
                ProfileWrapper.Inst.Levels.FairLevels.TempFail();
            }
            m_firstJewelDestroyed = true;
        }

        // Regular levels look only at this total, compared with JewelDestroy.
        int destroyedSum = destroyed.Values.Sum();

        AnimationSettings animation = BalanceWrapper.Inst.Settings.General.AnimationSettings;
        //VIP
        if (Data.Level.Config.IsCritic)
        {
            
            List<int> win = config.VipWinCollectGoal.indexesInRecipeJewels.Select(i => Data.Recipe.Config.Jewels[i]).ToList();
            List<int> fail = config.VipFailCollectGoal.indexesInRecipeJewels.Select(i => Data.Recipe.Config.Jewels[i]).ToList();

            int failDestroyedSum = destroyed.Where(pair => fail.Contains(pair.Key)).Sum(pair => pair.Value);
            int winDestroyedSum = destroyed.Where(pair => win.Contains(pair.Key)).Sum(pair => pair.Value);

            if ((destroyedSum - failDestroyedSum) / animation.GoodToBadRate >= failDestroyedSum && winDestroyedSum > animation.GoodJewelDestroy)
            {
                StartHappyAnimation();
            }
            if (destroyedSum - winDestroyedSum <= failDestroyedSum / animation.BadJewelDestroy && failDestroyedSum > animation.BadJewelDestroy)
            {
                StartSadAnimation();
            }
        }
        //Regular
        else if (destroyedSum >= animation.JewelDestroy)
        {
            StartHappyAnimation();
        }

    }

    /// <summary>
    /// Each swap from the input module becomes a Game move, and its resulting steps are played.
    /// </summary>
    private void OnMoveHandler(Side2D side, Index2D index)
    {
        StartCoroutine(ProcessSteps(m_game.Move(new Move(side, index))));
    }

    #region Exclam

    /// <summary>
    /// Does nothing while another popup is showing. Otherwise ExclamText keeps the last popup
    /// shown.
    /// </summary>
    public void ShowExclam(ChuzzleSoundType soundType = ChuzzleSoundType.ExclamExcellentVoice, bool randomType = true)
    {
        if (!PopupManager.Inst.IsShowingPopup)
        {
            Popup popup = PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.ExclampText, null);
            ExclamText = (ExclamText)popup;
            ExclamText.Show(soundType, randomType);
        }
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Detaches from the modules' events and stops the game, so the handlers do not run after the
    /// board is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        m_data.Spawner.OnJewelSpawned -= OnJewelSpawnedHandler;
        m_data.Handler.OnAddScore -= OnAddScoreHandler;
        m_data.Handler.OnGameEnded -= OnGameEndedHandler;
        m_data.Handler.OnNewGame -= OnNewGameHandler;
        m_data.Handler.OnNextTurn -= OnNextTurnHandler;
        m_data.Input.OnMove -= OnMoveHandler;
        m_data.Handler.OnJewelsDestroyed -= OnJewelsDestroyedHandler;
        m_game.Stop();
    }

    private void OnAddScoreHandler(int score)
    {
        m_roundScore += score;
        ActionUtility.SafeInvoke<int>(OnRoundScoreChanged, m_roundScore);
    }

    /// <summary>
    /// Applies the effects of a result and then marks the round Ended. Victory gives the start life
    /// back unless invulnerable and resets the level's fail counter. Defeat increments the counter,
    /// or stores 0 on the first recorded defeat. An interrupt gives the life back only when no turn
    /// was spent.
    /// </summary>
    private void OnGameEndedHandler(GameResult result)
    {
        HideHelpArrow();

        if (result == GameResult.Victory)
        {
            StartHappyAnimation();

            if (!InvulnerabilityMode)
            {
                ProfileWrapper.Inst.Lives.AddLives(LiveType.Restore);
            }
            if(ProfileWrapper.Inst.Popups.IsRateLater)
            {
                ProfileWrapper.Inst.Popups.WinCounter++;
            }

            if (GameManager.Inst.LevelFalled.ContainsKey(Data.Level.ConfigId))
            {
                GameManager.Inst.LevelFalled[Data.Level.ConfigId] = 0;
            }

            // On a fair level where turns were spent, a win calls RestoreIndex.
            if((GameManager.Inst.Board.Data.Level.Config is FairLevelConfig) && Data.TurnBalance != config.Turns)
            {
                ProfileWrapper.Inst.Levels.FairLevels.RestoreIndex();
            }
        }
        else if (result == GameResult.Defeat)
        {
            StartSadAnimation();

            if (GameManager.Inst.LevelFalled.ContainsKey(Data.Level.ConfigId))
            {
                GameManager.Inst.LevelFalled[Data.Level.ConfigId]++;
            }
            else
            {
                GameManager.Inst.LevelFalled.Add(Data.Level.ConfigId, 0);
            }
        }
        else if(result == GameResult.Interrupt)
        {
            if (Data.TurnBalance == config.Turns && !InvulnerabilityMode)
            {
                ProfileWrapper.Inst.Lives.AddLives(LiveType.Restore);
            }
        }
        // Set before OnGameEnded is raised, so listeners see Ended. ProcessSteps then leaves it
        // unchanged.
        m_state = BoardState.Ended;
        ActionUtility.SafeInvoke(OnGameEnded, result);
    }

    /// <summary>
    /// Keeps the best score seen, reloads the recipe for the level and starts a fresh game on the
    /// same board.
    /// </summary>
    private void OnNewGameHandler()
    {
        if (m_data.BestScore < m_data.CurrStatistics.Score)
        {
            m_data.BestScore = m_data.CurrStatistics.Score;
        }

        m_data.Recipe = ProfileWrapper.Inst.Recipes[m_data.Level];

        NewGame();
    }

    /// <summary>
    /// Every spawned jewel reports its taps to OnJewelDownHandler.
    /// </summary>
    private void OnJewelSpawnedHandler(JewelRenderer jewel)
    {
        jewel.Item.OnDown += OnJewelDownHandler;
    }

    #endregion

    #region Game logic

    /// <summary>
    /// Builds a round. The field is generated, the settings are initialised before the spawner
    /// recipe and the Game that use them, then listeners are told the goal, turns and score, and
    /// the opening steps are played.
    /// </summary>
    private void NewGame()
    {
        m_data.FieldGenerator.GenerateField();

        m_data.Grid.gameObject.SetActive(false);
        m_data.Grid.gameObject.SetActive(true);
        // Puts back the scale saved in StartGame, now that the field has been built at unit scale.
        m_field.transform.localScale = m_size;

        m_data.Settings.Init(m_data.Level, m_data.Recipe.Config, null);
        m_data.Spawner.InitialiseRecipe();
        m_roundScore = 0;

        ActionUtility.SafeInvoke(OnGoalChanged, CurrentGoal);

        // The last argument is true only when the level has an egg and random boxes are not
        // forced.
        m_game = new Game(Columns, Lines, m_data.Settings, m_data.Level.GotEgg && !RandomBoxHelper.ForceRandombox);
        ActionUtility.SafeInvoke(OnNextTurn, m_data.TurnBalance);
        ActionUtility.SafeInvoke(OnRoundScoreChanged, m_roundScore);

        // Runs after the Game exists, because the HUD is given this board to read the goals from.
        InitGoals();

        List<Puzzle.Steps.Step> steps = m_game.Start();

        StartCoroutine(ProcessSteps(steps));

        MusicManager.Inst.PlayOneShot(ChuzzleSoundType.GameStart);
    }

    /// <summary>
    /// While locked, the next jewel tap is replaced with jewelId through Game.ChangeJewel.
    /// </summary>
    public void Lock(int jewelId)
    {
        m_state = BoardState.Lock;
        m_currentId = jewelId;
    }

    public void UnLock()
    {
        m_state = BoardState.Idle;
        m_currentId = -1;
    }

    /// <summary>
    /// First cancels any earlier selection: it hides the hint, sets Idle, stops pending replace
    /// highlights and unselects category on the HUD. When activating, targeted bonuses wait for a
    /// tap, while the turn bonus and the napkin take effect at once.
    /// </summary>
    public void ActivateBonus(BonusType category, bool isActive)
    {
        HideHelpArrow();
        State = BoardState.Idle;

        foreach (Index2D index in m_replacedJewel)
        {
            m_data.Jewels[index].StopSelectAnim();
        }

        m_replacedJewel.Clear();

        UnselectBonuses(category);

        if (isActive)
        {
            if (State != BoardState.Idle)
            {
                return;
            }

            m_bonusType = category;

            PuzzleAnalyticsManager.Inst.AddBonus(m_bonusType.ToString());

            switch (category)
            {
                case BonusType.OneTypeKiller:
                case BonusType.CandyBoomb:
                case BonusType.HummerBonus:
                case BonusType.ReplaceBonus:
                    State = BoardState.WaitForDestroy;
                    break;
                case BonusType.PlusNFriendSteps:
                    // PlusNFriendSteps (extra turns) spends every owned extra turn at once: the full
                    // count is added to all three turn counters, then the count is set to 0.
                    m_data.TurnBalance += ProfileWrapper.Inst.Bonuses[m_bonusType].Count;
                    m_game.Progress.AddTurns(ProfileWrapper.Inst.Bonuses[m_bonusType].Count);
                    TurnCondition turnCond = m_game.GameData.Fail.GetCondition<TurnCondition>();
                    turnCond.AddTurns(ProfileWrapper.Inst.Bonuses[m_bonusType].Count, AddMovesType.Money);
                    ActionUtility.SafeInvoke(OnNextTurn, m_data.TurnBalance);
                    ProfileWrapper.Inst.Bonuses[m_bonusType].Count = 0;
                    UnselectBonuses(BonusType.PlusNFriendSteps);
                    break;
                case BonusType.DestroyRandomJewels:
                    // The random-jewels bonus (the napkin) needs no target tap. It starts straight away and uses one charge.
                    StartCoroutine(ProcessSteps(m_game.DestroyRandomJewels(BalanceWrapper.Inst.Settings.General.RandomJewelsCount)));
                    PuzzleAnalyticsManager.Inst.BonusUsage(m_bonusType);
                    ProfileWrapper.Inst.Bonuses[m_bonusType].Count--;
                    UpdateBonuses();
                    UnselectBonuses(BonusType.PlusNFriendSteps);
                    if (!m_firstJewelDestroyed)
                    {
                        if(GameManager.Inst.Board.Data.Level.Config is FairLevelConfig)
                        {
                            ProfileWrapper.Inst.Levels.FairLevels.TempFail();
                        }
                        m_firstJewelDestroyed = true;
                    }
                    break;
            }

        }
        else 
        {
            if (m_bonusType == BonusType.ReplaceBonus)
            {
                foreach (Index2D index in m_replacedJewel)
                {
                    m_data.Jewels[index].StopSelectAnim();
                }

                m_replacedJewel.Clear();
            }
            State = BoardState.Idle;
            UnselectBonuses(BonusType.PlusNFriendSteps);
        }
    }

    /// <summary>
    /// Drops one napkin renderer on each index in turn, 0.75 s apart, starting 170 units above the
    /// top cell of its column, and then waits for all of them. Index number i uses
    /// m_napkinBonus[i], so indices must not outnumber the renderers.
    /// </summary>
    public IEnumerator DestroyRandomJewelAnimation(List<Index2D> indices)
    {

        MusicManager.Inst.PlayOneShot(ChuzzleSoundType.BonusNapkinsAppear);
        State = BoardState.Prepare;
        int i = 0;
        List<Coroutine> coroutines = new List<Coroutine>();
        foreach (Index2D index in indices)
        {
            Vector3 startPos = m_data.Cells[index.I, Lines - 1].Position;
            startPos.y += 170;
            Vector3 endPos = GameManager.Inst.Board.Data.Cells[index].Jewel.Transform.position;

            // The spin count grows with the drop height. With 9 lines, row 0 gets 4.5 spins and
            // row 8 gets 0.5.
            float numberOfSpin = (Lines - index.J) * 0.5f;

            coroutines.Add(StartCoroutine(m_napkinBonus[i].DestroyRandomJewelMove(startPos, endPos, numberOfSpin, i)));
            yield return new WaitForSeconds(0.75f);
            i++;
        }

        foreach (Coroutine coroutine in coroutines)
        {
            yield return coroutine;
        }

        m_napkinBonus.ForEach(n => n.gameObject.SetActive(false));

        MusicManager.Inst.PlayOneShot(ChuzzleSoundType.BonusNapkinsDisappear);

        State = BoardState.Idle;
    }

    /// <summary>
    /// Plays the mortar animation, waits a fixed time and then destroys every index in indices
    /// through the game.
    /// </summary>
    private IEnumerator OneTypeKillerAnimation(List<Index2D> indices)
    {
        State = BoardState.Prepare;

        m_oneTypeKillerBonus.gameObject.SetActive(true);

        StartCoroutine(m_oneTypeKillerBonus.FillMortar(indices));

        yield return new WaitForSeconds(5.033f);

        // ProcessSteps holds the board in Prepare until the steps are done.
        State = BoardState.Idle;

        StartCoroutine(ProcessSteps(m_game.DestroyJewels(indices.ToArray())));

        m_oneTypeKillerBonus.gameObject.SetActive(false);
    }

    /// <summary>
    /// Places the hammer on the target cell. Its sound plays after 1.32 s, the boom steps start 1.5
    /// s in, and the renderer is hidden 0.4 s after that.
    /// </summary>
    private IEnumerator HummerBonusAnimation(Index2D boomIndex)
    {
        State = BoardState.Prepare;

        m_hummerBonusRenderer.Transform.position = m_data.Cells[boomIndex].Position;
        m_hummerBonusRenderer.gameObject.SetActive(true);

        StartCoroutine(m_hummerBonusRenderer.SmashAnimation());
        
        yield return new WaitForSeconds(1.32f);
        MusicManager.Inst.PlayOneShot(ChuzzleSoundType.BonusHummer);
        yield return new WaitForSeconds(0.18f);

        StartCoroutine(ProcessSteps(m_game.ActivateBoomBonus(boomIndex, 0)));
        
        yield return new WaitForSeconds(0.4f);
        
        m_hummerBonusRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Swaps the two jewels visually, then has the game swap them. It then clears the selection,
    /// spends one charge and refreshes the HUD.
    /// </summary>
    private IEnumerator ReplaceAnimation(Index2D item1, Index2D item2)
    {
        Data.Cells[item1].Jewel.StopSelectAnim();
        m_cursor.SetActive(false);
        State = BoardState.Prepare;
        // Waits for the visual swap to finish before the game steps move the jewels.
        yield return StartCoroutine(m_replaceBonus.StartReplace(item1, item2));
        yield return null;
        // ProcessSteps holds the board in Prepare until the steps are done.
        State = BoardState.Idle;
        StartCoroutine(ProcessSteps(m_game.ReplaceJewels(item1, item2)));
        
        foreach (Index2D index in m_replacedJewel)
        {
            m_data.Jewels[index].StopSelectAnim();
        }
        
        m_replacedJewel.Clear();

        ProfileWrapper.Inst.Bonuses[m_bonusType].Count--;

        UpdateBonuses();
        UnselectBonuses(BonusType.PlusNFriendSteps);
        
        if (!m_firstJewelDestroyed)
        {
            if(GameManager.Inst.Board.Data.Level.Config is FairLevelConfig)
            {
                ProfileWrapper.Inst.Levels.FairLevels.TempFail();
            }
            m_firstJewelDestroyed = true;
        }
    }

    private void InitGoals()
    {
        if (Data.Level.Config.IsCritic)
        {
            Interface.Inst.VipGameHud.DisplayGoals(this);
        }
        else
        {
            Interface.Inst.GameHud.DisplayGoals(this);
        }
    }

    /// <summary>
    /// Plays a step list and holds the board in Prepare meanwhile. The statistics snapshot is taken
    /// before the steps play, as PrevStatistics + game progress.
    /// </summary>
    private IEnumerator ProcessSteps(IEnumerable<Puzzle.Steps.Step> steps)
    {
        State = BoardState.Prepare;

        m_data.CurrStatistics = m_data.PrevStatistics + m_game.Progress;

        yield return StartCoroutine(m_data.Handler.ProcessSteps(steps));

        // If a step ended the game, OnGameEndedHandler has set Ended, and this keeps it from being
        // overwritten with Idle.
        if (m_state != BoardState.Ended)
        {
            State = BoardState.Idle;
        }
    }

    /// <summary>
    /// Handles a jewel tap. Only Lock and WaitForDestroy act on it, and taps in any other state
    /// only hide the hint. The cell is found by matching its renderer with the tapped item's
    /// renderer.
    /// </summary>
    private void OnJewelDownHandler(Item2D jewelItem)
    {
        HideHelpArrow();

        switch (State)
        {
            case BoardState.Lock:

                BoardCell cell1 = m_data.Cells.First(c => c.Jewel == JewelRenderer.Get(jewelItem));

                StartCoroutine(ProcessSteps(m_game.ChangeJewel(cell1.Index, m_currentId)));
                break;

            case BoardState.WaitForDestroy:

                BoardCell cell2 = m_data.Cells.First(c => c.Jewel == JewelRenderer.Get(jewelItem));

                switch (m_bonusType)
                {
                    case BonusType.OneTypeKiller:

                        // Only plain and booster cells can be picked. The bonus then collects
                        // every grid index holding the same id, the tapped one included. For
                        // example, tapping a red jewel destroys every red one on the board.
                        int jewelId = m_game.Grid[cell2.Index].Id;

                        if (!(m_game.Grid[cell2.Index] is Cell) && !(m_game.Grid[cell2.Index] is IBoosterCell))
                        {
                            return;
                        }

                        List<Index2D> toDestroy = new List<Index2D>();

                        foreach (Index2D index in m_game.Grid.Indices())
                        {
                            if (m_game.Grid[index].Id == jewelId)
                            {
                                toDestroy.Add(index);
                            }
                        }

                        PuzzleAnalyticsManager.Inst.BonusUsage(m_bonusType);

                        ProfileWrapper.Inst.Bonuses[m_bonusType].Count--;

                        StartCoroutine(OneTypeKillerAnimation(toDestroy));

                        UpdateBonuses();
                        UnselectBonuses(BonusType.PlusNFriendSteps);
                        if (!m_firstJewelDestroyed)
                        {
                            if(GameManager.Inst.Board.Data.Level.Config is FairLevelConfig)
                            {
                                ProfileWrapper.Inst.Levels.FairLevels.TempFail();
                            }
                            m_firstJewelDestroyed = true;
                        }
                        break;

                    case BonusType.HummerBonus:

                        PuzzleAnalyticsManager.Inst.BonusUsage(m_bonusType);

                        Index2D downIndex = cell2.Index;

                        StartCoroutine(HummerBonusAnimation(downIndex));

                        ProfileWrapper.Inst.Bonuses[m_bonusType].Count--;

                        UpdateBonuses();
                        UnselectBonuses(BonusType.PlusNFriendSteps);
                        if (!m_firstJewelDestroyed)
                        {
                            if(GameManager.Inst.Board.Data.Level.Config is FairLevelConfig)
                            {
                                ProfileWrapper.Inst.Levels.FairLevels.TempFail();
                            }
                            m_firstJewelDestroyed = true;
                        }
                        break;

                    case BonusType.ReplaceBonus:
                        
                        PuzzleAnalyticsManager.Inst.BonusUsage(m_bonusType);

                        // The first tap records a replaceable cell and highlights it. A later tap
                        // on a different replaceable cell starts the swap, while a tap on the same
                        // cell or on a non-replaceable one does nothing.
                        if (m_replacedJewel.Count == 0)
                        {
                            if (CanReplace(m_game.Grid[cell2.Index]))
                            {
                                m_replacedJewel.Add(cell2.Index);
                                m_data.Jewels[cell2.Index].PlaySelectAnim();
                            }

                            break;
                        }

                        if (CanReplace(m_game.Grid[cell2.Index]) && !m_replacedJewel.Contains(cell2.Index))
                        {
                            StartCoroutine(ReplaceAnimation(m_replacedJewel[0], cell2.Index));
                        }

                        break;

                    case BonusType.CandyBoomb:

                        JewelRenderer jew = JewelRenderer.Get(jewelItem);

                        BoardCell candyCell = m_data.Cells.First(c => c.Jewel == jew);

                        // Immovable cells and special jewels cannot be turned into candy, and the
                        // charge is kept.
                        if (!Game.Grid[candyCell.Index].Movable ||            
                            (candyCell.Jewel is SpecJewelRenderer))
                        {
                            break;
                        }

                        jew.SendParticle = false;
                        
                        PuzzleAnalyticsManager.Inst.BonusUsage(m_bonusType);

                        ProfileWrapper.Inst.Bonuses[m_bonusType].Count--;

                        // Uses the first spawner id whose renderer is a candy. It stays 0 if none
                        // is registered.
                        int candyId = 0;

                        foreach (var pair in Data.Spawner.Jewels)
                        {
                            if (pair.Value is CandyJewelRenderer)
                            {
                                candyId = pair.Key;
                                break;
                            }
                        }

                        StartCoroutine(ProcessSteps(m_game.ChangeJewel(candyCell.Index, candyId, true)));
                        UpdateBonuses();
                        UnselectBonuses(BonusType.PlusNFriendSteps);

                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Plain, booster, candy and down-jewel cells can take part in the replace bonus.
    /// </summary>
    private bool CanReplace(ICell cell)
    {
        return cell is Cell || cell is IBoosterCell || cell is CandyCell || cell is DownJewelCell;
    }

    /// <summary>
    /// PlusNFriendSteps, which is also the default, means "unselect every bonus". Any other type
    /// unselects only that one.
    /// </summary>
    private void UnselectBonuses(BonusType t = BonusType.PlusNFriendSteps)
    {
        if (t == BonusType.PlusNFriendSteps)
        {
            if (Data.Level.Config.IsCritic)
            {
                Interface.Inst.VipGameHud.UnselectAllBonuses();
            }
            else
            {
                Interface.Inst.GameHud.UnselectAllBonuses();
            }
        }
        else
        {
            if (Data.Level.Config.IsCritic)
            {
                Interface.Inst.VipGameHud.UnselectBonuses(t);
            }
            else
            {
                Interface.Inst.GameHud.UnselectBonuses(t);
            }
        }
    }

    /// <summary>
    /// Refreshes bonus counts on the HUD that matches the level type.
    /// </summary>
    private void UpdateBonuses()
    {
        if (Data.Level.Config.IsCritic)
        {
            Interface.Inst.VipGameHud.UpdateBonuses();
        }
        else
        {
            Interface.Inst.GameHud.UpdateBonuses();
        }
    }

    /// <summary>
    /// Passes the handler's turn notice on with the board's current TurnBalance.
    /// </summary>
    private void OnNextTurnHandler()
    {
        ActionUtility.SafeInvoke(OnNextTurn, m_data.TurnBalance);
    }

    #endregion

    #region Getters

    public Sprite DownJewelTargetSprite
    {
        get { return m_downJewelTargetSprite; }
    }

    public GameObject Background
    {
        get { return m_background; }
    }

    public GameObject BoardBody
    {
        get { return m_boardBody; }
        set { m_boardBody = value; }
    }

    public GameObject Boom
    {
        get { return m_boom; }
    }

    public GameObject Cursor
    {
        get { return m_cursor; }
    }

    public Canvas Canvas
    {
        get { return m_canvas; }
    }


    /// <summary>
    /// Gives the module its board and data. Init is called later by InitModules, so every module
    /// has its parent data before any Init runs.
    /// </summary>
    private void AddModule(Module module)
    {
        module.SetParentData(this, m_data);
        m_modules.Add(module);
    }

    private void InitModules()
    {
        m_modules.ForEach(c => c.Init());
    }

    #endregion

    /// <summary>
    /// Base class for board components. m_board and m_data stay null until AddModule calls
    /// SetParentData, and Init does nothing unless overridden.
    /// </summary>
    public abstract class Module : MonoBehaviour
    {
        protected Board m_board;
        protected BoardData m_data;

        public void SetParentData(Board board, BoardData data)
        {
            m_board = board;
            m_data = data;
        }

        public virtual void Init()
        { }
    }

    #region HelpArrow

    /// <summary>
    /// Counts only Idle time and resets the counter whenever the board is busy. Once the counter
    /// reaches HelpArrowSeconds with no hint showing, it calls Help. When Help shows nothing, it
    /// tries again on the next frame.
    /// </summary>
    private IEnumerator HelpCoroutine()
    {

        while (true)
        {
            if (State != BoardState.Idle)
            {
                m_idleTime = 0;
            }
            else
            {
                m_idleTime += Time.deltaTime;
            }

            if (m_idleTime >= BalanceWrapper.Inst.Settings.General.Board.HelpArrowSeconds && !m_helpShow)
            {
                Help();
            }

            yield return null;
        }
    }

    /// <summary>
    /// Picks a random available move and highlights the jewels it would match. When no move exists
    /// it logs an error and shows nothing. While a popup is up nothing is shown and m_helpShow
    /// stays false.
    /// </summary>
    private void Help()
    {
        bool hide = false;

        List<Puzzle.Move> moves = Matching.FindMoves(m_game.Grid);

        if (moves.Count > 0)
        {
            if (!PopupManager.Inst.IsShowingPopup)
            {

                int r = UnityEngine.Random.Range(0, moves.Count);

                Move m = moves[r];

                // The swap is tried on a copy, so the real grid is not changed.
                CellGrid grid = new CellGrid(m_game.Grid);

                ICell cell = grid[m.Index];
                grid[m.Index] = grid[m.Neighbor];
                grid[m.Neighbor] = cell;

                if (Matching.FindMatches(grid).Count > 0)
                {
                    List<Index2D> indices = Matching.FindMatches(grid)[0].Indices;

                    // Moves the swapped jewel from its post-swap position back to where it sits
                    // now. If the match is made of the jewel that was at m.Index, its slot at
                    // m.Neighbor is replaced by m.Index, and the other way round otherwise.
                    if (grid[indices[0]].Id == m_game.Grid[m.Index].Id)
                    {
                        indices.Remove(m.Neighbor);
                        indices.Add(m.Index);
                    }
                    else
                    {
                        indices.Remove(m.Index);
                        indices.Add(m.Neighbor);
                    }

                    foreach (Index2D index in indices)
                    {
                        // If any matched cell has no renderer, the whole hint is hidden right
                        // after.
                        if(m_data.Cells[index].Jewel == null)
                        {
                            hide = true;
                            break;
                        }
                        m_data.Cells[index].Jewel.PlayCanMatchAnim();
                    }
                }
                else
                {
                    m_data.Cells[m.Index].Jewel.PlayCanMatchAnim();
                    m_data.Cells[m.Neighbor].Jewel.PlayCanMatchAnim();
                }

                m_helpShow = true;
            }
        }
        else
        {
            Debug.LogError("moves.count = 0 !!!!");
        }

        if (hide)
        {
            HideHelpArrow();
        }
    }

    /// <summary>
    /// Stops the hint on every cell that has a jewel and resets the idle timer, so the next hint
    /// waits the full delay again.
    /// </summary>
    private void HideHelpArrow()
    {
        foreach (Index2D index in m_data.Cells.Indices())
        {
            if (m_data.Cells[index].Jewel != null)
            {
                m_data.Cells[index].Jewel.StopCanMatchAnim();
            }
        }
        m_helpShow = false;
        m_idleTime = 0;
    }

    #endregion
}
