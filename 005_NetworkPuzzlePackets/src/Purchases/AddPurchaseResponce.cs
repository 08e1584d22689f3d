/*
 * Server reply carrying a single integer purchase id.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Purchases
{
    public class AddPurchaseResponce : ServerPacket
    {
        public int PurchaseId { get; set; }
    }
}
