/*
 * Serializable holder for a single goal count, set once by the constructor.
 */
using System;

[Serializable]
public class DownJewelGoal
{
    public DownJewelGoal(int count)
    {
        Count = count;
    }

    public int Count { get; set; }
}
