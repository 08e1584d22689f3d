/*
 * Client packet that pairs an account id with a whole-number coin count for a gift.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Gifts
{
    public class AddGiftRequest : ClientPacket
    {
        public int AccountId { get; set; }

        public int CoinsCount { get; set; }
    }
}
