using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Core.Types;
using GameData.Progress;
using Network.Core.Packets;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Balance;
using Network.Puzzle.Packets.Friends;
using Network.Puzzle.Packets.Gifts;
using Network.Puzzle.Packets.Login;
using Network.Puzzle.Packets.Profile;
using Network.Puzzle.Packets.Purchases;
using Network.Puzzle.Types;
using Xunit;

namespace Tests.Network
{
    [Collection("Network")]
    public class PacketsTests
    {
        /// <summary>
        /// Milliseconds and UTC are set so time values are checked below whole seconds and with
        /// their kind.
        /// </summary>
        private static readonly DateTime Time = new DateTime(2024, 5, 6, 7, 8, 9, 123, DateTimeKind.Utc);

        private static FriendInfo Friend()
        {
            // Profile is JSON inside a JSON string, which checks the escaping.
            return new FriendInfo {AccountId = 4, Profile = "{\"CurrentStar\":2}", Played = true, Cooldown = Time};
        }

        /// <summary>
        /// One instance of each concrete packet type. The first assert below fails when a packet
        /// type is added without an entry here.
        /// </summary>
        private static Packet[] AllPackets()
        {
            return new Packet[]
            {
                new BalanceRequest {Version = 12345678901234UL},
                new BalanceResponce {Balance = "{\"Version\":3}"},
                new PullBalanceRequest {Balance = "{\"Version\":4}"},
                new EmptyServerPacket(),
                new FriendsRequest {AccountId = 1, PlatformFriends = new[] {"f1", "f2"}, PlatformType = PlatformType.Facebook},
                new FriendsResponce {Friends = {{"f1", Friend()}}},
                new UpdateFriendRequest {AccountId = 1, FriendId = 4, ReleaseTime = Time},
                new AddGiftRequest {AccountId = 1, CoinsCount = -5},
                new DeleteItemsRequest {Ids = new[] {3, 4}},
                new ItemsRequest {Platform = PlatformType.VKontakte, To = "f1"},
                new SendItemRequest {Platform = PlatformType.Facebook, From = "f0", To = new[] {"f1", "f2"}, Type = "Life", Message = "hi"},
                new ItemsResponse {Items = {new ItemsResponse.Item {Id = 7, Info = "Life#hi#Ann", From = "f0", Platform = PlatformType.Facebook}}},
                new LoginRequest {AccountId = -1, DeviceId = "d1", DeviceName = "Phone", LastSave = Time},
                new LoginResponce
                {
                    AccountId = 2, Profile = "{}", Result = LoginResult.Conflict, LastSave = Time, DeviceId = "d2",
                    DeviceName = "Tablet", Gifts = new List<Gift> {new Gift {Id = 8, CoinsCount = 100}, new Gift {Id = 9, CoinsCount = 5}}
                },
                new LoginToPlatformRequest
                {
                    AccountId = 2, PlatformType = PlatformType.Odnoklasniki, PlatformId = "p2", FullName = "Ann Lee", Friends = new[] {"f1"}
                },
                new LoginToPlatformResponce
                {
                    Friends = {{"f1", Friend()}}, LoginResult = LoginToPlatformResponce.Result.ConflictWithEmpty,
                    Profile = "{}", User = "Bob", LastSave = Time
                },
                new UpdateProfileRequest {AccountId = 2, Profile = "{\"Id\":2}", DeviceId = "d1", DeviceName = "Phone", LastSave = Time},
                new AddPurchaseRequest {AccountId = 2, Info = "Cake"},
                new AddPurchaseResponce {PurchaseId = 11},
                new PurchasesListRequest {AccountId = 2},
                new PurchasesListResponse {Purchases = {{11, PurchaseStatus.Confirmed}, {12, PurchaseStatus.NeedClarification}}},
                new UpdatePurchaseRequest {PurchaseId = 11, Info = "Street 1, Cake"},
                new UpdatePurchaseStatusRequest {PurchaseId = 11, Status = PurchaseStatus.NeedClarification},
            };
        }

        private static IEnumerable<Type> PacketTypesOf005()
        {
            // Every non-abstract Packet subclass in the container's assembly.
            return typeof(PuzzlePacketContainer).Assembly.GetTypes().Where(c => c.IsSubclassOf(typeof(Packet)) && !c.IsAbstract);
        }

        [Fact]
        public void EveryPacketComesBackFromJsonAsTheSameTypeWithItsValues()
        {
            var packets = AllPackets();
            Assert.Equal(PacketTypesOf005().OrderBy(c => c.FullName), packets.Select(c => c.GetType()).OrderBy(c => c.FullName));
            foreach (var packet in packets)
            {
                var back = Packet.FromJson(packet.ToJson());

                Assert.NotNull(back);
                Assert.Equal(packet.GetType(), back.GetType());
                // Comparing the System.Text.Json output compares every public value without each
                // packet defining equality.
                Assert.Equal(JsonSerializer.Serialize(packet, packet.GetType()), JsonSerializer.Serialize(back, back.GetType()));
            }
        }

        [Theory]
        [InlineData("not json")]
        [InlineData("{\"Balance\":\"b\"}")]
        [InlineData("{\"$type\":\"Network.Puzzle.Packets.NoSuchPacket\",\"PacketType\":\"Server\"}")]
        public void TextThatIsNotAPacketGivesNull(string text)
        {
            Assert.Null(Packet.FromJson(text));
        }

        [Fact]
        public void LoadPacketsRegistersEveryPacketOf005()
        {
            Packet.LoadPackets(new PuzzlePacketContainer());

            // The private static s_packets list is read by name, so renaming that field breaks
            // this test.
            var loaded = (List<Type>) typeof(Packet).GetField("s_packets", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The loaded list may hold more types, but no packet type of this assembly may be
            // missing.
            Assert.Empty(PacketTypesOf005().Except(loaded));
        }
    }
}
