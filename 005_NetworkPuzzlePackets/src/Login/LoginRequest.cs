/*
 * Client login packet with an account id, a device id and name, and a last save time.
 */
using System;
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Login
{
    public class LoginRequest : ClientPacket
    {
        public int AccountId { get; set; }
        public String DeviceId { get; set; }
        public String DeviceName { get; set; }
        public DateTime LastSave { get; set; }
    }
}
