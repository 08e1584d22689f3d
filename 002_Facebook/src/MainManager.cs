/*
 * Starts and runs the game as a single persistent Unity object. Awake caches the sibling managers
 * and starts an idle watcher. The Start coroutine then loads, in order, the balance data, a
 * version check, the profile, social, purchase, analytics and client services, the splash, the
 * tutorial preload, the data and the music, and only then calls StartGame to open the scene for
 * the current mode. The remaining public methods are used by other code. They switch the mode and
 * reload, or share one counter that decides whether UI input is enabled. Update and
 * CheckIdleCoroutine share m_idleTime, and the pause handler keeps the running time scale in
 * m_timeScale between pause and resume.
 */
using GameData;
using GameData.Progress;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Network.Puzzle.Client;
using PygmyMonkey.AdvancedBuilder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UserData;
using UserData.Progress;
using UserData.Settings;
using Debug = UnityEngine.Debug;

/// <summary>
/// Unity adds these components together with this one, so the GetComponent calls in Awake and Start
/// find them.
/// </summary>
[RequireComponent(typeof(ClientManager))]
[RequireComponent(typeof(DebugGameMenu))]
[RequireComponent(typeof(SocialManager))]
[RequireComponent(typeof(PuzzleAnalyticsManager))]
public class MainManager : MonoBehaviour
{
    [Serializable]
    public enum GameMode
    {
        Chuzzles,
        Cafe,
        Global
    }

    #region Инспектор
    /// <summary>
    /// Set by the first instance's Awake; any later instance leaves it unchanged.
    /// </summary>
    public static MainManager Inst { get; set; }

    /// <summary>
    /// Level number that Chuzzles mode looks for in StartGame; if no level has it, the profile's
    /// current level is used instead.
    /// </summary>
    [SerializeField]
    private int m_startLevelNumber = 0;

    /// <summary>
    /// When true, Start skips the remote balance load, analytics, Google Play sign-in and client
    /// initialization, and runs from the locally reloaded balance and saved profile.
    /// </summary>
    [SerializeField]
    private bool m_workOffline = false;

    /// <summary>
    /// Copied into the profile's tutorial flag and passed to the client manager in Start; the
    /// EnableTutorial property does not read it.
    /// </summary>
    [SerializeField]
    private bool m_enableTutorial = false;

    [SerializeField]
    private bool m_enableTimeControle = false;

    [SerializeField]
    private EventSystem m_eventSystem;

    /// <summary>
    /// Chooses which scene StartGame opens; SetCafeToLoad and SetGlobalToLoad change it and reload
    /// at once.
    /// </summary>
    [SerializeField]
    private GameMode m_gameMode = GameMode.Cafe;

    [SerializeField]
    private bool m_enableDebug = true;

    #endregion
    #region Properties

    public bool WorkOffline
    {
        get
        {
            return this.m_workOffline;
        }
    }

    public SocialManager SocialManager
    {
        get
        {
            return this.m_socialManager;
        }
    }

    public DateTime StartTime { get; set; }

    public DateTime LevelLeaveTime { get; set; }

    public GameMode Mode
    {
        get
        {
            return this.m_gameMode;
        }
        set
        {
            this.m_gameMode = value;
        }
    }

    public bool DevBuid
    {
        get;
        set; 
    }
    
    public bool LowDevice
    {
        get;
        set;
    }

    public bool EnableTutorial
    {
        // Returns false whatever m_enableTutorial holds, so Start follows the branch that only
        // preloads the first tutorial popup.
        get { return false ;}
    }
    
    public bool InputEnabled
    {
        // Reads the same input-module flag that the event-system counter methods below write.
        get { return this.m_eventSystem.currentInputModule.enabled; }
    }
    #endregion

    #region Unity
    private void Awake()
    {
        m_lastLogTime = Time.time;
        Log("Awake");

        Shader.DisableKeyword("TC_ETC_ON");
        Log(this.Info());

        // The first instance wins; a later MainManager still runs its own Awake and Start, but
        // Inst keeps pointing to the first.
        if (MainManager.Inst == null)
        {
            MainManager.Inst = this;
        }

        // Keeps this object, and the required managers on it, alive across scene loads.
        DontDestroyOnLoad(gameObject);
        // Stops the screen from dimming; CheckIdleCoroutine, started below, hands control back to
        // the system after a minute without touch.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        this.m_socialManager = this.GetComponent<SocialManager>();
        this.m_clientManager = this.GetComponent<ClientManager>();
        this.m_debugMenu = this.GetComponent<DebugGameMenu>();

        this.DevBuid = false;

        Log("Awake finished");
        StartCoroutine(CheckIdleCoroutine());
    }

