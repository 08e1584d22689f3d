/*
 * A HUD item that shows one friend's avatar, level and cooldown, and raises OnFriendClick with its
 * config and avatar sprite when selected. Init must run before Select or Unselect, because it
 * caches the RectTransform that selection scales. Selecting scales the item to m_selectedSize and
 * shows the selected background, and Unselect reverses both. Whether a selection goes through
 * depends on the tutorial's friend-choice level and the active cooldown timer.
 */
using System;
using System.Collections;
using System.Linq;
using Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;

namespace CafeHudItems
{
    public class FriendInfo : MonoBehaviour
    {
        private int m_lvl = 1;
        private int m_id = -1;

        [SerializeField] private Vector3 m_selectedSize = Vector3.one;
        [SerializeField] private Image m_avatar;
        [SerializeField] private Text m_level;
        [SerializeField] private FriendInfoTimer m_timer;
        [SerializeField] private Image m_selectedBcg;
        [SerializeField] private Image m_unselectedBcg;
        
        private bool m_isSelected;
        private FriendConfig m_config;
        private RectTransform m_rect;

        public int Id
        {
            get { return m_id; }
        }

        public FriendConfig Config
        {
            get { return m_config; }
        }

        public event Action<FriendConfig, Sprite> OnFriendClick;

        /// <summary>
        /// Ignored while the timer is active in the hierarchy, which lasts until the cooldown ends
        /// and the timer deactivates itself.
        /// </summary>
        private void OnClick()
        {
            if (!m_timer.gameObject.activeInHierarchy)
            {
                m_isSelected = true;
                m_rect.localScale = m_selectedSize;
                m_selectedBcg.gameObject.SetActive(true);
                m_unselectedBcg.gameObject.SetActive(false);
                if (OnFriendClick != null)
                {
                    OnFriendClick(m_config, m_avatar.sprite);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the item is selected, so calling it on an unselected item leaves the
        /// visuals unchanged.
        /// </summary>
        public void Unselect()
        {
            if (m_isSelected)
            {
                m_rect.localScale = Vector3.one;
                m_selectedBcg.gameObject.SetActive(false);
                m_unselectedBcg.gameObject.SetActive(true);
                m_isSelected = false;
            }
        }

        public void Select()
        {
            // Selection is allowed once the tutorial level is at most the current level index plus
            // one. With FriendChoiseLevel 3 and CurrentIndex 2, 3 <= 3 and the click goes through.
            // With CurrentIndex 1, the PlusNFriendSteps bonus count is set to zero instead.
            if (ProfileWrapper.Inst.Tutorial.FriendChoiseLevel <= ProfileWrapper.Inst.Levels.CurrentIndex + 1)
                OnClick();
            else
                ProfileWrapper.Inst.Bonuses[GameData.Progress.BonusType.PlusNFriendSteps].Count = 0;
        }

        public void Init(FriendConfig config, int level, bool isSelect)
        {
            m_config = config;
            StartCoroutine(LoadAvatar());
            m_rect = GetComponent<RectTransform>();
            m_id = m_config.Id;
            m_lvl = level;
            m_level.text = level.ToString();
            m_isSelected = isSelect;
            // The cooldown timer is shown before preselection, so a friend on cooldown is not
            // clicked.
            if (config.Cooldown > DateTime.UtcNow)
            {
                m_timer.gameObject.SetActive(true);
                m_timer.Init(config);
            }

            if (isSelect)
            {
                if (ProfileWrapper.Inst.Tutorial.FriendChoiseLevel <= ProfileWrapper.Inst.Levels.CurrentIndex + 1)
                    OnClick();
                else
                    ProfileWrapper.Inst.Bonuses[GameData.Progress.BonusType.PlusNFriendSteps].Count = 0;
            }
        }

        /// <summary>
        /// Both branches set the sprite in a callback, so the coroutine ends after one frame,
        /// possibly before the avatar arrives.
        /// </summary>
        private IEnumerator LoadAvatar()
        {
            if (m_config.Embedded)
                DataManager.GetBundleByGuidAsync<FriendBundle>(m_config.Guid,
                    friendBundle =>
                    {
                        m_avatar.sprite = friendBundle.Icon;
                    });
            else
            {
                // First throws if no network friend has a matching NetworkId.
                var user = MainManager.Inst.SocialManager.Network.Friends.First(a => a.Id == m_config.NetworkId);
                user.AvatarRequest(tex =>
                {
                    // The sprite covers the whole texture, with its pivot at the centre.
                    m_avatar.sprite = Sprite.Create(tex,
                        new Rect(0f, 0f, tex.width, tex.height),
                        new Vector2(0.5f, 0.5f));
                });
            }

            yield return null;
        }
    }
}
