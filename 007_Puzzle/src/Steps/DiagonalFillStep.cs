/*
 * Simulates gravity and refill on a copy of the start grid, recording each pass as an Iteration of
 * falls and spawns, then changes the types of newly spawned cells to shape the resulting board.
 * CreateIterations drives EndGrid to a settled state, and FindChangeableCells traces every spawn
 * to where it finally lands. Later stages rewrite only those landing cells, through the stored
 * iteration and spawn position, so the recorded Iterations and EndGrid stay in step. Depending on
 * the chain's flags, the step then breaks automatic matches, removes hint moves and seeds a group
 * that forms a booster; when no match remains it drops a random box or a down jewel into a spawned
 * slot. Every retype also adjusts the chain's per-type JewelsFall counter, which GetNextId reads
 * to keep spawned types balanced.
 */
using Core;
using Core.Collections;
using Core.Utility;
using Puzzle;
using Puzzle.Cells;
using Puzzle.Conditions;
using Puzzle.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Puzzle.Steps
{
    /// <summary>
    /// Шаг падения новых элементов в клетки.
    /// </summary>
    public class DiagonalFillStep : ChangeGridStep
    {
        private Side2D[] m_sides = new Side2D[] { Side2D.Up, Side2D.Left, Side2D.Right, Side2D.Bottom };

        /// <summary>
        /// Grid width and height, copied from StartGrid at the start of CalculateEndGrid.
        /// CreateIterations and CanMove read them, so they must be set before the simulation runs.
        /// </summary>
        private int m_columns = 0;

        private int m_lines = 0;

        /// <summary>
        /// Возможность спавнить элементы.
        /// </summary>
        private readonly bool m_allowSpawn = true;

        /// <summary>
        /// Список итераций, происходящих в конце шага.
        /// </summary>
        private List<Iteration> m_iterations = new List<Iteration>();

        /// <summary>
        /// Landing cells of spawns, grouped by row J with the highest row first, each row in
        /// shuffled order. PlaceSpecialCell walks this list, so special cells go into the topmost
        /// spawned row that still has a plain cell. It stays null until FindChangeableCells runs.
        /// </summary>
        private List<List<KeyValuePair<Index2D, SpawnInfo>>> m_grouped = null;

        /// <summary>
        /// Locates a Spawn record inside Iterations: Iteration indexes the Iterations list, and
        /// Spawn indexes that iteration's Spawns list.
        /// </summary>
        private struct SpawnInfo
        {
            public readonly int Iteration;
            public readonly int Spawn;
            public SpawnInfo(int iteration, int spawn)
            {
                this.Iteration = iteration;
                this.Spawn = spawn;
            }

        }
        /// <summary>
        /// Maps each spawned cell's final landing index in EndGrid to its Spawn record. The
        /// adjustment passes retype only the cells listed here.
        /// </summary>
        private Dictionary<Index2D, SpawnInfo> m_changeable = null;

        /// <summary>
        /// For each landing index, the type ids that ExcludeSpawn has already ruled out. Once a
        /// list holds as many ids as Settings.Types, no further retype is tried for that cell.
        /// </summary>
        private Dictionary<Index2D, List<int>> m_excluded = null;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DiagonalFillStep"/>.
        /// </summary>
        /// <param name="chain">Цепочка шагов.</param>
        /// <param name="allowSpawn">Возможность спавнить элементы.</param>
        public DiagonalFillStep(StepChain chain, bool allowSpawn) : base(chain)
        {
            m_allowSpawn = allowSpawn;
        }

        /// <summary>
        /// Список итераций, происходящих в конце шага.
        /// </summary>
        public List<Iteration> Iterations => m_iterations;

        /// <summary>
        /// Runs the fall simulation and then, only when spawning is allowed, the adjustment passes
        /// in a fixed order. FindChangeableCells must come first because every later pass reads
        /// m_changeable, m_excluded or m_grouped. The final match check runs after all retypes, so
        /// special cells are placed against the finished board.
        /// </summary>
        protected override void CalculateEndGrid()
        {
            m_columns = StartGrid.Columns;
            m_lines = StartGrid.Lines;
            CreateIterations();
            if (m_allowSpawn == false)
                return;

            //если есть спавн, то выполняется подстройка
            FindChangeableCells();
            RemoveAutoMatches();
            if (m_chain.NeedFail)
            {
                RemoveMoves();
            }
            if (m_chain.NeedHelp)
            {
                AddBoosters();
            }
            //если совпадений нет, то клетки заменяются на специальные
            //одна клетка заменяется на рэндомную коробку
            if (Matching.FindMatches(EndGrid).Count == 0)
            {
                PlaceRandomBox();
                //другая клетка заменяется на падающий шар
                PlaceDownJewel();
            }

        }

        /// <summary>
        /// Итерирует список итераций, пока могут происходить изменения в первоначальном гриде.
        /// </summary>
        private void CreateIterations()
        {
            // Each outer pass moves every movable cell at most one step, either straight down past
            // void cells or one diagonal step, and then spawns at most one cell per column. Passes
            // repeat until one changes nothing, and only passes with changes are stored as
            // Iterations.
            bool anychanges = true;

            EndGrid.CopyFrom(StartGrid);

            // A moved cell can land on an index the loops have not reached yet in this pass.
            // Indices listed here are skipped, which keeps that cell from moving twice in one
            // Iteration.
            List<Index2D> exept = new List<Index2D>();
            while (anychanges)
            {
                anychanges = false;

                exept.Clear();
                Iteration iteration = new Iteration();
                //Перебираем все ячейки.
                for (int i = 0; i < m_columns; i++)
                {
                    for (int j = 0; j < m_lines; j++)
                    {
                        Index2D index = new Index2D(i, j);

                        //пропускаем клетку, если она уже была перемещена со своего места.
                        if (exept.Contains(index))
                        {
                            continue;
                        }

                        //Если текущий элемент двигаемый
                        if (EndGrid[index].Movable)
                        {
                            // The search steps down over void cells, which are holes in the board
                            // shape, for at most J steps. A cell can therefore drop across a gap
                            // to the first real cell below it, but it moves only if that cell
                            // exists and is free.
                            Index2D search = index.Bottom;
                            int iterations = index.J;
                            //ищем место для перемещения вниз
                            while (iterations > 0 && EndGrid[search].IsVoid())
                            {
                                search = search.Bottom;
                                iterations--;
                            }

                            if (EndGrid.HasCell(search) && EndGrid[search].IsFree())
                            {
                                EndGrid[search] = EndGrid[index];
                                EndGrid[index] = Cell.Empty;

                                iteration.Moves.Add(new Move() { From = index, To = search });
                                exept.Add(search);
                                anychanges = true;
                                continue;
                            }

                            //если вниз перемещать нельзя

                            search = index.Bottom;
                            //то пробуем двигаться по диагонали неограничено

                            Index2D commit = search.Left;
                            // Diagonal slides try the lower-left cell first, then the lower-right.
                            // CanMove allows the slide only when no movable cell above the target
                            // would fill it straight down, so slides reach gaps that vertical
                            // falls cannot.
                            if (CanMove(commit))
                            {
                                EndGrid[commit] = EndGrid[index];
                                EndGrid[index] = Cell.Empty;

                                iteration.Moves.Add(new Move() { From = index, To = commit });
                                exept.Add(commit);
                                anychanges = true;
                                continue;
                            }

                            commit = search.Right;
                            if (CanMove(commit))
                            {
                                EndGrid[commit] = EndGrid[index];
                                EndGrid[index] = Cell.Empty;

                                iteration.Moves.Add(new Move() { From = index, To = commit });
                                exept.Add(commit);
                                anychanges = true;
                                continue;
                            }
                        }
                    }
                }

                //Если разрешено спавнить, то обрабатываем колонку если она пустая
                if (m_allowSpawn == true)
                {
                    // Refill scans each column from the top row, J = m_lines - 1, downward and
                    // skips void cells. Only the first real cell matters: if it is free, a new
                    // cell is spawned there, otherwise the column gets nothing this pass. Spawned
                    // cells fall in later passes, and FindChangeableCells traces those falls.
                    for (int i = 0; i < m_columns; i++)
                    {
                        for (int j = m_lines - 1; j >= 0; j--)
                        {
                            Index2D current = new Index2D(i, j);
                            //Если текущая клетка вне поля, то пропускаем
                            if (EndGrid[current].IsVoid())
                            {
                                continue;
                            }

                            //если текщий элемент  пуст, то спавним его в текущую клетку.
                            if (EndGrid[current].IsFree())
                            {
                                int id = GetNextId();
                                // Counts the spawned type so that GetNextId can balance types.
                                // Every later retype moves one count from the old type to the new
                                // one.
                                m_chain.Data.JewelsFall[id]++;
                                EndGrid[current] = new Cell(id);
                                iteration.Spawns.Add(new Spawn() { Cell = EndGrid[current], Index = current });
                                anychanges = true;
                                break;
                            }

                            //Если текущий элемент не пуст, то переходим к следущей колонке
                            break;
                        }
                    }
                }
                if (anychanges)
                {
                    m_iterations.Add(iteration);
                }
            }
        }

        /// <summary>
        /// Follows each spawn forward through the Moves of every later Iteration to find where it
        /// ends up in EndGrid. Within one iteration at most one move starts at a given index, so
        /// the first matching From is taken. Example: a spawn at (2,7) in iteration 0, followed by
        /// moves (2,7)-&gt;(2,6) and later (2,6)-&gt;(2,5), is keyed at (2,5).
        /// </summary>
        private void FindChangeableCells()
        {
            m_changeable = new Dictionary<Index2D, SpawnInfo>();
            m_excluded = new Dictionary<Index2D, List<int>>();

            for (int it = 0; it < Iterations.Count; it++)
            {
                Iteration iteration = Iterations[it];
                for (int i = 0; i < iteration.Spawns.Count; i++)
                {
                    Spawn spawn = iteration.Spawns[i];

                    Index2D currentIndex = spawn.Index;

                    for (int it2 = it + 1; it2 < Iterations.Count; it2++)
                    {
                        Iteration iteration2 = Iterations[it2];
                        foreach (var move in iteration2.Moves)
                        {
                            if (move.From == currentIndex)
                            {
                                currentIndex = move.To;
                                break;
                            }
                        }
                    }

                    m_changeable[currentIndex] = new SpawnInfo(it, i);
                    m_excluded[currentIndex] = new List<int>();

                }
            }

            // Rows are sorted by descending J before grouping, and GroupBy keeps that order, so
            // m_grouped[0] is the topmost row that holds a spawned cell. The shuffle inside each
            // row uses the chain's Random.
            m_grouped = m_changeable.OrderByDescending(c => c.Key.J).GroupBy(c => c.Key.J).Select(c => c.ToList()).ToList();
            m_grouped.ForEach(c => c.Shuffle(m_chain.Random));
        }



        /// <summary>
        /// Retypes every spawned cell that currently sits in a match, because a new type can form a
        /// fresh match with a neighbour. It repeats while any retype happened, for at most 5
        /// rounds. A cell whose types are all excluded is left as it is and does not trigger
        /// another round.
        /// </summary>
        private void RemoveAutoMatches()
        {
            bool needCheck = true;
            int count = 5;
            while (needCheck && count > 0)
            {
                count--;
                needCheck = false;
                foreach (var change in m_changeable)
                {
                    if (Matching.IsInMatch(EndGrid, change.Key))
                    {
                        if (ExcludeSpawn(change.Key, EndGrid[change.Key].Id))
                        {
                            needCheck = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Runs up to 5 rounds over the possible swaps that Matching reports for EndGrid. When one
        /// side of a swap is a spawned cell and either side is near a win condition, that spawned
        /// cell is retyped. When neither side is spawned, the swap is tried on the board, at most
        /// one spawned cell that then matches near a win condition is retyped, and the swap is
        /// undone.
        /// </summary>
        private void RemoveMoves()
        {
            bool anychange = true;
            int count = 5;
            while (anychange && count > 0)
            {
                count--;
                anychange = false;
                List<Puzzle.Move> moves = Matching.FindMoves(EndGrid);
                foreach (Puzzle.Move move in moves)
                {
                    var changeIndex = Index2D.Zero;
                    bool canChange = false;
                    // Index is checked before Neighbor, so when both are spawned cells only the
                    // cell at Index is considered for a retype.
                    if (m_changeable.ContainsKey(move.Index))
                    {
                        changeIndex = move.Index;
                        canChange = true;
                    }
                    else if (m_changeable.ContainsKey(move.Neighbor))
                    {
                        changeIndex = move.Neighbor;
                        canChange = true;
                    }

                    // This branch retypes the spawned cell of the move; a retry is needed only when
                    // the type actually changed.
                    if (canChange && (
                        IsNearWinCondition(move.Index, EndGrid, m_chain.Data) || IsNearWinCondition(move.Neighbor, EndGrid, m_chain.Data)))
                    {
                        if (ExcludeSpawn(changeIndex, EndGrid[changeIndex].Id))
                        {
                            anychange = true;
                        }
                        continue;
                    }
                    else if (canChange == false)
                    {
                        // Trial swap. Swapping back afterwards restores the board because
                        // ExcludeSpawn writes only to indices in m_changeable, and neither swapped
                        // index is one of them in this branch.
                        var temp = EndGrid[move.Index];
                        EndGrid[move.Index] = EndGrid[move.Neighbor];
                        EndGrid[move.Neighbor] = temp;
                        foreach (var change in m_changeable)
                        {
                            if (Matching.IsInMatch(EndGrid, change.Key) && IsNearWinCondition(change.Key, EndGrid, m_chain.Data))
                            {
                                if (ExcludeSpawn(change.Key, EndGrid[change.Key].Id))
                                {
                                    anychange = true;

                                    break;
                                }
                            }
                        }
                        temp = EndGrid[move.Index];
                        EndGrid[move.Index] = EndGrid[move.Neighbor];
                        EndGrid[move.Neighbor] = temp;
                    }

                }
            }
        }

        private void AddBoosters()
        {
            // Boosters are added only when the board holds at most two booster, candy or rocket
            // cells and no other DiagonalFillStep is in the chain. The method then groups adjacent
            // spawned cells, picks a group that can form a booster, and retypes every cell of that
            // group to the chosen id.
            if (EndGrid.Indices().Count(c => EndGrid[c] is IBoosterCell || EndGrid[c] is CandyCell || EndGrid[c] is RocketCell) > 2)
            {
                return;
            }

            if (m_chain.Steps.Find(c => c is DiagonalFillStep && c != this) != null)
                return;

            var groups = FingChangeableGroups();

            int cellId;
            List<Index2D> changebleGroup = FindGroupForBooster(groups, out cellId);
            if (changebleGroup != null)
            {
                ICell randomBoxCell = null;
                foreach (var cell in changebleGroup)
                {
                    if (EndGrid[cell] is RandomBoxCell)
                    {
                        randomBoxCell = EndGrid[cell];
                    }

                    ChangeSpawn(cell, cellId);
                }

                // ChangeSpawn overwrites a random box that was among the retyped cells, so the box
                // is moved to another spawned cell chosen at random outside the group. If every
                // spawned cell belongs to the group, the box is not placed again.
                if (randomBoxCell != null)
                {
                    var list = m_changeable.Keys.ToList();
                    list.Shuffle(m_chain.Random);
                    var foundIndex = list.FindIndex(c => changebleGroup.Contains(c) == false);
                    if (foundIndex != -1)
                    {
                        Index2D anotherIndex = list[foundIndex];
                        SpawnInfo spawninfo = m_changeable[anotherIndex];
                        Spawn anotherSpawn = Iterations[spawninfo.Iteration].Spawns[spawninfo.Spawn];
                        anotherSpawn.Cell = randomBoxCell;
                        Iterations[spawninfo.Iteration].Spawns[spawninfo.Spawn] = anotherSpawn;
                        EndGrid[list[foundIndex]] = anotherSpawn.Cell;
                    }
                }

            }
        }

        /// <summary>
        /// Groups spawned indices in a single pass: each index joins the first existing group that
        /// holds a neighbour, or else starts a new group. Groups are never merged, so an index that
        /// touches two groups joins only the first. The order of the groups is then shuffled.
        /// </summary>
        private List<List<Index2D>> FingChangeableGroups()
        {
            List<List<Index2D>> groups = new List<List<Index2D>>();
            foreach (var curr in m_changeable.Keys)
            {
                bool wasadd = false;
                foreach (var group in groups)
                {
                    if (group.Any(c => c.IsNeighbor(curr)))
                    {
                        group.Add(curr);
                        wasadd = true;
                        break;
                    }
                }

                if (wasadd == false)
                {
                    groups.Add(new List<Index2D>() { curr });
                }
            }
            groups.Shuffle(m_chain.Random);

            return groups;
        }


        /// <summary>
        /// For each group, each untried neighbour that is a plain, normal cell outside the spawned
        /// set becomes a candidate type source. The group, together with the spawned cells and
        /// same-id cells connected to the candidate, is tested with CanCombineToBooster. On
        /// success, cellId takes the candidate's id, and smaller sets of group cells are tried for
        /// counts from 1 up to Count - 2 before falling back to the whole group. When nothing
        /// combines, the method returns null with cellId -1.
        /// </summary>
        private List<Index2D> FindGroupForBooster(List<List<Index2D>> groups, out int cellId)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                groups[i].Shuffle(m_chain.Random);

                List<Index2D> nominated = new List<Index2D>();
                foreach (var cell in groups[i])
                {
                    foreach (var neighbor in cell.Neighdors)
                    {
                        if ((nominated.Contains(neighbor) == false && m_changeable.ContainsKey(neighbor) == false && Matching.IsNormalCell(EndGrid, neighbor))
                            && EndGrid[neighbor] is Cell)
                        {
                            nominated.Add(neighbor);
                            //группа обычных ячеек выделенная программистом
                            List<Index2D> indicatedGroup = new List<Index2D>(groups[i]);

                            //рассчитывается реальная по форме группа на основе текущего программерского указания
                            List<Index2D> realGroup = FindRealGroup(neighbor, indicatedGroup);
                            // FindRealGroup may append adjacent spawned cells to indicatedGroup.
                            // The copy made above keeps groups[i] unchanged while indicatedGroup
                            // grows.
                            List<Index2D> calculatedGroup = new List<Index2D>();
                            calculatedGroup.AddRange(indicatedGroup);
                            calculatedGroup.AddRange(realGroup);
                            //если группа расчитаная формально и реально собирается в один бустер.
                            //то изменяем указанную группу так, чтобы достичь эффечта каскада.
                            if (CellHelper.CanCombineToBooster(calculatedGroup))
                            {
                                cellId = EndGrid[neighbor].Id;
                                // With 4 cells in indicatedGroup, counts 1 and 2 are tried. With 2
                                // or fewer cells the loop does not run and the whole group is
                                // returned.
                                for (int count = 1; count < indicatedGroup.Count - 1; count++)
                                {
                                    foreach (var comb in ArrayUtility.Combinations(indicatedGroup, 0, count))
                                    {
                                        calculatedGroup = new List<Index2D>();
                                        calculatedGroup.AddRange(comb);
                                        calculatedGroup.AddRange(realGroup);
                                        if (CellHelper.CanCombineToBooster(calculatedGroup))
                                        {
                                            return comb;
                                        }
                                    }
                                }
                                return indicatedGroup;
                            }
                        }
                    }
                }
            }
            cellId = -1;
            return null;
        }


        /// <summary>
        /// Runs a depth-first flood fill from startIndex using an explicit stack, marking every
        /// popped index as visited. The fill continues through spawned cells, which are appended to
        /// the caller's currentGroup, and through plain normal cells with startIndex's id, which
        /// are collected into realGroup. Other cells stop the fill. Seeding the visited list with
        /// currentGroup keeps the starting group out of realGroup.
        /// </summary>
        private List<Index2D> FindRealGroup(Index2D startIndex, List<Index2D> currentGroup)
        {
            List<Index2D> realGroup = new List<Index2D>() { startIndex };
            Stack<Index2D> stack = new Stack<Index2D>(startIndex.Neighdors);
            List<Index2D> riched = new List<Index2D>(currentGroup);
            riched.Add(startIndex);
            while (stack.Count != 0)
            {
                Index2D processed = stack.Pop();
                if (riched.Contains(processed) == true)
                {
                    continue;
                }

                if (Matching.IsNormalCell(EndGrid, processed))
                {
                    bool found = false;
                    if (m_changeable.ContainsKey(processed))
                    {
                        found = true;
                        currentGroup.Add(processed);
                    }
                    else if (EndGrid[processed].Id == EndGrid[startIndex].Id)
                    {
                        found = true;
                        realGroup.Add(processed);
                    }

                    if (found)
                    {
                        foreach (var case1 in processed.Neighdors)
                        {
                            stack.Push(case1);
                        }
                    }
                }
                riched.Add(processed);
            }
            return realGroup;
        }


        private void PlaceDownJewel()
        {
            DownJewelCondition condition = m_chain.Data.Win.GetCondition<DownJewelCondition>();
            if (condition != null)
            {
                int curAmount = EndGrid.Indices().Count(a => EndGrid[a].Id == condition.Id);
                // A down jewel is placed only when none of its id is on the board and fewer than
                // condition.Count have been completed. Because curAmount is 0 inside this check,
                // the sum reduces to condition.Count.
                if (curAmount == 0 &&  m_chain.Progress.CompletedDownJewels < condition.Count + curAmount)
                {
                    ICell cell = new DownJewelCell(condition.Id);
                    PlaceSpecialCell(cell);
                }
            }
        }

        private void PlaceRandomBox()
        {
            // A box is allowed once the score exceeds half the score goal, using integer division:
            // a goal of 1001 needs a score above 500. The progress flag is cleared before
            // placement is attempted, so it stays cleared even when PlaceSpecialCell finds no
            // slot.
            if (m_chain.Progress.RandomBoxCanBeCreated &&
                 m_chain.Progress.Score > m_chain.Data.Settings.Container.GoalsSettings.ScoreGoal / 2)
            {
                var id = m_chain.Data.Settings.Container.RandomBoxSettings.RandomBoxId;
                ICell cell = new RandomBoxCell(id, m_chain.Data.Settings.Container.RandomBoxSettings.RandomBoxLayerCount);
                m_chain.Progress.RandomBoxCanBeCreated = false;
                PlaceSpecialCell(cell);
            }
        }

        /// <summary>
        /// Replaces the first plain Cell found among the spawned landing cells, scanning rows from
        /// the top, and decrements the JewelsFall count of the replaced type. Spawn is a struct, so
        /// the modified copy must be written back into the Spawns list to keep Iterations in line
        /// with EndGrid. If no spawned cell is a plain Cell, nothing is placed.
        /// </summary>
        private void PlaceSpecialCell(ICell cell)
        {

            for (int i = 0; i < m_grouped.Count; i++)
            {
                List<KeyValuePair<Index2D, SpawnInfo>> group = m_grouped[i];
                group.Shuffle(m_chain.Random);
                foreach (var keyValue in group)
                {

                    if (EndGrid[keyValue.Key] is Cell)
                    {
                        m_chain.Data.JewelsFall[EndGrid[keyValue.Key].Id]--;
                        Spawn spawn = Iterations[keyValue.Value.Iteration].Spawns[keyValue.Value.Spawn];
                        spawn.Cell = cell;
                        Iterations[keyValue.Value.Iteration].Spawns[keyValue.Value.Spawn] = spawn;
                        EndGrid[keyValue.Key] = spawn.Cell;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the id to this index's exclusions and, unless every configured type is already
        /// excluded, redraws until a type that is not excluded comes up. The loop runs at least
        /// once because it starts from the id that was just excluded. Example: with types 1 to 4
        /// and exclusions {1, 3}, draws repeat until 2 or 4 appears. When all types are excluded,
        /// it returns false without changing anything.
        /// </summary>
        private bool ExcludeSpawn(Index2D index, int exclude)
        {
            if (m_excluded[index].Contains(exclude) == false)
                m_excluded[index].Add(exclude);

            if (m_chain.Data.Settings.Types.Length == m_excluded[index].Count)
            {
                return false;
            }

            int cellType = exclude;
            while (m_excluded[index].Contains(cellType) == true)
            {
                cellType = m_chain.Data.Settings.Types.Random(m_chain.Random);
            }

            // The new type may not have been spawned yet, so its counter is created before the
            // increment.
            if (m_chain.Data.JewelsFall.ContainsKey(cellType) == false)
            {
                m_chain.Data.JewelsFall.Add(cellType, 0);
            }

            SpawnInfo spawnInfo = m_changeable[index];
            Spawn spawn = Iterations[spawnInfo.Iteration].Spawns[spawnInfo.Spawn];
            m_chain.Data.JewelsFall[spawn.Cell.Id]--;
            m_chain.Data.JewelsFall[cellType]++;

            spawn.Cell = new Cell(cellType);
            Iterations[spawnInfo.Iteration].Spawns[spawnInfo.Spawn] = spawn;
            EndGrid[index] = spawn.Cell;
            return true;
        }

        /// <summary>
        /// Retypes a spawned cell to the given id without recording an exclusion. Like
        /// ExcludeSpawn, it keeps JewelsFall, the stored Spawn and EndGrid consistent with each
        /// other.
        /// </summary>
        private void ChangeSpawn(Index2D index, int type)
        {
            if (m_chain.Data.JewelsFall.ContainsKey(type) == false)
            {
                m_chain.Data.JewelsFall.Add(type, 0);
            }

            SpawnInfo spawninfo = m_changeable[index];
            Spawn spawn = Iterations[spawninfo.Iteration].Spawns[spawninfo.Spawn];
            m_chain.Data.JewelsFall[spawn.Cell.Id]--;
            m_chain.Data.JewelsFall[type]++;

            spawn.Cell = new Cell(type);
            Iterations[spawninfo.Iteration].Spawns[spawninfo.Spawn] = spawn;
            EndGrid[index] = spawn.Cell;
        }
        /// <summary>
        /// Выбирает случайный, доступный тип для нового элемента.
        /// </summary>
        /// <returns>Тип для нового элемента.</returns>
        private int GetNextId()
        {
            // Uses rejection sampling: a drawn type is accepted only if spawning it keeps its
            // count within 5 of the lowest count in JewelsFall. Example: with counts {1: 3, 2: 9},
            // drawing 2 gives 10 > 3 + 5 and is redrawn, while drawing 1 gives 4 <= 8 and is
            // accepted. A type added here starts at 0, which lowers the minimum for later draws.
            int id = -1;
            Dictionary<int, int> jewelsFall = m_chain.Data.JewelsFall;
            while (true)
            {
                id = m_chain.Data.Settings.Types.Random(m_chain.Random);
                if (jewelsFall.ContainsKey(id) == false)
                {
                    jewelsFall.Add(id, 0);
                }
                int minValue = jewelsFall.Min(a => a.Value);
                if (jewelsFall[id] + 1 <= minValue + 5)
                {
                    break;
                }
            }
            return id;
        }
        /// <summary>
        /// Проверяет, можно ли положить элемент в заданную ячейку.
        /// </summary>
        /// <param name="to">Ячейка, в которую пытаются положить элемент.</param>
        /// <returns>Можно ли положить элемент в заданную ячейку.</returns>
        private bool CanMove(Index2D to)
        {
            if (EndGrid.HasCell(to) == false || EndGrid[to].IsVoid())
            {
                return false;
            }

            if (EndGrid[to].IsFree() == false)
            {
                return false;
            }

            // Walks the target's column upward from the row above it, and the first real, occupied
            // cell decides. If that cell is movable it would fill the target straight down, so the
            // diagonal slide is refused. If only void or free cells lie above, the result is also
            // false.
            for (int j = to.J + 1; j < m_lines; j++)
            {
                Index2D current = new Index2D(to.I, j);
                if (EndGrid[current].IsVoid() || EndGrid[current].IsFree())
                {
                    continue;
                }
                return EndGrid[current].Movable == false;
            }

            return false;
        }

        /// <summary>
        /// Возможное падение ячейки.
        /// </summary>
        public struct Move
        {
            /// <summary>
            /// Ячейка, с которой происходит падение.
            /// </summary>
            public Index2D From;

            /// <summary>
            /// Ячейка, в которую происходит падение.
            /// </summary>
            public Index2D To;
        }

        /// <summary>
        /// Информация о новом элементе в грид.
        /// </summary>
        public struct Spawn
        {
            /// <summary>
            /// Индекс ячейки, куда спавнится.
            /// </summary>
            public Index2D Index;

            /// <summary>
            /// Новый элемент.
            /// </summary>
            public ICell Cell;
        }

        /// <summary>
        /// Итерация, выполняемая на текущем шаге.
        /// </summary>
        public class Iteration
        {
            /// <summary>
            /// Список перемещений элементов.
            /// </summary>
            public List<Move> Moves = new List<Move>();

            /// <summary>
            /// Список новых элементов.
            /// </summary>
            public List<Spawn> Spawns = new List<Spawn>();
        }
    }
}
