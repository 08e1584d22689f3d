/*
 * Client packet pairing a purchase id with one of the PurchaseStatus values.
 */
using Network.Core.Packets;
using Network.Puzzle.Types;

namespace Network.Puzzle.Packets.Purchases
{
    public class UpdatePurchaseStatusRequest : ClientPacket
    {
        public int PurchaseId { get; set; }
        public PurchaseStatus Status { get; set; }
    }
}
