/*
 * Runs one puzzle session by wrapping each player or system action in a fresh StepChain. Every
 * action checks that the game is running, then calls BeginSteps to build a chain over the shared
 * GameData, Progress and grid, with a seed drawn from the session Random. It queues its steps and
 * calls EndSteps. EndSteps finishes the chain, copies its progress, win progress and grid back,
 * and marks the game ended when the last step is an EndGameStep. Only one chain may be open at a
 * time, so BeginSteps and EndSteps must alternate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Helpers;
using Puzzle.Steps;

namespace Puzzle
{
    public class Game
    {
        public GameData GameData
        {
            get { return m_data; }
        }
        public Progress Progress { get { return m_progress; } }
        public Progress WinProgressDone { get { return m_winProgress; } }
        public float WinProgress { get { return m_data.Win.GetProgress(m_progress, m_grid); } }
        public float FailProgress { get { return m_data.Fail.GetProgress(m_progress, m_grid); } }

        private GameState m_state = GameState.None;
        public GameState State { get { return m_state; } }

        protected StepChain m_chain = null;
        protected CellGrid m_grid = null;
        public CellGrid Grid { get { return m_grid; } }
        protected Progress m_progress = null;
        protected Progress m_winProgress = null;

        protected GameData m_data = null;
        private Random m_random = null;

        /// <summary>
        /// A seed of -1 gives an unseeded Random; any other seed makes the sequence of per-action
        /// chain seeds repeat across runs with the same call order.
        /// </summary>
        public Game(int columns, int lines, IGameBridge settings, bool gotEgg, int seed, Dictionary<int, int> jewels)
        {
            Index2D[] empty = settings.JewelsSettings.EmptyCells.ToArray();

            m_data = new GameData(new Settings(settings), jewels);
            m_grid = new CellGrid(columns, lines, empty);

            m_progress = new Progress();
            m_progress.Turn = 0;
            // Random boxes are allowed only when the player has no egg and the settings give a
            // non-negative RandomBoxId.
            m_progress.RandomBoxCanBeCreated = !gotEgg && settings.RandomBoxSettings.RandomBoxId >= 0;

            if (seed != -1)
            {
                m_random = new Random(seed);
            }
            else
            {
                m_random = new Random();
            }
        }

        public Game(int columns, int lines, IGameBridge settings, bool gotEgg, int seed = -1)
            : this(columns, lines, settings, gotEgg, seed, null)
        {
        }

        public void Stop()
        {
        }


        /// <summary>
        /// Returns null when already running. Otherwise it switches to Run before building the
        /// chain, because the other actions refuse to act unless the state is Run.
        /// </summary>
        public  List<Step> Start()
        {
            if (State == GameState.Run)
                return null;

            m_state = GameState.Run;

            BeginSteps(ChainActivator.Start, m_random.Next());
            m_chain.StartGame();

            return EndSteps(true);
        }

        public void Restore(int turns)
        {
            // Only an ended game can be resumed; the extra turns are granted through the settings
            // container rather than through Progress.
            if (m_state != GameState.End) throw new Exception("Can't restore game from '" + m_state + "' state.");
            m_state = GameState.Run;
            m_data.Settings.Container.AddTurns(turns);
        }


        public void VipRestore()
        {
            if (m_state != GameState.End) throw new Exception("Can't restore game from '" + m_state + "' state.");
            m_state = GameState.Run;
            // Half the VIP fail goal count (integer division) is taken back from the collected
            // jewels of the goal ids, in ConfigIds order. Any shortfall carries over to the next
            // id. Example: Count 10 gives 5; ids A=3, B=7 end as A=0 and B=5. If every id runs
            // out, the remainder is dropped.
            int rest = m_data.Settings.Container.GoalsSettings.VipFailCollectGoal.Count / 2;
            var collectedIds = m_data.Settings.Container.GoalsSettings.VipFailCollectGoal.ConfigIds.Where(id => Progress.CollectedJewels.ContainsKey(id));

            foreach (var goalId in collectedIds)
            {
                Progress.CollectedJewels[goalId] -= rest;
                if (Progress.CollectedJewels[goalId] < 0)
                {
                    rest = -Progress.CollectedJewels[goalId];
                    Progress.CollectedJewels[goalId] = 0;
                }
                else
                {
                    break;
                }
            }
        }
        
        public List<Step> ForceWin(int score)
        {
            BeginSteps(ChainActivator.Force, m_random.Next());
            m_chain.ForceWin(score);
            return EndSteps(true);
        }

        public List<Step> ForceFail()
        {
            BeginSteps(ChainActivator.Force, m_random.Next());
            m_chain.ForceFail();
            return EndSteps(true);
        }

        public List<Step> Interrupt()
        {
            if (State != GameState.Run)
                return null;

            BeginSteps(ChainActivator.Interrupt, m_random.Next());
            return EndSteps(true);
        }

        public List<Step> DestroyJewels(params Index2D[] indices)
        {
            if (State != GameState.Run)
                return null;

            BeginSteps(ChainActivator.Other, m_random.Next());
            StepHelper.DestroyJewels(m_chain, true, indices);
            return EndSteps(true);
        }

        public List<Step> DestroyRandomJewels(int number)
        {
            if (State != GameState.Run)
                return null;

            BeginSteps(ChainActivator.Other, m_random.Next());

            // Queues the random-destroy step, then runs a process, normalize, process sequence on
            // the same chain before closing it.
            m_chain.AddStep(new ActivateDestroyRandomBonusStep(m_chain, number), true);
            StepHelper.ProcessGrid(m_chain, true);
            StepHelper.NormalizeGrid(m_chain, true);
            StepHelper.ProcessGrid(m_chain, true);

            return EndSteps(true);
        }

        public List<Step> ActivateBoomBonus(Index2D index, int radius = -1)
        {
            if (State != GameState.Run)
                return null;

            BeginSteps(ChainActivator.Other, m_random.Next());
            StepHelper.ActivateBoomBonus(m_chain, true, index, radius);
            return EndSteps(true);
        }

        public List<Step> ChangeJewel(Index2D index, int cellId, bool isCandy = false)
        {
            if (State != GameState.Run)
                return null;

            BeginSteps(ChainActivator.Other, m_random.Next());

            m_chain.AddStep(new ChangeJewelStep(m_chain, index, cellId, isCandy), true);
            StepHelper.ProcessGrid(m_chain, true);

            return EndSteps(true);
        }

        public List<Step> Shuffle()
        {
            if (State != GameState.Run)
                return null;

            BeginSteps(ChainActivator.Move, m_random.Next());

            m_chain.AddStep(new ShuffleStep(m_chain), true);
            StepHelper.ProcessGrid(m_chain, true);

            return EndSteps(true);
        }



        public List<Step> Move(Move move)
        {
            if (State != GameState.Run)
                return null;

            // Both the swapped cell and its neighbour must lie inside the grid and not be void;
            // otherwise an exception is thrown before any chain is opened.
            if (!Grid.HasCell(move.Index) || !Grid.HasCell(move.Neighbor) ||
                Grid[move.Index].IsVoid() || Grid[move.Neighbor].IsVoid())
            {
                throw new Exception("Move doesn't valid: " + move);
            }

            BeginSteps(ChainActivator.Move, m_random.Next());
            m_chain.Move(move, true);
            return EndSteps(true);
        }

        /// <summary>
        /// Builds its own chain from the caller's seed with the flag false and ends it without
        /// spawns. It bypasses BeginSteps and EndSteps, so m_chain, m_state, m_progress and m_grid
        /// are not updated here. The caller inspects the returned chain instead.
        /// </summary>
        public StepChain CheckManyMoves(Move move, int seed)
        {
            if (State != GameState.Run)
                return null;

            if (!Grid.HasCell(move.Index) || !Grid.HasCell(move.Neighbor) ||
                Grid[move.Index].IsVoid() || Grid[move.Neighbor].IsVoid())
            {
                throw new Exception("Move doesn't valid: " + move);
            }
            StepChain chain = new StepChain(m_data, m_progress, m_grid, seed, ChainActivator.Move, false);
            chain.Move(move, false);
            chain.End(false);
            return chain;
        }

        public List<Step> ReplaceJewels(Index2D index1, Index2D index2)
        {
            if (State != GameState.Run)
                return null;

            BeginSteps(ChainActivator.Other, m_random.Next());
            StepHelper.ReplaceJewels(m_chain, true, index1, index2);

            return EndSteps(true);
        }

        /// <summary>
        /// Guards the single open chain: a second BeginSteps before EndSteps throws.
        /// </summary>
        protected void BeginSteps(ChainActivator activator, int seed)
        {
            if (m_chain != null)
            {
                throw new Exception("BeginSteps can be called once before EndSteps");
            }

            m_chain = new StepChain(m_data, m_progress, m_grid, seed, activator, true);
        }

        /// <summary>
        /// Throws when no chain is open; on success m_chain is cleared so the next action can
        /// begin.
        /// </summary>
        protected List<Step> EndSteps(bool allowSpawns)
        {
            if (m_chain == null)
            {
                throw new Exception("EndSteps can be called once before BeginSteps");
            }

            // The list returned by End must be non-empty, since Last throws on an empty sequence.
            List<Step> restSteps = m_chain.End(allowSpawns);

            m_progress = m_chain.Progress;
            m_winProgress = m_chain.WinProgress;
            // Copies contents into the existing grid, so outside holders of Grid see the result.
            m_grid.CopyFrom(m_chain.Grid);

            if (restSteps.Last() is EndGameStep)
            {
                m_state = GameState.End;
            }

            m_chain = null;
            return restSteps;
        }
    }
}
