/*
 * Checks RandomBoxDevice.GetItemToSelect without the engine, with three prizes weighted 0, 1 and 3
 * on the Base coefficient and drawn 4000 times.
 */
using System.Linq;
using UserData.Progress;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Cafe
{
    public class RandomBoxTests
    {
        private static RandomBoxDeviceContentConfigValue Prize(string type, float weight)
        {
            var prize = new RandomBoxDeviceContentConfigValue { ContentType = type, ContentCount = 1 };
            prize.ChanceCoefs[BubbleGumChanceCoefType.Base] = weight;
            return prize;
        }

        [Fact]
        public void MachineDrawsItsPrizeByWeight()
        {
            var prizes = new[] { Prize("Money", 0f), Prize("Life", 1f), Prize("HummerBonus", 3f) }.ToList();
            var device = new RandomBoxDevice();

            var drawn = Enumerable.Range(0, 4000).Select(i => device.GetItemToSelect(prizes, BubbleGumChanceCoefType.Base).ContentType).ToList();

            Assert.DoesNotContain("Money", drawn);
            // A weight of 0 never comes up; with weights 1 and 3 the hammer's share is 3/4, about
            // 3000 of 4000 draws, and the range 2800 to 3200 allows for chance.
            Assert.InRange(drawn.Count(type => type == "HummerBonus"), 2800, 3200);
        }
    }
}
