/*
 * Client packet linking an account to a platform: the platform type and id, a full name and an
 * array of friend strings.
 */
using Network.Core.Packets;
using Core.Types;

namespace Network.Puzzle.Packets.Login
{
    public class LoginToPlatformRequest : ClientPacket
    {
        public int AccountId { get; set; }
        public PlatformType PlatformType { get; set; }
        public string PlatformId { get; set; }
        public string FullName { get; set; }
        public string [] Friends { get; set; }
    }
}
