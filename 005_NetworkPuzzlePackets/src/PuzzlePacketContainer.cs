/*
 * Subclass of PacketContainer that adds no members of its own.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets
{
    public class PuzzlePacketContainer : PacketContainer
    {
    }
}
