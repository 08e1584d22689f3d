using System.Collections.Generic;
using Network.Core.Packets;
using Core.Types;

namespace Network.Puzzle.Packets.Gifts
{
    /// <summary>
    /// The items addressed to the recipient of an ItemsRequest. Info reads "Type#Message#UserName".
    /// </summary>
    public class ItemsResponse : ServerPacket
    {
        public class Item
        {
            public int Id { get; set; }
            public string Info { get; set; }
            public string From { get; set; }
            public PlatformType Platform { get; set; }
        }

        public ItemsResponse()
        {
            Items = new List<Item>();
        }

        public List<Item> Items { get; set; }
    }
}
