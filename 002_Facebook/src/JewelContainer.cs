/*
 * On first use of the static class, builds a map from each special-jewel config id to its name,
 * read from the balance configs.
 */
using System.Collections.Generic;
using System.Linq;
using UserData.Settings;

public static class JewelContainer
{
    static JewelContainer()
    {
        SpecJewelsIdMap = new Dictionary<int, string>();

        var list = BalanceWrapper.Inst.GetConfigs<SpecJewelConfig>().ToList();
        foreach (var specJewelConfig in list) {
            // Indexer assignment rather than Add, so a repeated id keeps the name of the last
            // config with that id.
            SpecJewelsIdMap[specJewelConfig.Id] = specJewelConfig.Name;
        }
    }

    public static Dictionary<int, string> SpecJewelsIdMap { get; set; }
}
