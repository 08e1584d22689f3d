/*
 * Drives the end-of-level result panel: SetValuesCoroutine fills in the level number, reward texts
 * and win or lose panel, counts the score up, animates the character, sends a critic analytics
 * event, lists friends' best scores and then saves the profile. Update checks the screen shape
 * every frame and swaps the landscape and portrait friend windows. The button handlers play a
 * click, raise an event, prune the level's visitor through CheckForRemove and then hide the panel,
 * either at once or after the loading screen appears. m_level is set only by SetValuesCoroutine,
 * so that coroutine must run before any button handler or the character coroutine reads the level.
 * m_canShowButton links ShowScore to ShowButton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using GameData.Progress;
using UI.Extensions;
using Puzzle.Steps;
using Utility;
using UserData.Progress;
using UserData.Settings;
using Core.Utility;
using World;

/// <summary>
/// Uses IsShown, IsMoved, IsShowProcess, AppearTime, m_content, Hide and OnHideFinish, which are
/// not declared in this class.
/// </summary>
public class ResultScreen : Interface.Part
{
    [SerializeField]
    private Text m_score;
    [SerializeField]
    private RectTransform m_scoreBack;
    [SerializeField]
    private Text m_number;
    [SerializeField]
    private Image m_recipeIcon;
    [SerializeField]
    private GameObject m_win;
    [SerializeField]
    private GameObject m_lose;
    [SerializeField]
    private GameObject m_loseSticker;
    [SerializeField]
    private GameObject m_invulnSticker;
    [SerializeField]
    private GameObject m_starsBlock;
    [SerializeField]
    private List<GameObject> m_stars = new List<GameObject>();
    /// <summary>
    /// StarWave indexes this list by the count of active m_stars, so it needs at least that many
    /// entries.
    /// </summary>
    [SerializeField]
    private List<RectTransform> m_starsBack = new List<RectTransform>();
    [SerializeField]
    private RectTransform m_keyTransform;
    [SerializeField]
    private ParticleSystem m_keyFX;
    [SerializeField]
    private RectTransform m_backlight;
    /// <summary>
    /// Reset to its parent's position by ShowStars, then slid in by ShowFriendBlock.
    /// </summary>
    [SerializeField]
    private RectTransform m_friendBlock;
    [SerializeField]
    private RectTransform m_friendBlock_Port;
    [SerializeField]
    private RectTransform m_continueButton;
    [SerializeField]
    private RectTransform m_replayButton;
    /// <summary>
    /// Child i of this object is paired with m_friendBestScoreInfos[i] in
    /// FillFriendsBestResultsCoroutine, so it needs at least as many children as entries that get
    /// filled.
    /// </summary>
    [SerializeField]
    private GameObject m_friendBestScoreObject;
    [SerializeField]
    private GameObject m_friendBestScoreObjectPort;
    [SerializeField]
    private SkeletonAnimation m_annaAnimation;
    [SerializeField]
    private Animator m_continueButtonAnimator;
    [SerializeField]
    private FairLevelsChain m_fairLevelsChain;
    [SerializeField]
    private List<FriendBestScoreInfo> m_friendBestScoreInfos;
    /// <summary>
    /// Read with the same index as m_friendBestScoreInfos, but the loop checks its bound only
    /// against the landscape list, so this list must be at least as long.
    /// </summary>
    [SerializeField]
    private List<FriendBestScoreInfo> m_friendBestScoreInfosPort;

    /// <summary>
    /// The orientation last applied, compared by SetOrientation so that the windows are toggled
    /// only on a change.
    /// </summary>
    private ScreenOrientation curOrientation;

    public GameObject friend_wnd;
    public GameObject friendLan_wnd;
    /// <summary>
    /// Active only in landscape, as set by OnLanscape and OnPortrait.
    /// </summary>
    public GameObject anna;
    public Text keysRwd;
    public Text coinsRwd;
    public Text starsRwd;

    public event Action OnContinuePressed;
    public event Action OnNextPressed;
    public event Action OnShopPressed;
    /// <summary>
    /// The argument is "replay_fail" from Restart or "replay_win" from RestartWin.
    /// </summary>
    public event Action<string> OnRestartPressed;
    public event Action<bool, string, string> OnGameLose;
    public event Action<bool, string, string, UserData.Settings.Money> OnGameWin;

    public GameResult Result { get; set; }

    /// <summary>
    /// Assigned in SetValuesCoroutine and read later by Next, CheckForRemove, ActivateAnna and the
    /// friend list fill.
    /// </summary>
    private UserData.Progress.Level m_level;
    /// <summary>
    /// Holds the running WaitLoadingAndHide so StartHide can stop it before starting a new one.
    /// </summary>
    private Coroutine m_canHide;
    /// <summary>
    /// ShowButton waits until this is true. ShowScore sets it true before its first yield, and the
    /// win branch sets it false right after starting ShowScore.
    /// </summary>
    private bool m_canShowButton;

    /// <summary>
    /// Setter only. A value equal to the current one does nothing, and only LandscapeLeft and
    /// Portrait change the layout. CheckOrientation never passes any other value.
    /// </summary>
    private ScreenOrientation SetOrientation
    {
        set
        {
            if (value != curOrientation)
            {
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
    }


    private void CheckOrientation()
    {
        // A 1080x1920 screen gives Portrait. A square screen counts as landscape.
        SetOrientation = (Screen.width < Screen.height)
        ? ScreenOrientation.Portrait
        : ScreenOrientation.LandscapeLeft;
    }


    private void Update ()
    {
        // Runs every frame. This is cheap, because the setter ignores an unchanged orientation.
        CheckOrientation();
    }


    private void OnLanscape()
    {
        friendLan_wnd.SetActive(true);
        friend_wnd.SetActive(false);
        anna.SetActive(true);
    }


    private void OnPortrait()
    {
        friendLan_wnd.SetActive(false);
        friend_wnd.SetActive(true);
        anna.SetActive(false);
    }


    public void PlayAnimetionOnceMore(Board board, GameResult result, bool coinsAdded, bool keyAdded)
    {
        // Stops every coroutine on this behaviour, including the endless ResizeBacklight and
        // StarWave loops and any friend fill, before the values are shown again.
        StopAllCoroutines();
        StartCoroutine(SetValuesCoroutine(board, result, coinsAdded, keyAdded));
    }


    public override void Hide()
    {
        base.Hide();
        // Unsubscribing here stops a friend list that arrives late from refilling a hidden panel.
        ClientManager.Inst.OnGetFriends -= OnGetFriendsHandler;

        // Subscribes a handler that removes itself, so it runs once per Hide.
        OnHideFinish += OnHideFinishHandler;
    }


    private void OnHideFinishHandler()
    {
        OnHideFinish -= OnHideFinishHandler;

        if (m_annaAnimation != null) {
            // Keeps the character hidden until ActivateAnna turns it on again.
            m_annaAnimation.gameObject.SetActive(false);
        }
    }


    public IEnumerator SetValuesCoroutine(Board board, GameResult result, bool coinsAdded, bool keyAdded)
    {
        // Waits one frame before touching any UI.
        yield return null;
        m_score.text = "0";
        int score = board.Game.Progress.Score;

        m_level = board.Data.Level;
        
        // MasterLevel 1 uses Star1Reward. MasterLevel 2 uses Star3Reward when ThirdStar is set and
        // Star2Reward otherwise. Any other value leaves the texts as they were. On a critic level,
        // CoinsForCrictic is added: for example, 50 plus a Star2Reward of 20 coins shows "70".
        int star = m_level.MasterLevel;
        switch (star)
        {
            case 1:
            keysRwd.text = BalanceWrapper.Inst.Settings.General.Board.Star1Reward.Keys.ToString();
            coinsRwd.text = (board.Data.Level.Config.IsCritic ? (board.Data.Level.Config.CoinsForCrictic + BalanceWrapper.Inst.Settings.General.Board.Star1Reward.Coins) : BalanceWrapper.Inst.Settings.General.Board.Star1Reward.Coins).ToString();
            break;
            case 2:
            if (m_level.ThirdStar)
            {
                keysRwd.text = BalanceWrapper.Inst.Settings.General.Board.Star3Reward.Keys.ToString();
                coinsRwd.text = (board.Data.Level.Config.IsCritic ? (board.Data.Level.Config.CoinsForCrictic + BalanceWrapper.Inst.Settings.General.Board.Star3Reward.Coins) : BalanceWrapper.Inst.Settings.General.Board.Star3Reward.Coins).ToString();
            }
            else
            {
                keysRwd.text = BalanceWrapper.Inst.Settings.General.Board.Star2Reward.Keys.ToString();
                coinsRwd.text = (board.Data.Level.Config.IsCritic ? (board.Data.Level.Config.CoinsForCrictic + BalanceWrapper.Inst.Settings.General.Board.Star2Reward.Coins) : BalanceWrapper.Inst.Settings.General.Board.Star2Reward.Coins).ToString();
            }
            break;
        }

        // Used only for the level count in the fair-level label.
        RecipeConfig recipeConfig = ProfileWrapper.Inst.Recipes[m_level].Config;

        bool isFair = m_level.Config is FairLevelConfig;

        // Changes the chain's active state only when it differs from what is needed.
        if (m_fairLevelsChain != null && m_fairLevelsChain.gameObject.activeInHierarchy != isFair)
        {
            m_fairLevelsChain.gameObject.SetActive(isFair);
        }
        
        if (isFair == false)
        {
            m_number.text = m_level.Config.GetLevelNumber();
        }
        else
        {
            // For example, "3/5" for the third level of a recipe with five levels.
            m_number.text = string.Concat(m_level.Config.GetLevelNumber(), "/", recipeConfig.Levels.Count);
            
            m_fairLevelsChain.Init(m_level, true);
        }

        Result = result;

        if(m_annaAnimation != null)
        {
            // Hidden first, then shown by ActivateAnna once the panel is visible.
            m_annaAnimation.gameObject.SetActive(false);
            StartCoroutine(ActivateAnna());
        }

        // Any result other than Victory is treated as a loss.
        if (result != GameResult.Victory)
        {
            m_win.SetActive(false);
            m_lose.SetActive(true);

            // Exactly one of the two stickers is shown, chosen by the board's invulnerability
            // mode.
            if (board.InvulnerabilityMode)
            {
                m_invulnSticker.SetActive(true);
                m_loseSticker.SetActive(false);
            }
            else
            {
                m_invulnSticker.SetActive(false);
                m_loseSticker.SetActive(true);
            }

            if (m_annaAnimation != null)
            {
                // The win branch uses scale (-1,1,1), which mirrors the character horizontally.
                // Here it stays unmirrored.
                StartCoroutine(SetAnimationCoroutine("sad_result", new Vector3(1, 1, 1)));
            }
        }
        else
        {
            bool isCoffeMachine = false;

            // The loop doesn't break, so every recipe is checked for this level's config id and
            // the name "Coffee_machine".
            foreach (Recipe item in ProfileWrapper.Inst.Recipes.All)
            {
                if(item.Config.Levels.Contains(m_level.ConfigId))
                {
                    if(item.Config.Name == "Coffee_machine")
                    {
                        isCoffeMachine = true;
                    }
                }
            }

            // The critic analytics event is skipped for levels that belong to that recipe.
            if (m_level.Config.IsCritic && !isCoffeMachine)
            {
                string key1 = string.Empty;
                string key2 = string.Empty;

                string value1 = string.Empty;
                string value2 = string.Empty;

                // The first Jewel record fills key1/value1. Each later Jewel record overwrites
                // key2/value2, so with three jewels the third fills slot 2. Unused slots stay
                // empty strings.
                foreach (var item in GlobalStatus.I.GetCurrentCafe.CriticList[m_level.Config.Number].Records)
                {
                    if(item.Type == CriticRq.CriticReqType.Jewel)
                    {
                        if(key1 == string.Empty)
                        {
                            key1 = item.Key;
                            value1 = item.Collected.ToString();
                        }
                        else
                        {
                            key2 = item.Key;
                            value2 = item.Collected.ToString();
                        }
                    }
                }

                // The array alternates parameter names and values. level_unlock is -1 when no
                // level is available.
                PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent("ingridients_after_critic", new string[]
                {
                    "number_critic",
                    m_level.Config.Number.ToString(),

                    "level_unlock",
                    (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString(),

                    "Ingredients_1",
                    key1,
                    "Ingredients_2",
                    key2,

                    "Ingredients_count_1",
                    value1,
                    "Ingredients_count_2",
                    value2
                });
            }

            // Loads the dish sprite asynchronously, so the icon can appear a few frames later.
            DisplayDish(board.Data.Recipe);

            m_win.SetActive(true);
            m_lose.SetActive(false);

            // Counts a gold level only while the level's ThirdStar flag is still false and the
            // score has reached the third-star threshold.
            if (board.Game.Progress.Score >= board.Data.Level.Config.ThirdStar && !board.Data.Level.ThirdStar)
            {
                ProfileWrapper.Inst.AchievementsData.Increment(AchievementType.GoldLevels, 1);
            }

            // Only wins count the score up. On a loss the text stays at the "0" set above.
            StartCoroutine(ShowScore(score));

            if (m_annaAnimation != null)
            {
                StartCoroutine(SetAnimationCoroutine("joy_result", new Vector3(-1, 1, 1)));
            }

            m_canShowButton = false;
        }

        yield return null;

        if (!(m_level.Config is FairLevelConfig))
        {
            FillFriendsBestResults();
            // Fills the list now and again when the friend list arrives. OnGetFriendsHandler
            // unsubscribes itself, and Hide unsubscribes too.
            ClientManager.Inst.OnGetFriends += OnGetFriendsHandler;
        }

        yield return null;
        
        // Saves the profile two frames after the UI has been filled.
        ProfileWrapper.Save();
    }


    private IEnumerator ActivateAnna()
    {
        m_annaAnimation.Init();

        // Waits for the panel to be fully shown before deciding visibility.
        while (!IsShown)
        {
            yield return null;
        }

        // On levels 1 and 2 with no previous best score, the character stays hidden.
        if (m_level.Config.Number == 1 || m_level.Config.Number == 2)
        {
            if (m_level.PreviousBestScore == 0)
            {
                m_annaAnimation.gameObject.SetActive(false);
                yield break;
            }
        }

        m_annaAnimation.gameObject.SetActive(true);
    }


    private IEnumerator SetAnimationCoroutine(string animName, Vector3 scale)
    {
        yield return null;

        // Waits until the panel stops moving and the animation component is initialised, so the
        // new animation isn't overridden.
        while ((IsMoved || IsShowProcess) || m_annaAnimation.Inited == false)
        {
            yield return null;
        }

        if(m_annaAnimation.transform.localScale != scale)
        {
            m_annaAnimation.transform.localScale = scale;
        }

        m_annaAnimation.AnimationName = animName;

        // Reset restarts the skeleton with the new animation name.
        m_annaAnimation.Reset();
    }


    public void Continue()
    {
        MusicManager.Inst.ButtonClick();

        CheckForRemove();
        // Does not hide the panel itself.
        ActionUtility.SafeInvoke(OnContinuePressed);
    }


    public void Next()
    {
        // Fair levels raise OnNextPressed and hide after loading. Other levels fall back to
        // Continue.
        if (m_level.Config is FairLevelConfig)
        {
            MusicManager.Inst.ButtonClick();

            CheckForRemove();
            ActionUtility.SafeInvoke(OnNextPressed);
            StartHide();
        }
        else
        {
            Continue();
        }
    }


    public void Restart()
    {
        MusicManager.Inst.ButtonClick();
        MusicManager.Inst.SetChuzzlesMusic();

        // The event is raised before CheckForRemove and the immediate Hide.
        ActionUtility.SafeInvoke(OnRestartPressed, "replay_fail");

        CheckForRemove();

        Hide();
    }


    public void RestartWin()
    {
        MusicManager.Inst.ButtonClick();
        MusicManager.Inst.SetChuzzlesMusic();

        // The same as Restart, but tagged as a replay after a win.
        ActionUtility.SafeInvoke(OnRestartPressed, "replay_win");

        CheckForRemove();

        Hide();
    }

    public void ShopButtonClick()
    {
        MusicManager.Inst.ButtonClick();

        ActionUtility.SafeInvoke(OnShopPressed);

        CheckForRemove();
        // Waits for the loading screen before hiding, unlike Restart, which hides at once.
        StartHide();
    }

    public void InviteButtonClick()
    {
        InternetConnection.CheckAndDo(() =>
        {
            MainManager.Inst.SocialManager.Login(false, isLoggedIn =>
            {
                // Invites are sent only after a successful social login, and only after the
                // internet check passes.
                if (isLoggedIn == SocialLoginResult.Success)
                {
                    string header = LocalizationManager.Instance.GetString("invite_friends");
                    string text = "...";

                    MainManager.Inst.SocialManager.InviteFriends(header, text, true, int.MaxValue, null);
                }
            });
        });
    }

    public void OnGetFriendsHandler()
    {
        ClientManager.Inst.OnGetFriends -= OnGetFriendsHandler;

        // Refills only while the panel is shown.
        if (IsShown)
        {
            StartCoroutine(WaitAndFillFriendsBestResultsCoroutine());
        }
    }

    private void CheckForRemove()
    {
        // Returns when no visitor belongs to this level. In that case PlayedFromBook below is also
        // left unchanged.
        if (ProfileWrapper.Inst.Visitors.All.TrueForAll(c => c.Level != m_level)) { return; }

        // A visitor is removed only when its Entered flag is false. An entered visitor is kept
        // whatever the value of AllCleared.
        if (ProfileWrapper.Inst.Levels.AllCleared == false && ProfileWrapper.Inst.Visitors[m_level].Entered == true)
        {
        }
        else if (ProfileWrapper.Inst.Visitors[m_level].Entered == false)
        {
            ProfileWrapper.Inst.Visitors.Remove(ProfileWrapper.Inst.Visitors[m_level]);
        }

        ProfileWrapper.Inst.Levels.FairLevels.PlayedFromBook = m_level.Config is FairLevelConfig;
    }


    private IEnumerator WaitAndFillFriendsBestResultsCoroutine()
    {
        // FillFriendsBestResults stops any fill already running before starting a new one.
        FillFriendsBestResults();
        yield return null;
    }


    private IEnumerator ShowButton()
    {
        Vector2 sizeC = m_continueButton.sizeDelta;
        Vector2 sizeR = m_replayButton.sizeDelta;

        // Only the continue button's animator is serialized; the replay animator is fetched here.
        Animator animatorR = m_replayButton.GetComponent<Animator>();

        // Animators are frozen so that they don't fight the manual resize below.
        m_continueButtonAnimator.speed = 0f;
        animatorR.speed = 0f;

        m_continueButton.sizeDelta = Vector2.zero;
        m_replayButton.sizeDelta = Vector2.zero;

        yield return null;

        // Starts an endless backlight pulse alongside the buttons.
        StartCoroutine(ResizeBacklight());

        while (m_canShowButton == false)
        {
            yield return null;
        }

        float timer = 0f;
        float timeToChange = 0.4f;

        while (timer < timeToChange)
        {
            yield return null;

            timer += Time.deltaTime;

            float perc = timer / timeToChange;

            // Grows over 0.4 s with overshoot: at perc 0.5 the factor is sin(π/4) + 0.45·sin(π/2)
            // ≈ 1.157, and at perc 1 it is exactly 1.
            m_continueButton.sizeDelta = sizeC * (Mathf.Sin(perc * Mathf.PI * 0.5f) + 0.45f * Mathf.Sin(perc * Mathf.PI));
            m_replayButton.sizeDelta = sizeR * (Mathf.Sin(perc * Mathf.PI * 0.5f) + 0.45f * Mathf.Sin(perc * Mathf.PI));
        }

        // Snaps to the exact original sizes, because the last frame's timer can pass 0.4.
        m_continueButton.sizeDelta = sizeC;
        m_replayButton.sizeDelta = sizeR;

        m_continueButtonAnimator.speed = 1f;
        animatorR.speed = 1f;
    }


    private IEnumerator ShowStars(int sNumber, bool keyAdded, int score)
    {
        yield return null;

        // Puts both friend blocks back at their parents before they slide in again.
        m_friendBlock.position = m_friendBlock.parent.position;
        m_friendBlock_Port.position = m_friendBlock_Port.parent.position;

        yield return new WaitForSeconds(AppearTime);

        while (IsMoved || IsShowProcess)
        {
            yield return null;
        }

        StartCoroutine(ShowScore(score));

        int starsNumber = 0;
        // Only a delay of 0.2 s per star: three stars wait 0.6 s before the friend block and the
        // star wave start.
        while (starsNumber < sNumber)
        {
            yield return new WaitForSeconds(0.2f);

            starsNumber++;
        }

        StartCoroutine(ShowFriendBlock(sNumber));
        StartCoroutine(StarWave());
        
        if (keyAdded)
        {
            // Together with the next line, a 0.4 s pause before the key wobbles.
            yield return new WaitForSeconds(0.3f);

            yield return new WaitForSeconds(0.1f);

            float timer = 0.3f;
            float time = 0f;

            Vector3 r = m_keyTransform.rotation.eulerAngles;

            while (time < timer)
            {
                yield return null;

                time += Time.deltaTime;

                float pers = Mathf.Clamp01(time / timer);

                // Vector3.back adds -6·cos(2π·pers) degrees on z, so the key swings from -6 to +6
                // degrees and back to -6 over 0.3 s.
                m_keyTransform.rotation = Quaternion.Euler(r + Vector3.back * 6f * Mathf.Cos(Mathf.PI * 2f * pers));
            }

            // Restores the exact starting rotation.
            m_keyTransform.rotation = Quaternion.Euler(r);
        }
    }

    private IEnumerator LandHugeMedal()
    {
        yield return null;
    }


    private IEnumerator StarWave()
    {
        // Repeats until the panel starts moving.
        while (!IsMoved)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3.5f));

            int index = 0;

            // Recounts the active stars on each step and pulses the matching m_starsBack entries
            // in order, 0.2 s apart.
            while (index < (m_stars.Where(c => c.gameObject.activeInHierarchy).ToList()).Count)
            {
                StartCoroutine(StarWaveMove(m_starsBack[index]));

                yield return new WaitForSeconds(0.2f);

                index++;
            }
        }
    }


    private IEnumerator StarWaveMove(RectTransform star)
    {
        Vector3 size = star.sizeDelta;
        
        float timer = 0f;
        float timeToMove = 0.15f;

        while (timer < timeToMove)
        {
            yield return null;

            timer += Time.deltaTime;

            // Grows by up to 12% over 0.15 s (factor 1.12 at the midpoint), snaps back, then
            // shrinks by up to 5% over 0.1 s.
            star.sizeDelta = size * (1f + 0.12f * Mathf.Sin(Mathf.PI * Mathf.Clamp01(timer / timeToMove)));
        }

        yield return null;

        star.sizeDelta = size;

        timer = 0f;
        timeToMove = 0.1f;

        while (timer < timeToMove)
        {
            yield return null;

            timer += Time.deltaTime;

            star.sizeDelta = size * (1f - 0.05f * Mathf.Sin(Mathf.PI * Mathf.Clamp01(timer / timeToMove)));
        }

        yield return null;

        star.sizeDelta = size;
    }


    private IEnumerator ShowFriendBlock(int sNumber)
    {
        yield return new WaitForSeconds(0.2f);

        // Starts from the content's position. The end point uses half the win panel's width plus
        // 40% of the block's width on x, with y and z at 0.
        Vector3 startPos = m_content.transform.position;
        Vector3 endPos = Vector3.zero;

        m_friendBlock.position = startPos;

        endPos.x = (m_win.GetComponent<RectTransform>().rect.width * 0.5f + m_friendBlock.GetComponent<RectTransform>().rect.width * 0.4f);
        endPos.y = 0f;

        float timer = 0f;
        float timeToMove = 0.4f;

        while (timer < timeToMove)
        {
            yield return null;
            
            timer += Time.deltaTime;

            float perc = timer / timeToMove;

            // The easing dips and then overshoots: at perc 0.25 the factor is ≈ 0.383 - 0.12 =
            // 0.263, and at perc 0.75 it is ≈ 0.924 + 0.12 = 1.044.
            m_friendBlock.position = startPos + (endPos - startPos) * (Mathf.Sin(perc * Mathf.PI * 0.5f) + 0.12f * Mathf.Sin(Mathf.Clamp01(1 - perc) * 2 * Mathf.PI));
        }

        // Snaps to the exact end point after the timer passes 0.4 s.
        m_friendBlock.position = endPos;
    }


    private IEnumerator ShowFriendBlockPort(int sNumber)
    {
        yield return new WaitForSeconds(0.2f);

        // Unlike the landscape version, this one starts from the block's own current position.
        // Only z of the parent position survives, because x and y are overwritten below.
        Vector3 startPos = m_friendBlock_Port.transform.position;
        Vector3 endPos = m_friendBlock_Port.parent.position;

        m_friendBlock_Port.position = startPos;

        endPos.x = (m_win.GetComponent<RectTransform>().rect.width * 0.5f + m_friendBlock_Port.GetComponent<RectTransform>().rect.width * 0.4f);
        endPos.y = 0f;

        float timer = 0f;
        float timeToMove = 0.4f;

        while (timer < timeToMove)
        {
            yield return null;

            timer += Time.deltaTime;

            float perc = timer / timeToMove;

            m_friendBlock_Port.position = startPos + (endPos - startPos) * (Mathf.Sin(perc * Mathf.PI * 0.5f) + 0.12f * Mathf.Sin(Mathf.Clamp01(1 - perc) * 2 * Mathf.PI));
        }

        m_friendBlock_Port.position = endPos;
    }


    private IEnumerator ShowScore(int score)
    {
        // BestFit is enabled only while the digits change and is turned off when counting ends.
        m_score.GetComponent<BestFit>().enabled = true;

        int curScore = 0;
        // For example, a score of 3000 gives add = 100, and each frame adds 100 +
        // Random.Range(-11, 12), so 89 to 111. That reaches 3000 in about 30 frames. A score of 0
        // skips the loop.
        int add = score / 30;
        RectTransform rect = m_scoreBack;
        Vector2 size = rect.sizeDelta;

        m_canShowButton = true;

        while (score > curScore) {
            yield return null;

            float perc = (float) curScore / (float) score;

            curScore += add + UnityEngine.Random.Range(-add / 10 - 1, add / 10 + 2);

            // Clamps the last step so the text ends on the exact score.
            if (curScore > score) {
                curScore = score;
                m_score.text = score.ToString();
            }
            m_score.text = curScore.ToString();

            // The backing grows by up to 15% as the count nears the score and is restored one
            // frame after it finishes.
            rect.sizeDelta = size * (1f + 0.15f * Mathf.Sin(Mathf.Clamp01(perc) * Mathf.PI / 2));
        }
        m_score.GetComponent<BestFit>().enabled = false;

        yield return null;

        rect.sizeDelta = size;
    }

    
    private IEnumerator ResizeBacklight()
    {
        Vector2 size = m_backlight.sizeDelta;

        // A 3 s period with ±10% size. The loop never ends on its own, so it runs until its
        // coroutines are stopped.
        float timer = 3f;
        float time = 0f;

        while (true)
        {
            yield return null;

            time += Time.deltaTime;

            float perc = Mathf.Clamp01(time / timer);

            // Wraps the timer after 3 s. This frame's perc was already clamped to 1.
            if (timer < time)
            {
                time = 0f;
            }

            m_backlight.sizeDelta = size * (1f + 0.1f * Mathf.Sin(Mathf.PI * 2f * perc));
        }
    }

    private void DisplayDish(Recipe recipe)
    {
        // The callback throws when the bundle has no InGame sprites, even though BubbleIcon is
        // what gets shown.
        DataManager.GetBundleByGuidAsync<RecipeGameBundle>(recipe.Config.GameGuid, bundle => 
        {
            if (bundle.InGame.Length > 0)
            {
                StartCoroutine(DisplayRecipeCoroutine(bundle));
            }
            else
            {
                throw new Exception("No InGame sprite in " + bundle.name);
            }
        });
    }

    private IEnumerator DisplayRecipeCoroutine(RecipeGameBundle bundle)
    {
        yield return null;
        m_recipeIcon.sprite = bundle.BubbleIcon;

        yield return null;
        // Sets the anchored position one frame before the bundle's offset is applied, so the
        // Translate starts from (0, 124).
        m_recipeIcon.rectTransform.anchoredPosition = new Vector3(0f, 124f, 0f);

        yield return null;
        m_recipeIcon.transform.Translate(bundle.OffsetResultScreen);
    }


    /// <summary>
    /// The running fill, so a new fill can stop the old one first.
    /// </summary>
    private Coroutine m_fillFriendsBestResults;

    private void FillFriendsBestResults()
    {
        if (m_fillFriendsBestResults != null)
            StopCoroutine(m_fillFriendsBestResults);
        m_fillFriendsBestResults = StartCoroutine(FillFriendsBestResultsCoroutine());
    }

    private IEnumerator FillFriendsBestResultsCoroutine()
    {
        {
            List<FriendConfig> friendsWithScores = new List<FriendConfig>();
            Dictionary<FriendConfig, int> friendConfigsToBestScores = new Dictionary<FriendConfig, int>();

            foreach (FriendConfig friendConfig in FriendsManager.Inst.Friends)
            {
                // Keeps only friends who have the app installed and a record for this level.
                if (friendConfig.AppInstalled == false || friendConfig.Levels.Any(c => c.LevelId == m_level.ConfigId) == false)
                {
                    continue;
                }
                
                friendsWithScores.Add(friendConfig);

                // Single throws when a friend has more than one record for this level.
                int bestScore = friendConfig.Levels.Single(c => c.LevelId == m_level.ConfigId).Score;

                // A FriendConfig that appears twice keeps the score from its last entry.
                if (friendConfigsToBestScores.ContainsKey(friendConfig) == false)
                {
                    friendConfigsToBestScores.Add(friendConfig, bestScore);
                }
                else
                {
                    friendConfigsToBestScores[friendConfig] = bestScore;
                }
            }

            // The highest scores come first.
            var sortedFriendConfigsToBestScores = friendConfigsToBestScores.OrderByDescending(kv => kv.Value);

            FriendBestScoreInfo curScoreInfo = null;
            FriendBestScoreInfo curScoreInfoPort = null;
            // One index is shared by both layouts, so landscape entry i and portrait entry i show
            // the same friend.
            var index = 0;

            foreach (KeyValuePair<FriendConfig, int> kv in sortedFriendConfigsToBestScores)
            {
                if ((kv.Key).AppInstalled == false || (kv.Key).Levels.Any(c => c.LevelId == m_level.ConfigId) == false)
                {
                    continue;
                }

                // The number of slots filled is capped by the landscape list's size.
                if (index >= m_friendBestScoreInfos.Count)
                {
                    break;
                }

                curScoreInfo = m_friendBestScoreInfos[index];
                curScoreInfo.Init(kv.Key, m_level);

                GameObject curInfoObj = m_friendBestScoreObject.transform.GetChild(index).gameObject;
                Vector3 startPositionObj = curInfoObj.transform.position;

                curInfoObj.SetActive(true);

                // Waits a frame after activation so the entry lays itself out, then restores its
                // position.
                yield return null;

                curInfoObj.transform.position = startPositionObj;

                yield return null;

                // Shifts the entry left by half its extra width: BackSizePerc.x 1.2 with width 200
                // moves it 20 units.
                curInfoObj.transform.position = startPositionObj - Vector3.right * (curScoreInfo.BackSizePerc.x - 1f) * curInfoObj.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
      
                //Port
                curScoreInfoPort = m_friendBestScoreInfosPort[index];
                curScoreInfoPort.Init(kv.Key, m_level);

                GameObject curInfoObjPort = m_friendBestScoreObjectPort.transform.GetChild(index).gameObject;
                Vector3 startPositionObjPort = curInfoObjPort.transform.position;

                curInfoObjPort.SetActive(true);

                yield return null;

                curInfoObjPort.transform.position = startPositionObjPort;

                yield return null;

                curInfoObjPort.transform.position = startPositionObjPort - Vector3.right * (curScoreInfoPort.BackSizePerc.x - 1f) * curInfoObjPort.GetComponent<RectTransform>().sizeDelta.x * 0.5f;

                // Three extra frames stagger the appearance of each friend entry.
                yield return null;

                yield return null;

                yield return null;

                index++;
            }
        }
    }

    private void StartHide()
    {
        if (m_canHide != null)
        {
            StopCoroutine(m_canHide);
        }

        // Restarts the wait, so repeated presses still end in a single Hide.
        m_canHide = StartCoroutine(WaitLoadingAndHide());
    }

    private IEnumerator WaitLoadingAndHide()
    {
        // Hides only once the loading screen is up.
        while (Interface.Inst.Loading.IsShown == false)
        {
            yield return null;
        }

        Hide();
        m_canHide = null;
    }
}
