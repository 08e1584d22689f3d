/*
 * Chooses random positions for the level's under-jelly goal rectangles on the cells marked
 * UnderJellyObject. FindPlaces sorts the goal sizes by area, largest first, and makes up to 100
 * greedy attempts. Each attempt walks the goals in order through FindPlacesInternal, which gathers
 * every fitting placement of the current goal in both orientations, picks one at random and
 * recurses with the grid copy returned by CheckObject. If no attempt places every goal, it falls
 * back to FullUnderJellyHelper's exhaustive search and returns one of its solutions at random.
 * CheckPlaces adds a quick area test before the search.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;
using Utility;
using UserData.Settings;

public static class FastUnderJellyHelper
{
    /// <summary>
    /// Incremented on every CheckObject call; this class never resets or reads it.
    /// </summary>
    static int s_checked = 0;

    public static List<UnderJellyObjectInfo> FindPlaces(LevelConfig levelConfig, int mLvl, bool onlyCheck = false)
    {
        MasterLevel level = levelConfig.MLevels[mLvl];

        // Largest area first, so big rectangles are placed while the grid is still mostly free;
        // goals 1×2, 3×2 and 2×2 are tried as 3×2, 2×2, 1×2.
        List<Index2D> jelliList = level.UnderJellyGoals.OrderByDescending(a => a.I * a.J).ToList();

        List<UnderJellyObjectInfo> result = new List<UnderJellyObjectInfo>();

        // A cell is busy unless the level marks it UnderJellyObject; the array uses the same flat
        // layout as Selected, Lines cells per column.
        bool[] busyArray = new bool[level.Selected.Length];
        for (int i = 0; i < level.Selected.Length; i++)
        {
            busyArray[i] = level.Selected[i] != CellType.UnderJellyObject;
        }

        // Every attempt starts from the same busyArray, which stays unchanged because CheckObject
        // only marks its own clone.
        for (int j = 0; j < 100; j++)
        {
            result.Clear();

            FindPlacesInternal(levelConfig, mLvl, jelliList, 0, busyArray, result);

            // A failed attempt stops early and leaves fewer entries than goals, so equal counts
            // mean every goal was placed.
            if (result.Count == jelliList.Count)
            {
                return result;
            }
        }

        // The fallback reads the master level from the board currently held by GameManager rather
        // than mLvl. It returns null when it finds no complete placement, and then this method
        // returns null too.
        List<List<UnderJellyObjectInfo>> resultFull = FullUnderJellyHelper.FindPlaces(levelConfig, onlyCheck);

        System.Random rnd = new System.Random();

        return resultFull == null ? null : resultFull[rnd.Next(0, resultFull.Count)];
    }

    /// <summary>
    /// Places jellies[jellyIndex] and then the remaining goals by tail recursion, with one random
    /// choice per step and no backtracking. When a goal has no fitting place the recursion ends,
    /// and resultList keeps only the goals placed so far.
    /// </summary>
    static void FindPlacesInternal(LevelConfig levelConfig, int mLvl, List<Index2D> jellies, int jellyIndex, bool[] busy, List<UnderJellyObjectInfo> resultList)
    {
        MasterLevel level = levelConfig.MLevels[mLvl];

        if (jellyIndex >= jellies.Count || resultList == null)
        {
            return;
        }

        Dictionary<UnderJellyObjectInfo, bool[]> variantsGood = new Dictionary<UnderJellyObjectInfo, bool[]>();

        for (int i = 0; i < busy.Length; i++)
        {
            if (!busy[i])
            {
                bool[] busyResult = null;

                UnderJellyObjectInfo objectInfoResult = CheckObject(levelConfig, mLvl, busy, jellies[jellyIndex].I, jellies[jellyIndex].J, i, out busyResult);

                if (objectInfoResult != null)
                {
                    // Each variant keeps its own copy of the grid with its cells marked, so the
                    // chosen copy can be passed straight to the next step.
                    variantsGood.Add(objectInfoResult, busyResult);
                }

                objectInfoResult = CheckObject(levelConfig, mLvl, busy, jellies[jellyIndex].J, jellies[jellyIndex].I, i, out busyResult);

                if (objectInfoResult != null)
                {
                    variantsGood.Add(objectInfoResult, busyResult);
                }
            }
        }

        if (variantsGood.Count > 0)
        {
            var rnd = new System.Random();

            int index = rnd.Next(0, variantsGood.Count);

            UnderJellyObjectInfo objectInfo = variantsGood.Keys.ToList()[index];

            resultList.Add(objectInfo);

            FindPlacesInternal(levelConfig, mLvl, jellies, jellyIndex + 1, variantsGood[objectInfo], resultList);
        }
    }

    /// <summary>
    /// Tests whether an objWidth × objHeight rectangle anchored at flat cell index fits on free
    /// cells, marking its cells in a clone of busy returned through busyResult. The anchor column
    /// is index / Lines and its J is counted from the other end of the column: with Lines = 5 and
    /// index 7, column 1 and J = 5 - 2 - 1 = 2.
    /// </summary>
    static UnderJellyObjectInfo CheckObject(LevelConfig levelConfig, int mLvl, bool[] busy, int objWidth, int objHeight, int index, out bool[] busyResult)
    {
        MasterLevel level = levelConfig.MLevels[mLvl];

        s_checked++;

        int lvlI_base = index / levelConfig.Lines;
        int lvlJ_base = levelConfig.Lines - (index % levelConfig.Lines) - 1;

        busyResult = (bool[])busy.Clone();

        bool isGood = true;
        // The rectangle spans columns base to base + width - 1 and J values from base down to base
        // - height + 1, and cell (c, r) sits at flat index c * Lines + (Lines - r - 1). In the
        // example, a 2×2 rectangle covers indices 7, 8, 12 and 13.
        for (int i = 0; i < objWidth && isGood; i++)
        {
            // Rejects a column that leaves the grid, or whose anchor-row cell is taken, before the
            // per-cell loop.
            if (lvlI_base + i < 0 || lvlI_base + i >= levelConfig.Columns || busyResult[((lvlI_base + i) * levelConfig.Lines) + (levelConfig.Lines - lvlJ_base - 1)])
            {
                isGood = false;
                break;
            }

            for (int j = 0; j < objHeight; j++)
            {
                if (lvlJ_base - j < 0 || lvlJ_base - j >= levelConfig.Lines || busyResult[((lvlI_base + i) * levelConfig.Lines) + (levelConfig.Lines - (lvlJ_base - j) - 1)])
                {
                    // This break only leaves the inner loop; the isGood test in the outer loop
                    // condition ends the outer one.
                    isGood = false;
                    break;
                }

                // Marking as it goes also stops the rectangle from overlapping itself, and these
                // marks are what the next goal sees as occupied.
                busyResult[((lvlI_base + i) * levelConfig.Lines) + (levelConfig.Lines - (lvlJ_base - j) - 1)] = true;
            }
        }

        if (isGood)
        {
            return new UnderJellyObjectInfo() { Size = new Index2D(objWidth, objHeight), UpLeftPoint = new Index2D(lvlI_base, lvlJ_base) };
        }

        return null;
    }

    /// <summary>
    /// Same random step as the overload above, except that grid dimensions come from MLevels[mLvl]
    /// instead of the level config.
    /// </summary>
    static void FindPlacesInternal(LevelConfig levelConfig, List<Index2D> jellies, int jellyIndex, bool[] busy, List<UnderJellyObjectInfo> resultList, int mLvl)
    {
        MasterLevel level = levelConfig.MLevels[mLvl];

        if (jellyIndex >= jellies.Count || resultList == null)
        {
            return;
        }

        Dictionary<UnderJellyObjectInfo, bool[]> variantsGood = new Dictionary<UnderJellyObjectInfo, bool[]>();

        for (int i = 0; i < busy.Length; i++)
        {
            if (!busy[i])
            {
                bool[] busyResult = null;

                UnderJellyObjectInfo objectInfoResult = CheckObject(levelConfig, busy, jellies[jellyIndex].I, jellies[jellyIndex].J, i, out busyResult, mLvl);

                if (objectInfoResult != null)
                {
                    variantsGood.Add(objectInfoResult, busyResult);
                }

                objectInfoResult = CheckObject(levelConfig, busy, jellies[jellyIndex].J, jellies[jellyIndex].I, i, out busyResult, mLvl);

                if (objectInfoResult != null)
                {
                    variantsGood.Add(objectInfoResult, busyResult);
                }
            }
        }

        if (variantsGood.Count > 0)
        {
            var rnd = new System.Random();

            int index = rnd.Next(0, variantsGood.Count);

            UnderJellyObjectInfo objectInfo = variantsGood.Keys.ToList()[index];

            resultList.Add(objectInfo);

            FindPlacesInternal(levelConfig, jellies, jellyIndex + 1, variantsGood[objectInfo], resultList, mLvl);
        }
    }

    /// <summary>
    /// Same fit test as the other CheckObject, reading Lines and Columns from the master level.
    /// </summary>
    static UnderJellyObjectInfo CheckObject(LevelConfig levelConfig, bool[] busy, int objWidth, int objHeight, int index, out bool[] busyResult, int mLvl)
    {
        s_checked++;

        int lvlI_base = index / levelConfig.MLevels[mLvl].Lines;
        int lvlJ_base = levelConfig.MLevels[mLvl].Lines - (index % levelConfig.MLevels[mLvl].Lines) - 1;

        busyResult = (bool[])busy.Clone();

        bool isGood = true;
        for (int i = 0; i < objWidth && isGood; i++)
        {
            if (lvlI_base + i < 0 || lvlI_base + i >= levelConfig.MLevels[mLvl].Columns || busyResult[((lvlI_base + i) * levelConfig.MLevels[mLvl].Lines) + (levelConfig.MLevels[mLvl].Lines - lvlJ_base - 1)])
            {
                isGood = false;
                break;
            }

            for (int j = 0; j < objHeight; j++)
            {
                if (lvlJ_base - j < 0 || lvlJ_base - j >= levelConfig.MLevels[mLvl].Lines || busyResult[((lvlI_base + i) * levelConfig.MLevels[mLvl].Lines) + (levelConfig.MLevels[mLvl].Lines - (lvlJ_base - j) - 1)])
                {
                    isGood = false;
                    break;
                }

                busyResult[((lvlI_base + i) * levelConfig.MLevels[mLvl].Lines) + (levelConfig.MLevels[mLvl].Lines - (lvlJ_base - j) - 1)] = true;
            }
        }

        if (isGood)
        {
            return new UnderJellyObjectInfo() { Size = new Index2D(objWidth, objHeight), UpLeftPoint = new Index2D(lvlI_base, lvlJ_base) };
        }

        return null;
    }

    /// <summary>
    /// Rejects early when the summed goal areas exceed the number of UnderJellyObject cells; goals
    /// 2×2 and 3×1 need 7 cells. Otherwise it runs the search with onlyCheck, so the fallback stops
    /// at its first solution.
    /// </summary>
    public static bool CheckPlaces(LevelConfig levelConfig, int mLvl)
    {
        int needUjCount = 0;

        foreach (Index2D uj in levelConfig.MLevels[mLvl].UnderJellyGoals)
        {
            needUjCount += uj.I * uj.J;
        }

        int haveUjPlaces = levelConfig.MLevels[mLvl].Selected.Count(a => a == CellType.UnderJellyObject);

        if (needUjCount > haveUjPlaces)
        {
            return false;
        }

        return FindPlaces(levelConfig, mLvl, true) != null;
    }
}
