// Part of the server stand-in: coin gifts for an account, and postbox items between platform users.
using System.Linq;
using GameData.Progress;
using Network.Core.Packets;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Gifts;

namespace PuzzleServer
{
    /// <summary>
    /// The gift comes with every later login of the account.
    /// </summary>
    public class AddGiftRequestHandler : RequestHandler<AddGiftRequest>
    {
        protected override ServerPacket Answer(AddGiftRequest request, Storage storage)
        {
            storage.Accounts[request.AccountId].Gifts.Add(new Gift {Id = storage.NextId(), CoinsCount = request.CoinsCount});
            return new EmptyServerPacket();
        }
    }

    /// <summary>
    /// One item per recipient, its Info "Type#Message#sender's name".
    /// </summary>
    public class SendItemRequestHandler : RequestHandler<SendItemRequest>
    {
        protected override ServerPacket Answer(SendItemRequest request, Storage storage)
        {
            var sender = storage.FindLinked(request.Platform, request.From);
            foreach (var to in request.To)
            {
                storage.Items.Add(new Storage.Item
                {
                    Id = storage.NextId(),
                    Platform = request.Platform,
                    From = request.From,
                    To = to,
                    Info = $"{request.Type}#{request.Message}#{sender?.FullName}"
                });
            }
            return new EmptyServerPacket();
        }
    }

    public class ItemsRequestHandler : RequestHandler<ItemsRequest>
    {
        protected override ServerPacket Answer(ItemsRequest request, Storage storage)
        {
            var responce = new ItemsResponse();
            foreach (var item in storage.Items.Where(c => c.Platform == request.Platform && c.To == request.To))
                responce.Items.Add(new ItemsResponse.Item {Id = item.Id, Info = item.Info, From = item.From, Platform = item.Platform});
            return responce;
        }
    }

    public class DeleteItemsRequestHandler : RequestHandler<DeleteItemsRequest>
    {
        protected override ServerPacket Answer(DeleteItemsRequest request, Storage storage)
        {
            storage.Items.RemoveAll(c => request.Ids.Contains(c.Id));
            return new EmptyServerPacket();
        }
    }
}
