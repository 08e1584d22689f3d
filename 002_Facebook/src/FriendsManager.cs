using System.Collections.Generic;
using System.Linq;
using UserData.Settings;

/// <summary>
/// The player's real friends (not the embedded ones) with the level results the server sent for
/// them. The profile holds them, and ClientManager updates it before OnGetFriends fires, so each
/// read sees the latest list.
/// </summary>
public class FriendsManager
{
	private static FriendsManager s_inst;

	public static FriendsManager Inst
	{
		get { return s_inst ?? (s_inst = new FriendsManager()); }
	}

	public IEnumerable<FriendConfig> Friends
	{
		get { return ProfileWrapper.Inst.Friends.All.Where(c => !c.Embedded); }
	}
}
