using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameData.Progress;
using Puzzle.Conditions;
using Puzzle.Steps;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// Game-flow controller: switches between the café, a match, the global map and the recipe
/// description scene, takes a finished match to the result screen and routes its buttons, keeps
/// the dimming background under the topmost window, and raises OnUpdate every frame for the
/// profile's timers.
/// </summary>
public class GameManager : SingleBehaviour<GameManager>, IGameConnector
{
    private const string CafeScene = "cafe";
    private const string ChuzzlesScene = "chuzzles";
    private const string GlobalScene = "global";
    private const string RecipeDescriptionScene = "recipe_description";

    private Canvas m_background;

    /// <summary>
    /// Windows that asked for the background, with their sorting orders.
    /// </summary>
    private List<KeyValuePair<GameObject, int>> m_backgroundOwners = new List<KeyValuePair<GameObject, int>>();

    private Dictionary<int, int> m_levelFalled = new Dictionary<int, int>();
    private AutomaticDrag m_automaticDrag;

    private Level m_level;
    private FriendConfig m_friend;
    private string m_startFrom;
    private bool m_coinsAdded;
    private bool m_keyAdded;
    private ResultScreen m_resultScreen;

    public event Action<float> OnUpdate;

    public GameState State { get; private set; }

    /// <summary>
    /// The board of the running match; null outside a match.
    /// </summary>
    public Board Board { get; private set; }

    /// <summary>
    /// Set by the café itself when it wakes.
    /// </summary>
    public Cafe Cafe { get; set; }

    public bool FirstLaunch { get; set; } = true;

    /// <summary>
    /// Fails in a row per level config id, kept by Board.
    /// </summary>
    public Dictionary<int, int> LevelFalled
    {
        get { return m_levelFalled; }
    }

    public AutomaticDrag AutomaticDrag
    {
        get
        {
            if (m_automaticDrag == null)
            {
                m_automaticDrag = FindObjectOfType<AutomaticDrag>();
            }
            return m_automaticDrag;
        }
    }

    private void Update()
    {
        ActionUtility.SafeInvoke(OnUpdate, Time.deltaTime);
    }

    #region Modes

    /// <summary>
    /// Only the recipe description scene passes arguments, (null, false, recipe); the first one has
    /// no visible use. With showShop the shop opens over the café, with a recipe the recipe book
    /// opens again, as it does after the description overlay.
    /// </summary>
    public void StartCafe(object context = null, bool showShop = false, Recipe recipe = null)
    {
        StartCoroutine(StartCafeCoroutine(showShop, recipe));
    }

    private IEnumerator StartCafeCoroutine(bool showShop, Recipe recipe)
    {
        BeginLoading();
        yield return StartCoroutine(DataManager.StartCafe());

        SceneManager.LoadScene(CafeScene);
        Instantiate(DataManager.GetBundleByType<Cafe>().gameObject);
        State = GameState.Cafe;

        Interface.Inst.CafeHud.Show();
        if (showShop)
        {
            Interface.Inst.GameShop.Show();
        }
        if (recipe != null)
        {
            Interface.Inst.RecipeBook.Show(false, false);
        }
    }

    /// <summary>
    /// Callers pass -1 as the last argument; its meaning is not visible in the code.
    /// </summary>
    public void StartChuzzles(Level level, FriendConfig friend, string startFrom, int unused = -1)
    {
        StartCoroutine(StartChuzzlesCoroutine(level, friend, startFrom));
    }

    private IEnumerator StartChuzzlesCoroutine(Level level, FriendConfig friend, string startFrom)
    {
        BeginLoading();
        yield return StartCoroutine(DataManager.StartChuzzles(level));

        SceneManager.LoadScene(ChuzzlesScene);
        m_level = level;
        m_friend = friend;
        m_startFrom = startFrom;

        // The session creates the level's visitor if it has none, so Board finds one.
        ProfileWrapper.Inst.StartSession(level);
        Board = Instantiate(DataManager.GetBundleByType<Board>().gameObject).GetComponent<Board>();
        Board.OnGameEnded += OnGameEndedHandler;

        // The HUD listens to the board and knows the level before the game starts: the start
        // raises the HUD's handlers and shows its goals.
        if (level.Config.IsCritic)
        {
            Interface.Inst.VipGameHud.Listen(Board, friend);
            Interface.Inst.VipGameHud.Init(level);
            Interface.Inst.VipGameHud.OnCompleteScoreCounting += OnCompleteScoreCountingHandler;
            Interface.Inst.VipGameHud.Show();
        }
        else
        {
            Interface.Inst.GameHud.Listen(Board, friend);
            Interface.Inst.GameHud.Init(level);
            Interface.Inst.GameHud.OnCompleteScoreCounting += OnCompleteScoreCountingHandler;
            Interface.Inst.GameHud.Show();
        }
        Board.StartGame(level);
        State = GameState.Chuzzles;
    }

