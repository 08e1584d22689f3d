using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// Café HUD: coin, key and star counters, the star progress bar, and the level rewards that fly
/// from a visitor to their counter. Each fly-away pays its amount when it lands and marks that part
/// of the previous level's reward as paid, which Cafe reads afterwards.
/// </summary>
public class CafeHud : Interface.Part
{
    [SerializeField]
    private Text m_coins;
    [SerializeField]
    private Text m_keys;
    [SerializeField]
    private Text m_stars;
    [SerializeField]
    private Image m_starProgress;
    [SerializeField]
    private GameObject m_coinsAnim;
    [SerializeField]
    private GameObject m_keysAnim;
    [SerializeField]
    private GameObject m_starsAnim;
    [SerializeField]
    private GameObject m_coinIcon;
    [SerializeField]
    private GameObject m_keyIcon;
    [SerializeField]
    private GameObject m_starIcon;
    [SerializeField]
    private GameObject m_levelUp;
    [SerializeField]
    private GameObject m_criticLevelUp;
    [SerializeField]
    private GameObject m_videoBubble;
    [SerializeField]
    private PostboxButton m_postboxButton;
    [SerializeField]
    private float m_timeToFly = 1f;
    [SerializeField]
    private float m_flyDelay = 0.3f;
    [SerializeField]
    private float m_flySpacing = 60f;
    [SerializeField]
    private float m_levelUpTime = 2f;

    /// <summary>
    /// Set by whoever loads the café; the first Show afterwards settles the previous level's reward.
    /// </summary>
    public static bool JustLoaded { get; set; }

    public static bool ReplaceProfile { get; set; }

    /// <summary>
    /// Set when a music-device game was won or lost; the next Show opens the music device.
    /// </summary>
    public static bool NeedShowMusicDevice { get; set; }

    public GameObject CoinsAnim
    {
        get { return m_coinsAnim; }
    }

    public PostboxButton PostboxButton
    {
        get { return m_postboxButton; }
    }

    public override void Show()
    {
        base.Show();
        DisplayLevelProgress();

        if (JustLoaded)
        {
            JustLoaded = false;
            StartCoroutine(CheckRewardCoroutine());
        }

        if (NeedShowMusicDevice)
        {
            NeedShowMusicDevice = false;
            DeviceCtrl.I.Interaction("music_device");
        }
    }

    /// <summary>
    /// Cafe.Start shows the visitors one frame after the café is created; the visitor of the
    /// previous level, when still seated, is where the reward flies from.
    /// </summary>
    private IEnumerator CheckRewardCoroutine()
    {
        yield return null;

        Cafe cafe = GameManager.Inst.Cafe;
        Visitor visitor = ProfileWrapper.Inst.Visitors.All.FirstOrDefault(v => v.Level.ConfigId == ProfileWrapper.Inst.Levels.PrevLevelId);
        cafe.CheckReward(visitor != null && cafe.IsRendererLoaded(visitor) ? cafe.GetRenderer(visitor) : null);
    }

    public void DisplayLevelProgress()
    {
        m_coins.text = ProfileWrapper.Inst.Wallet[Currency.Coins].ToString();
        m_keys.text = ProfileWrapper.Inst.Wallet[Currency.Keys].ToString();
        DisplayStars();

        var stars = ProfileWrapper.Inst.Stars;
        var settings = BalanceWrapper.Inst.Settings.Stars;
        // Past the last star the bar stays full.
        m_starProgress.fillAmount = stars.CurrentStar < settings.Count ? (float)stars.Progress / settings[stars.CurrentStar].PointToLevelUp : 1f;
    }

    public void DisplayStars()
    {
        m_stars.text = ProfileWrapper.Inst.Stars.CurrentStar.ToString();
    }

    public IEnumerator FlyAwayCoins(int amount, VisitorRenderer from, int index, int count)
    {
        yield return StartCoroutine(Fly(m_coinIcon, from, m_coinsAnim, index, count));

        ProfileWrapper.Inst.Wallet[Currency.Coins] += amount;
        ProfileWrapper.Inst.Levels.PrevLevelCoinsRewardWasPayed = true;
        DisplayLevelProgress();
    }

    public IEnumerator FlyAwayKeys(int amount, VisitorRenderer from, int index, int count)
    {
        yield return StartCoroutine(Fly(m_keyIcon, from, m_keysAnim, index, count));

        ProfileWrapper.Inst.Wallet[Currency.Keys] += amount;
        ProfileWrapper.Inst.Levels.PrevLevelKeysRewardWasPayed = true;
        DisplayLevelProgress();
    }

    public IEnumerator FlyAwayStars(int points, VisitorRenderer from, int index, int count)
    {
        yield return StartCoroutine(Fly(m_starIcon, from, m_starsAnim, index, count));

        ProfileWrapper.Inst.Stars.AddPoint(points);
        ProfileWrapper.Inst.Levels.PrevLevelStarsRewardWasPayed = true;
        DisplayLevelProgress();
    }

    /// <summary>
    /// The rewards leave one after another (index of count) from points spread around the visitor,
    /// and each icon travels to its counter in m_timeToFly.
    /// </summary>
    private IEnumerator Fly(GameObject icon, VisitorRenderer from, GameObject target, int index, int count)
    {
        yield return new WaitForSeconds(index * m_flyDelay);

        Vector3 start = from.transform.position + Vector3.right * (index - (count - 1) * 0.5f) * m_flySpacing;
        GameObject flying = (GameObject)Instantiate(icon, start, Quaternion.identity);
        flying.transform.SetParent(transform, true);
        flying.SetActive(true);

        for (float time = 0f; time < m_timeToFly; time += Time.deltaTime)
        {
            flying.transform.position = Vector3.Lerp(start, target.transform.position, time / m_timeToFly);
            yield return null;
        }

        Destroy(flying);
    }

    public IEnumerator LevelUp()
    {
        return PlayLevelUp(m_levelUp);
    }

    public IEnumerator CriticLevelUp()
    {
        return PlayLevelUp(m_criticLevelUp);
    }

    /// <summary>
    /// Waits for the rewards to land, then plays the level-up effect once for a newly reached star.
    /// </summary>
    private IEnumerator PlayLevelUp(GameObject effect)
    {
        yield return new WaitForSeconds(m_timeToFly);

        DisplayLevelProgress();
        if (ProfileWrapper.Inst.Stars.GetNewStar)
        {
            ProfileWrapper.Inst.Stars.GetNewStar = false;
            effect.SetActive(true);
            yield return new WaitForSeconds(m_levelUpTime);
            effect.SetActive(false);
        }
    }

    public void ShowVideoBubble(VisitorRenderer visitor)
    {
        m_videoBubble.transform.position = visitor.transform.position;
        m_videoBubble.SetActive(true);
    }

    public void VideoBubbleClick()
    {
        m_videoBubble.SetActive(false);
        Interface.Inst.AdWindow.Show();
    }

    public void ShowStartChuzzlesWindow(Level level, string source)
    {
        StartWindow window = Interface.Inst.GetStartGameWindow(level.Config);
        // Removed first, so a window closed without starting does not start the level twice later.
        window.OnStartGameClicked -= OnStartGameClickedHandler;
        window.OnStartGameClicked += OnStartGameClickedHandler;
        window.Init(level, source);
        window.Show();
    }

    private void OnStartGameClickedHandler(Level level, FriendConfig friend, string startFrom)
    {
        StartWindow window = Interface.Inst.GetStartGameWindow(level.Config);
        window.OnStartGameClicked -= OnStartGameClickedHandler;
        window.Hide();
        GameManager.Inst.StartChuzzles(level, friend, startFrom);
    }
}
