/*
 * Client packet asking for the purchase list of one account id.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Purchases
{
    public class PurchasesListRequest : ClientPacket
    {
        public int AccountId { get; set; }
    }
}
