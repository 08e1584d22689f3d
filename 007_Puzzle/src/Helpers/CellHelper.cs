using System;
using System.Collections.Generic;
using Core;
using Puzzle.Cells;

namespace Puzzle.Helpers
{
    /// <summary>
    /// Index lookups and the rules that turn a match into a booster.
    /// </summary>
    public static class CellHelper
    {
        /// <summary>
        /// Booster shapes of a match, weakest first.
        /// </summary>
        private enum Shape
        {
            None,
            Square,
            FourInLine,
            Cross,
            FiveInLine
        }

        public static bool HasIndex(this List<Index2D> indices, Index2D index)
        {
            return indices.Contains(index);
        }

        public static bool HasIndex(this List<Index2D> indices, int i, int j)
        {
            return indices.Contains(new Index2D(i, j));
        }

        /// <summary>
        /// The booster of the given behaviour id in the given colour. Line boosters start
        /// horizontal. Throws on an id that names no booster.
        /// </summary>
        public static ICell GetBoosterCell(Settings settings, int boosterId, int colourId)
        {
            if (boosterId == settings.GetCellId<LineBooster>())
            {
                return new LineBooster(colourId, boosterId, Axis2D.X);
            }
            if (boosterId == settings.GetCellId<BoomBooster>())
            {
                return new BoomBooster(colourId, boosterId, settings.Container.JewelsSettings.BoomBoosterRadius);
            }
            if (boosterId == settings.GetCellId<CrossBooster>())
            {
                return new CrossBooster(colourId, boosterId, 0);
            }
            if (boosterId == settings.GetCellId<CandyCell>())
            {
                return new CandyCell(boosterId);
            }
            if (boosterId == settings.GetCellId<RocketCell>())
            {
                return new RocketCell(colourId);
            }

            throw new Exception("Unknown booster id: " + boosterId);
        }

        /// <summary>
        /// What a match leaves behind, judged by its shape: five in a line gives a candy, crossing
        /// lines (L or T) a boom booster, four in a line a line booster on the given axis, a 2x2
        /// square a rocket; anything else null.
        /// </summary>
        public static ICell TryCombineMatch(Settings settings, Match match, Axis2D axis)
        {
            switch (GetShape(match.Indices))
            {
                case Shape.FiveInLine:
                    return new CandyCell(settings.GetCellId<CandyCell>());
                case Shape.Cross:
                    return new BoomBooster(match.Type, settings.GetCellId<BoomBooster>(), settings.Container.JewelsSettings.BoomBoosterRadius);
                case Shape.FourInLine:
                    return new LineBooster(match.Type, settings.GetCellId<LineBooster>(), axis);
                case Shape.Square:
                    return new RocketCell(match.Type);
                default:
                    return null;
            }
        }

        /// <summary>
        /// True when the cells, duplicates allowed, form a shape that makes a booster.
        /// </summary>
        public static bool CanCombineToBooster(List<Index2D> indices)
        {
            return GetShape(indices) != Shape.None;
        }

        private static Shape GetShape(IEnumerable<Index2D> indices)
        {
            HashSet<Index2D> cells = new HashSet<Index2D>(indices);
            int longest = 0;
            bool cross = false;
            bool square = false;
            foreach (Index2D cell in cells)
            {
                int row = Run(cells, cell, 1, 0);
                int column = Run(cells, cell, 0, 1);
                longest = Math.Max(longest, Math.Max(row, column));
                cross |= row >= 3 && column >= 3;
                square |= cells.Contains(cell.Right) && cells.Contains(cell.Up) && cells.Contains(cell.Right.Up);
            }

            if (longest >= 5)
            {
                return Shape.FiveInLine;
            }
            if (cross)
            {
                return Shape.Cross;
            }
            if (longest == 4)
            {
                return Shape.FourInLine;
            }

            return square ? Shape.Square : Shape.None;
        }

        /// <summary>
        /// The length of the unbroken line through cell along the step (di, dj).
        /// </summary>
        private static int Run(HashSet<Index2D> cells, Index2D cell, int di, int dj)
        {
            int count = 1;
            for (Index2D next = new Index2D(cell.I + di, cell.J + dj); cells.Contains(next); next = new Index2D(next.I + di, next.J + dj))
            {
                count++;
            }
            for (Index2D next = new Index2D(cell.I - di, cell.J - dj); cells.Contains(next); next = new Index2D(next.I - di, next.J - dj))
            {
                count++;
            }

            return count;
        }
    }
}
