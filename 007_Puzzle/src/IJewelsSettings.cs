using System.Collections.Generic;
using Core;
using Core.Collections;
using Puzzle.Cells;

namespace Puzzle
{
    /// <summary>
    /// Board layout and cell ids of a level. The maps hold -1 where nothing is set.
    /// </summary>
    public interface IJewelsSettings
    {
        IEnumerable<Index2D> EmptyCells { get; }

        /// <summary>
        /// The colour ids that spawn.
        /// </summary>
        IEnumerable<int> Jewels { get; }

        /// <summary>
        /// The config id of a special cell or booster, by its Name constant or type full name.
        /// </summary>
        int GetId(string name);

        IDictionary<int, string> SpecJewelsIdMap { get; }

        IEnumerable<Index2D> JellyCells { get; }
        IEnumerable<Index2D> IceCells { get; }
        ICollection<Index2D> BoxCells { get; }
        ICollection<Index2D> DownJewelCells { get; }
        ICollection<Index2D> ChocoCells { get; }

        Grid<int> LayerCountMap { get; }
        Grid<int> JewelMap { get; }
        Grid<int> BoosterMap { get; }

        /// <summary>
        /// May be null.
        /// </summary>
        IEnumerable<UnderJellyObjectInfo> UnderJellyObjects { get; }

        /// <summary>
        /// Booster id to count.
        /// </summary>
        IEnumerable<KeyValuePair<int, int>> StartBoosters { get; }

        int BoomBoosterRadius { get; }
    }
}
