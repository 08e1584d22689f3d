/*
 * Client packet asking for items, identified by a platform type and a To string.
 */
using Network.Core.Packets;
using Core.Types;

namespace Network.Puzzle.Packets.Gifts
{
    public class ItemsRequest : ClientPacket
    {
        public PlatformType Platform { get; set; }
        public string To { get; set; }
    }
}
