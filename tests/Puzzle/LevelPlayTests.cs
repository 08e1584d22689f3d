using System.Collections.Generic;
using System.Linq;
using Core;
using GameData.Progress;
using Puzzle;
using Puzzle.Cells;
using Puzzle.Conditions;
using Puzzle.Steps;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;
using Xunit;

namespace Tests.Puzzle
{
    /// <summary>
    /// Levels of the default balance played as Board plays them: the game's LevelSettings built
    /// from the level and its recipe, a Puzzle.Game on it, moves and bonuses as Board calls them.
    /// Rule cases lay a known board (colours 11-14 of level 101's recipe) after the start.
    /// </summary>
    [Collection("Engine")]
    public class LevelPlayTests
    {
        // No match; swapping (2,0) right makes 11 11 11 on the bottom line, swapping (0,4) right
        // makes nothing.
        private static readonly string[] s_board =
        {
            "13 14 11 12 13",
            "14 11 12 13 14",
            "11 12 13 14 11",
            "12 13 14 11 12",
            "11 11 12 11 13"
        };

        private static readonly Move s_match = new Move(Side2D.Right, new Index2D(2, 0));
        private static readonly Move s_noMatch = new Move(Side2D.Right, new Index2D(0, 4));

        private LevelSettings m_settings;
        private Game m_game;

        /// <summary>
        /// Starts a level as Board.NewGame does, on a new player's profile; seeded, so the same
        /// board comes back.
        /// </summary>
        private void Start(int levelId, int seed = 5)
        {
            EngineHost.Reset();
            Balance balance = BalanceWrapper.Inst;
            Profile profile = Profile.Load(null, balance, null, true);
            Level level = profile.Levels[levelId];
            m_settings = new LevelSettings();
            m_settings.Init(level, balance.GetConfigs<RecipeConfig>().First(r => r.Levels.Contains(levelId)), profile);
            m_game = new Game(level.Config.Columns, level.Config.Lines, m_settings, false, seed);
            m_game.Start();
        }

        /// <summary>
        /// Starts level 101 afresh on the laid board, with each given cell put at its index.
        /// </summary>
        private void Lay(params KeyValuePair<Index2D, ICell>[] cells)
        {
            Start(101);
            CellGrid board = Boards.Parse(s_board);
            foreach (Index2D index in board.Indices())
            {
                m_game.Grid[index] = board[index];
            }
            foreach (KeyValuePair<Index2D, ICell> cell in cells)
            {
                m_game.Grid[cell.Key] = cell.Value;
            }
        }

        private static KeyValuePair<Index2D, ICell> At(int i, int j, ICell cell)
        {
            return new KeyValuePair<Index2D, ICell>(new Index2D(i, j), cell);
        }

        private static IEnumerable<Index2D> Line(int j)
        {
            return Enumerable.Range(0, 5).Select(i => new Index2D(i, j));
        }

        [Theory]
        [InlineData(101)]
        [InlineData(102)]
        [InlineData(103)]
        public void ALevelStartsOnABoardWithoutMatchesAndWithMoves(int levelId)
        {
            Start(levelId);

            Assert.Equal(global::Puzzle.GameState.Run, m_game.State);
            Assert.False(Matching.HasMatches(m_game.Grid));
            Assert.NotEmpty(Matching.FindMoves(m_game.Grid));
            Assert.Equal(20, m_settings.TurnsLimit);
            // The goal of a new player's master level is the first star: 100, 200, 300.
            Assert.Equal((levelId - 100) * 100, m_settings.ScoreGoal);
            if (levelId == 102)
            {
                CollectGoal goal = m_settings.CollectGoals.Single();
                Assert.Equal(new[] { 11, 10 }, new[] { goal.ConfigId, goal.Count });
            }
            if (levelId == 103)
            {
                Assert.Equal(m_settings.BoxCells, m_game.Grid.Where(i => m_game.Grid[i] is Box));
                Assert.Equal(31, m_game.Grid[2, 2].Id);
            }
        }

        [Fact]
        public void ASwapThatMatchesScoresAndFillsOneThatDoesNotIsSwappedBackForFree()
        {
            Lay();

            List<Step> steps = m_game.Move(s_match);

            Assert.True(((ReplaceJewelStep)steps[1]).Valid);
            Assert.Contains(steps, s => s is MatchStep);
            Assert.Contains(steps, s => s is DiagonalFillStep);
            Assert.True(m_game.Progress.Score > 0);
            Assert.Equal(1, m_game.Progress.Turn);

            Lay();
            steps = m_game.Move(s_noMatch);

            Assert.False(((StartTurnStep)steps[0]).TurnDecreased);
            Assert.Equal(new[] { false, true }, steps.OfType<ReplaceJewelStep>().Select(s => s.Valid));
            Assert.Equal(13, m_game.Grid[0, 4].Id);
            Assert.Equal(0, m_game.Progress.Turn);

            // A chain of three plain 3-matches: each step adds the increment (0.5) to the modifier.
            Start(102, 24);
            steps = m_game.Move(Matching.FindMoves(m_game.Grid)[0]);

            Assert.Equal(new[] { 30, 45, 60 }, steps.OfType<MatchStep>().Select(s => s.Score));
        }

        [Fact]
        public void ReachingTheScoreGoalWinsAndConvertsTheTurnsLeft()
        {
            Lay();
            m_game.Progress.Score = m_settings.ScoreGoal - 1;
            m_game.Progress.Turn = m_settings.TurnsLimit - 3;

            List<Step> steps = m_game.Move(s_match);

            Assert.Contains(steps, s => s is WinStep);
            ConvertToBoosterStep convert = steps.OfType<ConvertToBoosterStep>().Single();
            Assert.Equal(2, convert.Indices.Length);
            Assert.Equal(2 * m_settings.ScorePerWinConvert, convert.Score);
            Assert.Equal(GameResult.Victory, ((EndGameStep)steps.Last()).Result);
            Assert.Equal(global::Puzzle.GameState.End, m_game.State);
        }

