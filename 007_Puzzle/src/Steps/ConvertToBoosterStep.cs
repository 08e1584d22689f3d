/*
 * Turns up to a given number of random occupied plain cells into random boosters and awards a
 * fixed score for each. CalculateEndGrid picks and writes the boosters and fills Indices;
 * ApplyEndGrid then walks Indices to total Score and fill Scores per cell, so it relies on the
 * calculation having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class ConvertToBoosterStep : ChangeGridStep
	{
		private int m_count = 0;
		private Index2D[] m_indices = null;
		private int m_score = 0;
		private Dictionary<Index2D, int> m_scores = null;

		public ConvertToBoosterStep (StepChain chain, int count)
			: base (chain)
		{
			m_count = count;
			m_scores = new Dictionary<Index2D, int>();
		}

		public Index2D[] Indices
		{
			get { return m_indices; }
		}

		public int Score
		{
			get { return m_score; }
		}

		public Dictionary<Index2D, int> Scores
		{
			get { return m_scores; }
		}

		protected override void CalculateEndGrid ()
		{
			List<Index2D> indices = StartGrid.Indices().Where(IsValid).ToList();
			// The count is capped by the candidates: asking for 5 with 3 valid cells converts 3,
			// and with none the array is empty.
			m_indices = new Index2D[Math.Min(m_count, indices.Count)];
			for (int i = 0; i < m_indices.Length; ++i)
			{
				// Removing each pick keeps the indices distinct, so Scores never receives the same
				// key twice.
				Index2D index = indices.Random(m_chain.Random);
				indices.Remove(index);
				EndGrid[index] = GetRandomBooster(index);
				m_indices[i] = index;
			}
		}

		bool IsValid(Index2D index)
		{
			return StartGrid[index] is Cell && ! StartGrid[index].IsFree();
		}

		protected override void ApplyEndGrid ()
		{
			foreach (Index2D index in m_indices)
			{
				this.m_score += GameBridge.ScoreSettings.ScorePerWinConvert;
				m_scores.Add(index, GameBridge.ScoreSettings.ScorePerWinConvert);
			}
		}

		private IBoosterCell GetRandomBooster(Index2D index)
		{
			// Next(0, 3) yields 0, 1 or 2: a horizontal line, a vertical line or a boom booster
			// with the configured radius, each about a third of the time.
			switch (m_chain.Random.Next(0, 3))
			{
				case 0:
					return new LineBooster(StartGrid[index].Id, m_chain.Data.Settings.GetCellId<LineBooster>(), Axis2D.X);
				case 1:
					return new LineBooster(StartGrid[index].Id, m_chain.Data.Settings.GetCellId<LineBooster>(), Axis2D.Y);
				default:
					return new BoomBooster(StartGrid[index].Id, m_chain.Data.Settings.GetCellId<BoomBooster>(), GameBridge.JewelsSettings.BoomBoosterRadius).Default;
			}
		}
	}
}
