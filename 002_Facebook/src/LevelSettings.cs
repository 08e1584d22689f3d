/*
 * Builds the puzzle engine's settings for one level. Init fills every field from the level's
 * current master level, the recipe's jewel list, the balance and a profile. After that the object
 * hands those values back through its four settings interfaces, and each interface property
 * returns this same instance. Init has to run first: before it, the lists and grids are null and
 * the score getters throw. After Init, TurnsLimit changes through AddTurns and HelpType through
 * its public setter.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Collections;
using GameData.Progress;
using Puzzle;
using Puzzle.Cells;
using Puzzle.Conditions;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// The engine's settings of one level (Puzzle.IGameBridge with its jewels, goals, random box and
/// score settings), built by Init from the level's master level, the recipe, the balance and the
/// player's profile.
/// </summary>
public class LevelSettings : IGameBridge, IJewelsSettings, IGoalsSettings, IRandomBoxSettings, IScoreSettings
{
    /// <summary>
    /// The recipe's jewel config ids, copied from the recipe. Goals built in Init turn the master
    /// level's jewel indexes into ids through recipe.Jewels.
    /// </summary>
    private List<int> m_jewels;
    private List<Index2D> m_emptyCells;
    private List<Index2D> m_jellyCells;
    private List<Index2D> m_iceCells;
    private List<Index2D> m_boxCells;
    private List<Index2D> m_downJewelCells;
    private List<Index2D> m_chocoCells;
    private Grid<int> m_layerCountMap;
    private Grid<int> m_jewelMap;
    private Grid<int> m_boosterMap;
    private List<UnderJellyObjectInfo> m_underJellyObjects;
    private Dictionary<int, int> m_startBoosters;
    private int m_boomBoosterRadius;

    private int m_scoreGoal;
    private List<ConditionType> m_goals;
    private VipCollectGoal m_vipWinCollectGoals;
    private VipCollectGoal m_vipFailCollectGoal;
    private List<CollectGoal> m_collectGoals;
    private DownJewelGoal m_downJewelGoal;

    /// <summary>
    /// -1 when the level has no random-box chance; otherwise the id of the box config picked in
    /// Init.
    /// </summary>
    private int m_randomBoxId;
    private int m_randomBoxLayerCount;

    private ScoreSettings m_score;

    /// <summary>
    /// Reads everything the engine asks for. The master level's cell arrays keep their top line
    /// first, so line j of the engine (which grows upward) is stored at Lines - 1 - j. A null
    /// profile means the player's own.
    /// </summary>
    public void Init(Level level, RecipeConfig recipe, Profile profile)
    {
        if (profile == null)
        {
            profile = ProfileWrapper.Inst;
        }

        Balance balance = BalanceWrapper.Inst;
        int masterLevel = level.MasterLevel;
        // masterLevel is an index into three tables: MLevels, the three star scores and MScore.
        // For example, master level 1 takes SecondStar as the score goal and MScore[1] as the
        // score settings. A value above 2 throws at the star array.
        MasterLevel config = level.Config.MLevels[masterLevel];
        int columns = config.Columns;
        int lines = config.Lines;

        m_jewels = recipe.Jewels.ToList();
        m_emptyCells = config.OfType(CellType.Empty).ToList();
        m_jellyCells = config.OfType(CellType.Jelly).ToList();
        m_iceCells = config.OfType(CellType.Ice).ToList();
        m_boxCells = config.OfType(CellType.Box).ToList();
        m_downJewelCells = config.OfType(CellType.DownJewel).ToList();
        m_chocoCells = config.OfType(CellType.Chocolade).ToList();

        m_layerCountMap = new Grid<int>(columns, lines);
        m_jewelMap = new Grid<int>(columns, lines);
        m_boosterMap = new Grid<int>(columns, lines);
        foreach (Index2D index in m_layerCountMap.Indices())
        {
            int j = lines - 1 - index.J;
            m_layerCountMap[index] = config.GetLayerCount(index.I, j);
            m_jewelMap[index] = config.GetJewelMap(index.I, j);
            m_boosterMap[index] = config.GetBoosterMap(index.I, j);
        }

        m_goals = config.Goals.ToList();
        // The under-jelly places are computed only for a master level that has that goal;
        // otherwise UnderJellyObjects stays null.
        m_underJellyObjects = m_goals.Contains(ConditionType.UnderJellyCondition) ? FastUnderJellyHelper.FindPlaces(level.Config, masterLevel) : null;
        // A copy, so later changes to the profile's start boosters don't change this level's
        // settings.
        m_startBoosters = new Dictionary<int, int>(profile.StartBoosters);
        m_boomBoosterRadius = balance.Settings.General.Board.BoomBoosterRadius;

        // The score goal of a master level is the star the player has not reached yet.
        m_scoreGoal = new[] { level.Config.FirstStar, level.Config.SecondStar, level.Config.ThirdStar }[masterLevel];
        // Each collect goal stores an index into the recipe's jewels. With recipe jewels [11, 14,
        // 17] and index 2, the goal collects jewel 17 with the configured count.
        m_collectGoals = config.CollectGoals.Select(c => new CollectGoal(recipe.Jewels[c.indexInRecipeJewels], c.count)).ToList();
        m_vipWinCollectGoals = ToVipGoal(config.VipWinCollectGoal, recipe);
        m_vipFailCollectGoal = ToVipGoal(config.VipFailCollectGoal, recipe);
        // A master level with no down-jewel goal still gets a goal object, with a count of 0.
        m_downJewelGoal = new DownJewelGoal(config.DownJewelGoal != null ? config.DownJewelGoal.Count : 0);

        TurnsLimit = config.Turns;

        // A level with a random-box chance hides an egg; its contents decide which box it is.
        m_randomBoxId = level.Config.RandomBoxChance > 0 ? RandomBoxHelper.GetConfig().Id : -1;
        // Copied whether or not the level has a box.
        m_randomBoxLayerCount = level.Config.RandomBoxLayerCount;

        m_score = balance.Settings.General.MScore[masterLevel];

        // Fair levels get their help type from the fair chain's level list; all other levels use
        // the profile's main list.
        Levels levels = level.Config is FairLevelConfig ? profile.Levels.FairLevels : profile.Levels;
        HelpType = levels.GetHelpTypeForLevel(level);
        // Each tutorial flag is true while the profile's entry for that tutorial is false.
        BoosterTutorial = !profile.Tutorial[TutorialType.StartBoosterOnField];
        EggTutorial = !profile.Tutorial[TutorialType.SuperEgg];
    }

    /// <summary>
    /// A null config gives a VipCollectGoal with its default ConfigIds and Count. Otherwise the
    /// recipe jewel indexes become config ids, the same way the collect goals do.
    /// </summary>
    private static VipCollectGoal ToVipGoal(VipCollectGoalConfig config, RecipeConfig recipe)
    {
        VipCollectGoal goal = new VipCollectGoal();
        if (config != null)
        {
            goal.ConfigIds = config.indexesInRecipeJewels.Select(i => recipe.Jewels[i]).ToList();
            goal.Count = config.count;
        }
        return goal;
    }

    #region IGameBridge

    /// <summary>
    /// The four settings interfaces all return this object, so the engine reads every part from
    /// this one instance.
    /// </summary>
    public IJewelsSettings JewelsSettings
    {
        get { return this; }
    }

    public IGoalsSettings GoalsSettings
    {
        get { return this; }
    }

    public IRandomBoxSettings RandomBoxSettings
    {
        get { return this; }
    }

    public IScoreSettings ScoreSettings
    {
        get { return this; }
    }

    public int TurnsLimit { get; private set; }

    public HelpType HelpType { get; set; }

    public bool BoosterTutorial { get; private set; }

    public bool EggTutorial { get; private set; }

    /// <summary>
    /// Raises the limit set in Init, for example from 20 turns with 5 added to 25. Nothing here
    /// caps the sum.
    /// </summary>
    public void AddTurns(int turns)
    {
        TurnsLimit += turns;
    }

    #endregion

    #region IJewelsSettings

    public IEnumerable<Index2D> EmptyCells
    {
        get { return m_emptyCells; }
    }

    public IEnumerable<int> Jewels
    {
        get { return m_jewels; }
    }

    /// <summary>
    /// The id of the special jewel or booster config with that name.
    /// </summary>
    public int GetId(string name)
    {
        // A linear search by value in the map's enumeration order, so the first entry with that
        // name wins. A name with no entry throws.
        foreach (KeyValuePair<int, string> pair in SpecJewelsIdMap)
        {
            if (pair.Value == name)
            {
                return pair.Key;
            }
        }
        throw new KeyNotFoundException("The balance has no special jewel named '" + name + "'.");
    }

    public IDictionary<int, string> SpecJewelsIdMap
    {
        // The map is JewelContainer's and does not depend on the level.
        get { return JewelContainer.SpecJewelsIdMap; }
    }

    public IEnumerable<Index2D> JellyCells
    {
        get { return m_jellyCells; }
    }

    public IEnumerable<Index2D> IceCells
    {
        get { return m_iceCells; }
    }

    public ICollection<Index2D> BoxCells
    {
        get { return m_boxCells; }
    }

    public ICollection<Index2D> DownJewelCells
    {
        get { return m_downJewelCells; }
    }

    public ICollection<Index2D> ChocoCells
    {
        get { return m_chocoCells; }
    }

    public Grid<int> LayerCountMap
    {
        get { return m_layerCountMap; }
    }

    public Grid<int> JewelMap
    {
        get { return m_jewelMap; }
    }

    public Grid<int> BoosterMap
    {
        get { return m_boosterMap; }
    }

    public IEnumerable<UnderJellyObjectInfo> UnderJellyObjects
    {
        // Null unless the master level has the under-jelly goal.
        get { return m_underJellyObjects; }
    }

    public IEnumerable<KeyValuePair<int, int>> StartBoosters
    {
        get { return m_startBoosters; }
    }

    public int BoomBoosterRadius
    {
        get { return m_boomBoosterRadius; }
    }

    #endregion

    #region IGoalsSettings

    public int ScoreGoal
    {
        get { return m_scoreGoal; }
    }

    public IEnumerable<ConditionType> GoalsList
    {
        get { return m_goals; }
    }

    public VipCollectGoal VipWinCollectGoals
    {
        get { return m_vipWinCollectGoals; }
    }

    public VipCollectGoal VipFailCollectGoal
    {
        get { return m_vipFailCollectGoal; }
    }

    public IEnumerable<CollectGoal> CollectGoals
    {
        get { return m_collectGoals; }
    }

    public DownJewelGoal DownJewelGoal
    {
        get { return m_downJewelGoal; }
    }

    #endregion

    #region IRandomBoxSettings

    public int RandomBoxId
    {
        get { return m_randomBoxId; }
    }

    public int RandomBoxLayerCount
    {
        get { return m_randomBoxLayerCount; }
    }

    #endregion

    #region IScoreSettings

    public int MaxModifierSteps
    {
        get { return m_score.MaxModifierSteps; }
    }

    public float ModifierIncrement
    {
        get { return m_score.ModifierIncrement; }
    }

    public int ScorePerJewel
    {
        get { return m_score.ScorePerJewel; }
    }

    public int ScorePerFrost
    {
        get { return m_score.ScorePerFrost; }
    }

    public int ScorePerBox
    {
        get { return m_score.ScorePerBox; }
    }

    public int ScorePerChoco
    {
        get { return m_score.ScorePerChoco; }
    }

    public int ScorePerJelly
    {
        get { return m_score.ScorePerJelly; }
    }

    public int ScorePerWinConvert
    {
        get { return m_score.ScorePerWinConvert; }
    }

    /// <summary>
    /// The score of the booster config with that id; 0 for an id that is no booster.
    /// </summary>
    public int GetBoosterScore(int boosterId)
    {
        // An id with no booster config yields null here, so the score falls back to 0.
        BoosterConfig config = BalanceWrapper.Inst.GetConfig<BoosterConfig>(boosterId);
        return config != null ? config.Score : 0;
    }

    #endregion
}
