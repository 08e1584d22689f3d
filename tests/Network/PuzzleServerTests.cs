using System;
using System.Net;
using System.Net.Sockets;
using Core.Serialization;
using Core.Types;
using GameData.Progress;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Balance;
using Network.Puzzle.Packets.Friends;
using Network.Puzzle.Packets.Gifts;
using Network.Puzzle.Packets.Login;
using Network.Puzzle.Packets.Profile;
using Network.Puzzle.Packets.Purchases;
using Network.Puzzle.Types;
using PuzzleServer;
using UserData.Settings;
using Xunit;

namespace Tests.Network
{
    [Collection("Network")]
    public class PuzzleServerTests : IDisposable
    {
        private static readonly DateTime Earlier = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime Later = Earlier.AddHours(1);

        private readonly Server m_server = Program.Start(0);

        public void Dispose()
        {
            m_server.Stop();
        }

        private static int NewAccount(TestClient client, string device)
        {
            return client.Ask<LoginResponce>(new LoginRequest {AccountId = -1, DeviceId = device, LastSave = Earlier}).AccountId;
        }

        [Fact]
        public void NewAccountGetsAnIdAndLogsInWithIt()
        {
            using (var client = new TestClient(m_server.Port))
            {
                var created = client.Ask<LoginResponce>(new LoginRequest {AccountId = -1, DeviceId = "A", LastSave = Earlier});
                var again = client.Ask<LoginResponce>(new LoginRequest {AccountId = created.AccountId, DeviceId = "A", LastSave = Earlier});

                Assert.Equal(LoginResult.NewUser, created.Result);
                Assert.True(created.AccountId > 0);
                Assert.Equal(LoginResult.Success, again.Result);
                Assert.Equal(created.AccountId, again.AccountId);
            }
        }

        [Fact]
        public void LoginFromAnotherDeviceWithAnOlderSaveIsAConflictCarryingTheUploadedProfile()
        {
            int id;
            using (var phone = new TestClient(m_server.Port))
            {
                id = NewAccount(phone, "A");
                phone.Ask<EmptyServerPacket>(new UpdateProfileRequest
                    {AccountId = id, Profile = "{\"Id\":7}", DeviceId = "A", DeviceName = "Phone", LastSave = Later});
            }
            using (var tablet = new TestClient(m_server.Port))
            {
                var older = tablet.Ask<LoginResponce>(new LoginRequest {AccountId = id, DeviceId = "B", LastSave = Earlier});
                var newer = tablet.Ask<LoginResponce>(new LoginRequest {AccountId = id, DeviceId = "B", LastSave = Later});

                Assert.Equal(LoginResult.Conflict, older.Result);
                Assert.Equal("{\"Id\":7}", older.Profile);
                Assert.Equal("Phone", older.DeviceName);
                Assert.Equal(Later, older.LastSave);
                Assert.Equal(LoginResult.Success, newer.Result);
            }
        }

        [Fact]
        public void PulledBalanceReachesOnlyAClientWithAnOlderVersion()
        {
            string balance = Serializer.Serialize(new Balance {Version = 5}, true);
            using (var client = new TestClient(m_server.Port))
            {
                client.Ask<EmptyServerPacket>(new PullBalanceRequest {Balance = balance});

                Assert.Equal(balance, client.Ask<BalanceResponce>(new BalanceRequest {Version = 4}).Balance);
                Assert.Null(client.Ask<BalanceResponce>(new BalanceRequest {Version = 5}).Balance);
            }
        }

