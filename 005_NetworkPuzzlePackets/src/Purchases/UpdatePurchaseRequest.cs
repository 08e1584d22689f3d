/*
 * Client packet pairing a purchase id with an Info string.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Purchases
{
    public class UpdatePurchaseRequest : ClientPacket
    {
        public int PurchaseId { get; set; }
        public string Info { get; set; }
    }
}
