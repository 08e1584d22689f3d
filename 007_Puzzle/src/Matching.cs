/*
 * Detects match-three patterns on a CellGrid: vertical and horizontal runs of three or more cells
 * with the same Id, and 2×2 squares of one Id. HasMatches only answers yes or no and stops at the
 * first pattern it finds. FindMatches collects every run and square with FindLines, then merges
 * overlapping ones of the same Type in CombineLines. FindMoves swaps each movable cell with a
 * neighbour in place, asks IsInMatch about both cells and swaps them back, so the grid is briefly
 * changed during enumeration. IsNormalCell is the shared test that excludes cells outside the
 * grid, void cells and free cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Puzzle {
    public static class Matching {
        /// <summary>
        /// Offsets of the four cells of a 2×2 square from its top-left corner, the corner itself
        /// included; the square checks in HasMatchesInternal, FindLines and IsInMatch all use them.
        /// </summary>
        private static List<Index2D> s_squareOffsets = new List<Index2D> { 
            new Index2D(0,0), 
            new Index2D(0,1), 
            new Index2D(1,0), 
            new Index2D(1,1) };

        /// <summary>
        /// Any() stops the lazy FindMovesInternal at the first move it yields; the trial swap is
        /// undone before each yield, so stopping early leaves the grid as it was.
        /// </summary>
        public static bool HasMoves(CellGrid grid) {
            return FindMovesInternal(grid).Any();
        }

        public static bool HasMatches(CellGrid grid) {
            return HasMatchesInternal(grid);
        }

        public static List<Match> FindMatches(CellGrid grid) {
            return FindMatchesInternal(grid);
        }

        public static List<Move> FindMoves(CellGrid grid) {
            return FindMovesInternal(grid).ToList();
        }

        /// <summary>
        /// Runs the same scans as FindLines, but returns true as soon as any vertical run,
        /// horizontal run or square is seen, without building Match objects.
        /// </summary>
        private static bool HasMatchesInternal(CellGrid grid) {
            for (int i = 0; i < grid.Columns; i++) {
                // Starts stop two lines before the end, because no run of three can begin there.
                for (int j = 0; j < grid.Lines - 2; j++) {
                    Index2D index = new Index2D(i, j);
                    if (!IsNormalCell(grid, index) || !grid[index].Matchable)
                        continue;

                    int count = 0;
                    int id = grid[index].Id;
                    // Only the start cell must be Matchable; the following cells need only be
                    // normal and share its Id, and counting stops at three.
                    for (; j < grid.Lines && count != 3; j++) {
                        index = new Index2D(i, j);
                        if (IsNormalCell(grid, index) && grid[index].Id == id) {
                            count++;
                        }
                        else {
                            // Steps back so the outer j++ lands on the cell that broke the run and
                            // tries it as a new start; e.g. ids A A B B B in a column: the A run
                            // breaks at j=2, j becomes 1, and the outer loop resumes at 2 and
                            // finds the B run.
                            j--;
                            break;
                        }
                    }
                    if (count == 3) {
                        return true;
                    }
                }
            }

            for (int j = 0; j < grid.Lines; j++) {
                for (int i = 0; i < grid.Columns - 2; i++) {
                    Index2D index = new Index2D(i, j);
                    if (!IsNormalCell(grid, index) || !grid[index].Matchable)
                        continue;

                    int count = 0;
                    int id = grid[index].Id;
                    for (; i < grid.Columns && count != 3; i++) {
                        index = new Index2D(i, j);
                        if (IsNormalCell(grid, index) && grid[index].Id == id) {
                            count++;
                        }
                        else {
                            i--;
                            break;
                        }
                    }
                    if (count == 3) {
                        return true;
                    }
                }
            }

            // Each (i, j) is the top-left corner of a candidate 2×2 square, so the last column and
            // line are never corners. Only the corner is checked for being normal and Matchable;
            // the other three cells need only exist and share its Id.
            for (int i = 0; i < grid.Columns - 1; i++) {
                for (int j = 0; j < grid.Lines - 1; j++) {
                    Index2D startIndex = new Index2D(i, j);
                    if (!IsNormalCell(grid, startIndex) || !grid[i, j].Matchable)
                        continue;

                    bool isMatch = true;
                    foreach (Index2D delta in s_squareOffsets) {
                        int nI = i + delta.I;
                        int nJ = j + delta.J;
                        if (!grid.HasCell(nI, nJ) || grid[i, j].Id != grid[nI, nJ].Id) {
                            isMatch = false;
                            break;
                        }
                    }

                    if (isMatch) {
                        return true;
                    }
                }
            }
            return false;
        }

        private static List<Match> FindMatchesInternal(CellGrid grid) {
            List<Match> lines = FindLines(grid);
            return CombineLines(lines);
        }

        /// <summary>
        /// Lazily yields moves whose two cells either combine (Interaction.CanCombine) or produce a
        /// match after being swapped. Left and Up sides are skipped, so only the remaining sides
        /// are tried from each cell.
        /// </summary>
        public static IEnumerable<Move> FindMovesInternal(CellGrid grid) {
            List<Move> usedMoves = new List<Move>();
            Side2D[] sides = Enum.GetValues(typeof(Side2D)).OfType<Side2D>().ToArray();
            foreach (Index2D index in grid.Indices()) {
                if (!grid[index].Movable) continue;
                foreach (Side2D side in sides) {
                    if (side == Side2D.Left || side == Side2D.Up) {
                        continue;
                    }
                    Move move = new Move(side, index);
                    if (usedMoves.Contains(move)) {
                        continue;
                    }

                    Index2D neighbour = move.Neighbor;
                    // Both the cell and its neighbour must exist and be Movable.
                    if (grid.HasCell(neighbour) && grid[neighbour].Movable) {
                        if (Interaction.CanCombine(grid, index, neighbour)) {
                            yield return move;
                        }
                        else {
                            // Trial swap in the live grid; both positions are tested because
                            // either moved cell may complete a pattern. The swap is reverted
                            // before the yield, so callers never see the swapped grid, but the
                            // grid must not be read elsewhere while this runs.
                            ICell held = grid[index];
                            grid[index] = grid[neighbour]; 
                            grid[neighbour] = held;
                            bool makesMatch = IsInMatch(grid, index) || IsInMatch(grid, neighbour);
                            grid[neighbour] = grid[index];
                            grid[index] = held;
                            if (makesMatch) {
                                yield return move;
                            }
                        }
                    }
                    usedMoves.Add(move);
                }
            }
        }

        /// <summary>
        /// Returns every maximal vertical run and horizontal run of three or more, then every 2×2
        /// square, each as a separate Match; overlaps between them are left for CombineLines. The
        /// single usedIndex list is cleared and refilled for each candidate.
        /// </summary>
        private static List<Match> FindLines(CellGrid grid) {
            List<Index2D> usedIndex = new List<Index2D>(Math.Max(grid.Columns, grid.Lines));
            List<Match> result = new List<Match>(grid.Columns + grid.Lines);

            for(int i = 0; i < grid.Columns; i++) {
                for (int j = 0; j < grid.Lines - 2; j++) {
                    Index2D index = new Index2D(i, j);
                    if (!IsNormalCell(grid, index) || !grid[index].Matchable)
                        continue;

                    usedIndex.Clear();
                    int id = grid[index].Id;
                    // Unlike HasMatchesInternal, this collects the whole run rather than stopping
                    // at three, and cells after the start only need to exist and share its Id.
                    // Example: a column A A A A B gives one Match of four indices, then j steps
                    // back so the B is tried next.
                    for (; j < grid.Lines; j++) {
                        index = new Index2D(i, j);
                        if (grid.HasCell(index) && grid[index].Id == id) {
                            usedIndex.Add(index);
                        }
                        else {
                            j--;
                            break;
                        }
                    }
                    if (usedIndex.Count >= 3) {
                        result.Add(new Match(usedIndex, id));
                    }
                }
            }

            for(int j = 0; j < grid.Lines; j++) {
                for (int i = 0; i < grid.Columns - 2; i++) {
                    Index2D index = new Index2D(i, j);
                    if (!IsNormalCell(grid, index) || !grid[index].Matchable)
                        continue;

                    usedIndex.Clear();
                    int id = grid[index].Id;
                    for (; i < grid.Columns; i++) {
                        index = new Index2D(i, j);
                        if (grid.HasCell(index) && grid[index].Id == id) {
                            usedIndex.Add(index);
                        }
                        else {
                            i--;
                            break;
                        }
                    }
                    if (usedIndex.Count >= 3) {
                        result.Add(new Match(usedIndex, id));
                    }
                }
            }

            // A square is reported for each corner whose three other cells exist and share the
            // corner's Id, so a block of one Id two columns wide and three lines tall yields two
            // overlapping square Matches.
            for (int i = 0; i < grid.Columns - 1; i++) {
                for (int j = 0; j < grid.Lines - 1; j++) {
                    Index2D startIndex = new Index2D(i, j);
                    if (!IsNormalCell(grid, startIndex) || !grid[i, j].Matchable)
                        continue;

                    usedIndex.Clear();
                    usedIndex.Add(startIndex);
                    
                    bool hasMatch = true;
                    foreach (Index2D delta in s_squareOffsets) {
                        int nI = i + delta.I;
                        int nJ = j + delta.J;
                        usedIndex.Add(new Index2D(nI, nJ));
                        if (!grid.HasCell(nI, nJ) || grid[i, j].Id != grid[nI, nJ].Id) {
                            hasMatch = false;
                            break;
                        }
                    }

                    if (hasMatch) {
                        result.Add(new Match(usedIndex, grid[i, j].Id));
                    }
                }
            }

            return result;
        }

        private static List<Match> CombineLines(List<Match> lines) {
            List<Match> visitedLines = new List<Match>(lines.Count);
            List<Match> resultLines = new List<Match>(lines.Count);

            for (int i = 0; i < lines.Count; i++) {
                Match line = lines[i];
                if (visitedLines.Contains(line))
                    continue;

                resultLines.Add(line);
                visitedLines.Add(line);

                bool found = true;
                while (found) {
                    found = false;
                    // !found ends this for loop right after a merge, so the while loop begins a
                    // fresh pass over all lines.
                    for (int j = 0; j < lines.Count && !found; j++) {
                        Match line2 = lines[j];
                        if (visitedLines.Contains(line2))
                            continue;

                        if (line.Type == line2.Type) {
                            foreach (Index2D index in line2.Indices) {
                                if (line.Indices.Contains(index)) {
                                    visitedLines.Add(line2);
                                    line.Add(line2.Indices);
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return resultLines;
        }

        /// <summary>
        /// Returns false for positions outside the grid and for void or free cells; such cells
        /// never start a run or square.
        /// </summary>
        public static bool IsNormalCell(CellGrid grid, Index2D index) {
            if (!grid.HasCell(index) || grid[index].IsVoid() || grid[index].IsFree()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True if the cell lies in a horizontal run of three (counted left and right), a vertical
        /// run of three (counted up and down), or any of the four 2×2 squares that contain it.
        /// </summary>
        public static bool IsInMatch(CellGrid grid, Index2D index) {
            if (!IsNormalCell(grid, index) || !grid[index].Matchable)
                return false;

            int id = grid[index].Id;
            int horizontalRun = 1, verticalRun = 1;
            // Left and right counts add into one horizontalRun, which starts at 1 for the cell
            // itself, so one matching cell on each side already gives 3. Every neighbour walked
            // must be normal, share the Id and be Matchable.
            Index2D temp = index[Side2D.Left];
            while (IsNormalCell(grid, temp) && grid[temp].Id == id && grid[temp].Matchable) {
                horizontalRun++;
                if (horizontalRun == 3)
                    return true;
                temp = temp[Side2D.Left];
            }
            temp = index[Side2D.Right];
            while (IsNormalCell(grid, temp) && grid[temp].Id == id && grid[temp].Matchable) {
                horizontalRun++;
                if (horizontalRun == 3)
                    return true;
                temp = temp[Side2D.Right];
            }
            temp = index[Side2D.Up];
            while (IsNormalCell(grid, temp) && grid[temp].Id == id && grid[temp].Matchable) {
                verticalRun++;
                if (verticalRun == 3)
                    return true;
                temp = temp[Side2D.Up];
            }
            temp = index[Side2D.Bottom];
            while (IsNormalCell(grid, temp) && grid[temp].Id == id && grid[temp].Matchable) {
                verticalRun++;
                if (verticalRun == 3)
                    return true;
                temp = temp[Side2D.Bottom];
            }
            // i and j take only -1 and 0, so temp is each of the four top-left corners of 2×2
            // squares containing the cell; the cells of those squares are checked only for
            // existence and Id.
            for (int i = -1; i < 1; ++i) {
                for (int j = -1; j < 1; ++j) {
                    temp = new Index2D(i + index.I, j + index.J);
                    bool isSquare = true;
                    foreach (Index2D delta in s_squareOffsets) {
                        Index2D pos = temp + delta;
                        if (!grid.HasCell(pos) || id != grid[pos].Id) {
                            isSquare = false;
                            break;
                        }
                    }
                    if (isSquare) {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
