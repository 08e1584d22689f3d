/*
 * Simulates one turn as an ordered list of Steps over its own grid and progress, with a seeded
 * Random. AddStep appends a step and, for grid-changing steps, applies it, moves Grid to the
 * step's EndGrid and updates score, modifier, collected jewels and goal flags. It also starts any
 * boosters or candies the step left pending, and may append end-game steps. Move and StartGame
 * feed steps in. End is called once last: it prepends StartTurnStep, reshuffles while no move
 * exists and closes the game. After that, both AddStep and End throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;
using Puzzle.Conditions;
using Puzzle.Helpers;
using Puzzle.Steps.Combine;
using Random = System.Random;

namespace Puzzle.Steps
{
    public class StepChain
    {
        /// <summary>
        /// Grid as it was when the chain was created; Grid is replaced by each grid-changing step's
        /// EndGrid.
        /// </summary>
        public CellGrid StartGrid
        {
            get { return m_startGrid; }
        }

        public CellGrid Grid
        {
            get { return m_currentGrid; }
        }

        public GameData Data
        {
            get { return m_data; }
        }

        public Progress Progress
        {
            get { return m_progress; }
        }

        public Progress WinProgress
        {
            get { return m_winProgress; }
        }

        public Random Random
        {
            get { return m_random; }
        }

        public ChainActivator Activator
        {
            get { return m_activator; }
        }

        public float ScoreModifier
        {
            get { return m_scoreModifier; }
        }

        internal bool MainThread
        {
            get { return m_mainThread; }
        }

        public List<Step> Steps
        {
            get { return m_steps; }
        }

        /// <summary>
        /// False once either the win or the fail goal is complete; otherwise true only for the
        /// Interfere help type.
        /// </summary>
        internal bool NeedFail
        {
            get
            {
                float progress_win = m_data.Win.GetProgress(m_progress, m_currentGrid);
                float progress_fail = m_data.Fail.GetProgress(m_progress, m_currentGrid);

                if (progress_win >= 1 || progress_fail >= 1)
                    return false;

                return m_data.Settings.Container.HelpType == HelpType.Interfere;
            }
        }

        /// <summary>
        /// True for the Help type while both goals are open and the win goal lags. Example: win 0.4
        /// and fail 0.7 give true.
        /// </summary>
        internal bool NeedHelp
        {
            get
            {
                float progress_win = m_data.Win.GetProgress(m_progress, m_currentGrid);
                float progress_fail = m_data.Fail.GetProgress(m_progress, m_currentGrid);

                if (progress_win >= 1 || progress_fail >= 1)
                    return false;

                return m_data.Settings.Container.HelpType == HelpType.Help && progress_win < progress_fail;
            }
        }

        private GameData            m_data          = null;
        private Progress            m_progress      = null;
        private Progress            m_winProgress      = null;
        private CellGrid            m_startGrid     = null;
        private List<Step>          m_steps         = null;
        private CellGrid            m_currentGrid   = null;
        private bool                m_ended       = false;
        private bool                m_mainThread    = true;
        private Random              m_random        = null;
        private ChainActivator      m_activator;
        private float               m_scoreModifier         = 1.0f;
        /// <summary>
        /// Counts game steps since the last reset; the modifier grows only while this stays within
        /// MaxModifierSteps + 1.
        /// </summary>
        private int                 m_scoreModifierStep     = 1;

        /// <summary>
        /// The grid is wrapped in two separate CellGrid objects, so stepping Grid forward leaves
        /// StartGrid as it was. Progress gets its own object.
        /// </summary>
        public StepChain(
            GameData data,
            Progress progress,
            CellGrid grid,
            int seed,
            ChainActivator activator,
            bool mainThread)
        {
            m_startGrid     = new CellGrid(grid);
            m_currentGrid   = new CellGrid(grid);
            m_steps         = new List<Step>();
            m_activator     = activator;
            m_data          = data;
            m_progress      = new Progress(progress);
            // A fixed seed gives the same System.Random sequence, so a chain built with the same
            // inputs yields the same steps.
            m_random        = new Random(seed);
            m_mainThread    = mainThread;
        }

        public void StartGame()
        {
            AddStep(new StartGameStep(this), true);
        }

        /// <summary>
        /// Tries a booster combine first, and otherwise a plain swap. The turn counter is raised
        /// before the attempt and lowered again when the swap makes no match.
        /// </summary>
        public void Move(Move move, bool allowSpawns)
        {
            CombineStep combine = Interaction.CreateCombineStep(this, move.Index, move.Neighbor);
            m_progress.Turn++;
            if (combine != null)
            {
                AddStep(combine, allowSpawns);

                // Normalize start grid after combine, because we could activate boosters and have jelly and grip extraction
                StepHelper.NormalizeGrid(this, allowSpawns);
                StepHelper.ProcessGrid(this, allowSpawns, move.Side.ToAxis2D());
            }
            else
            {
                ReplaceJewelStep replace = new ReplaceJewelStep(this, move.Index, move.Neighbor);
                AddStep(replace, allowSpawns);

                if (Matching.HasMatches(m_currentGrid))
                {
                    StepHelper.ProcessGrid(this, allowSpawns, move.Side.ToAxis2D());
                }
                else
                {
                    // A swap with no match is undone by a second ReplaceJewelStep. The first is
                    // marked invalid, and the activator becomes Other, so End uses its default
                    // branch.
                    m_progress.Turn--;
                    AddStep(new ReplaceJewelStep(
                        this, move.Index, move.Neighbor), allowSpawns);
                    replace.Valid = false;
                    m_activator = ChainActivator.Other;
                }
            }
        }

        /// <summary>
        /// A score of 0 means use the level's score goal as the final score.
        /// </summary>
        public void ForceWin(int score)
        {
            m_progress.Score = score == 0 ? m_data.Settings.Container.GoalsSettings.ScoreGoal : score;
            m_data.Win.ForceDone = true;
        }

        public void ForceFail()
        {
            m_progress.Score = 0;
            m_data.Fail.ForceDone = true;
        }

        /// <summary>
        /// Score at the moment the additional win goals were first met; stays 0 until then and is
        /// set only once.
        /// </summary>
        public int WinScore { get; set; }

        /// <summary>
        /// Appends a step and, for grid-changing steps, applies it to Grid and updates progress,
        /// the score modifier and the goal flags. It may append further steps, such as end-game
        /// steps, while doing so. Throws once End has run.
        /// </summary>
        public void AddStep(Step step, bool allowSpawns)
        {
            if (m_ended)
            {
                throw new Exception("AddStep() can be called only before End() called");
            }

            m_steps.Add(step);

            ChangeGridStep changeGridStep = step as ChangeGridStep;
            if (changeGridStep != null)
            {
                changeGridStep.ApplyFor(m_currentGrid);

                List<Condition> conditions = m_data.Win.GetConditions<Condition>().Where(a => !(a is ScoreCondition)).ToList();
                // Progress on non-score win goals is taken before Grid moves to the step's
                // EndGrid, so the comparison below measures this step alone.
                float[] startProgress = new float[conditions.Count];
                for (int i = 0; i < conditions.Count; i++)
                    startProgress[i] = conditions[i].GetProgress(m_progress, m_currentGrid);

                // From here Grid is the step's result; every later check and any nested AddStep
                // start from it.
                m_currentGrid = changeGridStep.EndGrid;

                List<Index2D> shouldActivate = new List<Index2D>();
                GameStep userStep = step as GameStep;
                if (userStep != null)
                {
                    // The increment is added once per game step for at most MaxModifierSteps + 1
                    // steps and then stays flat. ActivateAllCandiesAndBoosters resets it.
                    if (m_scoreModifierStep <= m_data.Settings.Container.ScoreSettings.MaxModifierSteps + 1)
                    {
                        // Example: with MaxModifierSteps 3 and increment 0.1, the first four game
                        // steps raise the modifier from 1.0 to 1.4, after which it stays at 1.4.
                        m_scoreModifier += m_data.Settings.Container.ScoreSettings.ModifierIncrement;
                    }
                    ++m_scoreModifierStep;

                    // The step's own score was computed with the modifier it copied when it was
                    // built, before the increment above.
                    m_progress.Score += userStep.Score;
                    foreach (KeyValuePair<int, int> jewel in userStep.DestroyedJewels)
                    {
                        if (!m_progress.CollectedJewels.ContainsKey(jewel.Key))
                        {
                            m_progress.CollectedJewels[jewel.Key] = 0;
                        }
                        m_progress.CollectedJewels[jewel.Key] += jewel.Value;
                    }
                    m_progress.CompletedDownJewels += userStep.DestroyedWithoutScore.Count;

                    if (userStep.ActivatedCandies.Count != 0)
                    {
                        shouldActivate.AddRange(userStep.ActivatedCandies);
                    }

                    // Snapshot of progress after this step, kept on the step.
                    userStep.Progress = new Progress(m_progress);

                    bool winDone = m_data.Win.IsDone(m_progress, m_currentGrid);
                    bool failDone = m_data.Fail.IsDone(m_progress, m_currentGrid);

                    if (m_data.Win.IsAdditGoalsDone(m_progress, m_currentGrid) && WinScore == 0)
                    {
                        WinScore = m_progress.Score;
                        m_winProgress = new Progress(m_progress);
                    }

                    // Marks the step that first completes the win or fail goal.
                    userStep.LastUserStep = winDone || failDone;


                    if (userStep.LastUserStep)
                    {
                        // With a VIP win condition, the game ends at once on the step that
                        // completes it, unless an EndGameStep already exists. A win also runs
                        // FinishGame in VIP mode.
                        if (m_data.Win.GetCondition<VipWinCondition>() != null && !Steps.Any(a => a is EndGameStep))
                        {
                            if (winDone)
                            {
                                AddStep(new EndGameStep(this, GameResult.Victory), allowSpawns);
                                StepHelper.NormalizeGrid(this, allowSpawns);

                                FinishGame(true, allowSpawns);
                            }
                            else
                            {
                                AddStep(new EndGameStep(this, GameResult.Defeat), allowSpawns);
                            }
                        }
                    }
                }

                ConvertToBoosterStep convertToBooster = step as ConvertToBoosterStep;
                if (convertToBooster != null)
                {
                    // Booster-conversion steps add their score to progress but do not touch the
                    // modifier.
                    m_progress.Score += convertToBooster.Score;
                }

                // Candies hit by a game step and boosters any step marked are activated together
                // in one call.
                if (changeGridStep.ShouldActivate.Count != 0)
                {
                    shouldActivate.AddRange(changeGridStep.ShouldActivate);
                }

                // That part activate all new boosters and check all candies to activate
                if (shouldActivate.Count > 0)
                {
                    StepHelper.ActivateBoosterOrCandy(this, allowSpawns, shouldActivate.ToArray());
                }

                bool reachGoal = false;
                bool hasProgress = false;
                for (int i = 0; i < conditions.Count; i++)
                {
                    float progress = conditions[i].GetProgress(m_progress, m_currentGrid);

                    // Only a rise counts as progress, and a goal is reached when its progress
                    // becomes exactly 1 in this step.
                    if (progress > startProgress[i])
                    {
                        hasProgress = true;
                        if (progress == 1)
                            reachGoal = true;
                    }
                }
                changeGridStep.ReachGoal = reachGoal;
                changeGridStep.ProgressGoal = hasProgress;
            }

            // Shuffle will not trigger matching, so we should call this here
            if (!Matching.HasMoves(m_currentGrid) && step is ShuffleStep)
            {
                // A shuffle that still leaves no possible move ends the game as a loss.
                ForceFail();
            }
        }

        /// <summary>
        /// Closes the turn and returns the full step list. StartTurnStep is put first, chocolate
        /// capture is checked, and the grid is reshuffled while no move remains. Then the end-game
        /// steps are added: an interrupt ends at once, otherwise win or fail is checked.
        /// </summary>
        public List<Step> End(bool allowSpawns)
        {
            if (m_ended)
            {
                throw new Exception("End() can be called only once");
            }

            // Inserted directly into the list, so it is not applied to the grid and does not
            // affect progress.
            m_steps.Insert(0, new StartTurnStep(this, m_activator));

            StepHelper.CheckChocoCapture(this, allowSpawns);

            // Only the main thread reshuffles. A shuffle that leaves no move forces a fail in
            // AddStep, which ends the loop.
            while (m_mainThread && !Matching.HasMoves(this.Grid) && !m_data.Fail.ForceDone)
            {
                AddStep(new ShuffleStep(this), allowSpawns);
                StepHelper.ProcessGrid(this, allowSpawns, Axis2D.O);
            }

            switch (m_activator)
            {
                case ChainActivator.Interrupt:
                    // An interrupted chain ends with an Interrupt result whatever the goals say.
                    AddStep(new EndGameStep(this, GameResult.Interrupt), allowSpawns);
                    break;
                default:
                    bool winDone = m_data.Win.IsDone(m_progress, m_currentGrid);
                    bool failDone = m_data.Fail.IsDone(m_progress, m_currentGrid);

                    // When no EndGameStep exists yet, a win runs the finishing sequence and bonus
                    // conversion before the Victory step, which carries WinScore. A fail adds only
                    // the Defeat step.
                    if (!Steps.Any(a => a is EndGameStep))
                    {
                        if (winDone)
                        {
                            FinishGame(false, allowSpawns);

                            AddStep(new ConvertFriendBonusToScoreStep(this), allowSpawns);

                            EndGameStep endStep = new EndGameStep(this, GameResult.Victory);
                            endStep.WinScore = WinScore;
                            AddStep(endStep, allowSpawns);
                        }
                        else if(failDone)
                        {
                            AddStep(new EndGameStep(this, GameResult.Defeat), allowSpawns);
                        }
                    }
                    else
                    {
                        // An EndGameStep added earlier, on the VIP path, is moved to the end so it
                        // follows every step added after it.
                        Step step = Steps.First(a => a is EndGameStep);
                        Steps.Remove(step);
                        AddStep(step, allowSpawns);
                    }
                    break;
            }

            m_ended = true;

            return m_steps;
        }

        /// <summary>
        /// Plays out the win bonus: adds a WinStep, fires all remaining boosters and candies,
        /// converts the leftover turns into boosters and fires those too. Skipped entirely for a
        /// forced chain.
        /// </summary>
        private void FinishGame(bool vip, bool allowSpawns)
        {
            if (m_activator == ChainActivator.Force)
            {
                // Skip boosters and candies
                return;
            }

            // LastStep is set only if nothing was appended after the WinStep; otherwise the flag
            // stays unset.
            AddStep(new WinStep(this), allowSpawns);

            int stepCount = 0;
            if (!vip)
            {
                TurnCondition turnCondition = m_data.Fail.GetCondition<TurnCondition>();
                if (turnCondition != null)
                {
                    // Non-VIP wins count remaining turns from the fail condition's TurnCondition;
                    // without one no boosters are created.
                    stepCount = turnCondition.StepCount(m_progress, Grid, false);
                }
            }
            else
            {
                stepCount = m_data.Fail.GetCondition<VipFailCondition>().StepCount(m_progress, Grid, false);
            }

            ActivateAllCandiesAndBoosters(allowSpawns);
            while (stepCount > 0)
            {
                // createCount takes the whole remainder, so the loop body runs at most once and
                // all leftover turns go into one ConvertToBoosterStep.
                int createCount = stepCount;
                stepCount -= createCount;
                AddStep(new ConvertToBoosterStep(this, createCount), allowSpawns);

                ActivateAllCandiesAndBoosters(allowSpawns);
            }

            if (Steps.Last() is WinStep)
            {
                ((WinStep)Steps.Last()).LastStep = true;
            }
        }

        /// <summary>
        /// Repeatedly scans Grid and activates the first booster or candy it finds, restarting the
        /// scan after each one. It stops when a full scan finds none.
        /// </summary>
        private void ActivateAllCandiesAndBoosters(bool allowSpawns)
        {
            bool rerun = true;

            while (rerun)
            {
                // We could create lot of boosters
                m_scoreModifier = 1.0f;
                m_scoreModifierStep = 1;

                bool boosterOrCandyActivated = false;

                // The scan restarts after each activation because the activation changes Grid, and
                // boosters it creates must also be found.
                foreach (Index2D index in m_currentGrid.Indices())
                {
                    if (m_currentGrid[index] is IBoosterCell || m_currentGrid[index] is CandyCell)
                    {
                        StepHelper.ActivateBoosterOrCandy(this, allowSpawns, index);
                        boosterOrCandyActivated = true;
                        // The modifier reset on every pass keeps bonus activations scoring at 1.0
                        // plus at most the capped increments.
                        break;
                    }
                }

                if (!boosterOrCandyActivated)
                {
                    rerun = false; 
                }
            }
        }
    }
}
