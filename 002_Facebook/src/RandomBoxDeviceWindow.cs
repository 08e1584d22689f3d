/*
 * Runs the random box device window, a machine where the player pulls a lever, watches balls
 * refill the item slots, picks one item and claims the reward behind it. A round goes Show, then
 * SetValues, then the lever handler, ShuffleItems, the item click (InitElements picks the reward),
 * the fall, the reveal of the other items, OpenRewardPopup and finally ButtonClick. ButtonClick
 * raises OnCompleteClick and locks the machine again. m_info holds the pending reward,
 * m_attemptType records how the current attempt was paid for, and m_shuffle blocks a second
 * shuffle until SetValues clears it. Separately, the layout switches between portrait and
 * landscape from the screen's aspect ratio.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using GameData.Progress;
using GameData.Settings;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;
using Random = UnityEngine.Random;
using UnityEngine.UI;

#pragma warning disable 618

public class RandomBoxDeviceWindow : Interface.Part
{
    /// <summary>
    /// Last layout applied by the SetOrientation setter; it starts at the enum's default value.
    /// </summary>
    ScreenOrientation curOrientation;

    public GameObject disBlock;
    public GameObject rope_left;
    public GameObject rope_right;
    public GameObject close;
    public GameObject popup;

    /// <summary>
    /// Setter-only property: a repeated value is ignored, so the layout is rebuilt only on a real
    /// change. Orientations other than the two handled still update curOrientation but move
    /// nothing.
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

    /// <summary>
    /// A screen counts as portrait only when it is strictly taller than wide: 1080x1920 gives
    /// portrait, while a square screen gives landscape.
    /// </summary>
    private void CheckOrientation()
    {
        bool vertical = Screen.width < Screen.height;

        SetOrientation = vertical ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
    }

    /// <summary>
    /// Portrait layout: moves the disabled block and close button, hides both ropes and resizes the
    /// popup. The popup's children must be named exactly "sticker" and "get_button", because
    /// FindChild returns null otherwise and reading gameObject then throws.
    /// </summary>
    private void OnPortrait()
    {
        disBlock.GetComponent<RectTransform>().anchoredPosition = new Vector3(36, -45, 0);
        close.GetComponent<RectTransform>().anchoredPosition = new Vector3(-138, -573, 0);
        rope_left.SetActive(false);
        rope_right.SetActive(false);

        popup.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -150);

        popup.GetComponent<RectTransform>().sizeDelta = new Vector3(1.5f, 1.5f);

        GameObject stick = popup.transform.FindChild("sticker").gameObject;
        stick.GetComponent<RectTransform>().sizeDelta = new Vector3(450, 430);

        GameObject button = popup.transform.FindChild("get_button").gameObject;
        button.GetComponent<RectTransform>().sizeDelta = new Vector3(650, 145);

    }

    /// <summary>
    /// Landscape counterpart of OnPortrait, using the same child names; it shows the ropes again
    /// and restores the popup's size and offset.
    /// </summary>
    private void OnLanscape()
    {
        disBlock.GetComponent<RectTransform>().anchoredPosition = new Vector3(573, -267, 0);
        close.GetComponent<RectTransform>().anchoredPosition = new Vector3(-245, -55, 0);
        rope_left.SetActive(true);
        rope_right.SetActive(true);

        popup.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 71);

        popup.GetComponent<RectTransform>().sizeDelta = new Vector3(1, 1);

        GameObject stick = popup.transform.FindChild("sticker").gameObject;
        stick.GetComponent<RectTransform>().sizeDelta = new Vector3(470, 470);

        GameObject button = popup.transform.FindChild("get_button").gameObject;
        button.GetComponent<RectTransform>().sizeDelta = new Vector3(410, 145);

    }

    #region Settings

    /// <summary>
    /// Price of one paid attempt, stored by SetValues. It is reused by every later SetValues call
    /// and by MoneyButtonClick.
    /// </summary>
    private int m_movePrice;
    [SerializeField]
    private GameObject m_enableBlock;
    [SerializeField]
    private GameObject m_disableBlock;
    [SerializeField]
    private Text m_disableText;
    [SerializeField]
    private GameObject m_button;
    [SerializeField]
    private Button m_closeButton;
    [SerializeField]
    private Text m_description;
    [SerializeField]
    private Text m_moneyButtonText;
    [SerializeField]
    private GameObject m_videoButton;
    [SerializeField]
    private Text m_priceText;
    [SerializeField]
    private RandomBoxDeviceWindowItem[] items;
    [SerializeField]
    [HideInInspector]
    private Sprite[] m_randomBoxContentSprites;

    [HideInInspector]
    [SerializeField]
    private Sprite[] m_bonusSprites;

    [SerializeField]
    private RandomBoxDeviceWindowLever m_lever;
    [SerializeField]
    private GameObject m_rewardPopup;
    [SerializeField]
    private RandomBoxDeviceWindowItem m_rewardItem;
    [SerializeField]
    private Text m_revardDescription;
    [SerializeField]
    private Animator m_mainAnim;
    [SerializeField]
    private Vector3 m_yLevelFall = new Vector3(-8, -300, 0);
    [SerializeField]
    private Animator m_lightUpAnim;
    [SerializeField]
    private Animator m_lightDownAnim;
    [SerializeField]
    private List<Animation> m_ballsAnims = new List<Animation>();
    [SerializeField]
    private List<Image> m_ballsImages = new List<Image>();
    [SerializeField]
    private GameObject m_fxShine;

    #endregion

    /// <summary>
    /// Allocated lazily with one slot per BubbleGumContentType name when missing or empty. Callers
    /// index it by the enum's int value, so enum values need to run from zero without gaps. Unlike
    /// BonusSprites, an array of the wrong, non-zero length is left as is.
    /// </summary>
    public Sprite[] RandomBoxContentSprites
    {
        get
        {
            if (m_randomBoxContentSprites == null || m_randomBoxContentSprites.Length == 0)
            {
                m_randomBoxContentSprites = new Sprite[Enum.GetNames(typeof(BubbleGumContentType)).Length];
            }
            return m_randomBoxContentSprites;
        }
    }

    /// <summary>
    /// Keeps the array's length equal to the BonusType count and copies the overlapping slots. For
    /// example, 4 stored sprites and 6 enum names give a new array whose last two slots are null; 7
    /// stored and 6 names keep only the first 6.
    /// </summary>
    public Sprite[] BonusSprites
    {
        get
        {
            var needLenght = Enum.GetNames(typeof(BonusType)).Length;
            if (m_bonusSprites == null || m_bonusSprites.Length == 0)
            {
                m_bonusSprites = new Sprite[needLenght];
            }

            if (needLenght != m_bonusSprites.Length)
            {
                var temp = new Sprite[needLenght];

                for (int i = 0; i < needLenght && i < m_bonusSprites.Length; i++)
                {
                    temp[i] = m_bonusSprites[i];
                }

                m_bonusSprites = temp;
            }
            return m_bonusSprites;
        }
    }

    /// <summary>
    /// Attempt kind: "Free" by default, set to "Money" or "Video" after a payment and reset in
    /// ButtonClick. It is passed to the device for the predefined result and the chance type, and
    /// is also sent to analytics and to the attempt counters.
    /// </summary>
    private string m_attemptType = "Free";

    private void Start()
    {
        StartCoroutine(StartCoroutine());
    }

    /// <summary>
    /// Waits one frame, then captures each item's start position before subscribing to the lever.
    /// This way ShuffleItems, which copies m_itemPoses, can never run before the positions exist.
    /// </summary>
    IEnumerator StartCoroutine()
    {
        yield return null;

        m_itemPoses = items.Select(a => a.transform.localPosition).ToList();

        m_lever.OnStartClick += PlayLeverHandler;
    }

    public event Action<RandomBoxDeviceContentConfigValue> OnCompleteClick;
    public event Action OnMoneyPaid;
    public event Action OnStartShuffle;
    public event Action OnEndShuffle;
    public event Action OnItemClicked;
    public event Action OnItemGetToSpot;
    public event Action OnItemTakenFromSpot;

    private List<Vector3> m_itemPoses;
    private List<RandomBoxDeviceContentConfigValue> m_contents;
    /// <summary>
    /// Ensures item OnClick handlers are attached only once, even though SetValues runs on every
    /// state change.
    /// </summary>
    private bool m_subscribed;
    private bool m_inited;

    public void ChangeInteractiveCloseButton(bool IsInteractive)
    {
        m_closeButton.interactable = IsInteractive;
    }

    /// <summary>
    /// Takes the first RandomBoxDevice from the profile (First throws if there is none) and clears
    /// any stale pending reward before the content appears.
    /// </summary>
    public override void Show()
    {
        base.Show();

        m_rewardPopup.SetActive(false);

        m_randomBoxDevice = (RandomBoxDevice)ProfileWrapper.Inst.Items.GetItems<RandomBoxDevice>().First();

        m_info = null;
        StartCoroutine(ShowContentCoroutine());

    }

    /// <summary>
    /// Shows the content one frame later and starts the lights. It then waits for the show
    /// animation to finish before offering the tutorial popup, which appears only while that
    /// tutorial is not yet marked done.
    /// </summary>
    IEnumerator ShowContentCoroutine()
    {
        yield return null;

        m_content.gameObject.SetActive(true);

        yield return null;

        m_lightDownAnim.SetTrigger("light");
        m_lightUpAnim.SetTrigger("light");


        while (IsShowProcess)
        {
            yield return null;
        }

        if (!ProfileWrapper.Inst.Tutorial[TutorialType.RandomBoxDevice])
        {
            var popup = PopupManager.Inst.ShowPopup<TutorialPopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.RandomboxDeviceTutorial);
            popup.SetType(TutorialType.RandomBoxDevice);
        }
    }

    /// <summary>
    /// Sets the machine to playable (lever draggable) or locked (countdown block, plus a video
    /// button only if a video exists and none was watched today). It clears m_shuffle so
    /// StartShuffleItems will accept a new shuffle; the coroutine itself is not stopped. In both
    /// states the claim button, the shine and every item are turned off.
    /// </summary>
    public void SetValues(bool isAvailable, int movePrice)
    {
        m_shuffle = null;

        if (isAvailable)
        {
            m_enableBlock.SetActive(true);
            m_disableBlock.SetActive(false);

            m_lever.EnableDrag(true);

            StartChangeText(m_description, LocalizationManager.Instance.GetString("rb_lever"));
        }
        else
        {
            m_enableBlock.SetActive(false);
            m_disableBlock.SetActive(true);

            m_lever.EnableDrag(false);

            StartChangeText(m_description, LocalizationManager.Instance.GetString("rb_pay"));
            m_videoButton.SetActive(AdWrapper.HasVideo() && !ProfileWrapper.Inst.AdViewsData.RandomboxViewToday());
        }

        m_button.SetActive(false);
        m_moneyButtonText.text = LocalizationManager.Instance.GetString("play");

        m_priceText.text = movePrice.ToString();
        m_movePrice = movePrice;

        if (!m_subscribed)
        {
            m_subscribed = true;
            for (int i = 0; i < items.Length; i++)
            {
                items[i].OnClick += OnItemClickHandler;
            }
        }
        m_fxShine.SetActive(false);

        foreach (var item in items)
        {
            item.Enable(false);
        }

    }

    Coroutine m_shuffle;
    Coroutine m_textChange;

    /// <summary>
    /// Stops any running text animation before starting a new one, so only one coroutine scales the
    /// text at a time.
    /// </summary>
    private void StartChangeText(Text text, string str, bool small = false)
    {
        if (m_textChange == null)
        {
            m_textChange = StartCoroutine(ChangeText(text, str, small));
        }
        else
        {
            StopCoroutine(m_textChange);
            m_textChange = StartCoroutine(ChangeText(text, str, small));
        }

    }

    /// <summary>
    /// Reward decided when an item is clicked. It stays non-null until ButtonClick, which is how
    /// Hide and the pause handler know a reward is still waiting.
    /// </summary>
    RandomBoxDeviceContentConfigValue m_info;
    BubbleGumChanceCoefType m_chanceType;

    /// <summary>
    /// Decides the reward only when the player clicks, so the chosen slot always shows it. The pool
    /// keeps entries whose coefficient for the current chance type is positive. A predefined value
    /// from the device overrides the random pick, and the remaining items get decoy contents.
    /// </summary>
    private RandomBoxDeviceContentConfigValue InitElements(RandomBoxDeviceWindowItem selectedInfo)
    {

        RandomBoxDeviceContentConfigValue selectedContent;

        var settings = m_randomBoxDevice.GetValues();

        var predefinedValue = m_randomBoxDevice.CheckPredefined(m_attemptType);
        var chanceType = m_randomBoxDevice.GetChanceCoefType(m_attemptType);

        m_chanceType = chanceType;

        m_contents =
                    settings
                        .Where(a => 
                        a.ChanceCoefs[chanceType] > 0)
                        .ToList();

        if (predefinedValue != null)
        {
            selectedContent = predefinedValue;
        }
        else
        {
            selectedContent = m_randomBoxDevice.GetItemToSelect(m_contents, chanceType);
        }

        var gumTypes = Enum.GetNames(typeof(BubbleGumContentType));
        var bonusTypes = Enum.GetNames(typeof(BonusType));

        // Content types are plain strings matched against enum names, with bubble gum checked
        // first. A string that matches neither enum leaves the clicked item without an Init call.
        if (gumTypes.Contains(selectedContent.ContentType))
        {
            var type = (BubbleGumContentType)Enum.Parse(typeof(BubbleGumContentType), selectedContent.ContentType);

            selectedInfo.Init(selectedContent, RandomBoxContentSprites[(int)type]);
        }
        else if (bonusTypes.Contains(selectedContent.ContentType))
        {
            var type = (BonusType)Enum.Parse(typeof(BonusType), selectedContent.ContentType);

            selectedInfo.Init(selectedContent, BonusSprites[(int)type]);
        }

        // The decoys come from every setting except the reward, including zero-chance ones, sorted
        // by ascending coefficient.
        var otherContent =
                settings
                    .Where(a => a != selectedContent)
                    .OrderBy(b => b.ChanceCoefs[chanceType])
                    .ToList();

        var grouppedOtherContents = new List<List<RandomBoxDeviceContentConfigValue>>();

        // Splits the sorted decoys into at most five bands, each taking count/(5 - bands so far),
        // and at least one. With 12 decoys the sizes are 2, 2, 2, 3, 3. With 3 decoys they are 1,
        // 1, 1, giving three bands. The fifth band's divisor is 1, so it takes everything left. At
        // least one decoy is needed, because the modulo below divides by the band count.
        while (otherContent.Count > 0)
        {
            var count = Math.Max(1, otherContent.Count / (5 - grouppedOtherContents.Count));

            grouppedOtherContents.Add(new List<RandomBoxDeviceContentConfigValue>());

            for (int i = 0; i < count; i++)
            {
                grouppedOtherContents.Last().Add(otherContent[0]);
                otherContent.RemoveAt(0);
            }
        }

        // Hands out decoys band by band in round-robin order, so neighbouring items draw from
        // different coefficient ranges. Each item gets one element from its band through the
        // Random extension. The loop always exits after one pass.
        int jj = 0;
        foreach (var item in items)
        {
            if (item != selectedInfo)
            {
                while (true)
                {
                    var selectedContentTemp = grouppedOtherContents[jj++ % grouppedOtherContents.Count].Random(new System.Random());

                    if (gumTypes.Contains(selectedContentTemp.ContentType))
                    {
                        var type = (BubbleGumContentType)Enum.Parse(typeof(BubbleGumContentType), selectedContentTemp.ContentType);
                        item.Init(selectedContentTemp, RandomBoxContentSprites[(int)type]);
                    }
                    else if (bonusTypes.Contains(selectedContentTemp.ContentType))
                    {
                        var type = (BonusType)Enum.Parse(typeof(BonusType), selectedContentTemp.ContentType);
                        item.Init(selectedContentTemp, BonusSprites[(int)type]);
                    }
                    break;
                }

            }
        }
        return selectedContent;
    }

    /// <summary>
    /// The clicked item shows the reward and falls toward the shine spot, and every item becomes
    /// unclickable so only one pick happens per round. OnFall is attached here and detached by
    /// OnFallHandler, so each pick gets exactly one callback.
    /// </summary>
    private void OnItemClickHandler(RandomBoxDeviceWindowItem info)
    {
        m_info = InitElements(info);

        info.Show();
        m_button.SetActive(true);
        StartChangeText(m_description, LocalizationManager.Instance.GetString(string.Empty));
        info.Fall(m_fxShine.transform);

        foreach (var item in items)
        {
            item.Clickable(false);
        }

        info.OnFall += OnFallHandler;

        ActionUtility.SafeInvoke(OnItemClicked);
    }

    /// <summary>
    /// Detaches itself first so a later fall of the same item cannot fire this round's handler
    /// again. It then reveals the other items.
    /// </summary>
    private void OnFallHandler(RandomBoxDeviceWindowItem info)
    {
        info.OnFall -= OnFallHandler;

        ActionUtility.SafeInvoke(OnItemGetToSpot);

        StartChangeText(m_description, LocalizationManager.Instance.GetString("congrats"), true);
        StartCoroutine(ShowAllSpritesCoroutine(info));
    }

    /// <summary>
    /// After a short pause, reveals each other item in shuffled order with 0.2 to 0.4 s between
    /// them. The popup opens only if the claim button is still active, meaning ButtonClick has not
    /// already settled the reward.
    /// </summary>
    IEnumerator ShowAllSpritesCoroutine(RandomBoxDeviceWindowItem info)
    {
        yield return new WaitForSeconds(0.2f);

        var arr = items;
        arr.Shuffle();

        foreach (var item in arr)
        {
            if (info != item)
            {
                yield return new WaitForSeconds(Random.Range(0.2f, 0.4f));

                item.Show();
            }
        }

        if (m_button.activeSelf)
        {
            OpenRewardPopup();
        }
    }

    /// <summary>
    /// Updates the countdown only while the machine is locked. A zero or negative span unlocks it
    /// through SetValues(true). Hours are the span's hour component, so 1 day 2 h 5 min 9 s shows "
    /// 1d02:05:09", while 3 min 7 s shows "00:03:07".
    /// </summary>
    public void OnTickHandler(TimeSpan timeSpan)
    {
        if (m_disableBlock.activeSelf)
        {
            if (timeSpan.CompareTo(new TimeSpan(0)) <= 0)
            {
                SetValues(true, m_movePrice);
            }
            else
            {

                var str = string.Empty;

                var flag = false;
                if (timeSpan.Days > 0 || flag)
                {
                    flag = true;
                    str += " " + timeSpan.Days.ToString() + "d";
                }

                flag = true;
                str += (timeSpan.Hours < 10 ? "0" : string.Empty) + timeSpan.Hours.ToString() + ":";

                flag = true;
                str += (timeSpan.Minutes < 10 ? "0" : string.Empty) + timeSpan.Minutes.ToString() + ":";

                str += (timeSpan.Seconds < 10 ? "0" : string.Empty) + timeSpan.Seconds.ToString();

                m_disableText.text = str;
            }
        }
    }

    /// <summary>
    /// Needs a non-null m_info. It reports the result with the attempt kind used and resets that
    /// kind to "Free". It then passes the reward to OnCompleteClick, turns the lights off, stops
    /// the item coroutines and locks the machine, so the next round needs the countdown, coins or a
    /// video.
    /// </summary>
    public void ButtonClick()
    {
        PuzzleAnalyticsManager.Inst.BubbleGumResult(
            m_attemptType,
            m_info.ContentType,
            m_info.ContentCount,
            m_chanceType);
        m_attemptType = "Free";

        ActionUtility.SafeInvoke(OnCompleteClick, m_info);
        m_info = null;
        m_rewardPopup.SetActive(false);

        m_lightDownAnim.SetTrigger("off");
        m_lightUpAnim.SetTrigger("off");

        foreach (var item in items)
        {
            item.StopAllCoroutines();
        }

        SetValues(false, m_movePrice);

    }

    /// <summary>
    /// StopAllCoroutines also stops any text animation or reveal still running from the last round.
    /// The first-purchase attempt is recorded only when exactly one purchase exists and it has not
    /// been recorded yet. A shuffle started before SetValues has cleared m_shuffle throws in
    /// StartShuffleItems.
    /// </summary>
    private void PlayLeverHandler()
    {
        StopAllCoroutines();

        if (ProfileWrapper.Inst.PurchasesData.Count == 1 && !ProfileWrapper.Inst.RandomBoxData.AttemptAfterFirstPurchase)
        {
            ProfileWrapper.Inst.RandomBoxData.NewAttemptAfterFirstPurchase();
        }

        ProfileWrapper.Inst.RandomBoxData.NewAttempt(m_attemptType);

        m_button.SetActive(false);
        StartChangeText(m_description, LocalizationManager.Instance.GetString(string.Empty));

        StartShuffleItems();
    }

    /// <summary>
    /// Charges the coins only if the balance covers m_movePrice; otherwise it opens the shop.
    /// m_attemptType is set after SetValues, which does not change it.
    /// </summary>
    public void MoneyButtonClick()
    {
        if (ProfileWrapper.Inst.Wallet[Currency.Coins] >= m_movePrice)
        {
            ProfileWrapper.Inst.Wallet[Currency.Coins] -= m_movePrice;

            PuzzleAnalyticsManager.Inst.InGameSpendings(
                "RandomBoxMove",
                "RandomBoxMove",
                1,
                Currency.Coins,
                m_movePrice);

            ActionUtility.SafeInvoke(OnMoneyPaid);
            SetValues(true, m_movePrice);
            m_attemptType = "Money";
        }
        else
        {
            Interface.Inst.GameShop.Show();
        }
    }

    /// <summary>
    /// Refuses to start while m_shuffle is set. Only SetValues resets it; ButtonClick reaches
    /// SetValues through its own call.
    /// </summary>
    void StartShuffleItems()
    {
        if (m_shuffle != null)
        {
            throw new ArgumentException("Can't start new shufle befor old ends");
        }
        m_shuffle = StartCoroutine(ShuffleItems());
    }

    /// <summary>
    /// Stores the animator's current state hash before triggering "mixing", then waits until the
    /// state changes, so the balls start only once the mixing state is really entered. Each ball
    /// starts 0.3 to 0.6 s before the previous clip ends, so the balls overlap: with a 1.0 s clip
    /// and a draw of 0.4, the next ball starts after 0.6 s. Ball i drives items[i], so there must
    /// not be more balls than items.
    /// </summary>
    IEnumerator ShuffleItems()
    {
        MusicManager.Inst.PlayOneShot(CafeSoundType.RandomboxLever);

        items.ForEach(c => c.Hide());
        items.ForEach(c => c.Clickable(false));

        var shortNameHash = m_mainAnim.GetCurrentAnimatorStateInfo(0).shortNameHash;

        m_lightUpAnim.SetTrigger("light");

        m_mainAnim.SetTrigger("mixing");

        ActionUtility.SafeInvoke(OnStartShuffle);

        while (m_mainAnim.GetCurrentAnimatorStateInfo(0).shortNameHash == shortNameHash)
        {
            yield return null;
        }

        yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));

        var temp = new List<Vector3>();
        temp.AddRange(m_itemPoses);

        var coroutines = new List<Coroutine>();

        for (int i = 0; i < m_ballsAnims.Count; i++)
        {
            var anim = m_ballsAnims[i];

            coroutines.Add(StartCoroutine(SendBall(i, temp)));

            yield return new WaitForSeconds(anim.clip.length - Random.Range(0.3f, 0.6f));
        }

        // Items become clickable only after every SendBall has finished, so no early pick can land
        // on a slot that is still animating.
        foreach (var coroutine in coroutines)
        {
            yield return coroutine;
        }

        items.ForEach(c => c.Clickable(true));

        m_ballsAnims.ForEach(m => m.gameObject.SetActive(false));

        ActionUtility.SafeInvoke(OnEndShuffle);

        StartChangeText(m_description, LocalizationManager.Instance.GetString("rb_choose"));
        m_lightDownAnim.SetTrigger("light");
    }

    /// <summary>
    /// Tints ball i with its item's colour. After the ball clip ends, it enables the item, keeps it
    /// unclickable, puts it back at its captured start position and plays its appear animation.
    /// </summary>
    IEnumerator SendBall(int i, List<Vector3> temp)
    {
        var anim = m_ballsAnims[i];
        m_ballsImages[i].color = items[i].BallColor();

        anim.gameObject.SetActive(true);

        yield return new WaitForSeconds(anim.clip.length);

        items[i].Enable(true);
        items[i].Clickable(false);

        items[i].transform.localPosition = temp[i];

        items[i].PlayAppearAnimation();
    }

    /// <summary>
    /// Runs in three phases. First it shrinks the text from scale 1 to 0 over 0.15 s via
    /// sin(pi/2*(1-t)), a phase skipped when small is set. After 0.1 s it swaps the string, then
    /// pulses up to 1.2 (at timer 0.175 of 0.35: 1+0.2*sin(pi/2)) and dips to 0.9 over 0.2 s. It
    /// ends at scale 1.
    /// </summary>
    IEnumerator ChangeText(Text text, string word, bool small = false)
    {

        float timer = 0;
        float timeToChange = 0.15f;

        var startSize = Vector3.one;

        while (timer < timeToChange && !small)
        {
            yield return null;
            timer += Time.deltaTime;
            text.transform.localScale = startSize * Mathf.Sin(Mathf.PI / 2 * (1 - Mathf.Clamp01(timer / timeToChange)));
        }

        yield return new WaitForSeconds(0.1f);

        text.text = word;

        timer = 0;
        timeToChange = 0.35f;

        while (timer < timeToChange - Time.deltaTime)
        {
            text.transform.localScale = (1 + 0.2f * Mathf.Sin(timer / timeToChange * Mathf.PI)) * Vector3.one;
            yield return null;
            timer += Time.deltaTime;
        }

        timer = 0;
        timeToChange = 0.2f;

        while (timer < timeToChange)
        {
            timer += Time.deltaTime;
            text.transform.localScale = (1 + 0.1f * Mathf.Sin(Mathf.PI + timer / timeToChange * Mathf.PI)) * Vector3.one;
            yield return null;
        }

        text.transform.localScale = startSize;
    }

    /// <summary>
    /// OnItemTakenFromSpot is raised before settling, even when the reward popup never opened.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        // A pending m_info is settled when the app is paused.
        if (pauseStatus && (m_button.activeInHierarchy || m_info != null))
        {
            ActionUtility.SafeInvoke(OnItemTakenFromSpot);
            ButtonClick();
        }
    }

    /// <summary>
    /// Ignored entirely while the close button is non-interactable or a hide is already running. A
    /// pending reward is claimed first. A shuffle in progress has its items and balls switched off
    /// before its coroutine is stopped, and then the main animator gets "stop".
    /// </summary>
    public override void Hide()
    {
        if (m_closeButton.interactable && !IsHideProcess)
        {
            if (m_button.activeInHierarchy || m_info != null)
            {
                ButtonClick();
            }

            m_fxShine.SetActive(false);
            m_lever.ResetLeverPosition();

            if (m_shuffle != null)
            {
                items.ForEach((c) => { c.Enable(false); });
                items.ForEach(c => c.Clickable(false));

                m_ballsAnims.ForEach(m => m.gameObject.SetActive(false));

                StopCoroutine(m_shuffle);
            }

            StopAllCoroutines();

            m_mainAnim.SetTrigger("stop");

            base.Hide();
        }
    }

    /// <summary>
    /// Re-checks video availability on click. A successful view unlocks the machine exactly like a
    /// coin payment, through the same OnMoneyPaid event, and marks the attempt "Video". A failed
    /// view changes nothing.
    /// </summary>
    public void VideoButtonClick()
    {
        Interface.Inst.GenerateActionEvent("Video", "Click", "Button", "Randombox");

        if (AdWrapper.HasVideo() && !ProfileWrapper.Inst.AdViewsData.RandomboxViewToday())
        {
            AdWrapper.ShowVideo("Randombox", (res) =>
            {
                if (res)
                {
                    ActionUtility.SafeInvoke(OnMoneyPaid);
                    SetValues(true, m_movePrice);
                    m_attemptType = "Video";
                    m_videoButton.SetActive(false);
                }
            });
        }
    }

    private RandomBoxDevice m_randomBoxDevice;

    /// <summary>
    /// Needs a non-null m_info. It picks the description from the reward's enum value and shows the
    /// reward sprite. Enum values without a case throw ArgumentOutOfRangeException. A content type
    /// that matches neither enum leaves the previous description and item in place.
    /// </summary>
    public void OpenRewardPopup()
    {
        ActionUtility.SafeInvoke(OnItemTakenFromSpot);
        m_rewardPopup.SetActive(true);
        m_fxShine.SetActive(false);

        if (Enum.GetNames(typeof(BubbleGumContentType)).Contains(m_info.ContentType))
        {
            var type = (BubbleGumContentType)Enum.Parse(typeof(BubbleGumContentType), m_info.ContentType);

            switch (type)
            {
                case BubbleGumContentType.Money:
                    m_revardDescription.text = LocalizationManager.Instance.GetString("coin_shop");
                    break;
                case BubbleGumContentType.Life:
                    m_revardDescription.text = LocalizationManager.Instance.GetString("lives");
                    break;
                case BubbleGumContentType.Invulnerability:
                    m_revardDescription.text = LocalizationManager.Instance.GetString("infinite_lives");
                    break;
                case BubbleGumContentType.Keys:
                case BubbleGumContentType.FreeAttempt:
                    m_revardDescription.text = "NEED LOCALIZATION FOR IT";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            m_rewardItem.Init(m_info, RandomBoxContentSprites[(int)type]);
        }
        else if (Enum.GetNames(typeof(BonusType)).Contains(m_info.ContentType))
        {
            var type = (BonusType)Enum.Parse(typeof(BonusType), m_info.ContentType);

            switch (type)
            {
                case BonusType.HummerBonus:
                    m_revardDescription.text = LocalizationManager.Instance.GetString("bonus_title_molotok");
                    break;
                case BonusType.ReplaceBonus:
                    m_revardDescription.text = LocalizationManager.Instance.GetString("bonus_title_lopatka");
                    break;
                case BonusType.DestroyRandomJewels:
                    m_revardDescription.text = LocalizationManager.Instance.GetString("bonus_title_napkins");
                    break;
                case BonusType.CandyBoomb:
                    m_revardDescription.text = LocalizationManager.Instance.GetString("bonus_title_candy_boom");
                    break;
                case BonusType.OneTypeKiller:
                case BonusType.PlusNFriendSteps:
                    m_revardDescription.text = "NEED LOCALIZATION FOR IT";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            m_rewardItem.Init(m_info, BonusSprites[(int)type]);
        }

    }
}
