/*
 * Server reply to a platform login, giving a Result code, profile and User strings, a last save
 * time and a string-keyed friends map.
 */
using System;
using System.Collections.Generic;
using Network.Core.Packets;
using Network.Puzzle.Packets.Friends;

namespace Network.Puzzle.Packets.Login
{
    public class LoginToPlatformResponce : ServerPacket
    {
        /// <summary>
        /// The enum is nested, so other code names it LoginToPlatformResponce.Result; its values
        /// are pinned to 0, 1 and 2.
        /// </summary>
        public enum Result
        {
            Success         = 0,
            ConflictWithOther = 1,
            ConflictWithEmpty = 2,
        }
        public LoginToPlatformResponce()
        {
            // Friends starts as an empty dictionary and is not null until a setter assigns
            // something else.
            Friends = new Dictionary<string, FriendInfo>();
        }
        public Dictionary<string, FriendInfo> Friends { get; set; } 
        public Result LoginResult { get; set; }
        public String Profile { get; set; }
        public String User { get; set; }
        public DateTime LastSave { get; set; }
    }
}