    /// <summary>
    /// Unity runs this as a coroutine, so each yield spreads loading over frames, and Restart runs
    /// it again. The order matters because each step reads what the one before it loaded: balance
    /// before the version check, and the profile before audio settings, analytics and tutorial
    /// flags.
    /// </summary>
    private IEnumerator Start()
    {
        // systemMemorySize is in megabytes, so devices with less than 800 MB set LowDevice;
        // nothing here clears it again.
        if ( SystemInfo.systemMemorySize< 800)
        {
            LowDevice = true;
        }
        Application.targetFrameRate = 30;
        this.StartTime = DateTime.Now;
        Log("Start");
        Interface.Inst.Loading.Show();
        Interface.Inst.Loading.Stop();
        SplashScreen splashScreen = FindObjectOfType<SplashScreen>();
        if (splashScreen != null) splashScreen.IdleOnLastPage = true;

        if (!this.m_workOffline)
        {
            Log("LoadBalance from remote");
            // Waits for the remote balance download to finish before BalanceWrapper.Reload reads
            // it.
            yield return this.StartCoroutine(ClientManager.Inst.LoadBalance());
        }

        Log("Load Balance");
        BalanceWrapper.Reload();
     
        Log("Check version");
        // Non-digits are removed before parsing. A bundle of "1.2.3" becomes 123 and a MinBundle
        // of "1.3.0" becomes 130; since 123 < 130, the update window shows and startup ends here
        // without loading the profile.
        int buildBundle = int.Parse(Regex.Replace(AppParameters.Get.bundleVersion, "[^0-9]", string.Empty));
        int balanceBundle = int.Parse(Regex.Replace(BalanceWrapper.Inst.MinBundle, "[^0-9]", string.Empty));
        if (buildBundle < balanceBundle)
        {
            Interface.Inst.SystemUI.Show<UpdateGameWindow>();
            yield break;
        }

        Log("Load Profile");
        ProfileWrapper.Load();
        
        Log("Init SocialManager");
        this.SocialManager.Init();

        Log("Init IapWrapper");
        IapWrapper.Instance.Init();

        yield return null;

        // The mute flags are the inverse of the profile's on switches for music and sound effects.
        MusicManager.Inst.MusicPlayer.mute = !ProfileWrapper.Inst.GameSettings.IsOnMusic;
        MusicManager.Inst.SfxPlayer.mute = !ProfileWrapper.Inst.GameSettings.IsOnSfx;

        if (!this.m_workOffline)
        {
            Log("Init AnalyticsManager");
            m_puzzleAnalyticsManager = this.GetComponent<PuzzleAnalyticsManager>();
            m_puzzleAnalyticsManager.Init();
            m_puzzleAnalyticsManager.InitEvents();
            // Only players whose profile already records sign-in are authenticated again; on
            // success, every achievement in the balance settings is pushed from the profile.
            if (ProfileWrapper.Inst.AchievementsData.IsAuthenticated)
            {
                GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool auth) =>
                {
                    Debug.Log("Auth " + auth + " " + GooglePlayGames.PlayGamesPlatform.Instance.GetUserId());
                    if (auth)
                    {
                        foreach (var ach in BalanceWrapper.Inst.Settings.General.AchievementsSettings.Achievments)
                        {
                            
                            Achievement googleAch = GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(ach.Key);
                            UserData.Progress.AchievementData profileAch = ProfileWrapper.Inst.AchievementsData[ach.Key];
                            // Incremental achievements report a percentage of steps. Progress 5 of
                            // 20 total steps gives 100*5/20.0 = 25, and the double cast keeps the
                            // division from truncating. Other achievements report 100 when
                            // complete and 0 otherwise.
                            if (googleAch.IsIncremental)
                            {
                                double progress = 100 * profileAch.Progress / (double)googleAch.TotalSteps;
                                Debug.Log(profileAch.AchievementType + " " + progress);
                                GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(ach.Key, progress, res =>
                                {
                                    Debug.Log("OnIncrementAchievementHandler.Report " + profileAch.Key + " " + res + " " + progress);
                                });
                            }
                            else
                            {
                                double progress = (profileAch.Complete) ? 100 : 0;
                                Debug.Log(profileAch.AchievementType + " " + progress);
                                GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(ach.Key, progress, res =>
                                {
                                    Debug.Log("OnIncrementAchievementHandler.Report " + profileAch.Key + " " + res + " " + progress);
                                });
                            }
                        }
                    }
                });
            }
        
