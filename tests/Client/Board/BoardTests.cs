using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BoardModules;
using GameHudItems;
using Puzzle;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Boards
{
    [Collection("Engine")]
    public class BoardTests
    {
        [Fact]
        public void StartGameBuildsTheCellsAndATapSwapReachesTheEngine()
        {
            EngineHost.Reset();
            EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "board-" + Guid.NewGuid().ToString("N"));
            try
            {
                BalanceWrapper.Reload();
                ProfileWrapper.LoadNew();
                Level level = ProfileWrapper.Inst.Levels.All.First(l => l.ConfigId == 101);
                global::Board board = BuildScene(level);

                board.StartGame(level);
                EngineHost.RunFrames(600, () => board.State == BoardState.Idle && board.Data.Cells.All(c => c.JewelIn));

                // Level 101 is a 5x5 board of plain cells: every cell holds the jewel the engine put there.
                Assert.Equal(25, board.Data.Cells.Count());
                Assert.All(board.Data.Cells.Indices(), i => Assert.Equal(board.Game.Grid[i].Id, JewelId(board.Data.Cells[i].Jewel)));

                // Tapping a jewel and then its neighbour swaps them through the engine: a move that
                // matches scores and takes a turn.
                Move move = Matching.FindMoves(board.Game.Grid)[0];
                Tap(board.Data.Cells[move.Index].Jewel);
                EngineHost.Frame();
                Tap(board.Data.Cells[move.Neighbor].Jewel);
                EngineHost.RunFrames(600, () => board.State == BoardState.Idle && board.Data.Cells.All(c => c.JewelIn));

                Assert.True(board.Game.Progress.Score > 0);
                Assert.Equal(level.Config.MLevels[level.MasterLevel].Turns - 1, board.Data.TurnBalance);
                Assert.All(board.Data.Cells.Indices(), i => Assert.Equal(board.Game.Grid[i].Id, JewelId(board.Data.Cells[i].Jewel)));
            }
            finally
            {
                EngineHost.PersistentDataPath = null;
            }
        }

        private static global::Board BuildScene(Level level)
        {
            DataManager.SetMode(Bundle.Mode.Chuzzles);

            // A placeholder prefab for each jewel of the recipe, named after its config id.
            foreach (int id in ProfileWrapper.Inst.Recipes[level].Config.Jewels)
            {
                JewelConfig config = BalanceWrapper.Inst.GetConfig<JewelConfig>(id);
                config.Guid = "test-jewel-" + id;
                BundleContainer.Inst.Bundles.Add(new BundleData { Guid = config.Guid, Name = "resources/test/jewel" + id, Type = typeof(JewelRenderer).FullName, BundleModes = { Bundle.Mode.Chuzzles } });
                GameObject jewel = EngineHost.RegisterPrefab("test/jewel" + id, typeof(SpriteRenderer), typeof(Animation), typeof(BoxCollider2D), typeof(Item2D), typeof(JewelRenderer));
                Set(jewel.GetComponent<JewelRenderer>(), "m_sprite", jewel.GetComponent<SpriteRenderer>());
                foreach (string clip in new[] { "m_destroyAnim", "m_appearAnim", "m_landedAnim", "m_canMathcAnim" })
                {
                    Set(jewel.GetComponent<JewelRenderer>(), clip, new AnimationClip { name = clip, length = 0.2f });
                }
            }

            GameObject music = EngineHost.RegisterPrefab("test/music", typeof(AudioSource), typeof(MusicManager));
            Set(music.GetComponent<MusicManager>(), "m_sfxPlayer", music.GetComponent<AudioSource>());
            Set(music.GetComponent<MusicManager>(), "m_musicPlayer", music.GetComponent<AudioSource>());
            UnityEngine.Object.Instantiate(music);

            new GameObject("camera", typeof(Camera), typeof(DragTarget));
            EngineHost.RegisterPrefab("ui/Loading", typeof(Canvas), typeof(Loading));
            EngineHost.RegisterPrefab("ui/Icons", typeof(Icons));
            GameObject analytics = EngineHost.RegisterPrefab("test/analytics", typeof(AnalyticsManager), typeof(PuzzleAnalyticsManager));
            Set(analytics.GetComponent<AnalyticsManager>(), "m_googleAnaliticsPrefab", EngineHost.RegisterPrefab("test/google analytics"));
            UnityEngine.Object.Instantiate(analytics).GetComponent<PuzzleAnalyticsManager>().Init();

            // The HUD shows the level's only goal, the score.
            GameObject hud = EngineHost.RegisterPrefab("ui/windows/GameHud", typeof(Canvas), typeof(GameHud));
            GameObject scoreGoal = new GameObject("score goal", typeof(RectTransform), typeof(GoalItem));
            Set(scoreGoal.GetComponent<GoalItem>(), "m_text", new GameObject("text", typeof(Text)).GetComponent<Text>());
            Set(hud.GetComponent<GameHud>(), "m_scoreGoal", scoreGoal.GetComponent<GoalItem>());
            Set(Interface.Inst.GameHud, "m_level", level);

            GameObject root = new GameObject("board");
            global::Board board = root.AddComponent<global::Board>();
            typeof(GameManager).GetProperty("Board").SetValue(GameManager.Inst, board);
            Set(board, "m_field", new GameObject("field"));
            Set(board, "m_background", new GameObject("background"));
            Set(board, "m_boosterCombineEffect", new GameObject("combine effect"));
            Set(board, "m_oneTypeKillerBonus", new GameObject("mortar", typeof(Animation), typeof(OneTypeKillerRenderer)).GetComponent<OneTypeKillerRenderer>());

            board.Data.Grid = new GameObject("grid", typeof(Bundle)).GetComponent<Bundle>();
            board.Data.Handler = root.AddComponent<Handler>();
            board.Data.Spawner = root.AddComponent<Spawner>();
            Set(board.Data.Spawner, "m_spawnBackground", new GameObject("spawn background"));
            board.Data.Input = root.AddComponent<BoardModules.Input>();
            board.Data.Mask = root.AddComponent<Mask>();
            board.Data.FieldGenerator = root.AddComponent<FieldGenerator>();
            return board;
        }

        private static int JewelId(JewelRenderer jewel)
        {
            return int.Parse(jewel.name.Substring("jewel".Length).Replace("(Clone)", ""));
        }

        private static void Tap(JewelRenderer jewel)
        {
            typeof(Item2D).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(jewel.Item, null);
        }

        private static void Set(object target, string field, object value)
        {
            Type type = target.GetType();
            FieldInfo info = null;
            while (info == null && type != null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                type = type.BaseType;
            }
            info.SetValue(target, value);
        }
    }
}
