/*
 * Drives the pre-level start window for a level: Init stores the level and fills in rewards,
 * target score, dish icon, star or fair-chain visuals and goal items, then starts loading friends.
 * Show runs StartAnimation, which waits for the window to finish appearing and then scales the
 * goals in and slides the friend blocks into place. Friend items report clicks to
 * OnSelectFriendHandler, which stores the chosen friend; OnStartClick then sets that friend's
 * cooldown and raises OnStartGameClicked. Update polls the screen shape each frame to swap the
 * landscape and portrait friend panels. Init must run before hiding or loading friends, because
 * those steps read m_level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CafeHudItems;
using Core.Utility;
using GameData.Progress;
using Puzzle.Conditions;
using UI.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;
using Utility;

public partial class StartWindow : Interface.Part
{
    #region orientation
    /// <summary>
    /// Last orientation applied; the setter compares against it so the panel handlers run only when
    /// the orientation actually changes.
    /// </summary>
    private ScreenOrientation curOrientation;
    /// <summary>
    /// Filled by InitCoroutine with the key and coin reward for the current master level.
    /// </summary>
    public Text keysRwd;
    public Text coinsRwd;
    public Text starsRwd;
    /// <summary>
    /// Write-only; CheckOrientation only ever assigns LandscapeRight or Portrait, the two cases the
    /// switch handles.
    /// </summary>
    private ScreenOrientation SetOrientation
    {
        set
        {
            if (value == curOrientation)
                return;

            curOrientation = value;
            switch (curOrientation)
            {
                case ScreenOrientation.LandscapeRight:
                    OnLanscape();
                    break;
                case ScreenOrientation.Portrait:
                    OnPortrait();
                    break;
            }
        }
    }

    private void CheckOrientation()
    {
        // Width strictly less than height means portrait, so 1080x1920 gives Portrait while a
        // square screen counts as landscape.
        SetOrientation = (Screen.width < Screen.height) ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeRight;
    }
    #endregion

    #region unity events
    /// <summary>
    /// Runs every frame. Besides polling orientation, it keeps the BoxCollider2D enabled exactly
    /// when this object's Canvas is enabled.
    /// </summary>
    private new void Update()
    {
        CheckOrientation();

        Canvas canvasComponent = transform.GetComponent<Canvas>();
        BoxCollider2D col2D = transform.GetComponent<BoxCollider2D>();

        if (canvasComponent.enabled == true)
        {
            col2D.enabled = true;
        }
        else
        {
            col2D.enabled = false;
        }
    }

    /// <summary>
    /// Raised by OnStartClick with the level, the selected friend (null if none was picked) and the
    /// start-source string stored by Init.
    /// </summary>
    public event Action<Level, FriendConfig, string>    OnStartGameClicked;

    public event Action OnStartGameShow;

    public event Action OnFriendSelected;

    [SerializeField] Image                              m_dishImage;

    [SerializeField] Text                               m_taskText;

    [SerializeField] Text                               m_levelTitle;

    [SerializeField] Text                               m_number;

    [SerializeField] GameObject                         m_chooseFriendBlock;

    [SerializeField] ScrollRect                         m_friendsParent;

    [SerializeField] GameObject                         m_friendObject;

    [SerializeField] RectTransform                      m_invitePlus;

    public RectTransform                                 InvitePlus { get { return m_invitePlus; } }

    /// <summary>
    /// Pool of goal items, reused by index and grown from m_startGoalItemPrefab in
    /// InitAdditionalGoalsCoroutine.
    /// </summary>
    [SerializeField] List<StartGoalItem>                m_goals;

    [SerializeField] StartGoalItem                      m_startGoalItemPrefab;

    [SerializeField] GameObject                         m_goalDescription;

    [SerializeField] GameObject                         m_vipGoalDescription;

    [SerializeField] GameObject                         m_friendBestScoreObject;

    [SerializeField] GameObject                         m_friendBestScoreObjectPort;

    [SerializeField] GameObject                         m_friendBestScoresBlock;

    [SerializeField] Transform                          m_friendBlock;
    [SerializeField] Transform                          m_friendBlock_P;

    [SerializeField] GameObject                         m_stars;

    /// <summary>
    /// Each star has a container (m_*Star), a not-yet-earned image (img_*) and an earned marker
    /// (complete_*); InitCoroutine toggles them by master level.
    /// </summary>
    [SerializeField]

    GameObject m_firstStar;
    [SerializeField]
    GameObject m_secondStar;
    [SerializeField]
    GameObject m_thirdStar;

    [SerializeField]
    GameObject complete_first;
    [SerializeField]
    GameObject complete_second;
    [SerializeField]
    GameObject complete_third;

    [SerializeField]
    GameObject img_first;
    [SerializeField]
    GameObject img_second;
    [SerializeField]
    GameObject img_third;

    [SerializeField] GameObject                         m_arrow;

    [SerializeField] Button                             m_playButton;

	[SerializeField] FairLevelsChain                    m_fairLevelsChain;

    /// <summary>
    /// Avatar of the last friend clicked, set in OnSelectFriendHandler and returned by
    /// GetCurrentFriend.
    /// </summary>
    Sprite                                              m_selectedFriend;

    private string                                      m_startFrom = string.Empty;

    /// <summary>
    /// Id of the last embedded friend met while building the list; InitCoroutine reselects the item
    /// with this id when the level has a Friend goal.
    /// </summary>
    int                                                 m_defaultId;

    /// <summary>
    /// True once LoadFriendsCoroutine has built the friend list and false after UnloadFriends.
    /// InitCoroutine reselects the default friend only while it is true.
    /// </summary>
    bool                                                m_inited;

    /// <summary>
    /// Set by OnSelectFriendHandler; FriendSelect does nothing while it holds a value, and
    /// OnStartClick uses it for the cooldown.
    /// </summary>
    private FriendConfig                                    m_selectedFriendConfig;

    /// <summary>
    /// Pool of friend items under the scroll content, reused by index and grown by CreateFriend.
    /// </summary>
    [SerializeField] List<FriendInfo>                   m_friendList;

    [SerializeField] List<FriendInfo>                   m_friendListPort;

    private Level                                       m_level;


    /// <summary>
    /// Subscribes once to the base show and hide completion events, which pair camera drag
    /// disabling with re-enabling.
    /// </summary>
    protected void Start()
    {
        OnHideFinish += HadeFinishedHandler;
        OnShowFinish += ShowFinishedHandler;
    }

    public override void Show()
    {
        base.Show();
        // Each Show replays the entrance animation; PlayAnimetionOnceMore starts the same
        // coroutine.
        StartCoroutine(StartAnimation());
    }

    private void ShowFinishedHandler()
    {
        // Turns off dragging on the first Camera found for as long as the window stays shown;
        // HadeFinishedHandler turns it back on.
        var dragTarget = Camera.FindObjectOfType<Camera>().GetComponent<DragTarget>();
        dragTarget.enabled = false;
    }

    private void HadeFinishedHandler()
    {
        // Goal items are deactivated here and reactivated one by one in
        // InitAdditionalGoalsCoroutine on the next Init.
        foreach (var goal in m_goals)
            goal.gameObject.SetActive(false);

        // Fair levels hide the whole m_stars container in InitCoroutine, so only non-fair levels
        // need their individual stars reset.
        if (!(m_level.Config is FairLevelConfig))
        {
            m_firstStar.SetActive(false);
            m_secondStar.SetActive(false);
            m_thirdStar.SetActive(false);
        }

		// Stops a friends update that arrives after hiding from refilling the window;
		// InitCoroutine subscribes again.
		ClientManager.Inst.OnGetFriends -= OnGetFriendsHandler;

        // Resets the friend scroll to its left edge and freezes it; InitCoroutine enables it
        // again.
        m_friendsParent.horizontalNormalizedPosition = 0;
		m_friendsParent.enabled = false;

        var dragTarget = Camera.FindObjectOfType<Camera>().GetComponent<DragTarget>();
        dragTarget.enabled = true;
    }

    public virtual void OnStartClick()
    {
        AdWrapper.ShowSimpleAdNoPayer();

        // The cooldown applies only online and only to a real friend, not an embedded one. It is
        // written both through ClientManager and to the local config, so the new value is visible
        // at once. With a one-hour FriendBonusCD, the timer becomes current UTC time plus one
        // hour.
        if (!MainManager.Inst.WorkOffline && m_selectedFriendConfig != null && !m_selectedFriendConfig.Embedded)
        {
            DateTime newTimer = DateTime.UtcNow + BalanceWrapper.Inst.Settings.General.FriendBonusCD;
            ClientManager.Inst.SetFriendTimer(m_selectedFriendConfig.DbId, newTimer);
            m_selectedFriendConfig.Cooldown = newTimer;
        }

        // Listeners receive the friend chosen before the cooldown was applied, with its Cooldown
        // already updated.
        ActionUtility.SafeInvoke(OnStartGameClicked, m_level, m_selectedFriendConfig, m_startFrom);

        // In the Chuzzles state, the existing level-goal popup instance is destroyed immediately
        // and a fresh one is shown, then the background behind this window is hidden.
        if (SingleBehaviour<GameManager>.Inst.State == GameState.Chuzzles)
        {
            var popup = PopupManager.Inst.GetPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.LevelGoalPopup);
            DestroyImmediate(popup.gameObject);

            PopupManager.Inst.ShowPopup(
                BalanceWrapper.Inst.Settings.General.PopupSettings.LevelGoalPopup, null);

            SingleBehaviour<GameManager>.Inst.HideBackground(gameObject);
        }
    }
    #endregion

    public void InviteButtonClick()
    {
        // The invite runs only after the connection check passes and the social login callback
        // reports Success; any other login result does nothing.
        InternetConnection.CheckAndDo(() =>
            {

                MainManager.Inst.SocialManager.Login(false, (o) =>
                    {
                        if (o == SocialLoginResult.Success)
                        {
                            string title = LocalizationManager.Instance.GetString("invite_friends");
                            string message = "...";

                            // Friend count is uncapped via Int32.MaxValue and no completion
                            // callback is passed.
                            MainManager
                                .Inst
                                .SocialManager
                                .InviteFriends(title, message, hideFriendIfShare: true, maxFriendsCount: Int32.MaxValue, action: null);
                        }
                    });
            });
    }

    /// <summary>
    /// One-shot handler that removes itself at once, so each friends update refreshes at most once
    /// per Init, and only while the window is shown.
    /// </summary>
    public void OnGetFriendsHandler()
    {
        ClientManager.Inst.OnGetFriends -= OnGetFriendsHandler;

        if (IsShown)
            StartCoroutine(WaitAndFillFriendsBestResultsCoroutine());
    }

    /// <summary>
    /// The index must lie within m_friendList; once a friend is selected, later calls are ignored.
    /// </summary>
    public void FriendSelect(int number)
    {
        if (m_selectedFriendConfig == null)
        {
            m_friendList[number].Select();

            Debug.Log(m_selectedFriendConfig);
        }
    }
    /// <summary>
    /// All three steps run within the coroutine's first step, before its single yield: restart
    /// best-score filling, destroy every friend item, then rebuild the list.
    /// </summary>
    IEnumerator WaitAndFillFriendsBestResultsCoroutine()
    {
        FillFriendsBestResults();
        UnloadFriends();
        LoadFriends();
        yield return null;
    }

    /// <summary>
    /// Destroys the items from the end backwards and clears the list. Clearing m_inited stops
    /// InitCoroutine from reselecting until the list is rebuilt.
    /// </summary>
    void UnloadFriends()
    {
        m_inited = false;
        for (var i = m_friendList.Count - 1; i >= 0; --i)
			Destroy(m_friendList[i].gameObject);
		m_friendList.Clear();
	}

	private Coroutine m_loadFriends;

	/// <summary>
	/// Stops any rebuild already running so two coroutines never fill m_friendList at once.
	/// </summary>
	public void LoadFriends()
	{
		if (m_loadFriends != null)
			StopCoroutine(m_loadFriends);
		m_loadFriends = StartCoroutine(LoadFriendsCoroutine());
	}

	IEnumerator LoadFriendsCoroutine()
    {
        // The master-level config is read before yielding, so it reflects m_level as it was when
        // the load started.
        int mLvl = m_level.MasterLevel;
        var config = m_level.Config.MLevels[mLvl];

        // Two frames pass before the choose-friend block is checked. A block hidden in the same
        // frame, as InitCoroutine does for critic levels, is therefore already inactive here.
        yield return null;
        yield return null;
		m_friendsParent.gameObject.SetActive(true);

		if(m_chooseFriendBlock.activeSelf) 
		{
			if (m_friendList == null)
				m_friendList = new List<FriendInfo>();

			List<FriendConfig> friendList = ProfileWrapper.Inst.Friends.All;
			int i = 0;
			i = 0;
			var index = 0;
			for (; i < friendList.Count; ++i)
			{
				// When not logged in, only embedded friends are listed. For example, three friends
				// with one embedded give one visible item.
				if (!friendList[i].Embedded && !MainManager.Inst.SocialManager.Network.IsLoggedIn)
					continue;

				// Items are reused by index. A new one is created only when index reaches the
				// current count, so the pool only grows.
				if (index >= m_friendList.Count)
					CreateFriend();

				m_friendList[index].gameObject.SetActive(true);
				if (friendList[i].Embedded)
				{
					// The embedded friend's item is told whether the level has a Friend goal, and
					// its id becomes the default to reselect.
					m_friendList[index].Init(friendList[i], (int)MessageType.first, config.Goals.Contains(ConditionType.Friend));
					m_defaultId = friendList[i].Id;
				}
				else
				{
					// Real friends get a message type offset by their star count: a friend with
					// Star 2 gets (int)MessageType.withStars + 2.
					m_friendList[index].Init(friendList[i], (int)(MessageType.withStars + friendList[i].Star), false);
				}
				index++;
			}

			// Pool items beyond the visible friends are hidden rather than destroyed.
			while (index < m_friendList.Count)
			{
				m_friendList[index].gameObject.SetActive(false);
				index++;
			}

			// Keeps the invite button after every friend item, including ones just created.
			InvitePlus.SetAsLastSibling();
			InvitePlus.gameObject.SetActive(true);

			StartCoroutine(NormalizeFriendsScrollRectCoroutine());

			m_inited = true;
		}

		// Removing the handler before adding it leaves exactly one subscription, even for items
		// CreateFriend already subscribed. This runs even when the block is inactive.
		m_friendList.ForEach(c => { c.OnFriendClick -= OnSelectFriendHandler; c.OnFriendClick += OnSelectFriendHandler; });

		yield return null;
	}

	IEnumerator NormalizeFriendsScrollRectCoroutine()
	{
		// Waits one frame so layout has sized the content before the widths are compared.
		yield return null;
		float contentWidth = m_friendsParent.content.rect.width;
		float parentWidth = (m_friendsParent.transform as RectTransform).rect.width;

		// Content no wider than the viewport cannot scroll, so the position is left alone.
		if (contentWidth <= parentWidth)
			yield break;

		m_friendsParent.horizontalNormalizedPosition = 0.0f;
	}

    public void Init(Level level, string startFrom)
    {
        // The window is kept from moving during setup; only fair levels turn movement back on at
        // the end of InitCoroutine.
        EnableMove = false;
        StartCoroutine(InitCoroutine(level, startFrom));
        
    }

    IEnumerator InitCoroutine(Level level, string startFrom)
    {
        // Level values are read before the first yield; m_level itself is stored only after two
        // frames.
        int mLvl = level.MasterLevel;
        bool thirdStar = level.ThirdStar;
        var config = level.Config.MLevels[mLvl];

        yield return null;

        m_content.gameObject.SetActive(true);

        yield return null;

        m_level = level;
        bool isFair = m_level.Config is FairLevelConfig;
        m_stars.SetActive(!isFair);
        if (m_fairLevelsChain != null)
            m_fairLevelsChain.gameObject.SetActive(isFair);

        m_goalDescription.SetActive(!level.Config.IsCritic);
        m_vipGoalDescription.SetActive(level.Config.IsCritic);

        // The icon loads asynchronously: the Cafe state uses the recipe's Guid bundle Icon, other
        // states the GameGuid bundle BubbleIcon, so the sprite may appear after the window shows.
        var recipe = ProfileWrapper.Inst.Recipes[level].Config;
        if (SingleBehaviour<GameManager>.Inst.State == GameState.Cafe)
            DataManager.GetBundleByGuidAsync<RecipeBundle>(recipe.Guid, bundle => m_dishImage.sprite = bundle.Icon);
        else
            DataManager.GetBundleByGuidAsync<RecipeGameBundle>(recipe.GameGuid, bundle => m_dishImage.sprite = bundle.BubbleIcon);

        // Starts the task block at zero scale so GoalWaveMove grows it from nothing.
        m_taskText.transform.parent.localScale = Vector3.zero;

        // Master levels 0 to 2 pick the star 1 to 3 rewards, and any other value leaves the texts
        // unchanged. Critic levels add CoinsForCrictic: star-2 coins of 50 plus 20 show "70".
        switch (mLvl)
        {
            case 0:
                keysRwd.text = BalanceWrapper.Inst.Settings.General.Board.Star1Reward.Keys.ToString();
                coinsRwd.text = (level.Config.IsCritic
                    ? level.Config.CoinsForCrictic + BalanceWrapper.Inst.Settings.General.Board.Star1Reward.Coins
                    : BalanceWrapper.Inst.Settings.General.Board.Star1Reward.Coins).ToString();
                break;
            case 1:
                keysRwd.text = BalanceWrapper.Inst.Settings.General.Board.Star2Reward.Keys.ToString();
                coinsRwd.text = (level.Config.IsCritic
                    ? level.Config.CoinsForCrictic + BalanceWrapper.Inst.Settings.General.Board.Star2Reward.Coins
                    : BalanceWrapper.Inst.Settings.General.Board.Star2Reward.Coins).ToString();
                break;
            case 2:
                keysRwd.text = BalanceWrapper.Inst.Settings.General.Board.Star3Reward.Keys.ToString();
                coinsRwd.text = (level.Config.IsCritic
                    ? level.Config.CoinsForCrictic + BalanceWrapper.Inst.Settings.General.Board.Star3Reward.Coins
                    : BalanceWrapper.Inst.Settings.General.Board.Star3Reward.Coins).ToString();
                break;
        }

        // Targets the next unearned star. With FirstStar earned but not SecondStar, the target is
        // Config.SecondStar; with none earned, it is Config.FirstStar.
        int starScore = 0;
        if (level.SecondStar)
            starScore = level.Config.ThirdStar;
        else if (level.FirstStar)
            starScore = level.Config.SecondStar;
        else
            starScore = level.Config.FirstStar;

        m_taskText.text = string.Empty + starScore;
        m_taskText.transform.parent.gameObject.SetActive(!level.Config.IsCritic);

        if (!isFair)
        {
            m_number.text = UILevelExtensions.GetLevelNumber(level.Config, null);
        }
        else
        {
            // Fair levels show the number over the recipe's level count, such as "3/5", and
            // initialise the fair chain.
            m_number.text = UILevelExtensions.GetLevelNumber(level.Config, null) + "/" + recipe.Levels.Count;
            m_fairLevelsChain.Init(m_level, false);
        }

        m_startFrom = startFrom;

        // Restores the default embedded friend's selection when the list already exists from an
        // earlier load.
        if (m_inited && config.Goals.Contains(ConditionType.Friend))
        {
            foreach (var friend in m_friendList)
            {
                if (friend.Id != m_defaultId)
                    friend.Unselect();
                else
                    friend.Select();
            }
        }

        StartCoroutine(InitAdditionalGoalsCoroutine());

        // Only non-fair levels fill friend best scores, listen for friend updates and show stars.
        // Fair levels instead re-enable movement here.
        if (!isFair)
        {
            if (m_friendBestScoreInfos == null)
                m_friendBestScoreInfos = new List<FriendBestScoreInfo>();

            if (m_friendBestScoreInfosP == null)
                m_friendBestScoreInfosP = new List<FriendBestScoreInfo>();

            FillFriendsBestResults();
            ClientManager.Inst.OnGetFriends += OnGetFriendsHandler;

            switch (mLvl)
            {
                // Earlier stars always show as complete and the current one as an unearned image.
                // Only the third star can itself be complete, shown when level.ThirdStar is true.
                case 0:
                    m_firstStar.SetActive(true);
                    img_first.SetActive(true);
                    complete_first.SetActive(false);
                    m_secondStar.SetActive(false);
                    img_second.SetActive(false);
                    complete_second.SetActive(false);
                    m_thirdStar.SetActive(false);
                    img_third.SetActive(false);
                    complete_third.SetActive(false);
                    break;
                case 1:
                    m_firstStar.SetActive(true);
                    img_first.SetActive(false);
                    complete_first.SetActive(true);
                    m_secondStar.SetActive(true);
                    img_second.SetActive(true);
                    complete_second.SetActive(false);
                    m_thirdStar.SetActive(false);
                    img_third.SetActive(false);
                    complete_third.SetActive(false);
                    break;
                case 2:
                    m_firstStar.SetActive(true);
                    img_first.SetActive(false);
                    complete_first.SetActive(true);
                    m_secondStar.SetActive(true);
                    img_second.SetActive(false);
                    complete_second.SetActive(true);
                    m_thirdStar.SetActive(true);
                    img_third.SetActive(!thirdStar);
                    complete_third.SetActive(thirdStar);
                    break;
            }
        }
        else
        {
            EnableMove = true;
        }

        ActionUtility.SafeInvoke(OnStartGameShow);
        m_invitePlus.gameObject.SetActive(true);

        // The tutorial arrow appears only while tutorials are on and the level numbered 2 is not
        // yet cleared.
        m_arrow.SetActive(MainManager.Inst.EnableTutorial
            && ProfileWrapper.Inst.Levels.All.Find(c => c.Config.Number == 2).Status != LevelStatus.Cleard);

        if (m_friendList == null)
            m_friendList = new List<FriendInfo>();

        m_friendsParent.enabled = true;
        // Friends load through the window that Interface returns for this level's config.
        SingleBehaviour<Interface>.Inst.GetStartGameWindow(level.Config).LoadFriends();

        // Done after starting the load; the two-frame wait in LoadFriendsCoroutine means this
        // hidden block is seen as inactive and the list is not built.
        if (level.Config.IsCritic)
            m_chooseFriendBlock.SetActive(false);
    }

	#region tutorials shit
	void ShowTutorialFriendChoice()
	{
		// Unsubscribes itself first so the tutorial shows only once per subscription, then
		// re-enables the play button.
		OnShowFinish -= ShowTutorialFriendChoice;
		TutorialPopup tut = PopupManager.Inst.ShowPopup< TutorialPopup > (BalanceWrapper.Inst.Settings.General.
			PopupSettings.FriendChoiceTutorial, null);
		tut.SetType (TutorialType.FriendChoice);
		m_playButton.enabled = true;
	}
	
	void ShowTutorialInviteFriends()
	{
		// Same one-shot pattern as the friend-choice tutorial, for the invite tutorial.
		OnShowFinish -= ShowTutorialInviteFriends;
		TutorialPopup tut = PopupManager.Inst.ShowPopup<TutorialPopup> (BalanceWrapper.Inst.Settings.General.
			PopupSettings.FriendInviteTutorial, null);
		tut.SetType (TutorialType.FriendInvite);
		m_playButton.enabled = true;
	}
	#endregion

    IEnumerator InitAdditionalGoalsCoroutine()
    {
        // Reads m_level at start, so InitCoroutine must have stored it first, which it does before
        // starting this coroutine.
        int mLvl = m_level.MasterLevel;
        var config = m_level.Config.MLevels[mLvl];

		yield return null;

        int goalItemIndex = 0;
        // Friend, Score, PerfectAvocados and Collectible goals are filtered out by GoalToShow. An
        // Collect goal expands into one item per collect goal that has a count above zero.
        foreach (ConditionType item in config.Goals)
        {
            if (!GoalToShow(item))
                continue;

            if (item == ConditionType.Collect)
            {
                foreach (var collectGoal in config.CollectGoals)
                {
                    // Collect goals with counts 5, 0 and 3 produce two items, at indexes 0 and 1.
                    if (collectGoal.count <= 0)
                        continue;

                    if (m_goals.Count <= goalItemIndex)
                    {
                        var go = Instantiate(m_startGoalItemPrefab.gameObject);
                        go.transform.SetParent(m_startGoalItemPrefab.transform.parent);
                        go.transform.localScale = m_startGoalItemPrefab.transform.localScale;
                        // Clones are placed at goalItemIndex + 2 among the prefab's siblings,
                        // keeping goal order after the first two children.
                        go.transform.SetSiblingIndex(goalItemIndex + 2);
                        go.name = m_startGoalItemPrefab.gameObject.name + goalItemIndex.ToString();

                        var goalItem = go.GetComponent<StartGoalItem>();

                        m_goals.Add(goalItem);
                    }

                    m_goals[goalItemIndex].gameObject.SetActive(true);
                    m_goals[goalItemIndex].Init(collectGoal, m_level.Config, true);
                    goalItemIndex++;
                }
                continue;
            }

            if (m_goals.Count <= goalItemIndex)
            {
                var go = Instantiate(m_startGoalItemPrefab.gameObject);
                go.transform.SetParent(m_startGoalItemPrefab.transform.parent);
                go.transform.localScale = m_startGoalItemPrefab.transform.localScale;
                go.transform.SetSiblingIndex(goalItemIndex + 2);
                go.name = m_startGoalItemPrefab.gameObject.name + goalItemIndex;

                var goalItem = go.GetComponent<StartGoalItem>();

                m_goals.Add(goalItem);
            }

            m_goals[goalItemIndex].gameObject.SetActive(true);
            m_goals[goalItemIndex].Init(item, m_level, true);
            goalItemIndex++;
        }

        // Leftover pooled items from a level with more goals are hidden, not destroyed.
        for (int i = goalItemIndex; i < m_goals.Count; i++)
            m_goals[i].gameObject.SetActive(false);
    }

    public Sprite GetCurrentFriend()
    {
        return m_selectedFriend;
    }

    private bool GoalToShow(ConditionType conditionType)
    {
        if (conditionType == ConditionType.Friend)
			return false;
		
        if (conditionType == ConditionType.Score)
            return false;

        if (conditionType == ConditionType.PerfectAvocados)
            return false;

        if (conditionType == ConditionType.Collectible)
            return false;

        return true;
    }

    /// <summary>
    /// New items are parented under the scroll content, and the template's scale is copied over
    /// after reparenting. The click subscription here is later deduplicated in
    /// LoadFriendsCoroutine.
    /// </summary>
    private void CreateFriend()
    {
        var go = Instantiate(m_friendObject);
        go.transform.SetParent(m_friendsParent.content);
        go.transform.localScale = m_friendObject.transform.localScale;

        var friend = go.GetComponent<FriendInfo>();
        friend.OnFriendClick += OnSelectFriendHandler;

        m_friendList.Add(friend);
    }

	private void FillFriendsBestResults()
	{
		// Stops any earlier fill so only the latest run writes the best-score entries.
		if (m_fillFriendsBestResults != null)
			StopCoroutine(m_fillFriendsBestResults);
		m_fillFriendsBestResults = StartCoroutine(FillFriendsBestResultsCoroutine());
	}

	/// <summary>
	/// Created empty in InitCoroutine when null, before FillFriendsBestResults runs.
	/// </summary>
	[SerializeField] List<FriendBestScoreInfo>          m_friendBestScoreInfos;
    [SerializeField] List<FriendBestScoreInfo>          m_friendBestScoreInfosP;

    /// <summary>
    /// Stores the avatar and config, then unselects every other item by config reference; the
    /// clicked item's own state is left to it.
    /// </summary>
    private void OnSelectFriendHandler(FriendConfig config, Sprite avatar)
    {
        m_selectedFriend = avatar;
        m_selectedFriendConfig = config;

        foreach (var fi in m_friendList)
        {
            if (fi.Config != config)
            {
                fi.Unselect();
            }
        }

        ActionUtility.SafeInvoke(OnFriendSelected);
    }
 
    /// <summary>
    /// Gives up silently if either friend block is missing; otherwise offsets them 115 units up and
    /// 250 down before animating.
    /// </summary>
    IEnumerator StartAnimation()
    {
        m_canShowButton = false;

        // проверяем на пустоту ссылки
        if (m_friendBlock == null)
            yield break;
        if (m_friendBlock_P == null)
            yield break;

        yield return null;


        // задаем начальные меремещения
        m_friendBlock.localPosition = Vector3.up * 115;
        m_friendBlock_P.localPosition = Vector3.down * 250;


        // ждем пока панелька покажется на экране
        yield return new WaitForSeconds(AppearTime);

        // ждем пока менюшки закончат двигаться и отображаться
        while (IsMoved || IsShowProcess)
        {
            yield return null;
        }

        // запускаем анимации кусков окна
        StartCoroutine(ShowGoal());
        StartCoroutine(ShowFriendBlock());
        StartCoroutine(ShowFriendPortBlock());
    }

    /// <summary>
    /// The task block pops first, then each goal item every 0.1 seconds, with no wait after the
    /// last. Inactive pooled items are animated too.
    /// </summary>
    IEnumerator ShowGoal()
    {
        m_canShowButton = true;
        StartCoroutine(GoalWaveMove(m_taskText.transform.parent));
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < m_goals.Count; i++)
        {
            yield return null;

            StartCoroutine(GoalWaveMove(m_goals[i].transform));

            if (i + 1 < m_goals.Count)
                yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Grows over 0.25 s on a quarter sine from 0 to 1.4 (about 0.99 at the midpoint), then snaps
    /// to 1.15. Next it dips over 0.15 s from 1 to 0.95 at the midpoint and back, ending at exactly
    /// 1.
    /// </summary>
    IEnumerator GoalWaveMove(Transform goal)
    {
        Vector3 size = Vector3.one;

        float timer = 0;
        float timeToMove = 0.25f;
        while (timer < timeToMove)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = Mathf.Clamp01(timer / timeToMove);

            goal.localScale = size * 1.4f * Mathf.Sin(perc * Mathf.PI * 0.5f);
        }
        yield return null;

        goal.localScale = size * 1.15f;

        timer = 0;
        timeToMove = 0.15f;
        while (timer < timeToMove)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = Mathf.Clamp01(timer / timeToMove);

            goal.localScale = size * (1 - 0.05f * Mathf.Sin(perc * Mathf.PI));
        }
        yield return null;
        goal.localScale = size;
    }

    IEnumerator ShowFriendBlock()
    {
        // The start is where StartAnimation's offset left the block. It sits at the content
        // position for one frame, then the loop's first step, where the curve is 0, puts it back
        // at startPos.
        Vector3 startPos = m_friendBlock.position;
        Vector3 endPos = m_friendBlock.parent.position;
        m_friendBlock.position = m_content.transform.position;
        // The target is the parent's position shifted right by 1.12 block widths and up 125 units.
        endPos.x += m_friendBlock.GetComponent<RectTransform>().rect.width * 1.12f;
        endPos.y += 125;

        float timer = 0;
        float timeToMove = 0.4f;
        while (timer < timeToMove)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = (timer / timeToMove);

            // A quarter-sine ease plus a 0.07 wobble: the wobble is -0.07 at a quarter of the time
            // and +0.07 at three quarters, overshooting the target before settling. Because perc
            // is not clamped, the last frame can pass 1, so the position is snapped at the end.
            m_friendBlock.position = startPos + (endPos - startPos) * (Mathf.Sin(perc * Mathf.PI / 2) + 0.07f * Mathf.Sin(Mathf.Clamp01(1 - perc) * 2 * Mathf.PI));
        }

        m_friendBlock.position = endPos;
    }

    /// <summary>
    /// Portrait counterpart of ShowFriendBlock, with the same timing and curve but ending exactly
    /// at the parent's position with no offset.
    /// </summary>
    IEnumerator ShowFriendPortBlock()
    {
        Vector3 startPos = m_friendBlock_P.position;
        Vector3 endPos = m_friendBlock_P.parent.position;
        m_friendBlock_P.position = m_content.transform.position;

        float timer = 0;
        float timeToMove = 0.4f;
        while (timer < timeToMove)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = (timer / timeToMove);

            m_friendBlock_P.position = startPos + (endPos - startPos) * (Mathf.Sin(perc * Mathf.PI / 2) + 0.07f * Mathf.Sin(Mathf.Clamp01(1 - perc) * 2 * Mathf.PI));
        }

        m_friendBlock_P.position = endPos;
    }

    public void PlayAnimetionOnceMore()
    {
        StartCoroutine(StartAnimation());
    }

    private bool                                    m_canShowButton;

    public GameObject friend_wnd;
    public GameObject friendB_wnd;

    /// <summary>
    /// Landscape shows friend_wnd and hides friendB_wnd; OnPortrait does the reverse.
    /// </summary>
    void OnLanscape()
    {
        friend_wnd.SetActive(true);
        friendB_wnd.SetActive(false);
    }
    void OnPortrait()
    {
        friend_wnd.SetActive(false);
        friendB_wnd.SetActive(true);
    }
}
