/*
 * Feeds fixed JSON strings to FBResponseParser's static methods: the player with friends, the
 * player alone, a plain friend list, invitable friends, a picture answer and a list of ids.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Tests.Client.Sdk
{
    public class FBResponseParserTests
    {
        [Fact]
        public void MeAndFriendsGivesThePlayerFirstThenTheFriends()
        {
            const string json = @"{""id"":""10"",""first_name"":""Anna"",""last_name"":""Smith"",""gender"":""female"",
                ""email"":""anna@example.com"",""birthday"":""04/15/1990"",""picture"":{""data"":{""url"":""https://example.com/anna.jpg""}},
                ""friends"":{""data"":[{""id"":""11"",""first_name"":""Bob"",""last_name"":""Lee"",""gender"":""male"",
                ""picture"":{""data"":{""url"":""https://example.com/bob.jpg""}}}]}}";

            // The player comes first and each entry of friends.data follows; first and last names
            // are joined by a space into FullName and the avatar comes from picture.data.url.
            List<User> users = FBResponseParser.ParseMeAndFriends(json);

            Assert.Equal(2, users.Count);
            Assert.Equal("10", users[0].Id);
            Assert.Equal("Anna Smith", users[0].FullName);
            Assert.Equal("female", users[0].Gender);
            Assert.Equal("anna@example.com", users[0].Email);
            // Age is whole days since the birthday divided by 365 with integer division, so 10,000
            // days, for example, gives 27.
            Assert.Equal(((DateTime.Now - new DateTime(1990, 4, 15)).Days / 365).ToString(), users[0].Age);
            Assert.Equal("https://example.com/anna.jpg", users[0].AvatarUrl);
            Assert.Equal("11", users[1].Id);
            Assert.Equal("Bob Lee", users[1].FullName);
            Assert.Equal("https://example.com/bob.jpg", users[1].AvatarUrl);

            // Without a friends list only the player comes back, and with no birthday the age is empty.
            User alone = Assert.Single(FBResponseParser.ParseMeAndFriends(@"{""id"":""12"",""first_name"":""Cid"",""picture"":{""data"":{""url"":""https://example.com/cid.jpg""}}}"));
            Assert.Equal(string.Empty, alone.Age);
        }

        [Fact]
        public void FriendListsAndPictureAnswersAreRead()
        {
            // In a plain friend list the single name field goes into FirstName as it stands,
            // without being split.
            User friend = Assert.Single(FBResponseParser.GetUsersFromJson(@"{""data"":[{""id"":""11"",""name"":""Bob Lee""}]}"));
            Assert.Equal("11", friend.Id);
            Assert.Equal("Bob Lee", friend.FirstName);

            // Invitable friends are read from invitable_friends.data, with names and picture taken
            // as in the player answer.
            User invitable = Assert.Single(FBResponseParser.ParseInvitableFriends(
                @"{""invitable_friends"":{""data"":[{""id"":""AVk1"",""first_name"":""Dan"",""last_name"":""Roe"",""picture"":{""data"":{""url"":""https://example.com/dan.jpg""}}}]}}"));
            Assert.Equal("Dan Roe", invitable.FullName);
            Assert.Equal("https://example.com/dan.jpg", invitable.AvatarUrl);

            // GetUrlFromJson reads data.url and ignores the other fields, such as is_silhouette.
            Assert.Equal("https://example.com/p.jpg", FBResponseParser.GetUrlFromJson(@"{""data"":{""url"":""https://example.com/p.jpg"",""is_silhouette"":false}}"));
            // ParseFriendIds returns the ids in the order they appear in data.
            Assert.Equal(new List<string> { "11", "13" }, FBResponseParser.ParseFriendIds(@"{""data"":[{""id"":""11""},{""id"":""13""}]}"));
        }
    }
}
