/*
 * Replaces one grid cell with a fresh jewel of the given Id, either a plain Cell or a CandyCell,
 * and exposes the index, Id and candy flag to the caller.
 */
using System;
using Core;
using Core.Utility;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class ChangeJewelStep : ChangeGridStep
	{
		Index2D m_index;
		int m_cellId;
		bool m_isCandy;
		
		public Index2D Index
		{
			get { return m_index; }
		}
		
		public int CellId
		{
			get { return m_cellId; }
		}
		
		public bool IsCandy
		{
			get { return m_isCandy; }
		}

		public ChangeJewelStep(StepChain chain, Index2D index, int cellId, bool isCandy)
			: base(chain)
		{
			m_index = index;
			m_cellId = cellId;
			m_isCandy = isCandy;
		}

		protected override void CalculateEndGrid()
		{
			EndGrid[m_index] = new Cell(m_cellId);
			// The plain cell written first is overwritten when IsCandy is set, so only one of the
			// two remains.
			if (IsCandy)
				EndGrid[m_index] = new CandyCell(m_cellId);
		}
	}
}
