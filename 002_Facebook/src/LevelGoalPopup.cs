/*
 * Shows the level-start goals or the level-end result over the board, then closes itself. Show
 * picks the start window while the score is zero and the end window otherwise. HideWindow waits
 * out a display time, which Close can cut short. On the start window it moves the goal and score
 * widgets to the canvas root and starts HUD coroutines that fly them to the HUD, one every 0.2
 * seconds. After that it unpauses the board if the score is above zero and hides the popup.
 * Orientation is checked on every frame, and the goal list is rescaled and the content
 * repositioned whenever the screen switches between portrait and landscape.
 */
using System.Collections;
using System.Collections.Generic;
using Puzzle.Conditions;
using UnityEngine;
using System.Linq;
using UserData.Settings;
using UnityEngine.UI;

public class LevelGoalPopup : Popup
{
    /// <summary>
    /// Remembers the last orientation applied, so layout work runs only on a change.
    /// </summary>
    private ScreenOrientation curOrientation;
    /// <summary>
    /// NaN means the content's base x has not been recorded yet; the first layout pass records it.
    /// </summary>
    private float m_contentBaseX = float.NaN;

    [SerializeField]
    List<CafeHudItems.StartGoalItem> m_goals;
    [SerializeField]
    CafeHudItems.StartGoalItem m_goalItem;
    [SerializeField]
    CafeHudItems.StartVipGoalItem m_vipGoal;
    [SerializeField]
    GameObject m_scoreObject;
    [SerializeField]
    Text m_score;
    [SerializeField]
    RecipeBookItem m_endGameRecipeItem;
    [SerializeField]
    GameObject m_startWindow;
    [SerializeField]
    GameObject m_endWindow;
    [SerializeField]
    float m_displayTimeStart = 4;
    [SerializeField]
    float m_displayTimeEnd = 2;

    UserData.Progress.Level m_level;
    /// <summary>
    /// Set by Close to end the display countdown early.
    /// </summary>
    bool m_close;
    /// <summary>
    /// Stored by EnableLastExclam; nothing here reads it.
    /// </summary>
    bool m_enableLastExclam;

    public override void Show()
    {
        // Runs before base.Show so the layout is set before the popup appears.
        CheckOrientation();

        base.Show();
        m_level = GameManager.Inst.Board.Data.Level;
        // The count labels are turned back on because the fly-out step in HideWindow hides them.
        m_goals.ForEach(c => { c.GoalCount.gameObject.SetActive(true); });

        // A score of zero is taken as the start of the level; any higher score shows the end
        // result.
        if (GameManager.Inst.Board.Data.CurrStatistics.Score == 0)
        {
            m_startWindow.SetActive(true);
            m_endWindow.SetActive(false);
            MusicManager.Inst.PlayOneShot(GeneralSoundType.PlayButtonVoice, GeneralSoundType.PlayButtonVoice1);
            InitGoals();
            StartCoroutine(HideWindow(m_displayTimeStart));
        }
        else
        {
            m_startWindow.SetActive(false);
            m_endWindow.SetActive(true);
            InitResult();
            StartCoroutine(HideWindow(m_displayTimeEnd));
        }
            
    }

    public void EnableLastExclam(bool enableLastExclam)
    {
        m_enableLastExclam = enableLastExclam;
    }

    private IEnumerator HideWindow(float displayTime)
    {
        // Half a second is held back from the display time, so with the default start time of 4
        // the wait lasts 3.5 seconds unless Close sets m_close first.
        float counter = displayTime - 0.5f;
        m_close = false;
        while (counter > 0 && !m_close)
        {
            counter -= Time.deltaTime;
            yield return null;
        }

        // The score object's original parent is where the HUD coroutines return the score and
        // regular goal widgets.
        Transform returnParent = m_scoreObject.transform.parent;

        // Regular levels fly the score and each pooled goal to the matching HUD slot. Critic
        // levels fly good VIP goals and then bad VIP goals, each to its own former parent.
        if (!m_level.Config.IsCritic && m_startWindow.activeInHierarchy)
        {
            foreach (var goal in m_goals)
            {
                
                // Widgets are moved to the canvas root before their fly coroutines start.
                goal.transform.SetParent(Canvas.transform);
            }

            m_scoreObject.transform.SetParent(Canvas.transform);

            StartCoroutine(Interface.Inst.GameHud.ScoreGoal.GetGoals(m_scoreObject.transform, returnParent));
            yield return new WaitForSeconds(0.2f);

            for (int i = 0; i < m_goals.Count; i++)
            {
                var goal = m_goals[i];
                goal.GoalCount.gameObject.SetActive(false);
                // Uses the same index in the HUD goal list, so that list needs at least as many
                // entries as m_goals.
                StartCoroutine(Interface.Inst.GameHud.Goals[i].GetGoals(goal.transform, returnParent));
                yield return new WaitForSeconds(0.2f);
            }
        }
        else if (m_startWindow.activeInHierarchy)
        {
            for (int i = 0; i < m_vipGoal.GoodGoalItems.Count; i++)
            {
                var goal = m_vipGoal.GoodGoalItems[i];
                returnParent = goal.transform.parent;
                goal.transform.SetParent(Canvas.transform);
                StartCoroutine(Interface.Inst.VipGameHud.GetGoals(goal.transform, returnParent, i, false));
                yield return new WaitForSeconds(0.2f);
            }

            for (int i = 0; i < m_vipGoal.BadGoalItems.Count; i++)
            {
                var goal = m_vipGoal.BadGoalItems[i];
                returnParent = goal.transform.parent;
                goal.transform.SetParent(Canvas.transform);
                StartCoroutine(Interface.Inst.VipGameHud.GetGoals(goal.transform, returnParent, i, true));
                yield return new WaitForSeconds(0.2f);
            }
        }

        // Sorting order drops to 12 while the hide plays and returns to 250 afterward.
        Canvas.sortingOrder = 12;
        if (GameManager.Inst.Board.Data.CurrStatistics.Score > 0)
        {
            // Unpauses the board only when the score is above zero. OnDestroy and the hide handler
            // make the same check.
            GameManager.Inst.Board.Data.Handler.Pause = false;
        }
        // Waits until the show transition ends before hiding.
        while (IsShowProcess)
        {
            yield return null;
        }

        HideOk();

        Canvas.sortingOrder = 250;
    }

