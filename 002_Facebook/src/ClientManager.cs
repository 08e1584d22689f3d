/*
 * Runs this client's server exchanges as queued coroutines, one at a time, driven from Unity's
 * Update. Public methods such as UpdateFriends or SendItem only queue a factory; Update starts the
 * next one when no exchange is running, and StartCall connects before it and disconnects once the
 * queue is empty. Each exchange sends a request, then WaitForPacket waits for the first reply of
 * the expected type or a timeout, with a null Packet meaning no reply. LoadBalance and Initialize
 * bypass the queue but set the same m_inProgress flag so queued calls wait for them. Awake must
 * run first, since it sets Inst, registers packet types and creates Client.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Core.Serialization;
using Core.Types;
using Core.Utility;

using GameData.Progress;

using Network.Core.Connection;
using Network.Core.Logger;
using Network.Core.Packets;
using Network.Puzzle;
using Network.Puzzle.Client.Connection;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Balance;
using Network.Puzzle.Packets.Friends;
using Network.Puzzle.Packets.Gifts;
using Network.Puzzle.Packets.Login;
using Network.Puzzle.Packets.Profile;
using Network.Puzzle.Packets.Purchases;
using Network.Puzzle.Types;

using UnityEngine;

using UserData.Progress;
using UserData.Settings;

#endregion

public class ClientManager : MonoBehaviour
{
	#region Fields

	#region Private

	/// <summary>
	/// Pending exchanges in first-in, first-out order. Each entry builds its coroutine only when
	/// Update takes it, so expressions inside the queued lambda, such as the friend id list in
	/// ConnectToPlatform, are read at run time rather than when queued.
	/// </summary>
	private List<Func<IEnumerator>> m_calls = new List<Func<IEnumerator>>();

	/// <summary>
	/// True while Connect waits for a connected or disconnected callback; both handlers clear it,
	/// which ends Connect's wait loop.
	/// </summary>
	private bool m_connecting;
	/// <summary>
	/// Gate read by Update: while true, no queued call is started, so only one exchange uses the
	/// connection at a time.
	/// </summary>
	private bool m_inProgress;
	/// <summary>
	/// Stored by Initialize and applied to the tutorial of a newly created profile in the
	/// ConflictWithEmpty branch of ConnectToPlatformAsync.
	/// </summary>
	private bool m_enableTutorial;

	/// <summary>
	/// Set when UpdateProfile queues an upload and cleared when UpdateProfileAsync starts, so at
	/// most one upload waits in the queue; calls made in between are dropped along with their
	/// profile strings.
	/// </summary>
	private bool m_hasUpadate;

	[SerializeField] private string m_localServer = "192.168.11.5:4530";
	[SerializeField] private string m_remoteServer = "game.puzzle-server.example:4530";

	/// <summary>
	/// Seconds Connect waits for a connection callback, measured with Time.time.
	/// </summary>
	[SerializeField] private float m_connectTimeout = 2f;

	/// <summary>
	/// Set when LoadBalance cannot connect; nothing in this class clears it, so from then on
	/// Connect returns at once without trying.
	/// </summary>
	private bool m_workOffline;

	#endregion

	#endregion

	#region Properties

	#region Static

	/// <summary>
	/// Assigned in Awake; if more than one instance wakes, the last one wins.
	/// </summary>
	public static ClientManager Inst { get; set; }

	#endregion

	#region Public

	/// <summary>
	/// Written by Awake and by the client's connected and disconnected handlers; every exchange
	/// checks it before sending.
	/// </summary>
	public bool Connected { get; set; }

	public NetworkClient Client { get; set; }
	/// <summary>
	/// Incoming social items, merged and de-duplicated by UpdateItemListAsync; entries stay across
	/// fetches.
	/// </summary>
	public List<SocialItem> Items { get; private set; }

	public bool WorkOffline
	{
		get { return m_workOffline; }
	}

	#endregion

	#endregion

	#region Events

	/// <summary>
	/// Raised at the end of SetFriends, even when no friend entry changed.
	/// </summary>
	public event Action OnGetFriends;

	/// <summary>
	/// Raised with the status of a single purchase looked up by UpdatePurchaseStatusAsync.
	/// </summary>
	public event Action<PurchaseStatus> OnPurchaseStatus;

	/// <summary>
	/// Raised only after the server acknowledges a SendItemAsync request.
	/// </summary>
	public event Action<SocialItemType, string[]> OnItemSent;

	#endregion

	#region Methods

	#region Static

	#endregion

	#region Public

	/// <summary>
	/// Runs directly rather than through the queue and sets m_inProgress so queued calls wait. It
	/// sends the local balance version and saves the reply's Balance only when one is returned. A
	/// failed connection switches the client to offline mode for the rest of the session.
	/// </summary>
	public IEnumerator LoadBalance()
	{
		Log("LoadBalance");

		m_inProgress = true;

		yield return StartCoroutine(Connect());

		if (Connected)
		{
			var request = new BalanceRequest();
			request.Version = BalanceWrapper.Inst.Version;

			Client.Send(request);

			var responce = new WaitPacket<BalanceResponce>();
			yield return StartCoroutine(WaitForPacket(responce));

			if (responce.Packet != null && responce.Packet.Balance != null)
			{
				BalanceWrapper.Save(responce.Packet.Balance);
			}

			yield return StartCoroutine(Disconnect());
		}
		else
		{
			Log("Can't connect to the server. Working offline...");
			m_workOffline = true;
		}

		m_inProgress = false;
	}

	/// <summary>
	/// Connects, logs in through InitializeInternal and disconnects, holding m_inProgress the whole
	/// time. If the connection fails, nothing is sent and the profile is left as it is.
	/// </summary>
	public IEnumerator Initialize(Profile profile, DateTime lastSave, bool enableTutorial)
	{
		m_enableTutorial = enableTutorial;
		Log("Initialize");

		m_inProgress = true;

		yield return StartCoroutine(Connect());

		if (Connected)
		{
			yield return StartCoroutine(InitializeInternal(profile, lastSave));
			yield return StartCoroutine(Disconnect());
		}

		m_inProgress = false;
	}

	/// <summary>
	/// Logs in with the account id, device details and last save time. With force true, a Conflict
	/// reply replaces the profile without showing the popup, as if the user had chosen replace. A
	/// missing reply leaves the profile unchanged.
	/// </summary>
	private IEnumerator InitializeInternal(Profile profile, DateTime lastSave, bool force = false)
	{
		Log("Login to server");
		var request = new LoginRequest
		              	{
		              		AccountId = profile.Id,
		              		DeviceId = SystemInfo.deviceUniqueIdentifier,
		              		DeviceName = SystemInfo.deviceModel,
		              		LastSave = lastSave
		              	};

		Client.Send(request);

		var responce = new WaitPacket<LoginResponce>();
		yield return StartCoroutine(WaitForPacket(responce));

		if (responce.Packet == null)
		{
			yield break;
		}

		Log("Login Result is " + responce.Packet.Result);
		switch (responce.Packet.Result)
		{
			case LoginResult.Success:
				profile.Gifts.AddIfNotExists(responce.Packet.Gifts);
				break;
			case LoginResult.NewUser:
				// For a new user the server supplies the account id, which is also passed to
				// analytics.
				profile.Id = responce.Packet.AccountId;
				PuzzleAnalyticsManager.Inst.SetAccountId(profile.Id);
				profile.Gifts.AddIfNotExists(responce.Packet.Gifts);
				break;
			case LoginResult.Conflict:
				var conflicted = Serializer.Deserialize<Profile>(responce.Packet.Profile);
				conflicted.Initialize(BalanceWrapper.Inst, true, GameManager.Inst);

				var replace = force;
				if (!force)
				{
					Log("Show ProfileConflictWindow");
					var popup = Interface.Inst.SystemUI.Show<ProfileConflictWindow>();
					popup.ShowConflictSave(profile, conflicted, responce.Packet.DeviceName, responce.Packet.LastSave);
					// Yields one frame at a time until the popup closes, so the login coroutine
					// pauses while the user chooses.
					while (popup.IsShown)
					{
						yield return null;
					}
					replace = popup.Result;
				}
				Log("Replace profile = " + replace);
				if (replace)
				{
					ProfileWrapper.ReplaceProfile(conflicted);
				}
				// Gifts go to ProfileWrapper.Inst rather than the profile parameter, so they land
				// on whichever profile is current after any replacement.
				ProfileWrapper.Inst.Gifts.AddIfNotExists(responce.Packet.Gifts);

				break;
		}
	}

	/// <summary>
	/// Queues the platform link. The lambda reads network's friend ids when Update runs it, not
	/// now.
	/// </summary>
	public void ConnectToPlatform(SocialNetwork network, Action<SocialLoginResult> callback)
	{
		Log("Add call ConnectToPlatformAsync platformType=" + network.PlatformType + "; platformId=" + network.Me.Id +
		    "; userName=" + network.Me.FullName);
		AddCall(() => ConnectToPlatformAsync(network.PlatformType, network.Me.Id, network.Me.FullName,
		                                     network.Friends.Select(c => c.Id).ToList(), callback));
	}

	public void UpdateFriends(PlatformType platformType, List<string> platformFriends)
	{
		Log("Add call UpdateFriendsAsync platformType=" + platformType);
		AddCall(() => UpdateFriendsAsync(platformType, platformFriends));
	}

	public void SetFriendTimer(int friend, DateTime releseTime)
	{
		Log("Add call SetFriendTimer friend=" + friend + "; releseTime=" + releseTime);
		AddCall(() => SetFriendTimerAsync(friend, releseTime));
	}

	public void AddPurchase(RealGiftData info, Action callback = null)
	{
		Log("Add call AddPurchase info=" + info);

		AddCall(() => AddPurchaseAsync(info, callback));
	}

	public void UpdatePurchase(int purchaseId, string info)
	{
		Log("Add call UpdatePurchase purchaseId=" + purchaseId + "; info=" + info);
		AddCall(() => UpdatePurchaseAsync(purchaseId, info));
	}

	public void UpdatePurchaseStatus(int purchaseId)
	{
		Log("Add call UpdatePurchase");
		AddCall(() => UpdatePurchaseStatusAsync(purchaseId));
	}

	/// <summary>
	/// Queues a profile upload only when none is already pending, and each upload that is queued
	/// also queues an item list refresh right after it.
	/// </summary>
	public void UpdateProfile(string profileString, DateTime lastSave)
	{
		if (!m_hasUpadate)
		{
			m_hasUpadate = true;
			Log("Add call UpdateProfile profile=; lastSave=" + lastSave);
			AddCall(() => UpdateProfileAsync(profileString, lastSave));
			UpdateItemList();
		}
	}

	public void UpdateItemList()
	{
		Log("Add call UpdateItemList");
		AddCall(UpdateItemListAsync);
	}

	public void SendItem(SocialItemType itemType, string message, string[] ids)
	{
		Log("Add call SendItem");
		AddCall(() => SendItemAsync(itemType, message, ids));
	}

	public void DeleteItems(int[] ids)
	{
		Log("Add call DeleteItems");
		AddCall(() => DeleteItemsAsync(ids));
	}

	#endregion

	#region Private

	/// <summary>
	/// Packet types and handlers are registered before the client is created and its connection
	/// events are hooked. The client is built from m_remoteServer.
	/// </summary>
	private void Awake()
	{
		Inst = this;
		Connected = false;
		NetworkLogger.AddLogger(new UnityLogger());
		Packet.LoadPackets(new PuzzlePacketContainer());
		Packet.LoadHandlers(new Container());

		Client = new PhotonNetworkClient(m_remoteServer);
		Client.OnConnected += OnConnectedHandler;
		Client.OnDisconnected += OnDisconnectedHandler;

		StartCoroutine(ProfileWrapper.WaitAndUpdateProfileCoroutine());

		Items = new List<SocialItem>();
	}



	/// <summary>
	/// Links the current account to a platform id. The rec flag marks the nested call made after
	/// creating a fresh profile: callback is null, only Success is accepted, and the bonus popup
	/// and callback are skipped. Every branch reports a result through callback, except the Success
	/// path of a nested call.
	/// </summary>
	private IEnumerator ConnectToPlatformAsync(PlatformType platformType, string platformId, string userName,
	                                           List<string> platformFriends, Action<SocialLoginResult> callback, bool rec = false)
	{
		Log("ConnectToPlatformAsync...");
		if (Connected)
		{
			var request = new LoginToPlatformRequest
			              	{
			              		AccountId = ProfileWrapper.Inst.Id,
			              		Friends = platformFriends.ToArray(),
								PlatformType = platformType,
			              		PlatformId = platformId,
			              		FullName = userName
			              	};

			Client.Send(request);

			var responce = new WaitPacket<LoginToPlatformResponce>();
			yield return StartCoroutine(WaitForPacket(responce));

			if (responce.Packet == null)
			{
				callback.SafeInvoke(SocialLoginResult.Failed);
				yield break;
			}

			Log("Login Result is " + responce.Packet.LoginResult);

			if (rec)
			{
				// In a nested call, anything other than Success fails, so the call cannot recurse
				// a second time.
				if (responce.Packet.LoginResult != LoginToPlatformResponce.Result.Success)
				{
					Debug.LogError("UNEXPECTED SITUATION");
					callback.SafeInvoke(SocialLoginResult.Failed);
					yield break;
				}
			}

			switch (responce.Packet.LoginResult)
			{
				case LoginToPlatformResponce.Result.Success:
					ProfileWrapper.Inst.FacebookName = userName;
					ProfileWrapper.Save();
					// Friend data from the reply is merged before the bonus and the profile
					// upload.
					SetFriends(responce.Packet.Friends);
					if (!rec)
						yield return StartCoroutine(GetCointForConnect(ProfileWrapper.Inst));
					// Uploaded directly rather than queued so it uses the connection that is
					// already open.
					yield return StartCoroutine(UpdateProfileAsync(ProfileWrapper.GetCompressedCopy(), ProfileWrapper.LastSave));
					if (!rec)
						callback.SafeInvoke(SocialLoginResult.Success);
					break;
				case LoginToPlatformResponce.Result.ConflictWithOther:
					Log("Show ProfileConflictWindow");
					var conflicted = Serializer.Deserialize<Profile>(responce.Packet.Profile);
					conflicted.Initialize(BalanceWrapper.Inst, true, GameManager.Inst);
					var popup = Interface.Inst.SystemUI.Show<ProfileConflictWindow>();
					popup.ShowConflictAccount(ProfileWrapper.Inst, conflicted, responce.Packet.User, responce.Packet.LastSave);
					while (popup.IsShown)
					{
						yield return null;
					}

					Log("Need Replace = " + popup.Result);
					// Accepting replaces the local profile with the server's copy, grants the
					// one-time bonus if that copy lacks it, uploads it and restarts the cafe, so
					// the callback reports SuccessWithReload.
					if (popup.Result)
					{
						ProfileWrapper.ReplaceProfile(conflicted);
						ProfileWrapper.Inst.FacebookName = userName;
						SetFriends(responce.Packet.Friends);
						yield return StartCoroutine(GetCointForConnect(ProfileWrapper.Inst));
						yield return StartCoroutine(UpdateProfileAsync(ProfileWrapper.GetCompressedCopy(), ProfileWrapper.LastSave));
						GameManager.Inst.StartCafe();
						CafeHud.ReplaceProfile = true;
						callback.SafeInvoke(SocialLoginResult.SuccessWithReload);
					}
					else
					{
						callback.SafeInvoke(SocialLoginResult.Failed);
					}
					break;
				// The user chooses whether to start a new profile. If they accept, the bonus is
				// granted directly on the new profile, it logs in fresh, becomes current and is
				// then linked by the nested call.
				case LoginToPlatformResponce.Result.ConflictWithEmpty:
					Log("Show NewProfileWindow");
					
					var popup2 = Interface.Inst.SystemUI.Show<NewProfileWindow>();
					popup2.OwnerName = ProfileWrapper.Inst.FacebookName;
					popup2.NewName = userName;
					while (popup2.IsShown)
					{
						yield return null;
					}
					Log("Need New = " + popup2.Result);
					if (popup2.Result)
					{
						var newProfile = new Profile();
						newProfile.Initialize(BalanceWrapper.Inst, false, GameManager.Inst);
						newProfile.FacebookName = userName;
						var addPopup = Interface.Inst.SystemUI.Show<AddCoinsWindow>();
						addPopup.SetCoins(BalanceWrapper.Inst.Settings.General.FacebookLoginBonusMoney, true);
						while (addPopup.IsShown)
						{
							yield return null;
						}
						newProfile.FacebookConnected = true;
						newProfile.AchievementsData.Increment(AchievementType.FbConnect);
						// Example: with a bonus of 100 and 0 coins on the fresh profile, the new
						// profile starts with 100 coins.
						newProfile.Wallet[Currency.Coins] += BalanceWrapper.Inst.Settings.General.FacebookLoginBonusMoney;

						Interface.Inst.Loading.Show();
						Log("Relogin to server");
						// force true so any conflict during this login is settled without another
						// popup.
						yield return StartCoroutine(InitializeInternal(newProfile, DateTime.Now, true));
						ProfileWrapper.ReplaceProfile(newProfile);

						// The nested call finds the platform now free and takes the Success path.
						// With rec true it skips the bonus, which is already on the new profile,
						// and invokes no callback.
						yield return StartCoroutine(ConnectToPlatformAsync(platformType, platformId, userName, platformFriends, null, true));
						
						// The fresh profile's tutorial is reset and enabled according to the flag
						// stored by Initialize.
						ProfileWrapper.Inst.Tutorial.Clear();
						ProfileWrapper.Inst.Tutorial.IsEnabled = m_enableTutorial;
						
						callback.SafeInvoke(SocialLoginResult.SuccessWithReload);
					}
					else
					{
						callback.SafeInvoke(SocialLoginResult.Failed);
					}

					break;
			}
		}
		else
		{
			Log("ConnectToPlatformAsync ERROR - no connection");
			callback.SafeInvoke(SocialLoginResult.Failed);
		}
	}

	/// <summary>
	/// Grants the connection bonus once per profile: FacebookConnected is checked before and set
	/// after the popup closes. Example: with a bonus of 100 and 50 coins, the wallet holds 150
	/// afterwards; a second call does nothing.
	/// </summary>
	private IEnumerator GetCointForConnect(Profile profile)
	{
		if (!profile.FacebookConnected)
		{
			var addPopup = Interface.Inst.SystemUI.Show<AddCoinsWindow>();
			addPopup.SetCoins(BalanceWrapper.Inst.Settings.General.FacebookLoginBonusMoney, true);
			while (addPopup.IsShown)
			{
				yield return null;
			}
			profile.FacebookConnected = true;
			profile.AchievementsData.Increment(AchievementType.FbConnect);
			profile.Wallet[Currency.Coins] += BalanceWrapper.Inst.Settings.General.FacebookLoginBonusMoney;
		}
	}

	/// <summary>
	/// Sends the platform friend ids and merges the returned friend data; a missing reply changes
	/// nothing.
	/// </summary>
	private IEnumerator UpdateFriendsAsync(PlatformType platformType, List<string> platformFriends)
	{
		Log("UpdateFriendsAsync...");
		if (Connected)
		{
			var request = new FriendsRequest
			              	{
			              		AccountId = ProfileWrapper.Inst.Id,
			              		PlatformFriends = platformFriends.ToArray(),
			              		PlatformType = platformType
			              	};

			Client.Send(request);

			var responce = new WaitPacket<FriendsResponce>();
			yield return StartCoroutine(WaitForPacket(responce));

			if (responce.Packet == null)
			{
				yield break;
			}

			SetFriends(responce.Packet.Friends);
		}
		else
		{
			Log("UpdateFriendsAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// The reply has no content; waiting only holds the queue and connection until the server
	/// acknowledges or the wait times out.
	/// </summary>
	private IEnumerator SetFriendTimerAsync(int friend, DateTime releseTime)
	{
		Log("SetFriendTimerAsync...");
		if (Connected)
		{
			var request = new UpdateFriendRequest
							{
								AccountId = ProfileWrapper.Inst.Id,
								FriendId = friend,
								ReleaseTime = releseTime
							};
			var responce = new WaitPacket<EmptyServerPacket>();
			Client.Send(request);

			yield return StartCoroutine(WaitForPacket(responce));
		}
		else
		{
			Log("ConnectToPlatformAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// Sends the gift name and writes the server's purchase id back into info before calling
	/// callback. Neither happens when no reply arrives.
	/// </summary>
	public IEnumerator AddPurchaseAsync(RealGiftData info, Action callback)
	{
		Log("AddPurchase async...");
		if (Connected)
		{
			var request = new AddPurchaseRequest
							  {
								  AccountId = ProfileWrapper.Inst.Id,
								  Info = info.GiftName
							  };

			var responce = new WaitPacket<AddPurchaseResponce>();
			Client.Send(request);
			yield return StartCoroutine(WaitForPacket(responce));

			if (responce.Packet == null)
			{
				yield break;
			}
			info.PurchaseId = responce.Packet.PurchaseId;
			ActionUtility.SafeInvoke(callback);
		}
		else
		{
			Log("ConnectToPlatformAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// Sends the new info for an existing purchase id and waits for the empty acknowledgement.
	/// </summary>
	public IEnumerator UpdatePurchaseAsync(int purchaseId, string info)
	{
		Log("UpdatePurchase async...");

		if (Connected)
		{
			var request = new UpdatePurchaseRequest
			              	{
								PurchaseId = purchaseId,
								Info = info
			              	};

			var responce = new WaitPacket<EmptyServerPacket>();
			Client.Send(request);

			yield return StartCoroutine(WaitForPacket(responce));
		}
		else
		{
			Log("ConnectToPlatformAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// Fetches the whole purchase list for the account and raises OnPurchaseStatus with the entry
	/// for purchaseId only.
	/// </summary>
	public IEnumerator UpdatePurchaseStatusAsync(int purchaseId)
	{
		Log("UpdatePurchaseStatus async...");

		if (Connected)
		{
			var request = new PurchasesListRequest
			              	{
			              		AccountId = ProfileWrapper.Inst.Id
			              	};

			var responce = new WaitPacket<PurchasesListResponse>();
			Client.Send(request);
			yield return StartCoroutine(WaitForPacket(responce));

			if (responce.Packet == null)
			{
				yield break;
			}

			OnPurchaseStatus.SafeInvoke(responce.Packet.Purchases[purchaseId]);
		}
		else
		{
			Log("ConnectToPlatformAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// Clearing the flag at the start lets UpdateProfile queue another upload while this one is
	/// still waiting for its reply.
	/// </summary>
	private IEnumerator UpdateProfileAsync(string profileString, DateTime lastSave)
	{
		Log("UpdateProfileAsync...");
		m_hasUpadate = false;
		if (Connected)
		{
			var request = new UpdateProfileRequest
			              	{
			              		AccountId = ProfileWrapper.Inst.Id,
			              		Profile = profileString,
			              		DeviceId = SystemInfo.deviceUniqueIdentifier,
			              		DeviceName = SystemInfo.deviceModel,
			              		LastSave = lastSave
			              	};

			var responce = new WaitPacket<EmptyServerPacket>();
			Client.Send(request);

			yield return StartCoroutine(WaitForPacket(responce));
		}
		else
		{
			Log("ConnectToPlatformAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// The sender comes from the current social network. Only after the reply are OnItemSent raised
	/// and the life achievement raised by the number of recipients, for example by 3 when ids holds
	/// three ids.
	/// </summary>
	public IEnumerator SendItemAsync(SocialItemType itemType, string message, string[] ids)
	{
		Log("SendItemAsync...");
		if (Connected)
		{
			var request = new SendItemRequest
			              	{
			              		Platform = MainManager.Inst.SocialManager.Network.PlatformType,
			              		From = MainManager.Inst.SocialManager.Network.Me.Id,
			              		To = ids,
			              		Type = itemType.ToString(),
			              		Message = message
			              	};

			var responce = new WaitPacket<EmptyServerPacket>();
			Client.Send(request);

			yield return StartCoroutine(WaitForPacket(responce));

			if (responce.Packet == null)
			{
				yield break;
			}

			OnItemSent.SafeInvoke(itemType, ids);
			if (itemType == SocialItemType.Life || itemType == SocialItemType.LifeThank)
				ProfileWrapper.Inst.AchievementsData.Increment(AchievementType.SendLives, ids.Length);
		}
		else
		{
			Log("SendItemAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// Each item's Info is split on '#' into type name, message and user name; extra parts are
	/// ignored. Items with no Info, fewer than three parts, an unknown type name or a sender
	/// outside the friend list are queued for deletion on the server.
	/// </summary>
	public IEnumerator UpdateItemListAsync()
	{
		if (Connected)
		{
			var request = new ItemsRequest
			              	{
			              		Platform = MainManager.Inst.SocialManager.Network.PlatformType,
			              		To = MainManager.Inst.SocialManager.Network.Me.Id
			              	};

			var responce = new WaitPacket<ItemsResponse>();
			Client.Send(request);
			yield return StartCoroutine(WaitForPacket(responce));

			if (responce.Packet == null)
			{
				yield break;
			}
			var idToDelete = new List<int>();
			foreach (ItemsResponse.Item item in responce.Packet.Items)
			{
				if (item.Info == null)
				{
					idToDelete.Add(item.Id);
					continue;
				}
				// Example: "Life#msg#name#x" gives Type Life, Message "msg" and UserName "name";
				// "Life#msg" is deleted.
				var parts = item.Info.Split('#');
				if (parts.Length < 3 || !Enum.IsDefined(typeof(SocialItemType), parts[0]))
				{
					idToDelete.Add(item.Id);
					continue;
				}
				var i = new SocialItem();
				i.From = item.From;
				// Enum.IsDefined with a string needs an exact, case-sensitive member name, so
				// Enum.Parse here cannot fail.
				i.Type = (SocialItemType)Enum.Parse(typeof(SocialItemType), parts[0]);
				i.Message = parts[1];
				i.UserName = parts[2];
				i.Id = item.Id;
				i.Platform = item.Platform;
				if (MainManager.Inst.SocialManager.Network.Friends.Any(c => c.Id == i.From))
				{
					// Items are appended to the list without clearing it first. Entries from
					// earlier fetches stay and are not listed again (same Id), and the grouping
					// below runs over all of them.
					if (Items.All(c => c.Id != i.Id))
						Items.Add(i);
				}
				else
				{
					idToDelete.Add(item.Id);
				}
			}
			// Grouping
			var groupedItems = from c in Items
								group c by new { c.Type, c.From };
			var itemToRemove = new List<SocialItem>();
			foreach (var grouping in groupedItems)
			{
				int count = 0;
				foreach (SocialItem socialItem in grouping)
				{
					count++;
				}
				// Duplicates of these types from the same sender are pruned: the first item of the
				// group stays, the others are marked for deletion.
				if ((grouping.Key.Type == SocialItemType.LifeThank ||
					grouping.Key.Type == SocialItemType.Life ||
					grouping.Key.Type == SocialItemType.Thanks ||
					grouping.Key.Type == SocialItemType.Invite)
					&& count > 1)
				{
					// Select item to delete
					foreach (SocialItem socialItem in grouping)
					{
						// First returns the group's earliest element in Items order, so the item
						// added first is kept. Example: three Life items from one sender leave one
						// and queue two ids for deletion.
						if (socialItem != grouping.First())
						{
							idToDelete.Add(socialItem.Id);
							itemToRemove.Add(socialItem);
						}
					}
				}
			}
			foreach (SocialItem item in itemToRemove)
			{
				Items.Remove(item);
			}
			// The deletion is queued, not awaited. Because the queue is then non-empty, StartCall
			// keeps the connection open for it.
			if (idToDelete.Count > 0)
				AddCall(() => DeleteItemsAsync(idToDelete.ToArray()));
		}
		else
		{
			Log("UpdateItemListAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// Deletes the given item ids on the server and waits for the acknowledgement; the reply
	/// content is not used.
	/// </summary>
	public IEnumerator DeleteItemsAsync(int[] ids)
	{
		if (Connected)
		{
			var request = new DeleteItemsRequest
			              	{
			              		Ids = ids
			              	};

			var responce = new WaitPacket<EmptyServerPacket>();
			Client.Send(request);

			yield return StartCoroutine(WaitForPacket(responce));
		}
		else
		{
			Log("UpdateItemListAsync ERROR - no connection");
		}
	}

	/// <summary>
	/// Clearing both flags ends the wait loops in Connect and Disconnect.
	/// </summary>
	private void OnDisconnectedHandler(string reason)
	{
		m_connecting = false;
		Connected = false;
	}

	private void OnConnectedHandler()
	{
		m_connecting = false;
		Connected = true;
	}

	/// <summary>
	/// Pumps the client every frame and starts at most one queued call per frame. StartCall sets
	/// m_inProgress before its first yield, so the next frame sees the gate closed.
	/// </summary>
	private void Update()
	{
		if (Client != null)
		{
			Client.Update();
		}


		if (!m_inProgress && m_calls.Count > 0)
		{
			StartCoroutine(StartCall(m_calls[0]));
			m_calls.RemoveAt(0);
		}
	}

	/// <summary>
	/// Drops queued calls and stops running coroutines before closing the connection, so nothing
	/// sends after disconnect.
	/// </summary>
	private void OnApplicationQuit()
	{
		m_calls.Clear();
		StopAllCoroutines();
		Client.Disconnect();
	}

	/// <summary>
	/// In offline mode it returns without connecting, so callers see Connected false. Otherwise it
	/// waits for a callback; if none arrives within m_connectTimeout (2 seconds by default), it
	/// disconnects and gives up.
	/// </summary>
	private IEnumerator Connect()
	{
		if (m_workOffline)
		{
			Log("Disable connectiong to the server! Work Offline mode enabled");
			yield break;
		}
		
		Log("Connecting to server...");
		m_connecting = true;

		if (Connected)
		{
			Log("Already connected.");
			yield break;
		}

		Client.Connect();

		float time = Time.time;
		while (m_connecting)
		{
			if (Time.time - time > m_connectTimeout)
			{
				Client.Disconnect();
				break;
			}
			yield return null;
		}

		if (Connected)
		{
			Log("Connected.");
		}
		else
		{
			Log("Failed to connect");
		}
	}

	/// <summary>
	/// Waits with no timeout until the disconnected handler clears Connected.
	/// </summary>
	private IEnumerator Disconnect()
	{
		Log("Diconnectiong from server...");
		m_connecting = false;

		Client.Disconnect();
		while (Connected)
		{
			yield return null;
		}
		Log("Disconnected.");
	}

	/// <summary>
	/// Only friends who have played are merged. A known friend, matched by NetworkId, is updated in
	/// place. An unknown one is added only if the social network's friend list has that id, using
	/// its full name there.
	/// </summary>
	private void SetFriends(Dictionary<string, FriendInfo> friends)
	{
		foreach (var friendInfo in friends)
		{
			if (friendInfo.Value.Played)
			{
				var fc = ProfileWrapper.Inst.Friends.All.FirstOrDefault(a => a.NetworkId == friendInfo.Key);
				if (fc != null)
				{
					fc.NetworkId = friendInfo.Key;
					fc.Cooldown = friendInfo.Value.Cooldown;
					fc.DbId = friendInfo.Value.AccountId;
					fc.Profile = Serializer.Deserialize<ProfilePreview>(friendInfo.Value.Profile);
					fc.Star = fc.Profile.CurrentStar;
				}
				else
				{
					fc = new FriendConfig(false);
					fc.NetworkId = friendInfo.Key;
					fc.Cooldown = friendInfo.Value.Cooldown;
					fc.DbId = friendInfo.Value.AccountId;
					fc.Profile = Serializer.Deserialize<ProfilePreview>(friendInfo.Value.Profile);
					fc.Star = fc.Profile.CurrentStar;
					var socialData = MainManager.Inst.SocialManager.Network.Friends.FirstOrDefault(a => a.Id == fc.NetworkId);
					if (socialData != null)
					{
						ProfileWrapper.Inst.Friends.AddOrUpdateFriend(fc, socialData.FullName);
					}
				}
			}
		}
		OnGetFriends.SafeInvoke();
	}

	/// <summary>
	/// Subscribes for the reply, keeps the first packet of type T and ignores all others, then
	/// unsubscribes. The timeout is in seconds of Time.time, which follows Unity's time scale.
	/// </summary>
	private IEnumerator WaitForPacket<T>(WaitPacket<T> callback, float timeout = 2) where T : Packet
	{
		Log("Wait for server responce. Watched for '" + typeof(T).Name + "' packet");
		float time = Time.time;

		Action<Packet> handler = c =>
		                         	{
		                         		if (callback.Packet == null && c is T)
		                         		{
		                         			callback.Packet = (T)c;
		                         		}
		                         	};
		Client.OnPacketReceived += handler;

		while (callback.Packet == null && (Time.time - time) < timeout)
		{
			yield return null;
		}

		Client.OnPacketReceived -= handler;

		if (Time.time - time >= timeout)
		{
			Log("Stop waiting! Timeout!   " + ((Time.time - time) >= timeout));
		}
	}

	private void AddCall(Func<IEnumerator> call)
	{
		m_calls.Add(call);
	}
	/// <summary>
	/// Connects, runs one queued call, and disconnects only when no other call is waiting, so
	/// back-to-back calls share one connection.
	/// </summary>
	private IEnumerator StartCall(Func<IEnumerator> call)
	{
		m_inProgress = true;
		yield return StartCoroutine(Connect());
		yield return StartCoroutine(call());

		if (m_calls.Count == 0)
			yield return StartCoroutine(Disconnect());
		m_inProgress = false;
	}

	private void Log(string message)
	{
		Debug.Log(message);
	}

	#endregion

	#endregion

	#region Nested Types

	private class Container : HandlerContainer
	{
	}

	/// <summary>
	/// Holds the reply so a waiting coroutine can hand it back to its caller; iterators cannot
	/// return values or use out parameters.
	/// </summary>
	private class WaitPacket<T> where T : Packet
	{
		public T Packet { get; set; }
	}

	#endregion
}
