/*
 * Fires each listed rocket: for every rocket it picks one target, destroys the rocket and the
 * target in the end grid, and stores the target in Targets in rocket order. Targets come from
 * high- and low-priority goal cells supplied by the win condition, then from a shuffled fallback
 * of random boxes, plain jewels, and boosters or candies. A roll biased by the chain's help or
 * fail flags chooses whether high-priority goals come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class ActivateRocketsStep : GameStep
	{
		public List<Index2D> Rockets { get; }
		public List<Index2D> Targets { get; }

		public ActivateRocketsStep (StepChain chain, List<Index2D> rockets)
			: base (chain)
		{
			Rockets = rockets;
			Targets = new List<Index2D>(Rockets.Count);
		}

		protected override void CalculateEndGrid ()
		{
			List<Index2D> high = new List<Index2D>(), low = new List<Index2D>();
			Data.Win.GetTargetCells(StartGrid, high, low, m_chain.Progress, m_chain.Random);
			ArrayUtility.Shuffle(low, m_chain.Random);
			
			List<Index2D> others = StartGrid.Where(index => StartGrid[index] is RandomBoxCell).ToList();
			ArrayUtility.Shuffle(others, m_chain.Random);
			List<Index2D> cells = StartGrid.Where(index => StartGrid[index].Id != -1 && StartGrid[index] is Cell).ToList();
			ArrayUtility.Shuffle(cells, m_chain.Random);
			others.AddRange(cells);
			cells = StartGrid.Where(index => StartGrid[index] is IBoosterCell || StartGrid[index] is CandyCell).ToList();
			ArrayUtility.Shuffle(cells, m_chain.Random);
			others.AddRange(cells);
			
			Func<int> count = () => high.Count + low.Count + others.Count;
			Func<Index2D> getNextTarget = () =>
			{
				bool highChance = true;
				bool changesToHit = m_chain.Random.Next (100) > 20;
				
				if (m_chain.NeedHelp)
					highChance = changesToHit;
				else if (m_chain.NeedFail)
					highChance = !changesToHit;
				
				while (count() > 0)
				{
					highChance = (high.Count > 0) && highChance;
					// The chosen list is never empty here: high is kept only if it has cells or
					// low and others are both empty, and count() > 0 guarantees the list picked
					// has an entry.
					List<Index2D> targetList = high;
					if (!highChance)
					{
						if (low.Count > 0)
							targetList = low;
						else if (high.Count == 0)
							targetList = others;
					}
					// The head is popped and returned only if its EndGrid cell's Id is not -1;
					// once all lists run dry the method throws.
					Index2D target = targetList[0];
					targetList.RemoveAt(0);
					if (EndGrid[target].Id != -1)
						return target;
				}
				throw new Exception("Target for Rocket not found!");
			};
			
			// Rocket and target are destroyed in the same pass, so each later pick sees the
			// earlier destructions.
			for (int i = 0; i < Rockets.Count; i++)
			{
				Index2D index = getNextTarget();
				Targets.Add(index);
				Destroy(Rockets[i], true);
				Destroy(index, false);
			}
		}
	}
}
