// Part of the server stand-in: the cloud copy of an account's profile.
using Network.Core.Packets;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Profile;

namespace PuzzleServer
{
    /// <summary>
    /// Stores the save with its device and time; an empty profile text keeps the stored one.
    /// </summary>
    public class UpdateProfileRequestHandler : RequestHandler<UpdateProfileRequest>
    {
        protected override ServerPacket Answer(UpdateProfileRequest request, Storage storage)
        {
            var account = storage.Accounts[request.AccountId];
            if (!string.IsNullOrEmpty(request.Profile))
                account.Profile = request.Profile;
            account.DeviceId = request.DeviceId;
            account.DeviceName = request.DeviceName;
            account.LastSave = request.LastSave;
            return new EmptyServerPacket();
        }
    }
}
