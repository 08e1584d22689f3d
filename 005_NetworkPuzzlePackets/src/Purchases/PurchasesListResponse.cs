/*
 * Server reply mapping integer purchase ids to PurchaseStatus values; it derives from
 * EmptyServerPacket rather than directly from ServerPacket.
 */
using System.Collections.Generic;
using Network.Puzzle.Types;

namespace Network.Puzzle.Packets.Purchases
{
    public class PurchasesListResponse : EmptyServerPacket
    {
        public PurchasesListResponse()
        {
            // The map starts empty, so it is not null until a setter replaces it.
            Purchases = new Dictionary<int, PurchaseStatus>();
        }

        public Dictionary<int, PurchaseStatus> Purchases { get; set; }
    }
}
