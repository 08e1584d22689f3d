/*
 * Client packet asking for a balance; it carries only an unsigned 64-bit Version value.
 */
using System;
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Balance
{
    public class BalanceRequest : ClientPacket
    {
        public UInt64 Version { get; set; }
    }
}
