using System;
using System.Collections;
using Core;
using Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;

namespace CafeHudItems
{
    public class FriendInfoTimer : MonoBehaviour
    {
        [SerializeField] private Text m_text;

        public void Init(FriendConfig config)
        {
            StartCoroutine(StartTimer(config.Cooldown));
        }

        /// <summary>
        /// The remaining time is FriendBonusCD minus (cooldown minus local now); the loop refreshes
        /// the label once a second until that reaches zero.
        /// </summary>
        private IEnumerator StartTimer(DateTime cooldown)
        {
            var currTimer =
                (Duration)BalanceWrapper.Inst.Settings.General.FriendBonusCD.Span.Subtract(cooldown - DateTime.Now);
            while (currTimer > TimeSpan.Zero)
            {
                m_text.text = currTimer.ToSimpleString();
                yield return new WaitForSeconds(1f);
                currTimer =
                    (Duration)
                        BalanceWrapper.Inst.Settings.General.FriendBonusCD.Span.Subtract(cooldown - DateTime.Now);
            }
            // Deactivating the timer is what makes the owning card clickable again.
            gameObject.SetActive(false);
        }
    }
}
