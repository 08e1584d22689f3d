/*
 * Combines a candy with a booster: every other cell sharing the booster's Id becomes a booster of
 * the same kind, and all of them plus the merge position are queued for activation. Converted
 * lists the turned cells for callers.
 */
using System;
using System.Collections.Generic;
using Core;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class CandyWithBoosterCombineStep : CombineStep<CandyCell, IBoosterCell>
	{
		List<Index2D> m_converted = null;
		public IEnumerable<Index2D> Converted
		{
			get { return m_converted; }
		}

		public CandyWithBoosterCombineStep (StepChain chain, Index2D index1, Index2D index2)
			: base (chain, index1, index2)
		{
			m_converted = new List<Index2D>();
		}

		protected override void CalculateEndGrid (Index2D where)
		{
			// The booster is whichever cell is not the candy, so the pair may arrive in either
			// order.
			IBoosterCell target = (StartGrid[Index1] is CandyCell) ? (IBoosterCell)StartGrid[Index2] : (IBoosterCell)StartGrid[Index1];

			foreach	(Index2D index in StartGrid.Indices())
			{
				if (StartGrid[index].Id == target.Id && index != Index1 && index != Index2)
				{
					if (target is LineBooster)
					{
						// Next(0, 2) yields 0 or 1, giving each converted line booster a random
						// horizontal or vertical axis; other booster kinds use target.Default.
						int rand = m_chain.Random.Next (0, 2);
						Axis2D axis = (rand == 0) ? Axis2D.X : Axis2D.Y;
						EndGrid[index] = new LineBooster (target.Id, target.BoosterId, axis);
					}
					else
						EndGrid[index] = target.Default;

					m_converted.Add(index);
					ShouldActivate.Add(index);
				}
			}

			// The original booster instance lands on Index2, where the base class expects the
			// result after emptying Index1.
			EndGrid[Index2] = target;
			ShouldActivate.Add(Index2);
		}
	}
}
