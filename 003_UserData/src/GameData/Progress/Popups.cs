/*
 * Stores popup state: the levels where the rate popup was shown, an interview flag, a win counter
 * and rate-related flags, all starting empty, zero or false.
 */
using System.Collections.Generic;

namespace GameData.Progress
{
    public class Popups
    {
        public List<int> ShownLevelRate { get; set; }

        public bool ShownInterview { get; set; }

        public int WinCounter { get; set; }

        public bool IsRated { get; set; }

        public bool IsCanselRate { get; set; }

        public bool IsRateLater { get; set; }

        public Popups()
        {
            ShownLevelRate = new List<int>();
            ShownInterview = false;
            WinCounter = 0;
            IsRateLater = false;
            IsRated = false;
        }
    }
}
