using System;
using FullSerializer;
using GameData.Settings;
using UserData.Settings;
using GameData.Progress;

namespace UserData.Settings
{
    /// <summary>
    /// Конфиг бабл гума(рандомный кубик)
    /// </summary>
    [Serializable]
    public class RandomBoxConfig : SpecJewelConfig
    {
        /// <summary>
        /// Тип контента, который можно получить после открывания.
        /// <see cref="RandomBoxContentType">Enumeration of all can be containes.</see>
        /// </summary>
        /// <value>The contents.</value>
        public int[] Contents { get; set; }
        public int[] BonusContents { get; set; }

        /// <summary>
        /// Is data contains gift castle coupon.
        /// </summary>
        /// <value><c>true</c> if this instance is real gift coupon; otherwise, <c>false</c>.</value>
        public bool RealGiftCoupon { get; set; }

        /// <summary>
        /// Coef for increasing chance to recive a bonus
        /// </summary>
        public int ChanceCoef { get; set; }

        /// <summary>
        /// Chace to receiving bonus(0-100%)
        /// </summary>
        public float Percent { get; set; }
        /// <summary>
        /// The arrays get one slot per enum value, indexed by the enum's underlying value, so
        /// adding a member resizes them.
        /// </summary>
        public RandomBoxConfig()
        {
            Contents = new int[Enum.GetValues(typeof(RandomBoxContentType)).Length];
            BonusContents = new int[Enum.GetValues(typeof(BonusType)).Length];
            // ChanceCoef starts at 1 and Percent at 100, which means full chance by default.
            ChanceCoef = 1;
            Percent = 100;
        }
    }
}
