/*
 * Draws an immediate-mode debug panel while ShowDebugMenu is set. OnGUI calls DebugMenuWindow on
 * every GUI event, and the buttons it offers depend on the GameManager state: loading or none,
 * cafe, or an active Chuzzles board. A shared block follows for every state, with status text,
 * overtake window tests, ad videos, Play Games achievements and events, and Graph API calls.
 * Update and the Chuzzles section share a small state machine in m_state, m_board, m_jewels and
 * m_selected. It rebuilds the jewel list when a new game appears, waits for the board to go idle,
 * then lets the user pick a jewel to lock the board onto until the mouse is released.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using GameData.Progress;
using static GameData.Progress.Wear;
using GoogleMobileAds.Api;
using UserData.Progress;
using UserData.Settings;
using System.IO;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using Puzzle;

/// <summary>
/// Отображает debug-меню на экране
/// </summary>
public class DebugGameMenu : MonoBehaviour
{
	/// <summary>
	/// Отображать дебаг меню или нет
	/// </summary>
	public bool ShowDebugMenu
	{
		// Plain wrapper over m_showDebugMenu; OnGUI checks it on each GUI event and the Close
		// button clears it.
		get { return m_showDebugMenu; }
		set { m_showDebugMenu = value; }
	}

	/// <summary>
	/// Отображает дебаг-меню
	/// </summary>
	/// <param name="windowID">Уникальный номер окна</param>
	public void DebugMenuWindow(int windowID)
	{
		// скрол
		m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition, GUILayout.Width(Screen.width * m_width), GUILayout.Height(Screen.height));

		// Shared pixel height for nearly every button; the scroll view is m_width of the screen
		// width (0.375 by default, so 720 px on a 1920 px wide screen) and the full screen height.
		const int ButtonsHeight = 50;

		// Before any cafe or board exists, Restart wipes saved prefs, builds a fresh profile,
		// clears the asset cache, saves that profile and quits, so the next launch starts from
		// scratch.
		if (SingleBehaviour<GameManager>.Inst.State == GameState.Loading || SingleBehaviour<GameManager>.Inst.State == GameState.None)
		{
			// ресет
			if (GUILayout.Button("Restart", GUILayout.Height(ButtonsHeight)))
			{
				// Reset then Load leaves a default profile in memory, so the Save that follows
				// writes a clean profile instead of the old one.
				PlayerPrefs.DeleteAll();
				ProfileWrapper.Reset();
				ProfileWrapper.Load();
				Caching.CleanCache();
				ProfileWrapper.Save();
				Application.Quit();
			}
		}

		// кафе
		if (SingleBehaviour<GameManager>.Inst.State == GameState.Cafe)
		{
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			// ресет
			if (GUILayout.Button("Restart", GUILayout.Height(ButtonsHeight)))
			{
				PlayerPrefs.DeleteAll();
				ProfileWrapper.Reset();
				ProfileWrapper.Load();
				Caching.CleanCache();
				ProfileWrapper.Save();
				// Unlike the loading-state Restart this one does not quit; it starts a board at
				// the profile's current level with the first friend entry, so First throws if the
				// friend list is empty.
				SingleBehaviour<GameManager>.Inst.StartChuzzles(ProfileWrapper.Inst.Levels.Current, ProfileWrapper.Inst.Friends.All.First(), "start", -1);
			}

			// +10 монет
			if (GUILayout.Button("Add Coins", GUILayout.Height(ButtonsHeight)))
				ProfileWrapper.Inst.Wallet.Moneys.Find(c => c.Type == Currency.Coins).Count += 10;
			
			// +1 ключ
			if (GUILayout.Button("Add Keys", GUILayout.Height(ButtonsHeight)))
				ProfileWrapper.Inst.Wallet.Moneys.Find(c => c.Type == Currency.Keys).Count += 1;
			
			// +1 сердечко
			if (GUILayout.Button("Add 1 Live", GUILayout.Height(ButtonsHeight)))
				ProfileWrapper.Inst.Lives.AddLives(LiveType.Debug, 1);
			
			// -all сердечек
			if (GUILayout.Button("Remove All Live", GUILayout.Height(ButtonsHeight)))
				ProfileWrapper.Inst.Lives.RemoveLive(ProfileWrapper.Inst.Lives.CurrectNumber);
			
			// test watch
			if (GUILayout.Button("Test Watch", GUILayout.Height(ButtonsHeight)))
				WatchWrapper.Inst.SendDataToWatch();

			// set max level
			if (GUILayout.Button("Open All", GUILayout.Height(ButtonsHeight)))
			{
				// The cafe is restarted after opening levels so the screen picks up the new
				// progress.
				ProfileWrapper.Inst.Levels.OpenAll();
				SingleBehaviour<GameManager>.Inst.StartCafe();
			}

			GUILayout.EndHorizontal();

			// правая колонка
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			// Snapshots the profile file beside itself by swapping .json for _copy.json, e.g.
			// profile.json gives profile_copy.json; an older snapshot is deleted first because
			// File.Copy without overwrite throws when the target exists.
			if (GUILayout.Button("Create \n*_copy.json", GUILayout.Height(ButtonsHeight), GUILayout.Width(70)))
			{
				if (File.Exists(ProfileWrapper.FilePath.Replace(".json", "_copy.json")))
					File.Delete(ProfileWrapper.FilePath.Replace(".json", "_copy.json"));
				File.Copy(ProfileWrapper.FilePath, ProfileWrapper.FilePath.Replace(".json", "_copy.json"));
			}
			// Does nothing unless a snapshot exists; prefs, the in-memory profile and the cache
			// are cleared, then the main and FilePathRsv files are deleted before copying, since
			// the copy would throw on an existing main file.
			if (GUILayout.Button("Restart with \n*_copy.json", GUILayout.Height(ButtonsHeight), GUILayout.Width(70)))
			{
				if (File.Exists(ProfileWrapper.FilePath.Replace(".json", "_copy.json")))
				{
					PlayerPrefs.DeleteAll();
					ProfileWrapper.Reset();
					Caching.CleanCache();
					if (File.Exists(ProfileWrapper.FilePath))
						File.Delete(ProfileWrapper.FilePath);
					if (File.Exists(ProfileWrapper.FilePathRsv))
						File.Delete(ProfileWrapper.FilePathRsv);
					File.Copy(ProfileWrapper.FilePath.Replace(".json", "_copy.json"), ProfileWrapper.FilePath);
					// Load runs only after the snapshot is in place, so it reads the copied data
					// before the cafe restarts.
					ProfileWrapper.Load();
					SingleBehaviour<GameManager>.Inst.StartCafe();
				}
			}
			GUILayout.EndHorizontal();
			// +1 звезда
			if (GUILayout.Button("Add 1 Star", GUILayout.Height(ButtonsHeight)))
            {
                // Adds exactly the points configured to level up from the current star, looked up
                // in Settings.Stars by CurrentStar, then asks the cafe HUD to redraw its stars.
                ProfileWrapper.Inst.Stars.AddPoint(BalanceWrapper.Inst.Settings.Stars[ProfileWrapper.Inst.Stars.CurrentStar].PointToLevelUp);
                SingleBehaviour<Interface>.Inst.CafeHud.DisplayStars();
            }
			// -1 звезда
			if (GUILayout.Button("Remove 1 Star", GUILayout.Height(ButtonsHeight)))
            {
                ProfileWrapper.Inst.Stars.RemoveStar();
                SingleBehaviour<Interface>.Inst.CafeHud.DisplayStars();
            }
			// -1 сердечко
			if (GUILayout.Button("Remove 1 Live", GUILayout.Height(ButtonsHeight)))
				ProfileWrapper.Inst.Lives.RemoveLive(1);
			// удаляем бесконечную жизнь (если есть)
			if (GUILayout.Button("Remove Invuln", GUILayout.Height(ButtonsHeight)))
                ProfileWrapper.Inst.Lives.ForceRemoveInvulnerability();
			// ресет часов
			if (GUILayout.Button("Reset Watch", GUILayout.Height(ButtonsHeight)))
				WatchWrapper.Inst.Reset();
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();

			GUILayout.EndVertical();

			// Open passes m_count to Levels.Open and restarts the cafe.
			GUILayout.BeginHorizontal();
			// переключаемся на любой нужный уровень, затем выбранное количество уровней доступны
			if (GUILayout.Button("Open "))
			{
				ProfileWrapper.Inst.Levels.Open(m_count);
				SingleBehaviour<GameManager>.Inst.StartCafe();
			}
			// The field is redrawn from m_count each pass and typed text is kept only when it
			// parses as an int, so letters are dropped and clearing a field showing 5 keeps 5.
			string countStr = m_count.ToString();
			countStr = GUILayout.TextField(countStr);
			int count;
			if (int.TryParse(countStr, out count))
				m_count = count;
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
            // отобразить окошко отправки жизней
			if (GUILayout.Button("Send Lives", GUILayout.Height(ButtonsHeight)))
			{
                // Show is called before Init, and the life invite is opened with all three flags
                // false.
                SingleBehaviour<Interface>.Inst.InviteWindow.Show();
                SingleBehaviour<Interface>.Inst.InviteWindow.Init(SocialItemType.Life, false, false, false);
			}
			if (GUILayout.Button("Send Bonuses", GUILayout.Height(ButtonsHeight)))
			{
				SingleBehaviour<Interface>.Inst.SendBonusesWindow.Show();
				SingleBehaviour<Interface>.Inst.SendBonusesWindow.Init(SocialItemType.AddMoves);
			}
			GUILayout.EndHorizontal();
			// показать яйцо
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Share egg", GUILayout.Height(ButtonsHeight)))
			{
				SingleBehaviour<Interface>.Inst.ShareEggWindow.Show();
				// Uses the first RandomBoxConfig among all balance configs; First throws if there
				// is none.
				RandomBoxConfig box = BalanceWrapper.Inst.Configs.First(a => a is RandomBoxConfig) as RandomBoxConfig;
				SingleBehaviour<Interface>.Inst.ShareEggWindow.SetValues(box);
			}
			// показать рецепт
			if (GUILayout.Button("New Recipe", GUILayout.Height(ButtonsHeight)))
            {
                SingleBehaviour<Interface>.Inst.NewRecipeWindow.Show();

                // Opens the recipe window with the profile's current recipe.
                Recipe irecipe = ProfileWrapper.Inst.Recipes.Current;
                
                SingleBehaviour<Interface>.Inst.NewRecipeWindow.Init(irecipe);
			}
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("New Item", GUILayout.Height(ButtonsHeight)))
            {
                // Both popups come from entries in the general popup settings.
                PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.GetItemPopup);
            }
            if (GUILayout.Button("New Star", GUILayout.Height(ButtonsHeight)))
            {
                PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.GetStarWindow);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            // The toggle writes back into MainManager.LowDevice on every GUI pass, so the flag
            // follows the checkbox at once.
            MainManager.Inst.LowDevice = GUILayout.Toggle(MainManager.Inst.LowDevice, "IsLowDevice");
            GUILayout.EndHorizontal();
		}

		// игра
		if (SingleBehaviour<GameManager>.Inst.State == GameState.Chuzzles)
		{
			GUILayout.BeginHorizontal();

			GUILayout.BeginVertical();
			{
				// Same parse rule as the Open count; Win hands m_score to ForceWin and then opens
				// the level goal popup.
				string scoreStr = m_score.ToString();
				scoreStr = GUILayout.TextField(scoreStr);
				int score;
				if (int.TryParse(scoreStr, out score))
					m_score = score;
				if (GUILayout.Button("Win", GUILayout.Height(ButtonsHeight)))
				{
					SingleBehaviour<GameManager>.Inst.Board.ForceWin(m_score);
					PopupManager.Inst.ShowPopup<LevelGoalPopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.LevelGoalPopup);
				}
				if (GUILayout.Button("Fail", GUILayout.Height(ButtonsHeight)))
					SingleBehaviour<GameManager>.Inst.Board.ForceFail();
				if (GUILayout.Button("Remove 1 turn", GUILayout.Height(ButtonsHeight)))
					SingleBehaviour<GameManager>.Inst.Board.RemoveTurn(1);
			}

			GUILayout.EndHorizontal();


			GUILayout.BeginHorizontal();

			// Drawing half of the jewel picker; m_board is non-null only while Update sees the
			// Chuzzles state.
			if (m_board != null)
			{
				switch (m_state)
				{
					case State.WaitGame:
						break;

					case State.WaitLoading:
						break;

					case State.WaitIdle:
						// Moves to WaitId once the board is idle; this pass still draws the grid
						// with any click discarded.
						if (m_board.State == BoardState.Idle)
							m_state = State.WaitId;
						DrawMenu(false);
						break;

					// The first pick locks the board on the chosen jewel id and moves to
					// WaitSelect.
					case State.WaitId:
						DrawMenu(true);
						if (m_selected != -1)
						{
							m_board.Lock(m_jewels[m_selected]);
							m_state = State.WaitSelect;
						}
						break;

					case State.WaitSelect:
						// Remembers the previous index so the board is re-locked only when a
						// different entry is clicked; Update unlocks and returns to WaitId on
						// mouse-up.
						int last = m_selected;
						DrawMenu(true);
						if (last != m_selected)
							m_board.Lock(m_jewels[m_selected]);
						break;
				}
			}

			GUILayout.EndHorizontal();

            GUILayout.EndVertical();
		}
		// These buttons show in every game state and write HelpType into the current Board's
		// settings.
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Help", GUILayout.Height(ButtonsHeight)))
			SingleBehaviour<GameManager>.Inst.Board.Data.Settings.HelpType = HelpType.Match;

		if (GUILayout.Button("Interfere", GUILayout.Height(ButtonsHeight)))
			SingleBehaviour<GameManager>.Inst.Board.Data.Settings.HelpType = HelpType.Interfere;
		GUILayout.EndHorizontal();

		// инфо
		string info = string.Empty;

		// инфо о памяти
		info = info + "Memory : " + SystemInfo.systemMemorySize + "\n;";
		
		// инфо о жизнях
		info = info + "Lives : " + ProfileWrapper.Inst.Lives.CurrectNumber + " removed at " + ProfileWrapper.Inst.Lives.LastLiveSpawned + "\n;";
		
		// инфо о звездах
		info = info + "Stars " + ProfileWrapper.Inst.Stars.CurrentStar + " Progress : " + ProfileWrapper.Inst.Stars.Progress + " Get New Star : " + ProfileWrapper.Inst.Stars.GetNewStar + "\n";
		
		info = info + "Etc1 Disabled\n";

		//инфо о паузе игры
		if (SingleBehaviour<GameManager>.Inst.State == GameState.Chuzzles)
		{
			// Board details are added only during Chuzzles; the visitor lines after them are added
			// in every state, one line per visitor with its name and level number.
			info = info + "\nTurn Balance " + SingleBehaviour<GameManager>.Inst.Board.Data.TurnBalance + "\n";
			info = info + "Progres Turn " + SingleBehaviour<GameManager>.Inst.Board.Game.Progress.Turn + "\n";
			info = info + "Help Type - " + SingleBehaviour<GameManager>.Inst.Board.Data.Settings.HelpType + "\n";
			info = info + "Played - " + SingleBehaviour<GameManager>.Inst.Board.Data.Level.Attempts + "\n";
			info = info + "Required - " + SingleBehaviour<GameManager>.Inst.Board.Data.Level.LifesRequired + "\n";
			info = info + "Board is on pause? - " + SingleBehaviour<GameManager>.Inst.Board.Data.Handler.Pause + "\n";
		}
		
		// инфо о посетителях игровой
		info = info + ProfileWrapper.Inst.Visitors.All.Aggregate(string.Empty, (current, visitor) => current + ("\n Visitor : " + visitor.Config.Name + " level number " + visitor.Level.Config.Number));


		// The whole info text is rebuilt and shown as one box on each GUI pass.
		GUILayout.Box(info);

		GUILayout.BeginHorizontal();
        // показать рекорд рецепта
		if (GUILayout.Button("Recipe Boss", GUILayout.Height(ButtonsHeight)))
        {
			SingleBehaviour<Interface>.Inst.OvertakeWindow.Show();
            // Takes the recipe whose config name is berry_muffin (First throws if absent); the
            // score is the sum of BestScore over profile levels whose ConfigId is in that recipe's
            // Levels, e.g. 1200 and 800 give 2000.
            RecipeConfig recipe = ProfileWrapper.Inst.Recipes.All.First(a => a.Config.Name == "berry_muffin").Config;
            int score = ProfileWrapper.Inst.Levels.All.Where(a => recipe.Levels.Contains(a.ConfigId)).Sum(b => b.BestScore);
            // Only the local user is filled in, at rank 1; the level and friend slots of the
            // package are null.
            User me = MainManager.Inst.SocialManager.Network.Me;
            var player = new OvertakeWindow.UserInfo(me.Id, me.FirstName + " " + me.LastName, me.AvatarUrl, score, 1, null);
            var ip = new OvertakeWindow.InitPackage(null, recipe, player, null, null);
            SingleBehaviour<Interface>.Inst.OvertakeWindow.InitAsRecipeBoss(ip);
        }
		// показать лидер уровня
		if (GUILayout.Button("Level leader", GUILayout.Height(ButtonsHeight)))
        {
			SingleBehaviour<Interface>.Inst.OvertakeWindow.Show();
            // Builds a level leader view for level number 1, with the local user at rank 1 and
            // non-embedded profile friends at ranks 2 and 3, each matched to a network friend by
            // NetworkId; all get the same fixed score.
            Level level = ProfileWrapper.Inst.Levels.All.First(a => a.Config.Number == 1);
            User me = MainManager.Inst.SocialManager.Network.Me;
            FriendConfig f1conf = ProfileWrapper.Inst.Friends.All.First(a => !a.Embedded);
            User f1 = MainManager.Inst.SocialManager.Network.Friends.First(a => a.Id == f1conf.NetworkId);
            FriendConfig f2conf = ProfileWrapper.Inst.Friends.All.First(a => !a.Embedded);
            User f2 = MainManager.Inst.SocialManager.Network.Friends.First(a => a.Id == f2conf.NetworkId);
            var player = new OvertakeWindow.UserInfo(me.Id, me.FirstName + " " + me.LastName, me.AvatarUrl, 100500, 1, null);
            var firstFriend = new OvertakeWindow.UserInfo(f1.Id, f1.FullName, f1.AvatarUrl, 100500, 2, f1conf);
            var seccondFriend = new OvertakeWindow.UserInfo(f2.Id, f2.FirstName + " " + f2.LastName, f2.AvatarUrl, 100500, 3, f2conf);
            var ip = new OvertakeWindow.InitPackage(level, null, player, firstFriend, seccondFriend);
            SingleBehaviour<Interface>.Inst.OvertakeWindow.InitAsLevelLeader(ip);
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		// перегнать счет на уровне
		if (GUILayout.Button("Overtake \nby score", GUILayout.Height(ButtonsHeight)))
        {
			// Same friend lookup as above but for a single friend at rank 10; here Show is called
			// after the package is built.
			User me = MainManager.Inst.SocialManager.Network.Me;
            FriendConfig friendConfig = ProfileWrapper.Inst.Friends.All.First(a => !a.Embedded);
            User friend = MainManager.Inst.SocialManager.Network.Friends.First(a => a.Id == friendConfig.NetworkId);
            Level level = ProfileWrapper.Inst.Levels.All.First(a => a.Config.Number == 1);
            var socFriend = new OvertakeWindow.UserInfo(friend.Id, friend.FullName, friend.AvatarUrl, 100500, 10, friendConfig);
            var player = new OvertakeWindow.UserInfo(me.Id, me.FirstName + " " + me.LastName, me.AvatarUrl, 100500, 1, null);
            var ip = new OvertakeWindow.InitPackage(level, null, player, socFriend, null);
			SingleBehaviour<Interface>.Inst.OvertakeWindow.Show();
            SingleBehaviour<Interface>.Inst.OvertakeWindow.InitAsLevelScore(ip);
        }
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		// Each button requests a Test video from a different ad platform type and ignores the
		// result.
		if (GUILayout.Button("AdMob", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
            AdWrapper.ShowVideo("Test", typeof(GoogleMobiLeAdsAdPlatform), res => { });
        if (GUILayout.Button("AdColony", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
            AdWrapper.ShowVideo("Test", typeof(AdColonyAdPlatform), res => { });
        if (GUILayout.Button("Vungle", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
            AdWrapper.ShowVideo("Test", typeof(VungleAdPlatform), res => { });
        GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
        // After a successful sign-in, pushes the profile's achievement state to Play Games for
        // each configured achievement key.
        if (GUILayout.Button("Auth", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
            PlayGamesPlatform.Instance.Authenticate(auth =>
			{
                Debug.Log("Auth " + auth + " " + PlayGamesPlatform.Instance.GetUserId());
                if (auth)
                {
                    foreach (var achiev in BalanceWrapper.Inst.Settings.General.AchievementsSettings.Achievments)
                    {
                        var a = PlayGamesPlatform.Instance.GetAchievement(achiev.Key);
                        var profileAch = ProfileWrapper.Inst.AchievementsData[achiev.Key];
                        if (a.IsIncremental)
                        {
                            // Incremental achievements report Progress as a percentage of
                            // TotalSteps, e.g. 3 of 12 steps gives 25.
                            double progress = (100 * profileAch.Progress) / a.TotalSteps;
                            Debug.Log(profileAch.AchievementType + " " + progress);
                            PlayGamesPlatform.Instance.ReportProgress(achiev.Key, progress, res =>
                            {
                                Debug.Log("OnIncrementAchievementHandler.Report " + profileAch.Key + " " + res + " " + progress);
                            });
                        }
                        else
                        {
                            // Non-incremental achievements report all or nothing: 100 when the
                            // profile marks them complete, otherwise 0.
                            double progress = profileAch.Complete ? 100 : 0;
                            Debug.Log(profileAch.AchievementType + " " + progress);
                            PlayGamesPlatform.Instance.ReportProgress(achiev.Key, progress, res =>
                            {
                                Debug.Log("OnIncrementAchievementHandler.Report " + profileAch.Key + " " + res + " " + progress);
                            });
                        }
                    }
                }
            });
        if (GUILayout.Button("SighOut", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
            PlayGamesPlatform.Instance.SignOut();
        if (GUILayout.Button("AchievsUI", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
            PlayGamesPlatform.Instance.ShowAchievementsUI(status => Debug.Log("GPG.status = " + status));
        GUILayout.EndHorizontal();

        
        GUILayout.BeginHorizontal();
        // Logs the user id and each configured achievement as Play Games returns it.
        if (GUILayout.Button("Get achievs", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
        {
            Debug.Log("UserId" + PlayGamesPlatform.Instance.GetUserId());
            foreach (var achiev in BalanceWrapper.Inst.Settings.General.AchievementsSettings.Achievments)
            {
                var a = PlayGamesPlatform.Instance.GetAchievement(achiev.Key);
                Debug.Log(a.ToString());
            }
        }
        if (GUILayout.Button("Clear Achievs", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
        {
            foreach (var achiev in BalanceWrapper.Inst.Settings.General.AchievementsSettings.Achievments)
            {
                var a = PlayGamesPlatform.Instance.GetAchievement(achiev.Key);
                // Only sets CurrentSteps on the achievement objects returned here; this loop
                // reports nothing to the server.
                a.CurrentSteps = 0;
            }
        }
        if (GUILayout.Button("Get events", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
        {
            // Fetches all events twice, once allowing the cache and once network-only, so the two
            // logged lists can be compared.
            PlayGamesPlatform.Instance.Events.FetchAllEvents(DataSource.ReadCacheOrNetwork, (status, list) =>
            {
                Debug.Log("ReadCacheOrNetwork:");
                foreach (var item in list)
                    Debug.Log(item.Name + "  " + item.Id + "\ncurrentCount: " + item.CurrentCount);
            });
            PlayGamesPlatform.Instance.Events.FetchAllEvents(DataSource.ReadNetworkOnly, (status, list) =>
            {
                Debug.Log("ReadNetworkOnly:");
                foreach (var item in list)
                    Debug.Log(item.Name + "  " + item.Id + "\ncurrentCount: " + item.CurrentCount);
            });
        }
        GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Mixpanel\nconnect", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
			MixpanelWrapper.ConnectToEditor();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
        if (GUILayout.Button("Random \n wear prize", GUILayout.Height(ButtonsHeight), GUILayout.Width(80)))
        {
            // Picks a random Device and PrizeType from all enum values (Next excludes its upper
            // bound, so each value can come up) and a count from 1 to 9.
            var rnd = new System.Random();
            var devices = (Device[])Enum.GetValues(typeof(Device));
            var device = devices[rnd.Next(0, devices.Length)];

            var pirzes = (PrizeType[])Enum.GetValues(typeof(PrizeType));
            var pirze = pirzes[rnd.Next(0, pirzes.Length)];

            ProfileWrapper.Inst.Wear.AddPrize(device, pirze, rnd.Next(1, 10));
        }
        GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		// Free-text Graph API path; MeAndFriends fills it with a request for the user's profile
		// fields and friends, and Facebook Call sends whatever the field holds.
		m_url = GUILayout.TextField(m_url);
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("MeAndFriends", GUILayout.Height(ButtonsHeight), GUILayout.Width(50)))
			m_url = "me?fields=id,first_name,last_name,picture.width(100).height(100),gender,age_range,email,"
				+ "friends{id,age_range,first_name,last_name,gender,picture.width(100).height(100)}";

		if (GUILayout.Button("Facebook Call", GUILayout.Height(ButtonsHeight)))
			FB.API(m_url, HttpMethod.GET, async => {
				Debug.Log("FbCallResult: " + async.RawResult);
				Debug.Log(async.Error);
			});
		GUILayout.EndHorizontal();

		// закрыть меню
		if (GUILayout.Button("Close", GUILayout.Height(ButtonsHeight)))
			ShowDebugMenu = false;

		GUILayout.EndScrollView();
	}

	/// <summary>
	/// Unity may call OnGUI several times per frame for layout and repaint; DebugMenuWindow does
	/// not use its window id, so 0 is passed.
	/// </summary>
	private void OnGUI()
	{
		if (ShowDebugMenu)
		{
			DebugMenuWindow(0);
		}
	}

	/// <summary>
	/// Выбрать юниверсал
	/// </summary>
	/// <param name="canSelect">Можно выбрать или нет</param>
	private void DrawMenu(bool canSelect)
	{
		// если можно выбрать юниверсал
		if (canSelect)
			m_selected = GUILayout.SelectionGrid(m_selected, m_texture.ToArray(), 1, GUILayout.Height(450));
		else
		{
			// The grid is drawn, but its return value is ignored and m_selected forced to -1, so
			// clicks made while waiting never count.
			GUILayout.SelectionGrid(m_selected, m_texture.ToArray(), 1, GUILayout.Height(450));
			m_selected = -1;
		}
	}



	/// <summary>
	/// Обновляем состояние, выводим на экран
	/// </summary>
	private void Update()
	{
		// Spots a new game by comparing Board.Game references; a change resets to WaitLoading so
		// the jewel list is rebuilt further down in the same Update.
		if (SingleBehaviour<GameManager>.Inst.State == GameState.Chuzzles)
		{
			if (m_game != SingleBehaviour<GameManager>.Inst.Board.Game)
			{
				m_state = State.WaitLoading;
				m_jewels.Clear();
				m_game = SingleBehaviour<GameManager>.Inst.Board.Game;
				m_board = SingleBehaviour<GameManager>.Inst.Board;
			}
		}
		else
			m_board = null;

		// A board in Unknown, Prepare, WaitForDestroy or Ended sends the picker back to WaitIdle
		// until the board is idle again.
		if (m_board != null && m_state != State.WaitLoading)
		{
			switch (m_board.State)
			{
				case BoardState.Unknown:
				case BoardState.Prepare:
				case BoardState.WaitForDestroy:
				case BoardState.Ended:
					m_state = State.WaitIdle;
					break;
			}
		}

		switch (m_state)
		{
			case State.WaitGame:
				break;

			case State.WaitLoading:
				// Builds three parallel lists in jewel-settings order: m_jewels holds the ids that
				// Lock receives, and m_names and m_texture both hold the renderer names used as
				// grid labels, so a grid index maps straight to an id.
				m_state = State.WaitIdle;
				m_jewels.Clear();
				m_names.Clear();
				m_texture.Clear();
				var costs = BalanceWrapper.Inst.GetConfigs<JewelConfig>().ToList();
				foreach (int jewel in m_game.GameData.Settings.Container.JewelsSettings.Jewels)
				{
					// First throws if a jewel id has no matching JewelConfig.
					JewelConfig cost = costs.First(c => c.Id == jewel);
					var jewelRenderer = DataManager.GetBundleByGuid<JewelRenderer>(cost.Guid);
					m_jewels.Add(jewel);
					m_names.Add(jewelRenderer.name);
					m_texture.Add(jewelRenderer.name);
				}
				break;

			case State.WaitIdle:
				break;

			case State.WaitId:
				break;

			case State.WaitSelect:
				// Releasing the left mouse button anywhere ends the lock: the board is unlocked,
				// the selection cleared and a new pick awaited.
				if (Input.GetMouseButtonUp(0))
				{
					m_board.UnLock();
					m_selected = -1;
					m_state = State.WaitId;
				}
				break;
		}
	}

	#region Variables



	/// <summary>
	/// Picker states: WaitLoading rebuilds the jewel list, WaitIdle waits for an idle board, WaitId
	/// waits for a pick, WaitSelect holds a lock, and WaitGame, the default, does nothing.
	/// </summary>
	private enum State
	{
		WaitGame,
		WaitLoading,
		WaitIdle,
		WaitId,
		WaitSelect,
	}

	/// <summary>
	/// Fraction of the screen width used by the scroll view, limited to 0..1 in the Inspector.
	/// </summary>
	[Range(0, 1), SerializeField]
	private float m_width = 0.375f;

	/// <summary>
	/// Last seen Board.Game, compared by reference in Update to spot a new game.
	/// </summary>
	private Puzzle.Game m_game;
	private Board m_board;
	private State m_state;
	/// <summary>
	/// Index into m_jewels of the picked grid entry, or -1 for none.
	/// </summary>
	private int m_selected = -1;

	private List<int> m_jewels = new List<int>();
	private List<string> m_names = new List<string>();
	private List<string> m_texture = new List<string>();

	private string m_url = string.Empty;

	private bool m_showDebugMenu;

	private Vector2 m_scrollPosition = Vector2.zero;

	/// <summary>
	/// Values typed into the Open count and Win score fields.
	/// </summary>
	private int m_count;
	private int m_score;

	#endregion
}
