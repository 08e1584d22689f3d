/*
 * Plain data record for one friend: an account id, profile text, a played flag and a cooldown
 * time.
 */
using System;

namespace Network.Puzzle.Packets.Friends
{
    public class FriendInfo
    {
        public Int32    AccountId   { get; set; }
        public String   Profile     { get; set; }
        public Boolean  Played      { get; set; }
        public DateTime Cooldown    { get; set; }
    }
}