            Log("Initialize ClientManager");
            // Hands the loaded profile and its last save to the client manager and waits until it
            // finishes.
            yield return this.StartCoroutine(this.m_clientManager.Initialize(ProfileWrapper.Inst, ProfileWrapper.LastSave, m_enableTutorial));
        }

        AdWrapper.Init();
        LocalNotificationWrapper.Instance.Init();

        // Releases the splash, then waits for it to finish hiding itself before any tutorial UI is
        // shown.
        if (splashScreen != null) splashScreen.IdleOnLastPage = false;
        Log("Hide splash screen");
        while (splashScreen != null && splashScreen.Active)
        {
            yield return null;
        }
        Log("Splash screen hidden");

        ProfileWrapper.Inst.Tutorial.IsEnabled = m_enableTutorial;

        // Clears the from-book flags for the main and fair levels so each session starts with both
        // false.
        ProfileWrapper.Inst.Levels.PlayedFromBook = false;
        ProfileWrapper.Inst.Levels.FairLevels.PlayedFromBook = false;

        if (EnableTutorial)
        {
            Log("Tutorial enabled and first tutorial didn't showed");
            if ((ProfileWrapper.Inst.Levels.Current != null)
                && (ProfileWrapper.Inst.Levels.Current.Config.Number == 1)
                && (!ProfileWrapper.Inst.Tutorial[TutorialType.StartGame]))
            {
                Log("Show first tutorial");
                PopupManager.Inst.ShowPopup<TutorialStartGamePopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.StartGameTutorial, TutorialType.StartGame);
            }
            else
            {
                Log("Preload fisrt tutorial window");
                TutorialStartGamePopup popup = PopupManager.Inst.ShowPopup<TutorialStartGamePopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.StartGameTutorial, TutorialType.StartGame);
                popup.HideOk();
                // A missing current level, or one past number 2, is treated as an existing save,
                // and the start tutorials are marked as seen.
                if ((ProfileWrapper.Inst.Levels.Current == null) || (ProfileWrapper.Inst.Levels.Current.Config.Number > 2))
                {
                    Log("Found old save");
                    ProfileWrapper.Inst.Tutorial[TutorialType.StartCafe] = true;
                    ProfileWrapper.Inst.Tutorial[TutorialType.StartGame] = true;
                    ProfileWrapper.Inst.Tutorial[TutorialType.StartGame] = true;
				}
                Interface.Inst.Loading.Resume();
            }
        }
        else
        {
            Log("Tutorial disabled or first tutorial already showed");
            // While the start-game tutorial is not yet marked shown, its popup is created ahead of
            // time with OK hidden; loading resumes either way.
            if (!ProfileWrapper.Inst.Tutorial[TutorialType.StartGame])
            {
                Log("Preload fisrt tutorial window");
                TutorialStartGamePopup popup = PopupManager.Inst.ShowPopup<TutorialStartGamePopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.StartGameTutorial, TutorialType.StartGame);
                popup.HideOk();
            }
            Interface.Inst.Loading.Resume();
        }

        Log("Destroy splash screen");
        if (splashScreen != null && splashScreen.gameObject != null)
        {
            Destroy(splashScreen.gameObject);
        }

        // Unloads assets left unreferenced once the splash is destroyed, before the data manager
        // loads.
        yield return Resources.UnloadUnusedAssets();
        Log("Initialize DataManager");
        yield return this.StartCoroutine(DataManager.StartGame());

        Log("Init MusicManager");
        yield return this.StartCoroutine(MusicManager.Inst.Init());


        WatchWrapper.Inst.SendDataToWatch();

        this.StartGame();
        Log("Started");

        yield return null;
    }

    /// <summary>
    /// Opens the scene for m_gameMode. It is called at the end of Start and by the two set methods.
    /// </summary>
    public void StartGame()
    {
        switch (this.m_gameMode)
        {
            case GameMode.Chuzzles:
                Log("Load Chuzzles");
                UserData.Progress.Level lvl = ProfileWrapper.Inst.Levels.All.Find(c => c.Config.Number == this.m_startLevelNumber);
                
                if (lvl != null)
                {
                    // A level with any other status is made Available so the chosen start level
                    // can be played; it is then started with the first friend in the profile.
                    if ((lvl.Status != LevelStatus.Available) && (lvl.Status != LevelStatus.Cleard))
                    {
                        lvl.Status = LevelStatus.Available;
                    }

                    GameManager.Inst.StartChuzzles(lvl, ProfileWrapper.Inst.Friends.All.First(), "cafe");
                }
                else if (ProfileWrapper.Inst.Levels.Current != null)
                {
                            GameManager.Inst.StartChuzzles(ProfileWrapper.Inst.Levels.Current, ProfileWrapper.Inst.Friends.All.First(), "cafe");
                }
                else
                {
                    GameManager.Inst.StartCafe();
                    CafeHud.JustLoaded = true;
                }

                break;

            case GameMode.Cafe:
                // Compares against the loaded scene's name so an already open cafe is not loaded
                // again and CafeHud.JustLoaded stays as it was.
                if (Application.loadedLevelName != "cafe")
                {
                    Log("Load Cafe");
                    GameManager.Inst.StartCafe();
                    CafeHud.JustLoaded = true;
                }
                break;

            case GameMode.Global:
                GameManager.Inst.StartGlobal();
                break;
        }
    }

    public void SetCafeToLoad()
    {
        this.m_gameMode = GameMode.Cafe;
        this.StartGame();
    }

    public void SetGlobalToLoad()
    {
        this.m_gameMode = GameMode.Global;
        this.StartGame();
    }

    /// <summary>
    /// Advances m_currentFriendId until no friend has that id. With friend ids 0, 1, 3 and a
    /// counter at 0, it returns 2; the counter persists, so the next call starts its search from 2.
    /// </summary>
    private int GenerateFriendId()
    {
        List<FriendConfig> lstFriends = ProfileWrapper.Inst.Friends.All;
        while (lstFriends.Find(f => f.Id == m_currentFriendId) != null)
            m_currentFriendId++;

        return m_currentFriendId;
    }

    /// <summary>
    /// Saves the profile when this object is destroyed; because of DontDestroyOnLoad, a scene
    /// change does not trigger this.
    /// </summary>
    private void OnDestroy()
    {
        ProfileWrapper.Save();
    }

    private void Log(string message)
    {
        Debug.Log(message);
    }
    /// <summary>
    /// -1 marks that no time scale has been stored yet.
    /// </summary>
    private float m_timeScale = -1;
    private void OnApplicationPause(bool pauseStatus)
    {
        // The notification wrapper is told about both pause and resume before anything else runs.
        LocalNotificationWrapper.Instance.ApplicationPauseHandler(pauseStatus);
        if (pauseStatus)
        {
            ProfileWrapper.Save();
            
            if (PuzzleAnalyticsManager.Inst != null)
            {
                PuzzleAnalyticsManager.Inst.TrackBubbleGumResult();
                PuzzleAnalyticsManager.Inst.GameUnfocusEvent();
            }

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            // The first pause stores the running scale, for example 1, and then freezes time at 0.
            // The field is never set back to -1, so later pauses keep that first value.
            if (m_timeScale < 0)
            {
                m_timeScale = Time.timeScale;
            }
            Time.timeScale = 0;
        }
        else
        {
            if (PuzzleAnalyticsManager.Inst !=null) 
            {
                PuzzleAnalyticsManager.Inst.GameFocusEvent();
            }
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Restores only when a positive value was stored, so a resume without an earlier pause
            // leaves the time scale alone.
            if (m_timeScale > 0)
            {
                Time.timeScale = m_timeScale;
            }
        }
    }

    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Number of outstanding DisabeleEventSystem calls; EnableEventSystem turns input back on only
    /// when it returns to zero.
    /// </summary>
    private int m_eventSystemCounter = 0;
    /// <summary>
    /// While true, DisabeleEventSystem still counts but does not turn input off, so system UI stays
    /// clickable.
    /// </summary>
    private bool m_eventSystemForce = false;

    /// <summary>
    /// Runs Start again as a new coroutine and asks for the cafe at once, without waiting for that
    /// load sequence.
    /// </summary>
    public void Restart()
    {
        this.StartCoroutine(this.Start());
        GameManager.Inst.StartCafe();
    }

    public bool GetEventSystemEnable()
    {
        return this.m_eventSystem.currentInputModule.enabled;
    }

    public void EnableEventSystemForSystemUI()
    {
        this.m_eventSystem.currentInputModule.enabled = true;
        this.m_eventSystemForce = true;
    }

    public void DisableEventSystemAfterSystemUI()
    {
        // Restores whatever the counter implies: input stays off if any disable call is still
        // outstanding.
        this.m_eventSystem.currentInputModule.enabled = this.m_eventSystemCounter == 0;
        this.m_eventSystemForce = false;
    }

    /// <summary>
    /// Calls nest. Two disables raise the counter to 2; one EnableEventSystem brings it to 1 and
    /// input stays off, and the second brings it to 0 and turns input on.
    /// </summary>
    public void DisabeleEventSystem()
    {
        this.m_eventSystemCounter++;
        if (!this.m_eventSystemForce)
        {
            this.m_eventSystem.currentInputModule.enabled = false;
        }
    }

    public void EnableEventSystem()
    {
        this.m_eventSystemCounter--;
        // An unmatched enable is logged and clamped to 0 so the counter cannot go negative.
        if (this.m_eventSystemCounter < 0)
        {
            Debug.LogError("MainManager: m_eventSystemCounter < 0");
            this.m_eventSystemCounter = 0;
        }

        if (this.m_eventSystemCounter == 0)
        {
            this.m_eventSystem.currentInputModule.enabled = true;
        }
    }

    /// <summary>
    /// Drops every outstanding disable and the system-UI force at once; any exception, such as
    /// having no current input module, is logged instead of thrown.
    /// </summary>
    public void ForceEnableEventSystem()
    {
        try
        {
            this.m_eventSystemCounter = 0;
            this.m_eventSystem.currentInputModule.enabled = true;

            this.m_eventSystemForce = false;
        }
        catch (Exception ex)
        {
            Debug.Log("error:> " + base.GetType() + " " + ex.Message);
        }
    }
    #endregion


    #region FPS DEBUG

    [SerializeField]
    private float m_updateInterval = 0.5f;

    Process m_process = Process.GetCurrentProcess();

    private void Update()
    {
        // When time control is on, the keypad steps Time.timeScale by 0.1 or resets it to 1 with
        // Enter; only one key is handled per frame.
        if (Input.GetKeyDown(KeyCode.KeypadMinus) && m_enableTimeControle)
        {
            Time.timeScale -= 0.1f;
        }
        else if (Input.GetKeyDown(KeyCode.KeypadPlus) && m_enableTimeControle)
        {
            Time.timeScale += 0.1f;
        }
        else if (Input.GetKeyDown(KeyCode.KeypadEnter) && m_enableTimeControle)
        {
            Time.timeScale = 1;
        }

        // Counts idle seconds down each frame; holding the primary mouse button or a touch resets
        // the count to m_idleTimeMax.
        m_idleTime -= Time.deltaTime;
        if (Input.GetMouseButton(0))
        {
            m_idleTime = m_idleTimeMax;
        }
    }

    private float m_idleTime = 60;
    private float m_idleTimeMax = 60;
    /// <summary>
    /// Calls to this method are removed unless the RT_DEV symbol is defined.
    /// </summary>
    [Conditional("RT_DEV")]
    private void CalculateFps()
    {
        this.m_timeleft -= Time.deltaTime;
        // Averages timeScale/deltaTime over each interval. With 15 frames of 1/30 s at scale 1
        // over 0.5 s, accum is 450 and m_fps is 450/15 = 30.
        this.m_accum += Time.timeScale / Time.deltaTime;
        ++this.m_frames;
        if (this.m_timeleft <= 0f)
        {
            this.m_fps = this.m_accum / this.m_frames;
            this.m_timeleft = this.m_updateInterval;
            this.m_accum = 0.0f;
            this.m_frames = 0;
        }
    }

    #endregion

    #region Idle mode
    private float m_fps = 0.0f;
    private float m_accum;
    private int m_frames;
    private float m_timeleft;
    private int m_currentFriendId;
    private DebugGameMenu m_debugMenu;
    private SocialManager m_socialManager;
    private ClientManager m_clientManager;
    private PuzzleAnalyticsManager m_puzzleAnalyticsManager;
    private float m_lastLogTime = 0.0f;


    /// <summary>
    /// Polls m_idleTime, which Update maintains, to switch the screen between never sleeping and
    /// the system setting.
    /// </summary>
    private IEnumerator CheckIdleCoroutine()
    {
        while(true)
        {
            if( m_idleTime > 0)
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                // Waits for as long as the idle time left when the wait began. If a touch has
                // reset m_idleTime by then, it is positive again and the loop waits once more.
                yield return new WaitForSeconds(m_idleTime);
            }
            if (m_idleTime < 0)
            {
                if (Screen.sleepTimeout != SleepTimeout.SystemSetting)
                {
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                }
                // Once idle, rechecks every 5 seconds until a touch makes m_idleTime positive; the
                // next pass then sets NeverSleep again.
                while (m_idleTime < 0)
                {
                    yield return new WaitForSeconds(5);
                }
            }

            yield return null;
        }
    }
    #endregion
    /// <summary>
    /// Builds the multi-line device and graphics capability report that Awake writes to the log.
    /// </summary>
    private string Info()
    {
        StringBuilder info = new StringBuilder();
        info.Append("\noperatingSystem=" + SystemInfo.operatingSystem + "\n");
        info.Append("deviceType=" + SystemInfo.deviceType + "\n");
        info.Append("deviceName=" + SystemInfo.deviceName+ "\n");
        info.Append("deviceModel=" + SystemInfo.deviceModel + "\n");
        info.Append("deviceUniqueIdentifier=" + SystemInfo.deviceUniqueIdentifier + "\n");

        info.Append("\nSystem:\n");
        info.Append("processorType =" + SystemInfo.processorType + "\n");
        info.Append("processorCount =" + SystemInfo.processorCount + "\n");
        info.Append("systemMemorySize=" + SystemInfo.systemMemorySize + "\n");

        info.Append("\nGraphics:\n");
        info.Append("graphicsMemorySize=" + SystemInfo.graphicsMemorySize + "\n");
        info.Append("graphicsDeviceName=" + SystemInfo.graphicsDeviceName + "\n");
        info.Append("graphicsDeviceVendor=" + SystemInfo.graphicsDeviceVendor + "\n");
        info.Append("graphicsDeviceID=" + SystemInfo.graphicsDeviceID + "\n");
        info.Append("graphicsDeviceVendorID=" + SystemInfo.graphicsDeviceVendorID + "\n");
        info.Append("graphicsDeviceVersion=" + SystemInfo.graphicsDeviceVersion + "\n");
        info.Append("graphicsShaderLevel=" + SystemInfo.graphicsShaderLevel + "\n");
        info.Append("graphicsMultiThreaded=" + SystemInfo.graphicsMultiThreaded + "\n");
        info.Append("maxTextureSize=" + SystemInfo.maxTextureSize + "\n");

        info.Append("\nSupports:\n");
        info.Append("supportsShadows=" + SystemInfo.supportsShadows + "\n");
        info.Append("supportsRenderTextures=" + SystemInfo.supportsRenderTextures + "\n");
        info.Append("supportsRenderToCubemap=" + SystemInfo.supportsRenderToCubemap + "\n");
        info.Append("supportsImageEffects=" + SystemInfo.supportsImageEffects + "\n");
        info.Append("supports3DTextures=" + SystemInfo.supports3DTextures + "\n");
        info.Append("supportsComputeShaders=" + SystemInfo.supportsComputeShaders + "\n");
        info.Append("supportsInstancing=" + SystemInfo.supportsInstancing + "\n");
        info.Append("supportsSparseTextures =" + SystemInfo.supportsSparseTextures + "\n");
        info.Append("supportedRenderTargetCount=" + SystemInfo.supportedRenderTargetCount + "\n");
        info.Append("supportsStencil=" + SystemInfo.supportsStencil + "\n");
        info.Append("npotSupport=" + SystemInfo.npotSupport + "\n");

        info.Append("supportsAccelerometer=" + SystemInfo.supportsAccelerometer + "\n");
        info.Append("supportsGyroscope=" + SystemInfo.supportsGyroscope + "\n");
        info.Append("supportsLocationService=" + SystemInfo.supportsLocationService + "\n");
        info.Append("supportsVibration=" + SystemInfo.supportsVibration + "\n");
        return info.ToString();
    }
}
