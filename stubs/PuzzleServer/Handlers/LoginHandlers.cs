// Part of the server stand-in: login of an account and its link to a social platform user.
using System.Collections.Generic;
using GameData.Progress;
using Network.Core.Packets;
using Network.Puzzle.Packets.Login;

namespace PuzzleServer
{
    /// <summary>
    /// An unknown account is made anew. A known one logs in when the device is the one that saved
    /// last or the client's save is not older; otherwise the stored save comes back as a conflict.
    /// </summary>
    public class LoginRequestHandler : RequestHandler<LoginRequest>
    {
        protected override ServerPacket Answer(LoginRequest request, Storage storage)
        {
            var account = storage.FindAccount(request.AccountId);
            if (account == null)
            {
                account = new Storage.Account
                {
                    Id = storage.NextId(),
                    DeviceId = request.DeviceId,
                    DeviceName = request.DeviceName,
                    LastSave = request.LastSave
                };
                storage.Accounts.Add(account.Id, account);
                return new LoginResponce {AccountId = account.Id, Result = LoginResult.NewUser, Gifts = new List<Gift>()};
            }

            if (account.DeviceId == request.DeviceId || account.LastSave <= request.LastSave)
                return new LoginResponce {AccountId = account.Id, Result = LoginResult.Success, Gifts = account.Gifts};

            return new LoginResponce
            {
                AccountId = account.Id,
                Result = LoginResult.Conflict,
                Profile = account.Profile,
                LastSave = account.LastSave,
                DeviceId = account.DeviceId,
                DeviceName = account.DeviceName,
                Gifts = account.Gifts
            };
        }
    }

    /// <summary>
    /// A platform user linked to another account is a conflict with that account's save; an account
    /// linked to another platform user must start anew; otherwise the two are linked.
    /// </summary>
    public class LoginToPlatformRequestHandler : RequestHandler<LoginToPlatformRequest>
    {
        protected override ServerPacket Answer(LoginToPlatformRequest request, Storage storage)
        {
            var account = storage.FindAccount(request.AccountId);
            var linked = storage.FindLinked(request.PlatformType, request.PlatformId);
            var responce = new LoginToPlatformResponce();
            if (linked != null && linked != account)
            {
                responce.LoginResult = LoginToPlatformResponce.Result.ConflictWithOther;
                responce.Profile = linked.Profile;
                responce.User = linked.FullName;
                responce.LastSave = linked.LastSave;
            }
            else if (linked == null && (account == null || account.PlatformId != null))
            {
                responce.LoginResult = LoginToPlatformResponce.Result.ConflictWithEmpty;
            }
            else
            {
                account.Platform = request.PlatformType;
                account.PlatformId = request.PlatformId;
                account.FullName = request.FullName;
                responce.LoginResult = LoginToPlatformResponce.Result.Success;
            }
            responce.Friends = FriendsRequestHandler.FriendsOf(storage, request.AccountId, request.PlatformType,
                request.Friends);
            return responce;
        }
    }
}