    public void Close()
    {
        m_close = true;
    }

    private ScreenOrientation SetOrientation
    {
        set
        {
            // Repeated values return early, which keeps the per-frame call from Update cheap.
            if (value == curOrientation)
            {
                return;
            }
            curOrientation = value;
            switch (curOrientation)
            {
                case ScreenOrientation.LandscapeLeft:
                    OnLanscape();
                    break;
                case ScreenOrientation.Portrait:
                    OnPortrait();
                    break;
                // Orientations other than these two change nothing, though curOrientation is still
                // updated.
                default:
                    break;
            }
        }
    }

    private void CheckOrientation()
    {
        // The choice is made from the screen's pixel size, not the device orientation: when the
        // width is less than the height it counts as portrait, and otherwise as landscape.
        SetOrientation = Screen.width < Screen.height ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
    }
    
    protected void Update()
    {
        CheckOrientation();
    }


    private void OnLanscape()
    {
        // Landscape shows the goal list at its natural scale.
        float newSize = 1f;
        GameObject newGoals = transform.FindChild("content/start_game/goals_pool").gameObject;
        RectTransform rt = newGoals.GetComponent <RectTransform>();
        rt.localScale = new Vector3(newSize, newSize);
        rt = transform.FindChild("content").gameObject.GetComponent<RectTransform>();
        // Each call places the content at its first recorded x plus the camera x.
        if (float.IsNaN(m_contentBaseX)) m_contentBaseX = rt.position.x;
        rt.position = new Vector3(m_contentBaseX + Camera.main.transform.position.x, rt.position.y, rt.position.z);
    }

    private void OnPortrait()
    {
        // Portrait scales the goal list by the aspect ratio minus 0.05: on a 720 by 1280 screen,
        // 0.5625 - 0.05 = 0.5125.
        float ratio = ((float)Screen.width) / Screen.height;
        float newSize = ratio - 0.05f;
        GameObject newGoals = transform.FindChild("content/start_game/goals_pool").gameObject;
        RectTransform rt = newGoals.GetComponent<RectTransform>();
        rt.localScale = new Vector3(newSize, newSize);
        rt = transform.FindChild("content").gameObject.GetComponent<RectTransform>();
        if (float.IsNaN(m_contentBaseX)) m_contentBaseX = rt.position.x;
        rt.position = new Vector3(m_contentBaseX + Camera.main.transform.position.x, rt.position.y, rt.position.z);
    }

