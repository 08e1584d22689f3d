/*
 * Drives a book panel that shows one recipe at a time with its level map. The player can page
 * through recipes in the order kept in the balance settings, and can drag the page content
 * sideways in portrait. The Show overloads reset the tabs, turn off the camera's DragTarget and
 * start a coroutine. One frame later that coroutine picks the recipe and calls DisplayRecipe,
 * which fills the book item, swaps the map page, finds the selected level, and sets the paging
 * buttons, tutorial arrow, leader avatar and likes. The show and hide callbacks wired in Start set
 * the enable and isDrag fields, which gate the drag handling in Update. Opening a recipe
 * description hides the book, and the book reopens when the description starts hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameData.Progress;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

public class RecipeBook : Interface.Part
{
    [SerializeField] private List<Sprite> m_openedBubbles;
    [SerializeField] private List<Sprite> m_closedBubbles;

    public List<Sprite> OpenedBubbles { get { return this.m_openedBubbles; } }

    public List<Sprite> ClosedBubbles { get { return this.m_closedBubbles; } }

    /// <summary>
    /// Pointer positions used by Update: content moves by destPos minus startPos, then destPos
    /// becomes the new start, so each frame adds only the movement since the last applied step.
    /// </summary>
    private Vector3 startPos;
    private Vector3 destPos;

    /// <summary>
    /// isDrag is set once a held button is seen and cleared on release or hide; enable is true only
    /// from ShowFinish until Hide or HideStart, and Update ignores drag input outside that window.
    /// </summary>
    private bool isDrag;
    private bool enable;

    protected override void Awake()
    {
        base.Awake();

        // Built in Awake because it needs the serialized content and title objects; Update asks it
        // to check orientation every frame and the tab code uses it to hide or show the paging
        // buttons.
        this.recipeOrientation = new RecipeBookOrientation(this, this.contentAll, this.m_title);
    }

    [FormerlySerializedAs("ContentAll")]
    [SerializeField]
    private GameObject contentAll;
    [FormerlySerializedAs("tab_0")]
    [SerializeField]
    private Toggle mainTab;
    [FormerlySerializedAs("tab_1")]
    [SerializeField]
    private Toggle deviceTab;

    [SerializeField]
    private GameObject m_arrow;
    [SerializeField]
    private RecipeBookItem m_bookItem;

    [SerializeField]
    private DragHandler m_dragHandler;

    [SerializeField]
    private Image m_heart;
    [SerializeField]
    private Text m_heartCount;
    [SerializeField]
    private Image m_heroImage;

    [SerializeField]
    private RectTransform m_level;

    [SerializeField]
    private List<LevelMapItem> m_levelItems;
    [SerializeField]
    private LevelMapItem m_levelMapItemPrefab;

    [SerializeField]
    private List<LevelMap> m_levelPages;
    /// <summary>
    /// Map page currently on screen; DisplayRecipe hides it only when a different page is chosen,
    /// and the paging methods hide and clear it themselves.
    /// </summary>
    private LevelMap map;

    [SerializeField]
    private Button m_nextPageButton;
    [SerializeField]
    private Button m_prevPageButton;

    private UserData.Progress.Recipe recipe;
    private RecipeBookOrientation recipeOrientation;

    [SerializeField]
    private GameObject m_title;

    [SerializeField]
    private List<LevelMapItem> m_vipLevelItems;
    [SerializeField]
    private LevelMapItem m_vipLevelMapItemPrefab;

    /// <summary>
    /// Spawned map item flagged as selected, used as the automatic drag target on show and on
    /// switching to portrait; it is only overwritten when DisplayRecipe finds a selected item.
    /// </summary>
    private LevelMapItem m_activeLevel;

    [UsedImplicitly]
    protected void Start()
    {
        // Clicking the book item hides the book and opens the description of its recipe.
        this.m_bookItem.OnNeedShowInfo += this.ShowRecipeDescription;

        if (this.m_dragHandler != null)
        {
            // Swipe gestures reuse the paging methods, so they obey the same interactable checks
            // as the buttons.
            this.m_dragHandler.OnLeftDrag += this.PrevPage;
            this.m_dragHandler.OnRightDrag += this.NextPage;
        }

        this.OnShowStart += this.DisableDragTarget;
        this.OnHideFinish += this.HideFinish;
        this.OnHideStart += this.HideStart;
        this.OnShowFinish += this.ShowFinish;
    }

    [UsedImplicitly]
    private void Update()
    {
        // Orientation is checked every frame, even while the book is hidden or not yet enabled.
        recipeOrientation.CheckOrientation();

        if (!this.enable)
            return;

        var canvas = this.transform.GetComponent<Canvas>();
        var collider = this.transform.FindChild("content/ContentAll").GetComponent<BoxCollider2D>();
        // The content collider follows canvas visibility, so it takes no input while the canvas is
        // off.
        collider.enabled = canvas.enabled;

        if (!canvas.enabled)
            return;

        // Manual dragging only runs in portrait and outside the Chuzzles game state.
        if (!this.recipeOrientation.Portrait)
            return;

        if (GameManager.Inst.State == GameState.Chuzzles)
            return;

        // A release ends the drag; a held button with no drag yet only records the start point, so
        // movement begins on the next frame.
        if (Input.GetMouseButtonUp(0))
        {
            this.MouseUp();
            return;
        }

        if (!this.isDrag)
        {
            if (Input.GetMouseButton(0))
                this.MouseDown();
            return;
        }

        this.destPos = Input.mousePosition;
        var diff = this.destPos - this.startPos;

        // Moves of 0.01 or less are skipped without updating startPos, so slow motion accumulates
        // until it passes the threshold.
        if (diff.magnitude <= 0.01f)
        {
            return;
        }

        var delta = diff;

        var x = this.contentAll.GetComponent<RectTransform>().anchoredPosition.x + delta.x;
        // Example: anchored x 380 plus a delta of 50 gives 430, clamped to 400; the y position is
        // kept.
        var posX = Mathf.Clamp(x, -400.0f, 400.0f);

        this.contentAll.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(posX, this.contentAll.GetComponent<RectTransform>().anchoredPosition.y);

        this.startPos = this.destPos;
    }

    public override void Show()
    {
        Debug.Log("Show Method");

        // Default show: take the recipe of the current level, open no description, and do no
        // automatic drag.
        this.Show(true, false, false);
    }

    [UsedImplicitly]
    public override void Hide()
    {
        // enable is cleared even if a hide is already running, so dragging stops at once; pending
        // show coroutines are stopped before the base hide.
        this.enable = false;

        if (this.IsHideProcess)
            return;

        this.StopAllCoroutines();
        base.Hide();
    }

    private void HideStart()
    {
        this.enable = false;
        this.isDrag = false;
    }

    private void HideFinish()
    {
        // Gives camera dragging back, recentres the content and leaves the main tab selected for
        // the next show.
        UnityEngine.Object.FindObjectOfType<Camera>().GetComponent<DragTarget>().enabled = true;
        this.contentAll.transform.position = Vector3.zero;
        this.mainTab.isOn = true;
        this.deviceTab.isOn = false;
    }

    private void DisableDragTarget()
    {
        // Turns off the DragTarget on the first camera found; HideFinish turns it back on.
        UnityEngine.Object.FindObjectOfType<Camera>().GetComponent<DragTarget>().enabled = false;
    }

    private void ShowFinish()
    {
        // Content starts centred, AutomaticDrag then moves it toward the selected level if there
        // is one, and only after that does Update accept drags.
        contentAll.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        if (this.m_activeLevel != null)
        {
            GameManager.Inst.AutomaticDrag.ActivateDrag(this.contentAll.transform,
                this.m_activeLevel.GetComponent<Transform>());
        }
        this.isDrag = false;
        this.enable = true;
    }

    private void MouseDown()
    {
        this.isDrag = true;
        this.startPos = Input.mousePosition;
    }

    private void MouseUp()
    {
        this.isDrag = false;
        startPos = Input.mousePosition;
    }

    private void ShowDeviceTab()
    {
        Debug.Log("ShowDeviceTab");
        m_arrow.SetActive(false);
        recipeOrientation.HidePrevNextButtons();
        // Takes the second-to-last entry of RecipeOder, so with 10 entries it shows index 8; the
        // list needs at least two entries.
        var recipes = BalanceWrapper.Inst.Settings.RecipeOder.Count;
        recipe = ProfileWrapper.Inst.Recipes[BalanceWrapper.Inst.Settings.RecipeOder[recipes - 2]];
            
        Debug.Log("Start ShowCoroutine");

        // False for the first argument keeps the recipe chosen above instead of the current
        // level's recipe.
        this.StartCoroutine(this.ShowCoroutine(false, false, true));
    }

    private void ShowMainTab()
    {
        this.recipeOrientation.ShowPrevNextButtons();
        Debug.Log("Start ShowCoroutine");
        // True makes the coroutine switch back to the current level's recipe.
        this.StartCoroutine(this.ShowCoroutine(true, false, true));
    }

    private void DisplayRecipe()
    {
        m_arrow.SetActive(false);
        this.m_bookItem.ShowRecipe(this.recipe);

        var mapName = DataManager.GetNameByGuid(this.recipe.Config.LevelGuid);
        // The map page is matched by GameObject name against the name looked up for the recipe's
        // level GUID; FirstOrDefault gives null when no page matches.
        var selectedMap = this.m_levelPages.FirstOrDefault(a => a.name == mapName);

        // The same page is reinitialized in place instead of being hidden.
        if (this.map != null && this.map != selectedMap)
        {
            this.map.gameObject.SetActive(false);
        }

        this.map = selectedMap;
        this.map.Initialize(this.recipe, this.m_levelItems, this.m_vipLevelItems);

        // The first spawned item marked selected becomes the automatic drag target.
        foreach (var spawnedItem in this.map.SpawnedItem)
        {
            if (!spawnedItem.IsSelected)
                continue;

            this.m_activeLevel = spawnedItem;
            break;
        }

        // Prev is off on the first recipe, and next is off on both the pre-last and the last
        // recipe, so forward paging stops one recipe early.
        this.m_prevPageButton.interactable = this.recipe != ProfileWrapper.Inst.Recipes.First;
        this.m_nextPageButton.interactable = this.recipe != ProfileWrapper.Inst.Recipes.PreLast &&
                                             this.recipe != ProfileWrapper.Inst.Recipes.Last;
        TutorialCheckArrow();
        SetHero();
        
        // Fair recipes leave the heart untouched. Other recipes show a faded heart when not liked
        // and add the player's own like to LikesCount: 12 likes plus a like shows 13.
        if (this.recipe.Config is FairRecipeConfig)
            return;

        this.m_heart.color = new Color(1, 1, 1, this.recipe.Liked ? 1.0f : 0.5f);
        this.m_heartCount.text = (this.recipe.LikesCount + (this.recipe.Liked ? 1 : 0)).ToString();
    }

    private void TutorialCheckArrow()
    {
        // The arrow shows only while the FirstLevel tutorial flag is set, the shown recipe is the
        // current one, and the first level of the second recipe in RecipeOder is cleared.
        if (ProfileWrapper.Inst.Tutorial[TutorialType.FirstLevel] &&
            recipe == ProfileWrapper.Inst.Recipes.Current)
        {
            var recipeId = BalanceWrapper.Inst.Settings.RecipeOder[1];
            var recipeConfig = ProfileWrapper.Inst.Recipes[recipeId].Config;
            var levelId = recipeConfig.Levels[0];
            var currentLevel = ProfileWrapper.Inst.Levels[levelId];
            if (currentLevel.Status == LevelStatus.Cleard)
            {
                m_arrow.SetActive(true);
            }
        }
    }

    public void OnPortrait()
    {
        // Ignored while the book is not shown; otherwise it re-runs the automatic drag to the
        // selected level after the layout changes.
        if (!this.IsShown)
            return;

        if (this.m_activeLevel != null)
        {
            GameManager.Inst.AutomaticDrag.ActivateDrag(this.contentAll.transform,
                this.m_activeLevel.GetComponent<Transform>());
        }
    }

    /// <summary>
    /// Finds who, among the player and non-embedded friends, holds the top score on the most levels
    /// of this recipe and shows that person's avatar; the image is hidden when not logged in or
    /// nobody has a positive top score.
    /// </summary>
    private void SetHero()
    {
        if (!MainManager.Inst.SocialManager.Network.IsLoggedIn)
        {
            this.m_heroImage.gameObject.SetActive(false);
            return;
        }
        var friends = ProfileWrapper.Inst.Friends.All;
        var leadersCount = new Dictionary<int, int>();
        var profileDict = new Dictionary<int, ProfilePreview>();

        // Key for the player's own profile in both dictionaries.
        const int profileId = -10;
        profileDict.Add(profileId, new ProfilePreview(ProfileWrapper.Inst));
        leadersCount.Add(profileId, 0);

        foreach (var friend in friends)
        {
            if (friend.Embedded)
                continue;
            
            // Dictionary.Add throws if two friends share a DbId.
            profileDict.Add(friend.DbId, friend.Profile);
            leadersCount.Add(friend.DbId, 0);
        }

        //Calc Leaders
        foreach (var levelId in this.recipe.Config.Levels)
        {
            // The first profile seeds the best and later ones win only with a strictly higher
            // score, so ties go to the profile enumerated first; a level counts only if its top
            // score is above zero.
            var bestId = -1;
            var bestScore = -1;

            foreach (var dbId in profileDict.Keys)
            {
                var score = profileDict[dbId].GetScore(levelId);
                if (bestId == -1 || score > bestScore)
                {
                    bestId = dbId;
                    bestScore = score;
                }
            }
            if (bestId != -1 && bestScore > 0)
            {
                leadersCount[bestId]++;
            }
        }

        // OrderBy is stable, so taking Last among equal counts picks the one enumerated later:
        // player 2, A 3, B 3 picks B when B comes after A.
        var bestResult = leadersCount.OrderBy(a => a.Value).Last();
        if (bestResult.Value > 0)
        {
            if (bestResult.Key != profileId)
            {
                // Maps the DbId back to the friend's NetworkId and then to the social network
                // friend; First throws if no entry matches.
                var currentFriend =
                    MainManager.Inst.SocialManager.Network.Friends.First(
                        a => a.Id == friends.First(b => b.DbId == bestResult.Key).NetworkId);

                // The avatar arrives through a callback, so the image is only activated once the
                // texture is delivered; the sprite covers the whole texture with a centred pivot.
                currentFriend.AvatarRequest(
                    (tex) =>
                    {
                        this.m_heroImage.sprite = Sprite.Create(tex,
                            new Rect(0, 0, tex.width, tex.height),
                            new Vector2(.5f, .5f));
                        this.m_heroImage.gameObject.SetActive(true);
                    });
            }
            else
            {
                if (MainManager.Inst.SocialManager.Network.IsLoggedIn)
                    MainManager.Inst.SocialManager.Network.Me.AvatarRequest(
                        (tex) =>
                        {
                            this.m_heroImage.sprite = Sprite.Create(tex,
                                new Rect(0, 0, tex.width, tex.height),
                                new Vector2(.5f, .5f));
                            this.m_heroImage.gameObject.SetActive(true);
                        });

            }
        }
        else
        {
            this.m_heroImage.gameObject.SetActive(false);
        }
    }

    public void Show(Level level)
    {
        // The device tab is only offered when a GameObject named coffee_mashine(Clone) exists in
        // the scene.
        var machine = GameObject.Find("coffee_mashine(Clone)") != null;

        this.deviceTab.gameObject.SetActive(machine);

        this.mainTab.isOn = true;
        this.deviceTab.isOn = false;

        this.DisableDragTarget();

        // base.Show runs before the coroutine, which waits one frame before filling the page.
        base.Show();

        Debug.Log("Start ShowCoroutine");
        this.StartCoroutine(this.ShowCoroutine(level));
    }

    public void Show(bool takeRecipeForCurrentLevel, bool openRecipeDescription, bool autoDrag = false)
    {
        var machine = GameObject.Find("coffee_mashine(Clone)") != null;

        this.deviceTab.gameObject.SetActive(machine);

        this.mainTab.isOn = true;
        this.deviceTab.isOn = false;

        this.DisableDragTarget();

        base.Show();

        Debug.Log("Start ShowCoroutine");
        this.StartCoroutine(this.ShowCoroutine(takeRecipeForCurrentLevel, openRecipeDescription, autoDrag));
    }

    /// <summary>
    /// Reopens straight on the device tab. Unlike the other Show overloads, it activates that tab
    /// whatever the scene holds and starts no coroutine.
    /// </summary>
    public void ShowFromHidden()
    {
        m_content.gameObject.SetActive(true);
        this.deviceTab.gameObject.SetActive(true);

        this.DisableDragTarget();

        base.Show();

        this.deviceTab.isOn = true;
        this.mainTab.isOn = false;
    }

    IEnumerator ShowCoroutine(bool takeRecipeForCurrentLevel, bool openRecipeDescription, bool autoDrag = false)
    {
        // One frame after base.Show, the content is activated and the page is filled.
        yield return null;
        m_content.gameObject.SetActive(true);

        if (takeRecipeForCurrentLevel)
        {

            var level = ProfileWrapper.Inst.Levels.Current;
            // A missing current level, or one past the main book, falls back to the book's last.
            if (level == null || level.Config.Number > Levels.CountLevelsInMainBook)
            {
                // All is indexed from zero, so a main book of 60 levels falls back to All[59].
                level = ProfileWrapper.Inst.Levels.All[Levels.CountLevelsInMainBook - 1];
            }
            recipe = ProfileWrapper.Inst.Recipes[level];
        }

        Debug.Log("Recipe Show Coroutine");

        this.DisplayRecipe();

        // Opening the description hides the book again right after it was filled.
        if (openRecipeDescription)
            this.ShowRecipeDescription(this.recipe);

        if (autoDrag && this.m_activeLevel != null)
        {
            GameManager.Inst.AutomaticDrag.ActivateDrag(this.contentAll.transform,
                this.m_activeLevel.GetComponent<Transform>());
        }
    }

    IEnumerator ShowCoroutine(Level level)
    {
        yield return null;
        m_content.gameObject.SetActive(true);

        // The level's recipe is always used here, with no description or automatic drag.
        this.recipe = ProfileWrapper.Inst.Recipes[level];

        Debug.Log("Recipe Show Coroutine");

        this.DisplayRecipe();
    }

    [UsedImplicitly]
    public void GotoCurrentRecipe()
    {
        // With no current level, the pre-last recipe is redrawn in place without re-showing the
        // panel.
        if (ProfileWrapper.Inst.Levels.Current == null)
        {
            recipe = ProfileWrapper.Inst.Recipes.PreLast;
            DisplayRecipe();
            return;
        }
        Debug.Log("Show Current Recipe");
        Show(ProfileWrapper.Inst.Levels.Current);
    }

    [UsedImplicitly]
    public void PrevPage()
    {
        if (!this.m_prevPageButton.interactable)
            return;

        // Steps one entry back in RecipeOder from the shown recipe's ConfigId, e.g. from index 4
        // to index 3.
        var prev = BalanceWrapper.Inst.Settings.RecipeOder.IndexOf(this.recipe.ConfigId);
        this.recipe = ProfileWrapper.Inst.Recipes[BalanceWrapper.Inst.Settings.RecipeOder[prev - 1]];

        // The old page is hidden here and map is cleared, so DisplayRecipe skips its own hide
        // step.
        this.map.gameObject.SetActive(false);
        this.map = null;

        this.DisplayRecipe();
    }

    [UsedImplicitly]
    public void NextPage()
    {
        if (!this.m_nextPageButton.interactable)
            return;

        // Same as PrevPage but one entry forward, e.g. index 4 goes to index 5.
        var next = BalanceWrapper.Inst.Settings.RecipeOder.IndexOf(this.recipe.ConfigId);
        this.recipe = ProfileWrapper.Inst.Recipes[BalanceWrapper.Inst.Settings.RecipeOder[next + 1]];

        this.map.gameObject.SetActive(false);
        this.map = null;

        this.DisplayRecipe();
    }

    [UsedImplicitly]
    public void OnTabStateChanged(Toggle toogle)
    {
        var questionImg = toogle.GetComponent<RectTransform>();
        // A selected toggle is moved down 30 units and an unselected one back to 0.
        questionImg.anchoredPosition = new Vector3(questionImg.anchoredPosition.x, toogle.isOn ? -30 : 0);

        // When one tab turns off and the other on, only the one turned on switches the content.
        if (!toogle.isOn)
            return;
        if (toogle == this.mainTab)
            this.ShowMainTab();

        else if (toogle == this.deviceTab)
            this.ShowDeviceTab();
    }

    public void ShowCurrentRecipeDescription()
    {
        this.ShowRecipeDescription(this.recipe);
        TutorialCheckArrow();
    }

    public void ShowRecipeDescription(Recipe recipe)
    {
        // Hides the book first. On normal devices the description is shown in this interface once
        // the hide ends; on low devices a separate scene is started instead.
        this.Hide();
        this.recipe = recipe;
        if (!MainManager.Inst.LowDevice)
        {
            // The handler removes itself when it runs, so repeated opens do not stack
            // subscriptions.
            Interface.Inst.RecipeDescription.OnHideStart += RecipeDescriptionOnHideFinish;
            this.recipe = recipe;
            this.StartCoroutine(this.ShowRecipeDescriptionCoroutine());
            m_needShadow = false;

        }
        else
        {
            GameManager.Inst.StartRecipeDescriptionScene(this.recipe);
        }
    }


    IEnumerator ShowRecipeDescriptionCoroutine()
    {
        yield return null;
        // Waits each frame until the book's hide finishes, then stores the recipe's ConfigId under
        // rbook_recipe in PlayerPrefs and shows the description.
        while (IsHideProcess)
        {
            yield return null;
        }
        m_needShadow = true;
        PlayerPrefs.SetInt("rbook_recipe", recipe.ConfigId);
        Interface.Inst.RecipeDescription.ShowAllStaff(recipe, false);
        TutorialCheckArrow();
    }

    void RecipeDescriptionOnHideFinish()
    {
        Interface.Inst.RecipeDescription.OnHideStart -= RecipeDescriptionOnHideFinish;
        // False for the first argument keeps the recipe that was described instead of jumping to
        // the current level's recipe.
        this.Show(false, false);
    }
}
