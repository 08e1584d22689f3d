using System.Linq;
using Core;
using Puzzle;
using Puzzle.Cells;

namespace Tests.Puzzle
{
    /// <summary>
    /// Builds a CellGrid from text, top line first: a number is a jewel of that colour, "X" a void,
    /// "." an empty cell, "F3" a jewel 3 under one layer of ice, "R3" a rocket, "D" a down jewel.
    /// </summary>
    internal static class Boards
    {
        public static CellGrid Parse(params string[] lines)
        {
            string[][] rows = lines.Select(l => l.Split(' ')).ToArray();
            CellGrid grid = new CellGrid(rows[0].Length, rows.Length);
            for (int j = 0; j < rows.Length; j++)
            {
                for (int i = 0; i < rows[j].Length; i++)
                {
                    grid[i, rows.Length - 1 - j] = ParseCell(rows[j][i]);
                }
            }

            return grid;
        }

        private static ICell ParseCell(string text)
        {
            switch (text[0])
            {
                case 'X': return new VoidCell();
                case '.': return Cell.Empty;
                case 'F': return new FreezedCell(new Cell(int.Parse(text.Substring(1))), 1);
                case 'R': return new RocketCell(int.Parse(text.Substring(1)));
                case 'D': return new DownJewelCell(99);
                default: return new Cell(int.Parse(text));
            }
        }
    }
}