    private void InitGoals()
    {
        int masterLevel = m_level.MasterLevel;

        // Uses the level's current master level as an index into the config's MLevels.
        MasterLevel masterLevelConfig = m_level.Config.MLevels[masterLevel];

        // Critic levels show the VIP goal panel instead of the score goal.
        if (m_level.Config.IsCritic)
        {
            m_scoreObject.SetActive(false);
            m_vipGoal.gameObject.SetActive(true);
        }
        else
        {
            m_vipGoal.gameObject.SetActive(false);
            m_scoreObject.SetActive(true);
            m_score.text = GameManager.Inst.Board.Data.Settings.GoalsSettings.ScoreGoal.ToString();
        }

        // With no goals at all the goal container is hidden. The score or VIP panel chosen above
        // stays as set.
        if (masterLevelConfig.Goals.Count < 1)
        {
            m_goalItem.transform.parent.gameObject.SetActive(false);
            return;
        }

        m_goalItem.transform.parent.gameObject.SetActive(true);
        int goalsCounter = 0;
        int vipGoalsCount = 0;

        // GoalToShow drops CollectMoney and Score conditions, so neither gets a widget.
        IEnumerable<ConditionType> goalsToShow = masterLevelConfig.Goals.Where(GoalToShow);
        foreach (ConditionType goalType in goalsToShow)
        {
            switch (goalType)
            {
                case ConditionType.Collect:
                    foreach (CollectGoalConfig collectGoal in masterLevelConfig.CollectGoals)
                    {
                        // Each collect goal with a count above zero takes one widget; collect
                        // goals with a count of zero are skipped.
                        if (collectGoal.count > 0)
                        {
                            // Grows the pool by cloning the template when the next index does not
                            // exist yet. The sibling index goalsCounter + 2 keeps clones in list
                            // order after the first two children.
                            if (m_goals.Count < (goalsCounter + 1))
                            {
                                GameObject goalItemObject = Instantiate(m_goalItem.gameObject);
                                goalItemObject.transform.SetParent(m_goalItem.transform.parent);
                                goalItemObject.transform.localScale = m_goalItem.transform.localScale;
                                goalItemObject.transform.SetSiblingIndex(goalsCounter + 2);
                                goalItemObject.name = m_goalItem.gameObject.name + goalsCounter;
                                CafeHudItems.StartGoalItem goalItem = goalItemObject.GetComponent<CafeHudItems.StartGoalItem>();
                                m_goals.Add(goalItem);
                            }

                            m_goals[goalsCounter].gameObject.SetActive(true);
                            m_goals[goalsCounter].Init(collectGoal, m_level.Config, false);
                            goalsCounter++;
                        }
                    }
                    break;
                case ConditionType.VipWinCondition:
                    if (m_level.Config.IsCritic)
                    {
                        // The VIP panel is set up only once, however many VipWinCondition entries
                        // the goals list has.
                        if (vipGoalsCount == 0)
                        {
                            m_vipGoal.gameObject.SetActive(true);
                            m_vipGoal.InitVipGoal(m_level.Config, masterLevel);
                        }
                        vipGoalsCount++;
                    }
                    break;
                case ConditionType.Score:
                    break;
                default:
                    // Any other condition gets one widget, set up from the condition type and the
                    // level rather than a collect config.
                    if (m_goals.Count < (goalsCounter + 1))
                    {
                        GameObject goalItemObject = Instantiate(m_goalItem.gameObject);
                        goalItemObject.transform.SetParent(m_goalItem.transform.parent);
                        goalItemObject.transform.localScale = m_goalItem.transform.localScale;
                        goalItemObject.transform.SetSiblingIndex(goalsCounter + 2);
                        goalItemObject.name = m_goalItem.gameObject.name + goalsCounter;
                        CafeHudItems.StartGoalItem goalItem = goalItemObject.GetComponent<CafeHudItems.StartGoalItem>();
                        m_goals.Add(goalItem);
                    }

                    m_goals[goalsCounter].gameObject.SetActive(true);
                    m_goals[goalsCounter].Init(goalType, m_level, false);
                    goalsCounter++;
                    break;
            }
        }

        // Deactivates pooled widgets left over from a level that had more goals.
        for (; goalsCounter < m_goals.Count; goalsCounter++)
        {
            m_goals[goalsCounter].gameObject.SetActive(false);
        }

    }

    void InitResult()
    {
        // Errors from showing the recipe are logged and swallowed, so the end window still shows
        // and the hide timer still starts.
        try
        {
            m_endGameRecipeItem.ShowRecipe(GameManager.Inst.Board.Data.Recipe, false, true, string.Empty, false, false);
        }
        catch (System.Exception e)
        {
            Debug.Log("error:> " + this.GetType() + " Init Result Error " + e.Message);
        }

    }

    protected override void OnDestroy()
    {
		// Skips the unpause when no board exists.
		if(GameManager.Inst.Board != null)
		{
			if(GameManager.Inst.Board.Data.CurrStatistics.Score > 0)
			{
				GameManager.Inst.Board.Data.Handler.Pause = false;
			}
		}
    }

    bool GoalToShow(ConditionType conditionType)
    {
        if (conditionType == ConditionType.CollectMoney)
        {
            return false;
        }

        if (conditionType == ConditionType.Score)
        {
            return false;
        }

        return true;
    }

	public override void HideOk()
	{
		base.HideOk();
		// Subscribed after the base hide; the handler removes itself, so later hides do not stack
		// extra subscriptions.
		OnHideFinish += OnHideFinishHandler;
	}

	private void OnHideFinishHandler()
	{
        OnHideFinish -= OnHideFinishHandler;
        if(GameManager.Inst.Board.Data.CurrStatistics.Score > 0)
		{
			GameManager.Inst.Board.Data.Handler.Pause = false;
		}
    }
}