    /// <summary>
    /// A restart plays on a fresh board; the ended one is dropped.
    /// </summary>
    public void RestartChuzzles(Level level, FriendConfig friend, string startFrom)
    {
        StartChuzzles(level, friend, startFrom);
    }

    public void FinishChuzzles()
    {
        CafeHud.JustLoaded = true;
        StartCafe();
    }

    public void StartGlobal()
    {
        BeginLoading();
        DataManager.SetMode(Bundle.Mode.Global);
        SceneManager.LoadScene(GlobalScene);
        State = GameState.Global;
    }

    /// <summary>
    /// The stand-alone description scene of the recipe book; the game stays in the café state, and
    /// closing the description there loads the café again.
    /// </summary>
    public void StartRecipeDescriptionScene(Recipe recipe)
    {
        LeaveMode();
        DataManager.SetMode(Bundle.Mode.RecipeDescription);
        SceneManager.LoadScene(RecipeDescriptionScene);
        Interface.Inst.RecipeDescription.ShowAllStaff(recipe);
    }

    /// <summary>
    /// The loading view hides by itself once State names a mode again.
    /// </summary>
    private void BeginLoading()
    {
        State = GameState.Loading;
        Interface.Inst.Loading.Show();
        LeaveMode();
    }

    /// <summary>
    /// The match and its HUD, or the café and its HUD, go away.
    /// </summary>
    private void LeaveMode()
    {
        if (Board != null)
        {
            Board.OnGameEnded -= OnGameEndedHandler;
            if (m_level.Config.IsCritic)
            {
                Interface.Inst.VipGameHud.OnCompleteScoreCounting -= OnCompleteScoreCountingHandler;
                Interface.Inst.VipGameHud.Hide();
            }
            else
            {
                Interface.Inst.GameHud.OnCompleteScoreCounting -= OnCompleteScoreCountingHandler;
                Interface.Inst.GameHud.Hide();
            }
            Destroy(Board.gameObject);
            Board = null;
        }

        if (Cafe != null)
        {
            Interface.Inst.CafeHud.Hide();
            Destroy(Cafe.gameObject);
            Cafe = null;
        }
    }

    #endregion

    #region End of a match

    /// <summary>
    /// Board has settled lives and fail counts; the session is closed here, which pays the star
    /// rewards, and the wallet tells whether coins or a key came with it.
    /// </summary>
    private void OnGameEndedHandler(GameResult result)
    {
        int coins = ProfileWrapper.Inst.Wallet[Currency.Coins];
        int keys = ProfileWrapper.Inst.Wallet[Currency.Keys];

        ProfileWrapper.Inst.EndSession(Board.Game.Progress, result, Board.Data.Settings.HelpType);

        m_coinsAdded = ProfileWrapper.Inst.Wallet[Currency.Coins] > coins;
        m_keyAdded = ProfileWrapper.Inst.Wallet[Currency.Keys] > keys;

        World.Cafe cafe = World.GlobalStatus.I.GetCurrentCafe;
        if (cafe != null)
        {
            ReportToCafe(cafe, result);
        }
    }

    /// <summary>
    /// The jewels of the match count for the café's next critic requirement (the one of this level
    /// or the first after it); a level of the music device is one of the café's mini-games.
    /// </summary>
    private void ReportToCafe(World.Cafe cafe, GameResult result)
    {
        int critic = cafe.CriticList.Keys.Where(number => number >= m_level.Config.Number).DefaultIfEmpty(-1).Min();
        if (critic != -1)
        {
            foreach (KeyValuePair<int, int> jewel in Board.Game.Progress.CollectedJewels)
            {
                cafe.CriticList[critic].JewelCollected(BalanceWrapper.Inst.GetConfig<JewelConfig>(jewel.Key).Name, jewel.Value);
            }
        }

        if (ProfileWrapper.Inst.Recipes[m_level].Config.Id == Recipes.MusicDeviceId)
        {
            if (result == GameResult.Victory)
            {
                cafe.Games.LevelWin(m_level.ConfigId);
            }
            else
            {
                cafe.Games.LevelLose(m_level.ConfigId);
            }
        }
        World.GlobalStatus.I.Save();
    }

