/*
 * Server packet type with no fields of its own; PurchasesListResponse derives from it.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets
{
    public class EmptyServerPacket : ServerPacket
    {
        
    }
}
