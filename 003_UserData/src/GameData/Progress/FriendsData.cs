/*
 * Keeps the friend configs from the balance, excluding the one named "Me", and allows lookup by
 * DbId or NetworkId or replacement by DbId.
 */
using System.Collections.Generic;
using System.Linq;
using UserData.Settings;

namespace GameData.Progress
{
    public class FriendsData
    {
        /// <summary>
        /// Returns a new list each time, so changes to it do not reach the stored friends.
        /// </summary>
        public List<FriendConfig> All { get { return new List<FriendConfig>(m_friends); } }
        /// <summary>
        /// Both indexers return null when no friend matches.
        /// </summary>
        public FriendConfig this[int dbId] { get { return m_friends.FirstOrDefault(a => a.DbId == dbId); } }
        public FriendConfig this[string networkId] { get { return m_friends.FirstOrDefault(a => a.NetworkId == networkId); } }

        private List<FriendConfig> m_friends = null;

        public FriendsData()
        {
            m_friends = new List<FriendConfig>();
        }

        public void InternalInitialize(Balance balance)
        {
            var friendConfigs = balance.GetConfigs<FriendConfig>();
            m_friends.AddRange(friendConfigs.Where(a => a.Name != "Me"));
        }

        public void AddOrUpdateFriend(FriendConfig friend, string userName)
        {
            // Removing every entry with the same DbId first leaves the friend in the list once, at
            // the end.
            m_friends.RemoveAll(a => a.DbId == friend.DbId);
            m_friends.Add(friend);
        }
    }
}
