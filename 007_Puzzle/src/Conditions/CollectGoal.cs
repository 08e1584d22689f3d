using System;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Settings record of a collect goal: Count jewels of the colour ConfigId.
    /// </summary>
    [Serializable]
    public class CollectGoal
    {
        public CollectGoal(int configId, int count)
        {
            ConfigId = configId;
            Count = count;
        }

        public int ConfigId { get; set; }
        public int Count { get; set; }
    }
}
