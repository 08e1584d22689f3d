/*
 * Turns the chain's found matches into destroyed cells and new boosters. The constructor first
 * works out, for each match, which cell changed against the chain's StartGrid and along which
 * axis, and stores both on the Match. CalculateEndGrid then destroys every matched index, asks
 * CellHelper whether the match combines into a booster, and records in Boosters the index where
 * that booster should appear.
 */
using Core;
using Core.Collections;
using Puzzle.Cells;
using Puzzle.Conditions;
using Puzzle.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Puzzle.Steps
{
    /// <summary>
    /// Шаг схлопывания совпадений.
    /// </summary>
    public class MatchStep : GameStep
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="MatchStep"/>.
        /// </summary>
        /// <param name="chain">Цепочка шагов.</param>
        /// <param name="matches">Поиск совпадений.</param>
        public MatchStep(StepChain chain, List<Match> matches) : base(chain)
        {
            m_matches = matches;
            m_boosters = new Dictionary<Index2D, ICell>();
            // Runs in the constructor against the chain's Grid and StartGrid, so the axis and move
            // point are set before CalculateEndGrid reads them.
            FindAxisAndBoosterPointForMatches(chain, matches);
        }

        /// <summary>
        /// Найденные совпадения.
        /// </summary>
        public List<Match> Matches
        {
            get { return m_matches; }
        }

        /// <summary>
        /// Бустеры, возникшие в результате совпадений.
        /// </summary>
        public Dictionary<Index2D, ICell> Boosters
        {
            get { return m_boosters; }
        }

        /// <summary>
        /// Бустеры, возникшие в результате совпадений.
        /// </summary>
        private Dictionary<Index2D, ICell> m_boosters = null;

        /// <summary>
        /// Найденные совпадения.
        /// </summary>
        private List<Match> m_matches = null;

        /// <summary>
        /// Вычисляет результат шага в EndGrid.
        /// </summary>
        protected override void CalculateEndGrid()
        {
            foreach (var match in m_matches)
            {
                foreach(Index2D ind in match.Indices) {
                    Destroy(ind, true);
                }
                // Combines using the axis chosen in the constructor; a null result means this
                // match yields no booster.
                ICell combined = CellHelper.TryCombineMatch(m_chain.Data.Settings,match, match.LastMoveAxis);
                if (combined != null)
                {
                    // When the moved cell is a BoomBooster, the new booster goes to another cell
                    // of the match, chosen with the chain's Random. The first choice is any cell
                    // that is neither a BoomBooster nor a FreezedCell, then any neighbour of the
                    // move point that is not a BoomBooster, then any cell that is not a
                    // BoomBooster. If all three lists are empty, no booster is recorded. These
                    // checks read EndGrid after the Destroy calls above.
                    if (EndGrid[match.LastMovePoint] is BoomBooster)
                    {
                        var list = match.Indices.Where(a => EndGrid[a] is BoomBooster == false && EndGrid[a] is FreezedCell == false).ToList();
                        if (list.Count > 0)
                        {
                            int index = m_chain.Random.Next(0, list.Count);
                            m_boosters.Add(list[index], combined);
                        }
                        else
                        {
                            list = match.Indices.Where(a => EndGrid[a] is BoomBooster == false 
                                    && match.LastMovePoint.Neighdors.Contains(a)).ToList();
                            if (list.Count > 0)
                            {
                                int index = m_chain.Random.Next(0, list.Count);
                                m_boosters.Add(list[index], combined);
                            }
                            else
                            {
                                list = match.Indices.Where(a => EndGrid[a] is BoomBooster == false).ToList();
                                if (list.Count > 0)
                                {
                                    int index = m_chain.Random.Next(0, list.Count);
                                    m_boosters.Add(list[index], combined);
                                }
                            }
                        }
                    }
                    else
                    {
                        m_boosters.Add(match.LastMovePoint, combined);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first matched index whose EndGrid cell is free; First throws
        /// InvalidOperationException if there is none.
        /// </summary>
        private Index2D GetCenter(Match match)
        {
            return  match.Indices.First(c => EndGrid[c].IsFree());
        }
        
        /// <summary>
        /// Находит ось перемещения элемента и точку бустера. 
        /// из-за каскадов в матче могут быть шары, которые не сдвигались, а наоборот родились на месте, 
        /// поэтому сначала находим двигающийся шар, а затем определяем ось движения
        /// </summary>
        /// <param name="chain">Цепочка вызова</param>
        /// <param name="matches">Матч.</param>
        private void FindAxisAndBoosterPointForMatches(StepChain chain, List<Match> matches)
        {
            foreach (var match in matches)
            {
                foreach (Index2D ind in match.Indices)
                {
                    if (chain.Grid[ind].Id != chain.StartGrid[ind].Id)
                    {
                        match.LastMovePoint = ind;
                        match.LastMoveAxis = Axis2D.X;
                        if (ind.Left.I >= 0 && chain.Grid[ind.Left].Id != chain.StartGrid[ind.Left].Id
                            && chain.Grid[ind].Id == chain.StartGrid[ind.Left].Id
                            || ind.Right.I < chain.Grid.Columns && chain.Grid[ind.Right].Id != chain.StartGrid[ind.Right].Id
                            && chain.Grid[ind].Id == chain.StartGrid[ind.Right].Id)
                        {
                            match.LastMoveAxis = Axis2D.Y;
                        }
                        break;
                    }
                }
            }
        }
    }
}
