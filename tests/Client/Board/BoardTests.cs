/*
 * Drives the match-three Board through engine frames for level 101. The constructor resets the
 * host, points the data folder at a fresh temporary one, reloads the balance and starts a new
 * profile. Each test builds a scene with one placeholder jewel prefab per recipe jewel, starts the
 * game and waits until the board is idle with every cell filled. It then feeds taps by calling
 * Item2D's non-public OnMouseDown through reflection and reads Board's Data, Game and State.
 * Dispose sets the folder back to null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BoardModules;
using Host;
using Tests.Client.Cafe;
using Tests.Client.Windows;
using Puzzle;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Boards
{
    [Collection("Engine")]
    public class BoardTests : IDisposable
    {
        private readonly Level m_level;

        public BoardTests()
        {
            EngineHost.Reset();
            EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "board-" + Guid.NewGuid().ToString("N"));
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            // First throws if the fresh profile holds no level with config id 101, so every test
            // depends on the balance listing it.
            m_level = ProfileWrapper.Inst.Levels.All.First(l => l.ConfigId == 101);
        }

        public void Dispose()
        {
            EngineHost.PersistentDataPath = null;
        }

        [Fact]
        public void StartGameBuildsTheCellsAndATapSwapReachesTheEngine()
        {
            global::Board board = StartBoard();

            // Level 101 is a 5x5 board of plain cells: every cell holds the jewel the engine put there.
            Assert.Equal(25, board.Data.Cells.Count());
            // JewelId reads the id from the jewel object's name, which comes from the "test/jewel"
            // + id prefab registered in BuildScene. This ties each rendered jewel to the id the
            // engine's grid holds at the same index.
            Assert.All(board.Data.Cells.Indices(), i => Assert.Equal(board.Game.Grid[i].Id, JewelId(board.Data.Cells[i].Jewel)));

            // Tapping a jewel and then its neighbour swaps them through the engine: a move that
            // matches scores, and the board plays its steps, the first of which takes a turn. The
            // cascade after it is random and may make boosters, whose prefabs are not placed here.
            Move move = Matching.FindMoves(board.Game.Grid)[0];
            // Both jewels are captured before the taps because the cells hand their jewels over
            // during the swap. After it, the cells are compared with these saved references.
            JewelRenderer first = board.Data.Cells[move.Index].Jewel;
            JewelRenderer second = board.Data.Cells[move.Neighbor].Jewel;
            Tap(first);
            EngineHost.Frame();
            Tap(second);
            // Runs at most 30 frames and stops once the first jewel sits in the neighbour cell.
            // The asserts below then check that the swap really finished.
            EngineHost.RunFrames(30, () => board.Data.Cells[move.Neighbor].Jewel == first);

            Assert.True(board.Game.Progress.Score > 0);
            // One move was taken, so the turn balance is the master level's Turns less one. For
            // example, 20 turns leave 19.
            Assert.Equal(m_level.Config.MLevels[m_level.MasterLevel].Turns - 1, board.Data.TurnBalance);
            Assert.Same(second, board.Data.Cells[move.Index].Jewel);
            Assert.Same(first, board.Data.Cells[move.Neighbor].Jewel);
        }

        [Fact]
        public void ATapAwayFromTheSelectedJewelSelectsTheNewOneInstead()
        {
            global::Board board = StartBoard();
            Move move = Matching.FindMoves(board.Game.Grid)[0];
            // Picks the first index whose Manhattan distance from move.Index is more than 1, so it
            // is not a neighbour. A 5x5 board always has one.
            global::Core.Index2D far = board.Data.Cells.Indices().First(i => Math.Abs(i.I - move.Index.I) + Math.Abs(i.J - move.Index.J) > 1);

            Tap(board.Data.Cells[far].Jewel);
            EngineHost.Frame();
            Tap(board.Data.Cells[move.Index].Jewel);
            EngineHost.Frame();
            // No turn is taken, because the tap on move.Index after a far jewel selects it instead
            // of swapping the two.
            Assert.Equal(0, board.Game.Progress.Turn);

            Tap(board.Data.Cells[move.Neighbor].Jewel);
            // Checked without running a frame: the tap on the neighbour counts the turn within the
            // tap call itself.
            Assert.Equal(1, board.Game.Progress.Turn);
        }

        [Fact]
        public void TheOneTypeKillerAndTheReplaceHoldTheBoardUntilTheirStepsAreDone()
        {
            global::Board board = StartBoard();
            // The private field gives the mortar's object. The first wait ends when that object is
            // deactivated.
            GameObject mortar = ((Component)typeof(global::Board).GetField("m_oneTypeKillerBonus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(board)).gameObject;
            board.ActivateBonus(GameData.Progress.BonusType.OneTypeKiller, true);
            Tap(board.Data.Cells.First().Jewel);
            EngineHost.RunFrames(600, () => !mortar.activeSelf);

            // The mortar is gone and the jewels are being destroyed: no move is taken yet.
            Assert.False(mortar.activeSelf);
            Assert.Equal(BoardState.Prepare, board.State);
            EngineHost.RunFrames(600, () => board.State == BoardState.Idle);
            Assert.Equal(BoardState.Idle, board.State);

            // The replace swaps two jewels, then plays the swap's steps.
            GameData.Progress.Bonus replace = ProfileWrapper.Inst.Bonuses[GameData.Progress.BonusType.ReplaceBonus];
            // The charge count is saved so that the wait below ends as soon as the replace has
            // spent a charge.
            int charges = replace.Count;
            board.ActivateBonus(GameData.Progress.BonusType.ReplaceBonus, true);
            Tap(board.Data.Cells.First().Jewel);
            Tap(board.Data.Cells.Last().Jewel);
            EngineHost.RunFrames(600, () => replace.Count != charges);
            // Prepare here means the board is still playing the swap's steps.
            Assert.Equal(BoardState.Prepare, board.State);
        }

        private global::Board StartBoard()
        {
            global::Board board = BuildScene(m_level);
            board.StartGame(m_level);
            EngineHost.RunFrames(600, () => board.State == BoardState.Idle && board.Data.Cells.All(c => c.JewelIn));
            return board;
        }

        private static global::Board BuildScene(Level level)
        {
            // Cleared first so bundles from an earlier test don't remain. The jewel bundle entries
            // added below carry this same mode.
            DataManager.Unload();
            DataManager.SetMode(Bundle.Mode.Chuzzles);

            // The bundle list's placeholders as the host registers them, and one for each jewel of
            // the recipe, named after its config id.
            StartScene.RegisterBundles();
            foreach (int id in ProfileWrapper.Inst.Recipes[level].Config.Jewels)
            {
                JewelConfig config = BalanceWrapper.Inst.GetConfig<JewelConfig>(id);
                // The config's guid is overwritten so that loading this jewel resolves to the
                // placeholder bundle entry added next.
                config.Guid = "test-jewel-" + id;
                // The guard stops a second scene build in the same run from adding a second entry
                // with the same guid.
                if (BundleContainer.Inst.Bundles.All(b => b.Guid != config.Guid))
                {
                    BundleContainer.Inst.Bundles.Add(new BundleData { Guid = config.Guid, Name = "resources/test/jewel" + id, Type = typeof(JewelRenderer).FullName, BundleModes = { Bundle.Mode.Chuzzles } });
                }
                // Registered under the bundle entry's Name without its "resources/" prefix, with
                // the components a jewel prefab carries.
                EngineHost.RegisterPrefab("test/jewel" + id, typeof(SpriteRenderer), typeof(Animation), typeof(BoxCollider2D), typeof(Item2D), typeof(JewelRenderer));
            }

            Widgets.Scene();
            CafeScene.Analytics();
            Set(Interface.Inst.GameHud, "m_level", level);

            // The board comes from its bundle prefab. It is then set as GameManager's Board
            // through reflection, so GameManager.Inst.Board is the board under test.
            global::Board board = UnityEngine.Object.Instantiate(DataManager.GetBundleByType<global::Board>());
            typeof(GameManager).GetProperty("Board").SetValue(GameManager.Inst, board);
            return board;
        }

        private static int JewelId(JewelRenderer jewel)
        {
            // For example, "jewel7(Clone)" loses its "jewel" prefix to give "7(Clone)", then its
            // "(Clone)" suffix, and parses to 7.
            return int.Parse(jewel.name.Substring("jewel".Length).Replace("(Clone)", ""));
        }

        private static void Tap(JewelRenderer jewel)
        {
            // Acts as a click on the jewel's Item. No frame runs, so effects that wait on frames
            // need a Frame or RunFrames call afterwards.
            typeof(Item2D).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(jewel.Item, null);
        }

        /// <summary>
        /// Walks up through the base types because GetField on a derived type does not return
        /// private fields that a base class declares. A name found on no type leaves info null, and
        /// SetValue then fails.
        /// </summary>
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
