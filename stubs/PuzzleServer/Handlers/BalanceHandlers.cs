// Part of the server stand-in: the balance (game settings) requests.
using Core.Serialization;
using Network.Core.Packets;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Balance;
using UserData.Settings;

namespace PuzzleServer
{
    /// <summary>
    /// The stored balance goes only to a client whose version is older.
    /// </summary>
    public class BalanceRequestHandler : RequestHandler<BalanceRequest>
    {
        protected override ServerPacket Answer(BalanceRequest request, Storage storage)
        {
            return new BalanceResponce {Balance = request.Version < storage.BalanceVersion ? storage.Balance : null};
        }
    }

    public class PullBalanceRequestHandler : RequestHandler<PullBalanceRequest>
    {
        protected override ServerPacket Answer(PullBalanceRequest request, Storage storage)
        {
            storage.Balance = request.Balance;
            storage.BalanceVersion = Serializer.Deserialize<Balance>(request.Balance).Version;
            return new EmptyServerPacket();
        }
    }
}
