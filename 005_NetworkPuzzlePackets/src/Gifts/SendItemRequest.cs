using Network.Core.Packets;
using Core.Types;

namespace Network.Puzzle.Packets.Gifts
{
    /// <summary>
    /// Sends one item of the given Type and Message from the platform id From to each platform id in To.
    /// </summary>
    public class SendItemRequest : ClientPacket
    {
        public PlatformType Platform { get; set; }
        public string From { get; set; }
        public string[] To { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }
}
