/*
 * Picks a given number of cells for a random-destroy bonus, destroys each in the end grid and
 * records it in Targets. Candidates come from three pools: high- and low-priority goal cells from
 * the level's win condition, then a fallback list of random boxes, plain jewels, and boosters or
 * candies, each group shuffled. A roll per target, biased by the chain's help or fail flags,
 * decides whether the high pool is preferred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class ActivateDestroyRandomBonusStep : GameStep
	{
		public List<Index2D> Targets { get; }
		
		int m_number = 0;

		public ActivateDestroyRandomBonusStep (StepChain chain, int targetNumber)
			: base (chain)
		{
			m_number = targetNumber;
			Targets = new List<Index2D>();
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
			
			// Recomputed on every loop pass, because each pick removes an entry from one of the
			// lists.
			Func<int> count = () => high.Count + low.Count + others.Count;
			Func<bool, Index2D> getNextTarget = (priority) =>
			{
				bool highChance = true;
				// Next(100) > 20 holds for 21..99, so 79 of 100 rolls; with NeedHelp that mostly
				// favours the high list, with NeedFail it mostly avoids it, and with neither flag
				// high is always preferred.
				bool changesToHit = m_chain.Random.Next (100) > 20;
				
				if (m_chain.NeedHelp)
					highChance = changesToHit;
				else if (m_chain.NeedFail)
					highChance = !changesToHit;
				
				while (count() > 0)
				{
					// High is preferred only while it still has cells; otherwise low is used if
					// non-empty, and others only once high and low are both empty.
					highChance = (high.Count > 0) && highChance;
					List<Index2D> targetList = priority ? high : low;
					if (!highChance)
					{
						if (low.Count > 0)
							targetList = low;
						else if (high.Count == 0)
							targetList = others;
					}
					// DownJewelCell heads are never popped; a popped index whose EndGrid cell has
					// Id -1 is dropped and the loop tries again.
					if (targetList.Count != 0 && !(EndGrid[targetList[0]] is DownJewelCell))
					{
						Index2D target = targetList[0];
						targetList.RemoveAt(0);
						if (EndGrid[target].Id != -1)
							return target;
					}
					else
					{
						if (low.Count != 0 && !(EndGrid[low[0]] is DownJewelCell))
						{
						  Index2D target = low[0];
						  low.RemoveAt(0);
						  if (EndGrid[target].Id != -1)
							return target;
						}
						else if (high.Count != 0 && !(EndGrid[high[0]] is DownJewelCell))
						{
							Index2D target = high[0];
							high.RemoveAt(0);
							if (EndGrid[target].Id != -1)
								return target;
						}
						else
						{
							// When every usable list head is a DownJewelCell, a random position
							// that is not one is returned, even if it was picked before.
							Index2D rand;

							do
							{
								Random rnd = new Random();
								int line = rnd.Next(0, EndGrid.Lines);
								int column = rnd.Next(0, EndGrid.Columns);
								rand = new Index2D(column, line);
							}
							while (EndGrid[rand] is DownJewelCell);
							return rand;
						}
					}
				}
				throw new Exception("Target for Rocket not found!");
			};
			
			// Each pick is destroyed at once, so later picks see it in EndGrid; only the first
			// call passes priority true.
			for (int i = 0; i < m_number; i++)
			{
				Index2D index = getNextTarget(i == 0);
				Targets.Add(index);
				Destroy(index, false);
			}
		}
		
	}
}
