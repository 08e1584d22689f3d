/*
 * Client packet with an account id, a platform type and an array of platform friend identifiers as
 * strings.
 */
using Network.Core.Packets;
using Core.Types;

namespace Network.Puzzle.Packets.Friends
{
    public class FriendsRequest : ClientPacket
    {
        public int AccountId { get; set; }
        public string[] PlatformFriends { get; set; }
        public PlatformType PlatformType { get; set; }
    }
}