    /// <summary>
    /// The HUD reports the end once its score count-up is done; then the result screen opens.
    /// </summary>
    private void OnCompleteScoreCountingHandler(GameResult result)
    {
        State = GameState.Result;
        m_resultScreen = Interface.Inst.GetResultScreen(m_level.Config);
        m_resultScreen.OnContinuePressed += OnContinuePressedHandler;
        m_resultScreen.OnNextPressed += OnNextPressedHandler;
        m_resultScreen.OnRestartPressed += OnRestartPressedHandler;
        m_resultScreen.OnShopPressed += OnShopPressedHandler;
        m_resultScreen.Show();
        m_resultScreen.StartCoroutine(m_resultScreen.SetValuesCoroutine(Board, result, m_coinsAdded, m_keyAdded));
    }

    private void UnlistenResultScreen()
    {
        m_resultScreen.OnContinuePressed -= OnContinuePressedHandler;
        m_resultScreen.OnNextPressed -= OnNextPressedHandler;
        m_resultScreen.OnRestartPressed -= OnRestartPressedHandler;
        m_resultScreen.OnShopPressed -= OnShopPressedHandler;
    }

    private void OnContinuePressedHandler()
    {
        UnlistenResultScreen();
        m_resultScreen.Hide();
        FinishChuzzles();
    }

    /// <summary>
    /// Raised by fair levels only: the next level of the fair chain, or the café when the chain is
    /// over.
    /// </summary>
    private void OnNextPressedHandler()
    {
        UnlistenResultScreen();
        Level next = ProfileWrapper.Inst.Levels.FairLevels.Current;
        if (next != null)
        {
            RestartChuzzles(next, m_friend, m_startFrom);
        }
        else
        {
            FinishChuzzles();
        }
    }

    /// <summary>
    /// Board reopens the start window, whose Start restarts and whose close finishes the match.
    /// </summary>
    private void OnRestartPressedHandler(string reason)
    {
        UnlistenResultScreen();
        Board.RestartGame(reason);
    }

    private void OnShopPressedHandler()
    {
        UnlistenResultScreen();
        CafeHud.JustLoaded = true;
        StartCafe(null, true);
    }

    /// <summary>
    /// The answer of the add-moves popup: Handler waits while paused and reads Resume, AdditSteps
    /// and ResumeFriend once the pause is cleared. The popups' extra moves are paid in diamonds.
    /// </summary>
    public void EndGameUnpause(bool resume, int extraTurns = 0)
    {
        Board.Data.Handler.Resume = resume;
        Board.Data.Handler.AdditSteps = extraTurns;
        Board.Data.Handler.ResumeFriend = AddMovesType.Money;
        Board.Data.Handler.Pause = false;
    }

    #endregion

    #region Background

    /// <summary>
    /// Puts the dimming background just under the topmost window that asked for it.
    /// </summary>
    public void ShowBackground(int sortingOrder, GameObject owner)
    {
        m_backgroundOwners.RemoveAll(o => o.Key == owner);
        m_backgroundOwners.Add(new KeyValuePair<GameObject, int>(owner, sortingOrder));
        UpdateBackground();
    }

    public void HideBackground(GameObject owner)
    {
        m_backgroundOwners.RemoveAll(o => o.Key == owner);
        UpdateBackground();
    }

    private void UpdateBackground()
    {
        // Windows destroyed while shown never hide, so they are dropped here.
        m_backgroundOwners.RemoveAll(o => o.Key == null);

        if (m_background == null)
        {
            m_background = new GameObject("Background").AddComponent<Canvas>();
            m_background.transform.SetParent(transform, false);
            m_background.renderMode = RenderMode.ScreenSpaceCamera;
            m_background.worldCamera = Camera.main;
            m_background.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
        }

        m_background.enabled = m_backgroundOwners.Count > 0;
        if (m_background.enabled)
        {
            m_background.sortingOrder = m_backgroundOwners.Max(o => o.Value) - 1;
        }
    }

    #endregion
}
