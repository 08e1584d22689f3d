/*
 * Data for one gift: an id and a coin count.
 */
using System;

namespace GameData.Progress
{
    public class Gift
    {
        public int Id { get; set; }
        public int CoinsCount { get; set; }
    }
}
