using System.Collections.Generic;
using System.Linq;
using Core.Types;
using Facebook.Unity;

/// <summary>
/// The social network the game runs on: the logged-in player, the friend list and what the network
/// can do. Empty (a blank Me and no friends) while nobody is logged in.
/// </summary>
public class SocialNetwork
{
	public enum SocialPossibility
	{
		PostStory
	}

	public SocialNetwork(PlatformType platformType)
	{
		PlatformType = platformType;
		LogOut();
	}

	public PlatformType PlatformType { get; private set; }

	public User Me { get; private set; }

	public List<User> Friends { get; private set; }

	public bool IsLoggedIn { get; private set; }

	/// <summary>
	/// Open Graph stories exist only on Facebook; the other networks get a plain wall message.
	/// </summary>
	public bool Can(SocialPossibility possibility)
	{
		return possibility == SocialPossibility.PostStory && PlatformType == PlatformType.Facebook;
	}

	/// <summary>
	/// Reports a store payment of the logged-in player to the network, with the store's order id.
	/// </summary>
	public void InappPurchase(InappProduct product, string orderId)
	{
		if (IsLoggedIn)
		{
			FB.LogAppEvent("inappPurchase", product.FloatPrice, new Dictionary<string, object>
			{
				{ "productId", product.ProductId },
				{ "orderId", orderId },
				{ "currency", product.CurrencyCode }
			});
		}
	}

	/// <summary>
	/// Takes the player and the friends in the order FBResponseParser.ParseMeAndFriends gives them:
	/// the player first.
	/// </summary>
	public void LogIn(List<User> meAndFriends)
	{
		Me = meAndFriends[0];
		Friends = meAndFriends.Skip(1).ToList();
		IsLoggedIn = true;
	}

	public void LogOut()
	{
		Me = new User();
		Friends = new List<User>();
		IsLoggedIn = false;
	}
}
