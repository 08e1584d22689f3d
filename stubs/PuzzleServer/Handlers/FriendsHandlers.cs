// Part of the server stand-in: friends who play, with their previews, and the help cooldowns.
using System;
using System.Collections.Generic;
using Core.Serialization;
using Core.Types;
using GameData.Progress;
using Network.Core.Packets;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Friends;

namespace PuzzleServer
{
    public class FriendsRequestHandler : RequestHandler<FriendsRequest>
    {
        protected override ServerPacket Answer(FriendsRequest request, Storage storage)
        {
            return new FriendsResponce
            {
                Friends = FriendsOf(storage, request.AccountId, request.PlatformType, request.PlatformFriends)
            };
        }

        /// <summary>
        /// The platform friends that have an account here, by platform id, each with a preview of its
        /// stored profile and the time it may help the account again.
        /// </summary>
        public static Dictionary<string, FriendInfo> FriendsOf(Storage storage, int accountId, PlatformType platform,
            string[] platformIds)
        {
            var friends = new Dictionary<string, FriendInfo>();
            foreach (var platformId in platformIds)
            {
                var friend = storage.FindLinked(platform, platformId);
                if (friend == null)
                    continue;
                DateTime cooldown;
                storage.Cooldowns.TryGetValue((accountId, friend.Id), out cooldown);
                var profile = Serializer.Deserialize<Profile>(friend.Profile) ?? new Profile();
                friends[platformId] = new FriendInfo
                {
                    AccountId = friend.Id,
                    Profile = Serializer.Serialize(new ProfilePreview(profile), true),
                    Played = true,
                    Cooldown = cooldown
                };
            }
            return friends;
        }
    }

    public class UpdateFriendRequestHandler : RequestHandler<UpdateFriendRequest>
    {
        protected override ServerPacket Answer(UpdateFriendRequest request, Storage storage)
        {
            storage.Cooldowns[(request.AccountId, request.FriendId)] = request.ReleaseTime;
            return new EmptyServerPacket();
        }
    }
}
