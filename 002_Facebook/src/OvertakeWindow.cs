/*
 * Shows a share popup after the player passes friends, in one of four layouts: a friend's level
 * score, a level count, leadership of a level, or a recipe boss. Each InitAs method stores the
 * InitPackage and the OvertakeType, activates one panel and fills its FriendBestScoreInfo widgets.
 * ShareClick later reads those stored fields to post a story or a message through the social
 * manager. For the leader and score types it also sends an Overtake item to the passed friend, and
 * it then hides the window. Show hides the current level's result screen before showing itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using UI.Extensions;
using UserData;
using GameData.Progress;
using System.Collections.Generic;
using UserData.Progress;
using System.Linq;
using UserData.Settings;

public class OvertakeWindow : Interface.Part
{
    [SerializeField]
    private GameObject m_asLevelScore;
    [SerializeField]
    private GameObject m_asLevelLeader;
    [SerializeField]
    private GameObject m_asLevelCount;
    [SerializeField]
    private GameObject m_asRecipeBoss;

    [SerializeField]
    private FriendBestScoreInfo m_asLevelScoreMe;
    [SerializeField]
    private FriendBestScoreInfo m_asLevelScoreFriend;
    [SerializeField]
    private Text m_asLevelScoreLevel;

    [SerializeField]
    private FriendBestScoreInfo m_asLevelCountMe;
    [SerializeField]
    private FriendBestScoreInfo m_asLevelCountFriend;

    [SerializeField]
    private FriendBestScoreInfo m_asLevelLeaderMe;
    [SerializeField]
    private FriendBestScoreInfo m_asLevelLeaderFriend;
    [SerializeField]
    private FriendBestScoreInfo m_asLevelLeaderFriend2;
    [SerializeField]
    private Text m_asLevelLeaderLevel;

    [SerializeField]
    private FriendBestScoreInfo m_asRecipeBossMe;
    [SerializeField]
    private RecipeBookItem m_asRecipeBossRecipeItem;

    [SerializeField]
    private Text m_title;

    /// <summary>
    /// Set by the last InitAs call; ShareClick switches on it.
    /// </summary>
    private OvertakeType m_overtakeType;

    /// <summary>
    /// Set only by InitAsLevelScore and InitAsLevelLeader. The LevelLeader and LevelScore branches
    /// of ShareClick read it, so one of those Init calls must have run first.
    /// </summary>
    private Level m_level;
    private InitPackage m_package;

    /// <summary>
    /// Needs package.Me, package.Friend with a Config, and package.Level to be set. The player's
    /// widget is built from the network's own user, and the friend's widget from the friend's
    /// config and Guid.
    /// </summary>
    public void InitAsLevelScore(InitPackage package)
    {
        m_package = package;
        m_level = package.Level;
        m_overtakeType = OvertakeType.LevelScore;

        m_asLevelCount.SetActive(false);
        m_asLevelLeader.SetActive(false);
        m_asLevelScore.SetActive(true);
        m_asRecipeBoss.SetActive(false);

        m_title.text = "level_score";

        m_asLevelScoreMe.Init(package.Me.Name, MainManager.Inst.SocialManager.Network.Me, package.Me.Score, package.Me.Place, false);
        m_asLevelScoreFriend.Init(package.Friend.Config, package.Friend.Guid, package.Friend.Score, package.Friend.Place, false);

        m_asLevelScoreLevel.text = package.Level.Config.GetLevelNumber();
    }

    /// <summary>
    /// Reads only Me and Friend and leaves m_level as it was. ShareClick does nothing for this type
    /// except hide.
    /// </summary>
    public void InitAsLevelCount(InitPackage package)
    {
        m_package = package;
        m_overtakeType = OvertakeType.LevelCount;

        m_asLevelCount.SetActive(true);
        m_asLevelLeader.SetActive(false);
        m_asLevelScore.SetActive(false);
        m_asRecipeBoss.SetActive(false);

        m_title.text = "level_count";

        m_asLevelCountMe.Init(package.Me.Name, MainManager.Inst.SocialManager.Network.Me, package.Me.Score, package.Me.Place, false);
        m_asLevelCountFriend.Init(package.Friend.Config, package.Friend.Guid, package.Friend.Score, package.Friend.Place, false);
    }

    /// <summary>
    /// Shows three entries, the player and two friends, so package.Friend1 must be set as well.
    /// These widgets get true as the last Init argument, where the score and count layouts pass
    /// false.
    /// </summary>
    public void InitAsLevelLeader(InitPackage package)
    {
        m_package = package;
        m_level = package.Level;
        m_overtakeType = OvertakeType.LevelLeader;

        m_asLevelCount.SetActive(false);
        m_asLevelLeader.SetActive(true);
        m_asLevelScore.SetActive(false);
        m_asRecipeBoss.SetActive(false);

        m_title.text = "level_leader";

        m_asLevelLeaderMe.Init(package.Me.Name, MainManager.Inst.SocialManager.Network.Me, package.Me.Score, package.Me.Place, true);
        m_asLevelLeaderFriend.Init(package.Friend.Config, package.Friend.Guid, package.Friend.Score, package.Friend.Place, true);
        m_asLevelLeaderFriend2.Init(package.Friend1.Config, package.Friend1.Guid, package.Friend1.Score, package.Friend1.Place, true);

        m_asLevelLeaderLevel.text = package.Level.Config.GetLevelNumber();
    }

    /// <summary>
    /// Finds the player's recipe whose ConfigId matches package.Recipe.Id. LINQ First throws
    /// InvalidOperationException if none matches.
    /// </summary>
    public void InitAsRecipeBoss(InitPackage package)
    {
        m_package = package;
        m_overtakeType = OvertakeType.RecipeBoss;

        m_asLevelCount.SetActive(false);
        m_asLevelLeader.SetActive(false);
        m_asLevelScore.SetActive(false);
        m_asRecipeBoss.SetActive(true);

        m_title.text = "recipe_boss";

        m_asRecipeBossMe.Init(package.Me.Name, MainManager.Inst.SocialManager.Network.Me, package.Me.Score, package.Me.Place, false);

        Recipe recipe = ProfileWrapper.Inst.Recipes.All.First(a => a.ConfigId == package.Recipe.Id);

        m_asRecipeBossRecipeItem.ShowRecipe(recipe, false, true, "\"", false, true);
    }

    public override void Show()
    {
        Interface.Inst.GetResultScreen(GameManager.Inst.Board.Data.Level.Config).Hide();
        base.Show();
    }

    /// <summary>
    /// Posts about the stored overtake, then hides the window whichever case ran. Networks that
    /// support stories get a story object with a title, description and image, and the others get a
    /// plain message with an image. LevelCount posts nothing.
    /// </summary>
    public void ShareClick()
    {
        switch (m_overtakeType)
        {
            case OvertakeType.LevelCount:
                break;
            case OvertakeType.LevelLeader:

                // The image comes from per-platform balance settings, keyed by the current
                // network's platform type.
                string img = BalanceWrapper.Inst.Settings.Platforms[MainManager.Inst.SocialManager.Network.PlatformType].LevelLeaderImage;

                string descr = string.Format(LocalizationManager.Instance.GetString("fb_overtake_level_leader_descr"), m_level.Config.Number);

                // В ВК нет поста в стену
                if (MainManager.Inst.SocialManager.Network.Can(SocialNetwork.SocialPossibility.PostStory))
                {
                    MainManager.Inst.SocialManager.PostStoryAndObject("set",
                                                               "record",
                                                               new Dictionary<string, string>
                                                               {
                                                                   { "title", string.Format(LocalizationManager.Instance.GetString("fb_overtake_level_leader_title"), m_package.Me.Name) },
                                                                   { "description", descr },
                                                                   { "image", img },
                                                               },
                                                               true);
                }
                else
                {
                    MainManager.Inst.SocialManager.PostMessage(descr, img, "overtake_level_leader");
                }
                // The item data is the level number in brackets, e.g. level 12 gives "[12]", sent
                // only to package.Friend's id.
                MainManager.Inst.SocialManager.SendItem(SocialItemType.Overtake, "Overtake", "[" + m_level.Config.Number + "]", new string[] { m_package.Friend.Id });
                break;
            case OvertakeType.RecipeBoss:

                // Reuses img from the LevelLeader section, because all switch sections share one
                // scope.
                img = BalanceWrapper.Inst.Settings.Platforms[MainManager.Inst.SocialManager.Network.PlatformType].RecipeBossImage;

                // В ВК нет поста в стену
                if (MainManager.Inst.SocialManager.Network.Can(SocialNetwork.SocialPossibility.PostStory))
                {
                    MainManager.Inst.SocialManager.PostStoryAndObject("set",
                                                               "record",
                                                               new Dictionary<string, string>
                                                               {
                                                                   { "title", string.Format(LocalizationManager.Instance.GetString("fb_overtake_recipe_boss_title"), m_package.Me.Name) },
                                                                   { "description", string.Format(LocalizationManager.Instance.GetString("fb_overtake_recipe_boss_descr"), LocalizationManager.Instance.GetString(m_package.Recipe.Name)) },
                                                                   { "image", img },
                                                               },
                                                               true);
                }
                else
                {
                    // The message fallback formats the title with the network user's full name,
                    // whereas the story path uses package.Me.Name.
                    string title = string.Format(LocalizationManager.Instance.GetString("fb_overtake_recipe_boss_title"), MainManager.Inst.SocialManager.Network.Me.FullName);
                    MainManager.Inst.SocialManager.PostMessage(title, img, "recipe_boss");
                }
                break;
            case OvertakeType.LevelScore:
                // Finds the passed friend among the network friends by the config's NetworkId.
                // First throws if that friend is not in the list.
                User friend = MainManager.Inst.SocialManager.Network.Friends.First(a => a.Id == m_package.Friend.Config.NetworkId);

                if (MainManager.Inst.SocialManager.Network.Can(SocialNetwork.SocialPossibility.PostStory))
                {
                    // The story uses the friend's Guid as its image and package.Level for the
                    // level number.
                    MainManager.Inst.SocialManager.PostStoryAndObject("overtake",
                                                               "friend",
                                                               new Dictionary<string, string>
                                                               {
                                                                   { "title", friend.FullName },
                                                                   { "description", string.Format(LocalizationManager.Instance.GetString("fb_overtake_level_score"), m_package.Level.Config.Number) },
                                                                   { "image", m_package.Friend.Guid },
                                                               },
                                                               true);
                }
                else
                {
                    string title = string.Format(LocalizationManager.Instance.GetString("fb_overtake_level_score"), m_level.Config.Number);
                    // The message fallback uses the friend's avatar URL as its image and m_level
                    // for the level number.
                    MainManager.Inst.SocialManager.PostMessage(title, friend.AvatarUrl, "overtake_level_score");
                }

                MainManager.Inst.SocialManager.SendItem(SocialItemType.Overtake, "Overtake", "[" + m_level.Config.Number + "]", new string[] { m_package.Friend.Id });
                break;
        }
        Hide();
    }

    /// <summary>
    /// Each value matches one InitAs method and one ShareClick case.
    /// </summary>
    public enum OvertakeType
    {
        LevelScore,
        LevelCount,
        LevelLeader,
        RecipeBoss
    }

    /// <summary>
    /// Carries the data a layout needs. Every constructor argument defaults to null, so the caller
    /// must supply whatever its InitAs method reads: Friend1 only for LevelLeader, Recipe only for
    /// RecipeBoss, Level for the score and leader layouts.
    /// </summary>
    public class InitPackage
    {
        public InitPackage(Level level = null, RecipeConfig recipe = null, UserInfo me = null, UserInfo friend = null, UserInfo friend1 = null)
        {
            Level = level;
            Recipe = recipe;
            Me = me;
            Friend = friend;
            Friend1 = friend1;
        }

        public Level Level { get; set; }
        public RecipeConfig Recipe { get; set; }
        public UserInfo Me { get; set; }
        public UserInfo Friend { get; set; }
        public UserInfo Friend1 { get; set; }
    }

    /// <summary>
    /// One ranked entry. Id is the recipient of sent items; Guid goes to the widgets and serves as
    /// the LevelScore story image. Config feeds the friend widget and the friend lookup, and Score
    /// and Place are displayed.
    /// </summary>
    public class UserInfo
    {
        public UserInfo(string id, string name, string guid, int score, int place, FriendConfig config = null)
        {
            Id = id;
            Name = name;
            Guid = guid;
            Score = score;
            Place = place;

            Config = config;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Guid { get; set; }
        public int Score { get; set; }
        public int Place { get; set; }

        public FriendConfig Config { get; set; }
    }
}
