/*
 * Server packet returning a balance, which is held as a string rather than a number.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Balance
{
    public class BalanceResponce : ServerPacket
    {
        public string Balance { get; set; }
    }
}
