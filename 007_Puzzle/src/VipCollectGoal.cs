/*
 * Serializable goal listing the jewel config ids to collect and how many are needed.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class VipCollectGoal
{
    public VipCollectGoal()
    {
        ConfigIds = new List<int>();
        Count = 0;
    }

    public List<int> ConfigIds { get; set; }
    public int Count { get; set; }
}
