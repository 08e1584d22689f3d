/*
 * Spreads chocolate by one cell: it finds every chocolate cell, collects their in-bounds
 * neighbours that can be captured, and turns one random candidate into chocolate. Non-booster
 * candidates are preferred, and boosters are taken only when nothing else qualifies. Index reports
 * the captured cell and stays (-1, -1) when nothing is captured.
 */
using System;
using Core;
using Core.Utility;
using Core.Collections;
using System.Collections.Generic;
using Puzzle.Cells;
using System.Linq;

namespace Puzzle.Steps
{
	public class ChocoCaptureStep : ChangeGridStep
	{
		public Index2D Index { get; set; }
		
		public ChocoCaptureStep(StepChain chain)
			:base(chain)
		{
			Index = new Index2D(-1, -1);
		}
		
		protected override void CalculateEndGrid()
		{
			CaptureRandom();
		}

		void CaptureRandom()
		{
			// Starting from a copy keeps every untouched cell, since at most one index is written
			// afterwards.
			EndGrid.CopyFrom (StartGrid);
			
			List<Index2D> chocos = new List<Index2D>();
			for(int i = 0; i < EndGrid.Columns; ++i)
			{
				for(int j = 0; j < EndGrid.Lines; ++j)
				{
					if(EndGrid[i, j] is ChocolateCell)
						chocos.Add (new Index2D(i, j));
				}
			}
			
			List<Index2D> indices = new List<Index2D>();

			// Each neighbour is checked against the grid edges before it is read; a cell beside
			// two chocolates is added twice, doubling its chance of being drawn.
			foreach(Index2D index in chocos)
			{
				if(index.Up.J < EndGrid.Lines && IsAvailableCellForCapture(EndGrid, index.Up))
			    	indices.Add(index.Up);
				
				if(index.Bottom.J >= 0 && IsAvailableCellForCapture(EndGrid, index.Bottom))
					indices.Add (index.Bottom);
				
				if(index.Left.I >= 0 && IsAvailableCellForCapture(EndGrid, index.Left))
					indices.Add (index.Left);
				
				if(index.Right.I < EndGrid.Columns && IsAvailableCellForCapture(EndGrid, index.Right))
					indices.Add (index.Right);
			}
				
			List<Index2D> noBoosterIndices = indices.Where (a => (EndGrid[a] is IBoosterCell) == false).ToList ();
			
			if(noBoosterIndices.Count > 0)
			{
				int index = m_chain.Random.Next(0, noBoosterIndices.Count);
				Index = noBoosterIndices[index];
				// The new chocolate copies the Id of the first chocolate found; chocos cannot be
				// empty here, because candidates come only from chocolate neighbours.
				EndGrid[Index] = new ChocolateCell(EndGrid[chocos[0]].Id);
			}
			else if (indices.Count > 0)
			{
				int index = m_chain.Random.Next(0, indices.Count);
				Index = indices[index];
				EndGrid[Index] = new ChocolateCell(EndGrid[chocos[0]].Id);
			}
		}
		
		/// <summary>
		/// Rejects void, free, box, down-jewel, random-box, candy, frozen and chocolate cells,
		/// leaving other occupied cells and boosters as candidates.
		/// </summary>
		private bool IsAvailableCellForCapture(CellGrid grid, Index2D index)
		{
			ICell cell = grid[index];
			
			return !cell.IsVoid() && !cell.IsFree() && !(cell is Box) && !(cell is DownJewelCell) && !(cell is RandomBoxCell) && !(cell is CandyCell) && !(cell is FreezedCell) && !(cell is ChocolateCell);
		}
	}
}
