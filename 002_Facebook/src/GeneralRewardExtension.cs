using GameData.Progress;

/// <summary>
/// Pays a GeneralReward into the profile: each amount goes to the wallet under its own currency,
/// each bonus entry with a count is added to the profile's bonuses.
/// </summary>
public static class GeneralRewardExtension
{
    public static void GetReward(this GeneralReward reward)
    {
        foreach (UserData.Settings.Money money in new[] { reward.CoinsForStar, reward.KeysForStar, reward.DiamondsForStar })
        {
            if (money.Count != 0)
            {
                ProfileWrapper.Inst.Wallet[money.Type] += money.Count;
            }
        }

        // Entries with no count are skipped: adding zero would still mark the bonus available.
        foreach (GeneralReward.BonusSettings bonus in reward.BonusesForStar)
        {
            if (bonus.m_count != 0)
            {
                ProfileWrapper.Inst.Bonuses.AddBonus(bonus.m_type, bonus.m_count);
            }
        }
    }
}
