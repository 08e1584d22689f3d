/*
 * A booster device item. Each time its status becomes Bought, it adds its configured BoosterCount
 * to the profile's start-booster count for its BoosterId, creating that entry at zero first.
 */
using UserData.Settings;
using Core.Types;
using System;
using Core.Serialization;
using Core;
using Core.Utility;

namespace UserData.Progress
{
    public class BoosterDevice : Item<BoosterDeviceConfig>
    {
        public BoosterDevice() : base()
        {
        }

        internal override void InternalInitialize(bool loaded = false)
        {
            base.InternalInitialize(false);
            OnItemChangeStatus += OnItemChangeStatusHandler;
        }

        private void OnItemChangeStatusHandler(Item item, ItemStatus old)
        {
            // The handler expects events only from this instance and throws for any other item.
            if (item != this)
            {
                throw new Exception("Logic error.");
            }

            if (Status == ItemStatus.Bought)
            {
                if (!m_profile.StartBoosters.ContainsKey(Config.BoosterId))
                {
                    m_profile.StartBoosters[Config.BoosterId] = 0;
                }
                m_profile.StartBoosters[Config.BoosterId] += Config.BoosterCount;
            }
        }
    }
}
