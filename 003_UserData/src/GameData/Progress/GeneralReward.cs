/*
 * Describes the reward given per star: a Money amount for each of coins, keys and diamonds, and a
 * count for each bonus type, all starting at zero.
 */
using System.Collections.Generic;
using UserData.Settings;

namespace GameData.Progress
{
    [System.Serializable]
    public class GeneralReward
    {
        public Money CoinsForStar { get; set; }
        public Money KeysForStar { get; set; }
        public Money DiamondsForStar { get; set; }
        public List<BonusSettings> BonusesForStar { get; set; }

        [System.Serializable]
        public class BonusSettings
        {
            public BonusType m_type = BonusType.CandyBoomb;
            public int m_count = 0;
        }

        public GeneralReward()
        {
            CoinsForStar = new Money(Currency.Coins) {Count = 0};
            KeysForStar = new Money(Currency.Keys) {Count = 0};
            DiamondsForStar = new Money(Currency.Dimonds) {Count = 0};
            BonusesForStar = new List<BonusSettings>();
            // Adds one BonusSettings for every value of BonusType, so the list has one zero-count
            // entry per enum member.
            foreach (var bonusType in System.Enum.GetValues(typeof(BonusType)))
            {
                BonusesForStar.Add(new BonusSettings() {m_type = (BonusType)bonusType, m_count = 0});
            }
        }
    }
}
