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
        /// The cooldown is the UTC time the bonus is free again; the loop refreshes the remaining
        /// time once a second until it reaches zero.
        /// </summary>
        private IEnumerator StartTimer(DateTime cooldown)
        {
            var currTimer = (Duration)(cooldown - DateTime.UtcNow);
            while (currTimer > TimeSpan.Zero)
            {
                m_text.text = currTimer.ToSimpleString();
                yield return new WaitForSeconds(1f);
                currTimer = (Duration)(cooldown - DateTime.UtcNow);
            }
            // Deactivating the timer is what makes the owning card clickable again.
            gameObject.SetActive(false);
        }
    }
}
