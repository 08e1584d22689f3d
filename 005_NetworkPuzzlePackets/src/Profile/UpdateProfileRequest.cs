/*
 * Client packet sending a profile string for an account, together with a device id, a device name
 * and a last save time.
 */
using System;
using Network.Core.Packets;

namespace Network.Puzzle.Packets.Profile
{
    public class UpdateProfileRequest : ClientPacket
    {
        public int AccountId { get; set; }
        public string Profile { get; set; }
        public String DeviceId { get; set; }
        public String DeviceName { get; set; }
        public DateTime LastSave { get; set; }

    }
}
