/*
 * Base for steps that merge two swapped cells into one result. The non-generic class checks the
 * pair, empties Index1 and hands Index2 to the subclass to build the combined cell; the generic
 * layer supplies that check from two cell types.
 */
using System;
using Core;
using Core.Utility;

namespace Puzzle.Steps
{
	public abstract class CombineStep : ChangeGridStep
	{
		private Index2D m_index1;
		private Index2D m_index2;

		public Index2D Index1
		{
			get { return m_index1; }
		}

		public Index2D Index2
		{
			get { return m_index2; }
		}

		protected CombineStep (StepChain chain, Index2D index1, Index2D index2)
			: base (chain)
		{
			m_index1 = index1;
			m_index2 = index2;
		}
		
		protected sealed override void CalculateEndGrid ()
		{
			// Sealed so that every subclass runs this check and the clearing of Index1 before its
			// own logic.
			if (!IsValid())
				throw new Exception("one (or even two) cell(s) have wrong types");

			EndGrid[m_index1] = Cells.Cell.Empty;
			CalculateEndGrid(m_index2);
		}

		protected abstract void CalculateEndGrid(Index2D where);
		protected abstract bool IsValid();
	}
	
	public abstract class CombineStep<T1, T2> : CombineStep
		where T1 : ICell
		where T2 : ICell
	{
		protected CombineStep (StepChain chain, Index2D index1, Index2D index2)
			: base (chain, index1, index2)
		{

		}
		
		protected override bool IsValid ()
		{
			// Either order passes: for CombineStep<CandyCell, IBoosterCell>, a booster at Index1
			// and a candy at Index2 is accepted too.
			return (StartGrid[Index1].IsThis(typeof(T1)) && StartGrid[Index2].IsThis(typeof(T2)))
				|| (StartGrid[Index1].IsThis(typeof(T2)) && StartGrid[Index2].IsThis(typeof(T1)));
		}
	}
}
