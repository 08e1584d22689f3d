/*
 * Client packet carrying an array of integer ids, so several items can go in one request.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Gifts
{
    public class DeleteItemsRequest : ClientPacket
    {
        public int[] Ids { get; set; }
    }
}
