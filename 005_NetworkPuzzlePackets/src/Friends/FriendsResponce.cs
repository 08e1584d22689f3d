/*
 * Server packet that maps string keys to FriendInfo records.
 */
using System.Collections.Generic;
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Friends
{
    public class FriendsResponce : ServerPacket
    {
        public Dictionary<string,FriendInfo> Friends { get; set; }

        public FriendsResponce()
        {
            // The map starts empty, so Friends is not null until a setter replaces it.
            Friends = new Dictionary<string, FriendInfo>();
        }
    }
}
