/*
 * Runs the out-of-moves popup at the end of a puzzle level in one of two modes: buying five extra
 * moves with diamonds, or a redeem-bar variant. A caller picks the mode with InitAsAddMoves or
 * InitAsRedeemBar. Both set the shared price m_cost and the m_asRedeemBar flag. The caller then
 * fills the goal area with SetGoalAddMove or SetGoalRedeemBar. The button handlers read those
 * fields: they charge the wallet and resume play through GameManager.EndGameUnpause, open the shop
 * when funds fall short, or end the game as a defeat on cancel. Each frame, Update compares the
 * screen's width and height and relays out the widgets only when the orientation flips.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UserData.Settings;
using System;
using UnityEngine.UI;
using UnityEngine;
using UI.Extensions;
using GameData.Progress;
using GameHudItems;
using Puzzle.Conditions;
using Puzzle;
using Puzzle.Steps;

public class AddMovesWindow : Popup
{
    /// <summary>
    /// The orientation the widgets were last laid out for. The SetOrientation setter compares
    /// against it, so layout runs only when the value changes.
    /// </summary>
    ScreenOrientation curOrientation;

    public GameObject panel;
    public GameObject back;
    public GameObject btnGame;
    public GameObject btnClose;
    public GameObject hider;
    public GameObject coins;
    public GameObject goals;

    public Text txtHider;
    public Text txtCenter;
    public Text txtCenter_2;

    public GameObject goalstxt;

    [SerializeField]
    private Image m_diamondIcon;
    [SerializeField]
    private Text m_costLabel;
    [SerializeField]
    private Text m_levelNumber;
    [SerializeField]
    private GameObject m_addMovesBlock;
    [SerializeField]
    private GameObject m_redeemBarBlock;

    [SerializeField]
    private Text m_moneyText;

    /// <summary>
    /// Pool of goal widgets reused across calls. InitGoals fills it by index and grows it by
    /// cloning m_goalItem when it needs more slots. Nothing here ever removes entries, so the list
    /// only grows.
    /// </summary>
    [SerializeField]
    private List<GoalItem> m_goals = new List<GoalItem>();
    /// <summary>
    /// Template for cloned goal widgets; each clone copies its parent and scale and is placed
    /// relative to its position.
    /// </summary>
    [SerializeField]
    private GoalItem m_goalItem;
    [SerializeField]
    private GameObject m_vipGoal;
    [SerializeField]
    private Image m_vipGoalImage;
    [SerializeField]
    private Text m_vipGoalText;


    [SerializeField]
    private Text m_scoreText;
    [SerializeField]
    private GameObject m_score;

    /// <summary>
    /// Price set by either Init method and read by AddMoves and RedeemBar, so one Init call must
    /// run before any button press.
    /// </summary>
    private Money m_cost;
    /// <summary>
    /// Chooses the branch AddMoves takes. It is false after InitAsAddMoves and true after
    /// InitAsRedeemBar, and AddFriendMoves acts only when it is true.
    /// </summary>
    private bool m_asRedeemBar;

    void Start()
    {
    }

    /// <summary>
    /// Runs the orientation check every frame. The setter returns early when nothing changed, so
    /// layout work happens only on a flip.
    /// </summary>
    void Update()
    {
        CheckOrientation();
    }

    /// <summary>
    /// Write-only property: assigning a new value relays out the popup. Values other than Landscape
    /// and Portrait would be stored but lay out nothing, and CheckOrientation only produces those
    /// two.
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
                case ScreenOrientation.Landscape:
                    OnLanscape();
                    break;
                case ScreenOrientation.Portrait:
                    OnPortrait();
                    break;
            }
        }
    }

    void CheckOrientation()
    {
        // A square screen counts as Landscape, e.g. 1080 by 1080 goes to OnLanscape.
        SetOrientation = (Screen.width < Screen.height) ?
                    ScreenOrientation.Portrait :
                    ScreenOrientation.Landscape;
    }

    /// <summary>
    /// Hard-coded portrait layout: the panel moves up, the background stretches down, the buttons
    /// stack in the centre, the coin counter is drawn at half scale and the centre texts grow. Each
    /// value has a landscape counterpart in OnLanscape, so changing one layout usually means
    /// changing the matching entry in the other.
    /// </summary>
    void OnPortrait()
    {

        panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 220f);

        back.GetComponent<RectTransform>().offsetMin = new Vector2(-100f, -430f);

        goals.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -140f);

        btnGame.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -155f);
        btnClose.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -285f);

        hider.GetComponent<RectTransform>().sizeDelta = new Vector2(500f, 100f);
        coins.GetComponent<RectTransform>().localScale = new Vector2(0.5f, 0.5f);
        coins.GetComponent<RectTransform>().anchoredPosition = new Vector2(395f, 35f);

        txtHider.GetComponent<Text>().fontSize = 40;
        txtCenter.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 130f);
        txtCenter.GetComponent<RectTransform>().sizeDelta = new Vector2(1151f, 650f);
        txtCenter.GetComponent<Text>().fontSize = 80;
        txtCenter.GetComponent<Text>().lineSpacing = 1.5f;
        txtCenter_2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -120f);
        txtCenter_2.GetComponent<RectTransform>().sizeDelta = new Vector2(1151f, 370f);
        txtCenter_2.GetComponent<Text>().fontSize = 65;
    }

    /// <summary>
    /// Landscape layout with the buttons placed side by side. Unlike OnPortrait, it does not set
    /// txtCenter_2's font size, so that text keeps whatever size it had before.
    /// </summary>
    void OnLanscape()
    {
        panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -68f);

        back.GetComponent<RectTransform>().offsetMin = new Vector2(-100f, 0f);

        goals.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -118f);

        btnGame.GetComponent<RectTransform>().anchoredPosition = new Vector2(342f, 73f);
        btnClose.GetComponent<RectTransform>().anchoredPosition = new Vector2(-326f, 110f);

        hider.GetComponent<RectTransform>().sizeDelta = new Vector2(783f, 100f);
        coins.GetComponent<RectTransform>().localScale = new Vector2(1f, 1f);
        coins.GetComponent<RectTransform>().anchoredPosition = new Vector2(-620f, 50f);

        txtHider.GetComponent<Text>().fontSize = 50;
        txtCenter.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 255f);
        txtCenter.GetComponent<RectTransform>().sizeDelta = new Vector2(1473f, 103f);
        txtCenter.GetComponent<Text>().fontSize = 63;
        txtCenter.GetComponent<Text>().lineSpacing = 1f;
        txtCenter_2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 5f);
        txtCenter_2.GetComponent<RectTransform>().sizeDelta = new Vector2(1473f, 103f);
    }

    /// <summary>
    /// Sets up buy-five-moves mode. It shows the add-moves block, prices the offer at the board
    /// setting FiveMovesCost in diamonds, and fills the level number and the localized +5 reward
    /// text.
    /// </summary>
    public void InitAsAddMoves()
    {
        m_addMovesBlock.SetActive(true);
        m_redeemBarBlock.SetActive(false);

        m_cost = new Money(Currency.Dimonds);
        m_cost.Count = BalanceWrapper.Inst.Settings.General.Board.FiveMovesCost;
        m_diamondIcon.sprite = InterfaceHelper.GetSprite(Currency.Dimonds);
        m_costLabel.text = m_cost.Count.ToString();
        m_levelNumber.text = GameManager.Inst.Board.Data.Level.Config.GetLevelNumber();
        m_moneyText.text = "+5 " + LocalizationManager.Instance.GetString("plus_5_turns");
        m_asRedeemBar = false;
    }

    /// <summary>
    /// Shares the price, icon and level-number setup with InitAsAddMoves. Only the visible block,
    /// the reward text key and the m_asRedeemBar flag differ.
    /// </summary>
    public void InitAsRedeemBar()
    {
        m_addMovesBlock.SetActive(false);
        m_redeemBarBlock.SetActive(true);

        m_cost = new Money(Currency.Dimonds);
        m_cost.Count = BalanceWrapper.Inst.Settings.General.Board.FiveMovesCost;
        m_diamondIcon.sprite = InterfaceHelper.GetSprite(Currency.Dimonds);
        m_costLabel.text = m_cost.Count.ToString();
        m_levelNumber.text = GameManager.Inst.Board.Data.Level.Config.GetLevelNumber();
        m_moneyText.text = LocalizationManager.Instance.GetString("minus_half_critic");
        m_asRedeemBar = true;
    }

    /// <summary>
    /// Main button handler. In add-moves mode it charges diamonds, logs the spend and the bonus,
    /// saves the profile, closes the popup and resumes with five extra moves. If the wallet is
    /// short, it opens the shop and leaves the popup open. In redeem-bar mode it hands off to
    /// RedeemBar.
    /// </summary>
    public void AddMoves()
    {
        if (!m_asRedeemBar)
        {
            MusicManager.Inst.ButtonClick();

            if (ProfileWrapper.Inst.Wallet.HasMoneyForPrice(m_cost))
            {
				// Deducts the settings value directly rather than m_cost.Count. Both come from
				// FiveMovesCost, so they agree as long as the settings did not change after Init.
				ProfileWrapper.Inst.Wallet[Currency.Dimonds] -= BalanceWrapper.Inst.Settings.General.Board.FiveMovesCost;
				PuzzleAnalyticsManager.Inst.InGameSpendings("Moves", "Moves", 5, Currency.Dimonds, m_cost.Count, -1);
				PuzzleAnalyticsManager.Inst.AddBonus("extra_turn");
                ProfileWrapper.Save();
                // The popup closes before play resumes; the 5 passed to EndGameUnpause is the
                // number of moves granted.
                HideOk();
                GameManager.Inst.EndGameUnpause(true, 5);
            }
            else
            {
                Interface.Inst.GameShop.Show();
            }
        }
        else
        {
            RedeemBar();
        }
    }

    /// <summary>
    /// Acts only in redeem-bar mode; in add-moves mode this press does nothing.
    /// </summary>
    public void AddFriendMoves()
    {
        if (m_asRedeemBar)
        {
            RedeemBarFriend();
        }
    }

    /// <summary>
    /// Charges m_cost in diamonds and resumes with EndGameUnpause(true) without a moves count. If
    /// funds are short, it opens the shop instead.
    /// </summary>
    public void RedeemBar()
    {
        MusicManager.Inst.ButtonClick();

        if (ProfileWrapper.Inst.Wallet.HasMoneyForPrice(m_cost))
        {
            ProfileWrapper.Inst.Wallet[Currency.Dimonds] -= m_cost.Count;
            HideOk();
            GameManager.Inst.EndGameUnpause(true);
        }
        else
        {
            Interface.Inst.GameShop.Show();
        }
    }

    public void RedeemBarFriend()
    {
        MusicManager.Inst.ButtonClick();
    }

    /// <summary>
    /// Declining the offer: after the base close, it logs number combinations with a defeat result
    /// and ends the game through EndGameUnpause(false).
    /// </summary>
    public override void HideCancel()
    {
        base.HideCancel();
        PuzzleAnalyticsManager.Inst.LogNumberCombinations(GameResult.Defeat);
        GameManager.Inst.EndGameUnpause(false);
    }

    /// <summary>
    /// Returns the next star threshold the player has not yet reached: the third-star score if the
    /// second star is earned, the second-star score if only the first is earned, otherwise the
    /// first-star score. Example: with FirstStar earned, SecondStar not, and Config.SecondStar
    /// 5000, it returns 5000.
    /// </summary>
    int GetScoresByMasterLevel()
    {
        if (GameManager.Inst.Board.Data.Level.SecondStar)
        {
            return GameManager.Inst.Board.Data.Level.Config.ThirdStar;
        }
        if (GameManager.Inst.Board.Data.Level.FirstStar)
        {
            return GameManager.Inst.Board.Data.Level.Config.SecondStar;
        }
        return GameManager.Inst.Board.Data.Level.Config.FirstStar;
    }

    /// <summary>
    /// Fills the goal area for add-moves mode. It hides the VIP goal and shows the missing score
    /// only while the score is below the next star threshold. It then rebuilds the goal widgets and
    /// hides each goal that is already complete.
    /// </summary>
    public void SetGoalAddMove(CellGrid grid)
    {
        m_vipGoal.SetActive(false);
        Progress progress = GameManager.Inst.Board.Game.Progress;
        m_score.SetActive(progress.Score < GetScoresByMasterLevel());
        // Remaining score to the threshold, e.g. threshold 5000 and score 3200 shows 1800. The
        // text is written even when the block above is hidden.
        m_scoreText.text = (GetScoresByMasterLevel() - progress.Score).ToString();
        InitGoals();
        // Refreshes each pooled widget's completion state against the grid and progress, then
        // shows only the unfinished ones.
        foreach (GoalItem goal in m_goals)
        {
            goal.UpdateAddMoveGoal(grid, progress);
            goal.gameObject.SetActive(!goal.GoalComplite);
        }
    }

    /// <summary>
    /// Redeem-bar mode swaps the regular goals for a single VIP collect goal. It sums the collected
    /// jewels over every config id in VipWinCollectGoals and caps the sum at the goal count. The
    /// result is shown as text and as a fill fraction. Example: two ids collected 3 and 4 with
    /// Count 5 give 7, capped to 5, shown as 5/5 with fill 1.
    /// </summary>
    public void SetGoalRedeemBar()
    {
        m_vipGoal.SetActive(true);
        m_score.SetActive(false);
        m_goals.ForEach(c => c.gameObject.SetActive(false));
        int vipGoalCount = 0;

        foreach (int configId in GameManager.Inst.Board.Data.Settings.GoalsSettings.VipWinCollectGoals.ConfigIds)
        {
            // ContainsKey guards the indexer, so ids never collected add nothing to the sum.
            if (GameManager.Inst.Board.Game.Progress.CollectedJewels.ContainsKey(configId))
            {
                vipGoalCount += GameManager.Inst.Board.Game.Progress.CollectedJewels[configId];
            }
        }

        vipGoalCount = Mathf.Min(vipGoalCount, GameManager.Inst.Board.Data.Settings.GoalsSettings.VipWinCollectGoals.Count);
        m_vipGoalText.text = vipGoalCount + "/" + GameManager.Inst.Board.Data.Settings.GoalsSettings.VipWinCollectGoals.Count;
        // The cap above keeps the fill fraction between 0 and 1.
        m_vipGoalImage.fillAmount = (float)vipGoalCount / (float)GameManager.Inst.Board.Data.Settings.GoalsSettings.VipWinCollectGoals.Count;
    }

    /// <summary>
    /// Builds the goal widgets for the current master level, each shown condition taking the next
    /// slot by index; slots past the last used index are then hidden. Example: conditions Collect
    /// with two positive collect goals, then Score, then one other type. Collect fills slots 0 and
    /// 1, Score is filtered out, and the other type takes slot 2.
    /// </summary>
    void InitGoals()
    {
        UserData.Progress.Level level = GameManager.Inst.Board.Data.Level;
        int currentMasterLevelIndex = level.MasterLevel;
        // MasterLevel is used as an index into MLevels, so it must lie within that list's range.
        MasterLevel currentMLevel = level.Config.MLevels[currentMasterLevelIndex];

        int currentGoalIndex = 0;

        IEnumerable<ConditionType> goals = currentMLevel.Goals.Where(GoalToShow);
        foreach(ConditionType conditionType in goals)
        {
            switch (conditionType)
            {
                case ConditionType.Collect:

                    // One goal slot is filled per collect goal with a positive count. A single
                    // Collect condition can therefore take several slots.
                    foreach(CollectGoal collectGoal in GameManager.Inst.Board.Data.Settings.GoalsSettings.CollectGoals)
                    {
                        if(collectGoal.Count > 0)
                        {
                            InitializeCurrentGoal(currentGoalIndex, conditionType, collectGoal);
                            currentGoalIndex++;
                        }
                    }
                    break;
                default:InitializeCurrentGoal(currentGoalIndex, conditionType);
                    currentGoalIndex++;
                    break;
            }

            
        }

        for(; currentGoalIndex < m_goals.Count; currentGoalIndex++) // убираем цели, которые не нужны
        {
            m_goals[currentGoalIndex].gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Makes sure slot currentGoalIndex exists, activates it, and initialises it. Collect
    /// conditions use the given collect goal; other types use the condition type itself.
    /// collectGoal is read only for Collect.
    /// </summary>
    void InitializeCurrentGoal(int currentGoalIndex, ConditionType conditionType, CollectGoal collectGoal = null)
    {
        InstantiateNewGoalAndPutInPoolIfNeed(currentGoalIndex);

        m_goals[currentGoalIndex].gameObject.SetActive(true);

        if(conditionType == ConditionType.Collect)
        {
            m_goals[currentGoalIndex].Init(collectGoal, GameManager.Inst.Board);
        }
        else
        {
            m_goals[currentGoalIndex].Init(conditionType, GameManager.Inst.Board);
        }
    }

    /// <summary>
    /// Adds at most one widget per call, so indexes must be requested in order 0, 1, 2 and so on,
    /// as InitGoals does. Asking for index 4 with a pool of 2 would add one clone, and m_goals[4]
    /// would then be out of range.
    /// </summary>
    void InstantiateNewGoalAndPutInPoolIfNeed(int currentGoalIndex)
    {
        bool needInstaintiate = currentGoalIndex >= m_goals.Count;

        if (needInstaintiate)
        {
            GameObject newCurrentGoal = GameObject.Instantiate(m_goalItem.gameObject);
            newCurrentGoal.SetActive(true);
            // Parenting to the template's parent puts each clone in the same container as the
            // template.
            newCurrentGoal.transform.SetParent(m_goalItem.transform.parent);
            newCurrentGoal.transform.localScale = m_goalItem.transform.localScale;
            // Clones are laid out in a row 180 units apart starting from the template's position,
            // e.g. index 3 is shifted 540 on x.
            newCurrentGoal.transform.localPosition = m_goalItem.transform.localPosition + currentGoalIndex * new Vector3(180, 0, 0);
            newCurrentGoal.name = "goal" + currentGoalIndex;
            GoalItem newCurrentGoalInstance = newCurrentGoal.GetComponent<GoalItem>();
            m_goals.Add(newCurrentGoalInstance);
        }
    }

    /// <summary>
    /// Filter for InitGoals; SpendCriticals and Score conditions return false and never get a
    /// widget slot.
    /// </summary>
    bool GoalToShow(ConditionType conditionType)
    {
        //Задача убрать отображение очков и достижение уровневой ульты

        if(conditionType == ConditionType.SpendCriticals)
        {
            return false;
        }
        if (conditionType == ConditionType.Score)
        {
            return false;
        }
        return true;
    }

}
