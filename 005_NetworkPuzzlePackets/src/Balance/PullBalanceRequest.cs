/*
 * Client packet carrying a balance as a string, in the same shape as BalanceResponce.
 */
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Balance
{
    public class PullBalanceRequest : ClientPacket
    {
        public string Balance { get; set; }
    }
}