        [Fact]
        public void RunningOutOfTurnsEndsInDefeatAndRestoreGivesTheTurnsBack()
        {
            Lay();
            m_game.Progress.Turn = m_settings.TurnsLimit - 1;

            Assert.Equal(GameResult.Defeat, ((EndGameStep)m_game.Move(s_match).Last()).Result);
            Assert.Null(m_game.Move(s_match));

            // As Board.RestoreGame does after the add-moves window.
            m_game.Restore(5);
            m_game.GameData.Fail.GetCondition<TurnCondition>().AddTurns(5, AddMovesType.Money);

            Assert.Equal(global::Puzzle.GameState.Run, m_game.State);
            Assert.Equal(25, m_settings.TurnsLimit);
            Assert.Equal(0.8f, m_game.FailProgress);
        }

        [Fact]
        public void BoostersAndCandiesClearWhatTheirStepsSay()
        {
            Start(101);
            int lineId = m_settings.GetId("Puzzle.Cells.LineBooster");

            Lay(At(0, 0, new LineBooster(11, lineId, Axis2D.X)));
            GameStep fired = m_game.Move(s_match).OfType<GameStep>().First(s => s.Activated.Count > 0);
            Assert.Subset(new HashSet<Index2D>(fired.Destroyed), new HashSet<Index2D>(Line(0).Skip(1)));

            Lay(At(0, 0, new BoomBooster(11, m_settings.GetId("Puzzle.Cells.BoomBooster"), 1)));
            fired = m_game.Move(s_match).OfType<GameStep>().First(s => s.Activated.Count > 0);
            Assert.Subset(new HashSet<Index2D>(fired.Destroyed), new HashSet<Index2D> { new Index2D(0, 1), new Index2D(1, 1) });

            Lay(At(4, 4, new CandyCell(m_settings.GetId("Puzzle.Cells.CandyCell"))));
            List<Index2D> twelves = m_game.Grid.Where(i => m_game.Grid[i].Id == 12).ToList();
            List<Step> steps = m_game.Move(new Move(Side2D.Left, new Index2D(4, 4)));
            Assert.IsType<CandyWithCellCombineStep>(steps[1]);
            Assert.Equal(twelves.Count, steps.OfType<GameStep>().First().DestroyedJewels[12]);

            Lay(At(2, 0, new LineBooster(12, lineId, Axis2D.X)), At(3, 0, new LineBooster(11, lineId, Axis2D.X)));
            steps = m_game.Move(s_match);
            Assert.IsType<LineWithLineCombineStep>(steps[1]);
            fired = steps.OfType<GameStep>().First();
            // The cross stands where the swap ended and clears its line and column.
            Assert.Subset(new HashSet<Index2D>(fired.Destroyed), new HashSet<Index2D> { new Index2D(0, 0), new Index2D(4, 0), new Index2D(3, 1), new Index2D(3, 4) });
        }

        [Fact]
        public void BlockersChangeAsTheRulesSay()
        {
            Start(101);
            int down = m_settings.GetId(DownJewelCell.Name);

            // Ice in the match loses one layer, a box next to it one layer, and a down jewel that
            // falls onto the bottom line is taken off and counted.
            Lay(At(1, 0, new FreezedCell(new Cell(11), 2)), At(2, 1, new Box(m_settings.GetId(Box.Name), 2)), At(0, 1, new DownJewelCell(down)));
            m_game.Move(s_match);
            Assert.Equal(1, ((FreezedCell)m_game.Grid[1, 0]).LayerCounter);
            Assert.Equal(1, ((Box)m_game.Grid[2, 1]).LayerCounter);
            Assert.Equal(1, m_game.Progress.CompletedDownJewels);

            // Chocolate spreads by one cell on a move that clears none.
            int choco = m_settings.GetId(ChocolateCell.Name);
            Lay(At(4, 4, new ChocolateCell(choco)));
            Assert.Contains(m_game.Move(s_match), s => s is ChocoCaptureStep);
            Assert.Equal(2, m_game.Grid.Count(c => c.Id == choco));
        }

        [Fact]
        public void BonusesChangeTheBoardAsBoardCallsThem()
        {
            Lay();
            Index2D target = new Index2D(2, 2);

            // Hammer: only the tapped cell goes, and no turn is spent.
            GameStep hit = m_game.ActivateBoomBonus(target, 0).OfType<ActivateBoomBonusStep>().Single();
            Assert.Equal(new[] { target }, hit.Destroyed);
            Assert.Equal(0, m_game.Progress.Turn);

            // One-type killer: every cell of the tapped colour.
            Lay();
            List<Index2D> colour = m_game.Grid.Where(i => m_game.Grid[i].Id == 13).ToList();
            Assert.Equal(colour, m_game.DestroyJewels(colour.ToArray()).OfType<DestroyJewelsStep>().Single().Destroyed);

            // Napkin: the balance's number of random jewels.
            Lay();
            int count = BalanceWrapper.Inst.Settings.General.RandomJewelsCount;
            Assert.Equal(count, m_game.DestroyRandomJewels(count).OfType<ActivateDestroyRandomBonusStep>().Single().Destroyed.Count);

            // Replace: a free swap that stays even without a match.
            Lay();
            m_game.ReplaceJewels(s_noMatch.Index, s_noMatch.Neighbor);
            Assert.Equal(new[] { 14, 13 }, new[] { m_game.Grid[0, 4].Id, m_game.Grid[1, 4].Id });
            Assert.Equal(0, m_game.Progress.Turn);
        }
    }
}
