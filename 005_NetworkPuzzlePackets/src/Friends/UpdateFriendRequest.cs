/*
 * Client packet naming an account id, a friend id and a release time as a DateTime.
 */
using System;
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Friends
{
    public class UpdateFriendRequest : ClientPacket
    {
        public Int32    AccountId   { get; set; }
        public Int32    FriendId    { get; set; }
        public DateTime ReleaseTime { get; set; }
    }
}
