using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

namespace UI.Extensions
{
    /// <summary>
    /// One row of a score table: avatar, name, score and place. A compact row shows only who it is.
    /// The back is sized by the layout to its texts; BackSizePerc says how far it grew.
    /// </summary>
    public class FriendBestScoreInfo : MonoBehaviour
    {
        [SerializeField] private Image m_avatar;
        [SerializeField] private Text m_name;
        [SerializeField] private Text m_score;
        [SerializeField] private Text m_place;
        [SerializeField] private RectTransform m_back;

        private Vector2 m_backSize;

        public Vector2 BackSizePerc
        {
            get { return new Vector2(m_back.sizeDelta.x / m_backSize.x, m_back.sizeDelta.y / m_backSize.y); }
        }

        private void Awake()
        {
            m_backSize = m_back.sizeDelta;
        }

        /// <summary>
        /// The player, or anyone known only as a network user.
        /// </summary>
        public void Init(string name, User user, int score, int place, bool compact)
        {
            Show(name, score, place, compact);
            user.AvatarRequest(SetAvatar);
        }

        /// <summary>
        /// A friend: an embedded one has its avatar in the bundle of the guid given, a real one gets
        /// it from the network.
        /// </summary>
        public void Init(FriendConfig friend, string guid, int score, int place, bool compact)
        {
            if (friend.Embedded)
            {
                Show(friend.Name, score, place, compact);
                DataManager.GetBundleByGuidAsync<FriendBundle>(guid, bundle => m_avatar.sprite = bundle.Icon);
                return;
            }

            User user = MainManager.Inst.SocialManager.Network.Friends.FirstOrDefault(a => a.Id == friend.NetworkId);
            Show(user != null ? user.FullName : friend.Name, score, place, compact);
            if (user != null)
            {
                user.AvatarRequest(SetAvatar);
            }
        }

        /// <summary>
        /// A friend's best score on the level, without a place.
        /// </summary>
        public void Init(FriendConfig friend, Level level)
        {
            Init(friend, friend.Guid, friend.GetScoreForLevel(level.Config), 0, false);
            m_place.gameObject.SetActive(false);
        }

        private void Show(string name, int score, int place, bool compact)
        {
            m_name.text = name;
            m_score.text = score.ToString();
            m_place.text = place.ToString();
            m_score.gameObject.SetActive(!compact);
            m_place.gameObject.SetActive(!compact);
        }

        private void SetAvatar(Texture2D texture)
        {
            m_avatar.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
