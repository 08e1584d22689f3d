/*
 * Enumerates complete placements of the level's under-jelly goal rectangles by backtracking over
 * the cells marked UnderJellyObject. FindPlaces groups equal goal sizes and handles the groups in
 * sequence. The first group is searched on the empty grid, and each later group is searched once
 * per partial solution from the previous groups, on a grid rebuilt with that solution's cells
 * marked. FindPlacesInternal recurses cell by cell with CheckObject as the fit test, and the
 * shared s_checked counter, reset on each FindPlaces call, limits the work once a solution exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;
using Utility;
using UserData.Settings;

public static class FullUnderJellyHelper
{
    /// <summary>
    /// Number of CheckObject calls since the last FindPlaces; above 100000 the search stops once it
    /// has a solution.
    /// </summary>
    static int s_checked = 0;

    public static List<List<UnderJellyObjectInfo>> FindPlaces(LevelConfig levelConfig, bool onlyCheck = false)
    {
        s_checked = 0;
		int masterLevelIndex = SingleBehaviour<GameManager>.Inst.Board.Data.Level.MasterLevel;
		MasterLevel level = levelConfig.MLevels[masterLevelIndex];
        // Anonymous-type keys compare by value, so goals of equal size share a group, while a 2×1
        // and a 1×2 goal form separate groups.
        var ujGroups = level.UnderJellyGoals.GroupBy(a => new { X = a.I, Y = a.J });

        List<List<UnderJellyObjectInfo>> result = new List<List<UnderJellyObjectInfo>>();

        bool[] busyArray = new bool[level.Selected.Length];
        for (int i = 0; i < level.Selected.Length; i++)
        {
            busyArray[i] = level.Selected[i] != CellType.UnderJellyObject;
        }

        int groupIndex = 0;
        
        foreach (var group in ujGroups)
        {
            int w = group.Key.X;
            int h = group.Key.Y;

            int objectCount = group.Count();

            if (groupIndex == 0)
            {
                FindPlacesInternal(result, levelConfig, busyArray, new List<UnderJellyObjectInfo>(), w, h, objectCount, onlyCheck);
            }
            else
            {
                // Previous solutions are copied aside because result is replaced by the solutions
                // that extend them.
                List<List<UnderJellyObjectInfo>> prevResult = new List<List<UnderJellyObjectInfo>>();
                prevResult.AddRange(result);

                result = new List<List<UnderJellyObjectInfo>>();
                for (int i = 0; i < level.Selected.Length; i++)
                {
                    busyArray[i] = level.Selected[i] != CellType.UnderJellyObject;
                }

                foreach (List<UnderJellyObjectInfo> infos in prevResult)
                {
                    // Each partial solution gets its own copy of the base grid, and its rectangles
                    // are marked in CheckObject's flat layout, J running down from UpLeftPoint.J.
                    bool[] busyArray2 = (bool[])busyArray.Clone();

                    foreach (UnderJellyObjectInfo uj in infos)
                    {
                        int lvlI_base = uj.UpLeftPoint.I;
                        int lvlJ_base = uj.UpLeftPoint.J;

                        for (int i = 0; i < uj.Size.I; i++)
                        {
                            for (int j = 0; j < uj.Size.J; j++)
                            {
                                busyArray2[((lvlI_base + i) * levelConfig.Lines) + (levelConfig.Lines - (lvlJ_base - j) - 1)] = true;
                            }
                        }
                    }

                    // infos is passed as the working list, so every solution found for this group
                    // starts with the earlier groups' rectangles.
                    FindPlacesInternal(result, levelConfig, busyArray2, infos, w, h, objectCount, onlyCheck);
                }
            }

            groupIndex++;
        }

        // If any group has no solution, the following groups have nothing to extend and the result
        // stays empty.
        if (result.Count == 0)
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// Depth-first search placing objCount more rectangles of one size; list holds the placements
    /// on the current path and is copied into resultList when the count reaches zero.
    /// </summary>
    static void FindPlacesInternal(List<List<UnderJellyObjectInfo>> resultList, LevelConfig levelConfig, bool[] busy, List<UnderJellyObjectInfo> list, int objWidth, int objHeight, int objCount, bool onlyCheck)
    {
        // Nothing stops the search before the first solution; after that, onlyCheck ends it at
        // once, and otherwise the 100000-call budget does.
        if (resultList.Count > 0)
        {
            if (onlyCheck || s_checked > 100000)
            {
                return;
            }
        }

        if (objCount == 0)
        {
            List<UnderJellyObjectInfo> result = new List<UnderJellyObjectInfo>();
            result.AddRange(list);
            resultList.Add(result);
            return;
        }

        for (int i = 0; i < busy.Length; i++)
        {
            if (!busy[i])
            {
                bool[] busyResult = null;

                UnderJellyObjectInfo objectInfoResult = CheckObject(levelConfig, busy, objWidth, objHeight, i, out busyResult);

                if (objectInfoResult != null)
                {
                    list.Add(objectInfoResult);
                    FindPlacesInternal(resultList, levelConfig, busyResult, list, objWidth, objHeight, objCount - 1, onlyCheck);

                    // Removing the placement after the recursive call leaves list as it was before
                    // this branch.
                    list.Remove(objectInfoResult);
                }

                // Rotated orientation; the recursion still passes objWidth and objHeight in the
                // original order, so each level tries both orientations again.
                objectInfoResult = CheckObject(levelConfig, busy, objHeight, objWidth, i, out busyResult);

                if (objectInfoResult != null)
                {
                    list.Add(objectInfoResult);
                    FindPlacesInternal(resultList, levelConfig, busyResult, list, objWidth, objHeight, objCount - 1, onlyCheck);

                    list.Remove(objectInfoResult);
                }

                // Branch that leaves cell i empty: the cell is marked busy in this same array, not
                // a copy, so the mark also stays for the rest of this loop and for the caller that
                // passed the array.
                busy[i] = true;
                FindPlacesInternal(resultList, levelConfig, busy, list, objWidth, objHeight, objCount, onlyCheck);
            }
        }
    }

    /// <summary>
    /// Same fit test and flat layout as FastUnderJellyHelper: the anchor column is index / Lines, J
    /// runs down from Lines - index % Lines - 1, and busyResult is only fully marked when a
    /// placement is returned.
    /// </summary>
    static UnderJellyObjectInfo CheckObject(LevelConfig levelConfig, bool[] busy, int objWidth, int objHeight, int index, out bool[] busyResult)
    {
        s_checked++;

        int lvlI_base = index / levelConfig.Lines;
        int lvlJ_base = levelConfig.Lines - (index % levelConfig.Lines) - 1;

        busyResult = (bool[])busy.Clone();

        bool fitIn = true;

        for (int i = 0; i < objWidth && fitIn; i++)
        {
            if (lvlI_base + i < 0 || lvlI_base + i >= levelConfig.Columns || busyResult[((lvlI_base + i) * levelConfig.Lines) + (levelConfig.Lines - lvlJ_base - 1)])
            {
                fitIn = false;
                break;
            }

            for (int j = 0; j < objHeight; j++)
            {
                if (lvlJ_base - j < 0 || lvlJ_base - j >= levelConfig.Lines || busyResult[((lvlI_base + i) * levelConfig.Lines) + (levelConfig.Lines - (lvlJ_base - j) - 1)])
                {
                    fitIn = false;
                    break;
                }

                busyResult[((lvlI_base + i) * levelConfig.Lines) + (levelConfig.Lines - (lvlJ_base - j) - 1)] = true;
            }
        }

        if (fitIn)
        {
            return new UnderJellyObjectInfo() { Size = new Index2D(objWidth, objHeight), UpLeftPoint = new Index2D(lvlI_base, lvlJ_base) };
        }

        return null;
    }

    /// <summary>
    /// Fails when the goal areas add up to more than the UnderJellyObject cells; otherwise it asks
    /// FindPlaces with onlyCheck for a single solution.
    /// </summary>
    public static bool CheckPlaces(LevelConfig levelConfig)
	{
		int masterLevelIndex = SingleBehaviour<GameManager>.Inst.Board.Data.Level.MasterLevel;
		MasterLevel level = levelConfig.MLevels[masterLevelIndex];
        int needUjCount = 0;

        foreach (Index2D uj in level.UnderJellyGoals)
        {
            needUjCount += uj.I * uj.J;
        }
        
        int haveUjPlaces = level.Selected.Count(a => a == CellType.UnderJellyObject);

        if (needUjCount > haveUjPlaces)
        {
            return false;
        }

        return FindPlaces(levelConfig, true) != null;
    }
}
