/*
 * Client packet for adding a purchase, pairing an account id with an Info string.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Purchases
{
    public class AddPurchaseRequest : ClientPacket
    {
        public int AccountId { get; set; }
        public string Info { get; set; }
    }
}
