// Part of the server stand-in: real-gift purchases and their status.
using System.Linq;
using Network.Core.Packets;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Purchases;
using Network.Puzzle.Types;

namespace PuzzleServer
{
    public class AddPurchaseRequestHandler : RequestHandler<AddPurchaseRequest>
    {
        protected override ServerPacket Answer(AddPurchaseRequest request, Storage storage)
        {
            int id = storage.NextId();
            storage.Purchases[id] = new Storage.Purchase
            {
                AccountId = request.AccountId,
                Info = request.Info,
                Status = PurchaseStatus.Processing
            };
            return new AddPurchaseResponce {PurchaseId = id};
        }
    }

    public class UpdatePurchaseRequestHandler : RequestHandler<UpdatePurchaseRequest>
    {
        protected override ServerPacket Answer(UpdatePurchaseRequest request, Storage storage)
        {
            storage.Purchases[request.PurchaseId].Info = request.Info;
            return new EmptyServerPacket();
        }
    }

    public class UpdatePurchaseStatusRequestHandler : RequestHandler<UpdatePurchaseStatusRequest>
    {
        protected override ServerPacket Answer(UpdatePurchaseStatusRequest request, Storage storage)
        {
            storage.Purchases[request.PurchaseId].Status = request.Status;
            return new EmptyServerPacket();
        }
    }

    public class PurchasesListRequestHandler : RequestHandler<PurchasesListRequest>
    {
        protected override ServerPacket Answer(PurchasesListRequest request, Storage storage)
        {
            var responce = new PurchasesListResponse();
            foreach (var purchase in storage.Purchases.Where(c => c.Value.AccountId == request.AccountId))
                responce.Purchases[purchase.Key] = purchase.Value.Status;
            return responce;
        }
    }
}
