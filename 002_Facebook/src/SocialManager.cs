using System;
using System.Collections.Generic;
using System.Linq;
using Core.Types;
using Core.Utility;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's door to the social network: login, wall posts and stories, requests that carry game
/// items to friends, and the invite dialog. A login is complete only when the server has linked the
/// network account to the player's profile (ClientManager.ConnectToPlatform); the items themselves
/// travel through the server.
/// </summary>
public class SocialManager : MonoBehaviour
{
	private static readonly string[] s_readPermissions = { "public_profile", "email", "user_friends", "user_birthday" };
	private static readonly string[] s_publishPermissions = { "publish_actions" };

	private const string MeAndFriendsQuery = "me?fields=id,first_name,last_name,gender,email,birthday,picture,friends{id,first_name,last_name,gender,picture}";

	/// <summary>
	/// The Open Graph namespace of the application, the prefix of its story actions and objects.
	/// </summary>
	[SerializeField] private string m_appNamespace = string.Empty;

	private SocialNetwork m_network;
	private bool m_canPublish;

	public SocialNetwork Network
	{
		get { return m_network; }
	}

	public event Action OnLogin;

	public event Action OnLogout;

	private void Awake()
	{
		m_network = new SocialNetwork(PlatformType.Facebook);
	}

	/// <summary>
	/// Starts the SDK. A session the SDK kept from an earlier run is logged in again at once.
	/// </summary>
	public void Init()
	{
		if (FB.IsInitialized)
		{
			return;
		}

		FB.Init(() =>
		{
			if (FB.IsLoggedIn)
			{
				LoadMeAndFriends(null);
			}
		});
	}

	/// <summary>
	/// Logs in with read permissions, or with publish permissions when publish is set. Already
	/// logged in with what is asked, the callback gets Success at once.
	/// </summary>
	public void Login(bool publish, Action<SocialLoginResult> callback)
	{
		if (m_network.IsLoggedIn && (m_canPublish || !publish))
		{
			callback.SafeInvoke(SocialLoginResult.Success);
			return;
		}

		FacebookDelegate<ILoginResult> handler = result =>
		{
			if (result.Error != null || result.Cancelled || !FB.IsLoggedIn)
			{
				callback.SafeInvoke(SocialLoginResult.Failed);
				return;
			}

			m_canPublish |= publish;
			if (m_network.IsLoggedIn)
			{
				callback.SafeInvoke(SocialLoginResult.Success);
			}
			else
			{
				LoadMeAndFriends(callback);
			}
		};

		if (publish)
		{
			FB.LogInWithPublishPermissions(s_publishPermissions, handler);
		}
		else
		{
			FB.LogInWithReadPermissions(s_readPermissions, handler);
		}
	}

	public void Logout()
	{
		FB.LogOut();
		m_network.LogOut();
		m_canPublish = false;
		OnLogout.SafeInvoke();
	}

	/// <summary>
	/// Publishes an Open Graph story "action" about the object at url.
	/// </summary>
	public void PostStory(string action, string objectType, string url, bool explicitlyShared)
	{
		FB.API("me/" + m_appNamespace + ":" + action, HttpMethod.POST, null, new Dictionary<string, string>
		{
			{ objectType, url },
			{ "fb:explicitly_shared", explicitlyShared ? "true" : "false" }
		});
	}

	/// <summary>
	/// Creates the story's object from props (title, description, image), then publishes the story
	/// about it.
	/// </summary>
	public void PostStoryAndObject(string action, string objectType, Dictionary<string, string> props, bool explicitlyShared)
	{
		FB.API("me/objects/" + m_appNamespace + ":" + objectType, HttpMethod.POST, result =>
		{
			if (result.Error == null && result.ResultDictionary != null && result.ResultDictionary.ContainsKey("id"))
			{
				PostStory(action, objectType, Convert.ToString(result.ResultDictionary["id"]), explicitlyShared);
			}
		}, new Dictionary<string, string> { { "object", Facebook.MiniJSON.Json.Serialize(props) } });
	}

	/// <summary>
	/// A plain wall message with a picture; the tag names the post's origin.
	/// </summary>
	public void PostMessage(string text, string imageUrl, string tag)
	{
		FB.API("me/feed", HttpMethod.POST, null, new Dictionary<string, string>
		{
			{ "message", text },
			{ "picture", imageUrl },
			{ "ref", tag }
		});
	}

	/// <summary>
	/// Asks the network to notify the friends with a request titled title; once the player sends
	/// it, the item goes to them through the server.
	/// </summary>
	public void SendItem(SocialItemType type, string title, string message, string[] userIds)
	{
		FB.AppRequest(title, userIds, null, null, null, type.ToString(), title, result =>
		{
			if (result.Error == null && !result.Cancelled)
			{
				ClientManager.Inst.SendItem(type, message, userIds);
			}
		});
	}

	/// <summary>
	/// Opens the network's invite dialog; with hideFriendIfShare it lists only friends who do not
	/// play yet. The invited friends get an Invite item.
	/// </summary>
	public void InviteFriends(string title, string message, bool hideFriendIfShare, int maxFriendsCount, Action action)
	{
		List<object> filters = hideFriendIfShare ? new List<object> { "app_non_users" } : null;
		int? maxRecipients = maxFriendsCount == int.MaxValue ? (int?)null : maxFriendsCount;
		FB.AppRequest(message, null, filters, null, maxRecipients, SocialItemType.Invite.ToString(), title, result =>
		{
			if (result.Error == null && !result.Cancelled && result.To != null)
			{
				ClientManager.Inst.SendItem(SocialItemType.Invite, string.Empty, result.To.ToArray());
				action.SafeInvoke();
			}
		});
	}

	/// <summary>
	/// The friend's name, else the name the sender's item carries, else an empty string.
	/// </summary>
	public string GetUserName(string userId)
	{
		User friend = m_network.Friends.FirstOrDefault(c => c.Id == userId);
		if (friend != null)
		{
			return friend.FullName;
		}

		SocialItem item = ClientManager.Inst.Items.FirstOrDefault(c => c.From == userId);
		return item != null ? item.UserName : string.Empty;
	}

	/// <summary>
	/// Reads the player and the friends from the network, then has the server link the account. A
	/// failed link logs out of the network again, so nothing stays half logged in.
	/// </summary>
	private void LoadMeAndFriends(Action<SocialLoginResult> callback)
	{
		FB.API(MeAndFriendsQuery, HttpMethod.GET, result =>
		{
			if (result.Error != null)
			{
				FB.LogOut();
				callback.SafeInvoke(SocialLoginResult.Failed);
				return;
			}

			m_network.LogIn(FBResponseParser.ParseMeAndFriends(result.RawResult));
			ClientManager.Inst.ConnectToPlatform(m_network, loginResult =>
			{
				if (loginResult == SocialLoginResult.Failed)
				{
					FB.LogOut();
					m_network.LogOut();
					m_canPublish = false;
				}
				else
				{
					OnLogin.SafeInvoke();
				}
				callback.SafeInvoke(loginResult);
			});
		});
	}
}