        [Fact]
        public void PlatformLinkConflictsAndFriendsWithTheirCooldown()
        {
            using (var client = new TestClient(m_server.Port))
            {
                int ann = NewAccount(client, "A");
                int bob = NewAccount(client, "B");
                var link = new LoginToPlatformRequest
                    {AccountId = bob, PlatformType = PlatformType.Facebook, PlatformId = "bob", FullName = "Bob", Friends = new string[0]};
                client.Ask<LoginToPlatformResponce>(link);
                var bobsProfile = new Profile();
                bobsProfile.Stars.CurrentStar = 3;
                client.Ask<EmptyServerPacket>(new UpdateProfileRequest
                    {AccountId = bob, Profile = Serializer.Serialize(bobsProfile, true), DeviceId = "B", LastSave = Earlier});
                client.Ask<EmptyServerPacket>(new UpdateFriendRequest {AccountId = ann, FriendId = bob, ReleaseTime = Later});

                var annLinks = client.Ask<LoginToPlatformResponce>(new LoginToPlatformRequest
                    {AccountId = ann, PlatformType = PlatformType.Facebook, PlatformId = "ann", FullName = "Ann", Friends = new[] {"bob", "nobody"}});
                link.AccountId = ann;
                var annAsBob = client.Ask<LoginToPlatformResponce>(link);
                link.PlatformId = "carl";
                var annAsCarl = client.Ask<LoginToPlatformResponce>(link);

                Assert.Equal(LoginToPlatformResponce.Result.Success, annLinks.LoginResult);
                var friend = Assert.Single(annLinks.Friends);
                Assert.Equal("bob", friend.Key);
                Assert.Equal(bob, friend.Value.AccountId);
                Assert.Equal(Later, friend.Value.Cooldown);
                Assert.Equal(3, Serializer.Deserialize<ProfilePreview>(friend.Value.Profile).CurrentStar);
                Assert.Equal(LoginToPlatformResponce.Result.ConflictWithOther, annAsBob.LoginResult);
                Assert.Equal("Bob", annAsBob.User);
                Assert.Equal(LoginToPlatformResponce.Result.ConflictWithEmpty, annAsCarl.LoginResult);
            }
        }

        [Fact]
        public void ItemSentToAFriendIsListedForThatFriendUntilDeleted()
        {
            using (var client = new TestClient(m_server.Port))
            {
                client.Ask<LoginToPlatformResponce>(new LoginToPlatformRequest
                {
                    AccountId = NewAccount(client, "A"), PlatformType = PlatformType.Facebook, PlatformId = "ann", FullName = "Ann",
                    Friends = new string[0]
                });
                client.Ask<EmptyServerPacket>(new SendItemRequest
                    {Platform = PlatformType.Facebook, From = "ann", To = new[] {"bob", "eve"}, Type = "Life", Message = "hi"});
                var forBob = new ItemsRequest {Platform = PlatformType.Facebook, To = "bob"};

                var item = Assert.Single(client.Ask<ItemsResponse>(forBob).Items);
                Assert.Equal("Life#hi#Ann", item.Info);
                Assert.Equal("ann", item.From);
                client.Ask<EmptyServerPacket>(new DeleteItemsRequest {Ids = new[] {item.Id}});
                Assert.Empty(client.Ask<ItemsResponse>(forBob).Items);
                Assert.Single(client.Ask<ItemsResponse>(new ItemsRequest {Platform = PlatformType.Facebook, To = "eve"}).Items);
            }
        }

        [Fact]
        public void AddedPurchaseIsListedWithItsStatus()
        {
            using (var client = new TestClient(m_server.Port))
            {
                int account = NewAccount(client, "A");
                int id = client.Ask<AddPurchaseResponce>(new AddPurchaseRequest {AccountId = account, Info = "Cake"}).PurchaseId;
                var list = new PurchasesListRequest {AccountId = account};

                Assert.Equal(PurchaseStatus.Processing, client.Ask<PurchasesListResponse>(list).Purchases[id]);
                client.Ask<EmptyServerPacket>(new UpdatePurchaseStatusRequest {PurchaseId = id, Status = PurchaseStatus.Confirmed});
                Assert.Equal(PurchaseStatus.Confirmed, client.Ask<PurchasesListResponse>(list).Purchases[id]);
            }
        }

        [Fact]
        public void ConnectWhereNothingListensEndsInOneDisconnectStatus()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();

            var client = new TestClient(port);
            client.Disconnect();

            Assert.False(client.Connected);
            Assert.Equal(1, client.Disconnects);
        }
    }
}
