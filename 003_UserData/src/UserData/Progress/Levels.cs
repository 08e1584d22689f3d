/*
 * Keeps the player's progress over an ordered list of levels and decides which level each
 * restaurant visitor stands for. InternalInitialize builds the list from non-fair level configs,
 * sorts it by config Number, repairs cleared and available statuses and visitor seats, and fills
 * attempt and life counters. Only after that does it subscribe to level, visitor, item and
 * purchase events, so those repairs raise none of them. CurrentIndex marks the level being played
 * and VisibleIndex the furthest level the map shows. PlaceVisitor advances both as table places
 * free up, and clearing a level opens the next one and refills the tables.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Core.Utility;
using UserData.Settings;
using GameData.Progress;
using Puzzle;
using Puzzle.Steps;

namespace UserData.Progress {
	public class Levels {
		/// <summary>
		/// Only cleared levels with Number up to this, and the first this many entries of All, take
		/// part in CheckLevelOrder's repacking.
		/// </summary>
		public const int CountLevelsInMainBook = 101;

		/// <summary>
		/// OnLevelStatusChanged(Level level, LevelStatus oldStatus)
		/// </summary>
		public virtual event Action<Level, LevelStatus> OnLevelStatusChanged;
		/// <summary>
		/// OnBestScoreChanged(Level level, int prevScore)
		/// </summary>
		public event Action<Level, int> OnBestScoreChanged;
		public List<Level> All {get; set;}
		public FairLevels FairLevels {get; internal set;}
		

		/// <summary>
		/// Starts at -1; Current and Next return null while it is outside All.
		/// </summary>
		public int CurrentIndex { get; protected set; }
		//Индекс уровня на который <<смотрит>> карта
		public int VisibleIndex { get; set; }

		public int PrevLevelId { get; set; }
		public bool PlayedFromBook { get; set; }
		public GameResult PrevLevelResult { get; set; }
		public bool PrevLevelRewardWasPayed { get; set; }
		public bool PrevLevelCoinsRewardWasPayed { get; set; }
		public bool PrevLevelKeysRewardWasPayed { get; set; }
		public bool PrevLevelStarsRewardWasPayed { get; set; }
		public int PrevLevelAchievedScore { get; set; }
		public bool PrevLevelFirstTimePlayed { get; set; }
		
		/// <summary>
		/// FairLevels is searched first, so a fair level with the same id shadows a main one; the
		/// result is null when neither list has the id.
		/// </summary>
		public Level this[int levelId] {
			get {
				if (FairLevels != null) {
					var level = FairLevels.All.Find(a => a.ConfigId == levelId);
					if (level != null) { return level; }
				}
				return All.Find(c => c.ConfigId == levelId);
			}
		}

		public Level this[LevelConfig levelConfig] {
			get { return this[levelConfig.Id]; }
		}

		/// <summary>
		/// Lazily filters All by any of the given statuses, e.g. this[LevelStatus.Available,
		/// LevelStatus.Visible].
		/// </summary>
		public IEnumerable<Level> this[params LevelStatus[] levelStatuses] {
			get { return All.Where (c => levelStatuses.Contains (c.Status)); }
		}

		public Level Current {
			get {
				if (CurrentIndex < 0 || CurrentIndex > (All.Count - 1)) { return null; }
				return All[CurrentIndex];
			}
		}

		public Level Next {
			get {
				// Null on the last level: with 5 levels and CurrentIndex 4, 4 > 3.
				if (CurrentIndex < 0 || CurrentIndex > (All.Count - 2)) { return null; }
				return All[CurrentIndex + 1];
			}
		}

		public Level Available {
			get {
				return All.FirstOrDefault(level => level.Status == LevelStatus.Available);
			}
		}
		/// <summary>
		/// Also true for an empty list; Visible and NotAvailable levels do not stop it being true,
		/// only an Available one does.
		/// </summary>
		public bool AllCleared {
			get {
				return All.Find(c => c.Status == LevelStatus.Available) == null;
			}
		}

		protected Balance m_balance = null;
		protected Profile m_profile = null;

		public Levels () {
			All = new List<Level>();
			CurrentIndex = -1;
			VisibleIndex = -1;

			PlayedFromBook = false;
			// Reward flags start as already paid and the score as -1 until a played level's result
			// is stored.
			PrevLevelRewardWasPayed = true;
			PrevLevelCoinsRewardWasPayed = true;
			PrevLevelKeysRewardWasPayed = true;
			PrevLevelStarsRewardWasPayed = true;
			PrevLevelAchievedScore = -1;

			// FairLevels derives from Levels, so without this check every FairLevels would build
			// another one without end.
			if (!(this is FairLevels)) {
				FairLevels = new FairLevels();
			}
		}

		internal virtual void InternalInitialize (Balance balance, Profile profile) {
			m_balance = balance;
			m_profile = profile;
			profile.PurchasesData.OnPurchase += NewPurchaseHandler;

			// Reuses a Level already held for the config id and attaches the config, adding a new
			// Level only when none is found.
			foreach (LevelConfig levelConfig in m_balance.GetConfigs<LevelConfig>().Where(a => !(a is FairLevelConfig))) {
				var level = this[levelConfig];
				if (level == null) {
					level = new Level(levelConfig.Id);
					All.Add(level);
				}
				level.Config = levelConfig;
			}
			// Drops levels whose config is gone, so every remaining Level has a Config before
			// sorting by Number.
			All.RemoveAll (c => m_balance.GetConfig<LevelConfig> (c.ConfigId) == null);
			All = All.OrderBy(c => c.Config.Number).ToList();

			// CheckLevelOrder needs the sorted list, and CalculateAdditionalLives reads
			// CurrentIndex after it.
			CheckLevelOrder (profile);
			CalculateAdditionalLives(profile);

			foreach (var level in All) {
				level.OnLevelStatusChanged += OnLevelStatusChangedHandler;
				level.OnBestScoreChanged += OnBestScoreChangedHandler;
			}
			profile.Visitors.OnVisitorRemoved += OnVisitorRemovedHandler;
			profile.Items.OnItemStatusChanged += OnItemStatusChangedHandler;

			CheckTables();
		}

		/// <summary>
		/// Example: with LifesRequired 3, Attempts 3 gives Interfere and Attempts 4 gives Help.
		/// </summary>
		public virtual HelpType GetHelpTypeForLevel (Level level) {
			if (Current == null) { return HelpType.None; }
			// Near the end of the list, with fewer than two levels after the current one, help is
			// always Interfere.
			if (CurrentIndex + 2 >= All.Count) { return HelpType.Interfere; }
			if (level.Status == LevelStatus.Cleard) { return HelpType.None; }
			if (level.Config.LifesRequired == 0) { return HelpType.Help; }
			// Attempts within the required lives get Interfere; more attempts get Help.
			if (level.Attempts <= level.LifesRequired) { return HelpType.Interfere; }
			else { return HelpType.Help; }
		}

		/// <summary>
		/// The purchase key is not used. ParrotsSpent chooses the group, e.g. 7 picks Group5To10.
		/// Then the next group.LevelCount levels after the current one whose config needs lives get
		/// LifesRequiredFromPurchases set to group.Lives; levels needing no lives are skipped and
		/// not counted.
		/// </summary>
		private void NewPurchaseHandler(string key) {
			if(Current == null) { return; }
			int index = CurrentIndex + 1;

			var inApp20ToInfCongig = m_balance.Settings.General.InappsSettings.Group20ToInf;
			var inApp10To20Congig = m_balance.Settings.General.InappsSettings.Group10To20;
			var inApp5To10Congig = m_balance.Settings.General.InappsSettings.Group5To10;
			var inApp1To5Congig = m_balance.Settings.General.InappsSettings.Group1To5;
			var inApp0To1Congig = m_balance.Settings.General.InappsSettings.Group0To1;
			int levelsToAdd = 0;
			InappsSettings.Group group;
			if(m_profile.PurchasesData.ParrotsSpent <= 1) { group = inApp0To1Congig; }
			else if(m_profile.PurchasesData.ParrotsSpent <= 5) { group = inApp1To5Congig; }
			else if(m_profile.PurchasesData.ParrotsSpent <= 10) { group = inApp5To10Congig; }
			else if(m_profile.PurchasesData.ParrotsSpent <= 20) { group = inApp10To20Congig; }
			else { group = inApp20ToInfCongig; }

			while(index < All.Count && levelsToAdd < group.LevelCount) {
				if(All[index].Config.LifesRequired == 0) { index++; continue; }
				All[index].LifesRequiredFromPurchases = group.Lives;
				levelsToAdd++;
				index++;
			}
		}

		/// <summary>
		/// First gives one bought table with no visitor a guest at place 1, or at place 0 when the
		/// leaving visitor sat at place 0. Then, while there are at most 4 visitors, it fills every
		/// free place of every bought table except the seat being vacated.
		/// </summary>
		void CheckTables (Visitor removingVisitor = null) {
			List<Visitor> visitors = m_profile.Visitors.All;
			var tables = m_profile.Items.OfType<Table>(ItemStatus.Bought).ToList();
			var usedtable = m_profile.Visitors.All.Select(vis => vis.Table).ToList();
			var table = tables.Find(t => !usedtable.Contains(t));
			if(table != null) {
				PlaceVisitor(table, removingVisitor == null || removingVisitor.TablePlace == 0 ? 1 : 0);
			}

			if(visitors.Count <= 4) {
				foreach(var placeTable in tables) {
					for(int i = 0; i < placeTable.Config.PlacesCount; i++) {
						bool placeTaken = visitors.Any(v => v.Table == placeTable && v.TablePlace == i);
						if(!placeTaken) {
							if(removingVisitor != null && removingVisitor.Table == placeTable && removingVisitor.TablePlace == i) { continue; }
							PlaceVisitor(placeTable, i);
						}
					}
				}
			}
		}

		/// <summary>
		/// Two modes. When VisibleIndex has passed the end (e.g. after OpenAll) it picks a replay
		/// level: a random level without its third star that has no visitor and is not the last
		/// played. Failing that, the lowest-numbered level a friend has beaten, or a random level.
		/// Otherwise it follows progression.
		/// </summary>
		void PlaceVisitor(Table table, int place) {
			if(VisibleIndex >= All.Count) {
			
				Level level = null;
				
				var critics = All.Where (c => {
					return !c.ThirdStar && m_profile.Visitors.All.Find(v => v.Level == c) == null && c.ConfigId != PrevLevelId;
				}).ToList();

				if(critics.Any()) {
					var rnd = new System.Random ();
					level = critics[rnd.Next (0, critics.Count)];
					m_profile.Visitors.SpawnVisitor (level, table, place);
					return;
				} else {
					var stars = new List<Level>();
					foreach(var level_ in All) {
						var myResult = level_.BestScore;
						if(IsMyFriendHasBetterResult(myResult, m_profile.Friends.All, level_)) {
							stars.Add(level_);
						}
					}
					var rnd = new System.Random ();
					if(stars.Count > 0) {
						var starsFiltered = stars.Where (a => {
							return PrevLevelId != a.ConfigId
								&& !m_profile.Visitors.All.Any (b => b.Level == a);
						}).ToList();
						if(starsFiltered.Count > 0) {
							starsFiltered.Sort((x, y) => {
								var result = x.Config.Number.CompareTo(y.Config.Number);
								return result;
							});
							level = starsFiltered[0];
						}
						else {
							level = All[rnd.Next (0, All.Count)];
						}
					}
					else {
						level = All[rnd.Next (0, All.Count)];
					}
					m_profile.Visitors.SpawnVisitor (level, table, place);
					return;
				}
			} else {
				Level level = null;
				// When the map is on the current level and that level is cleared, or nothing has
				// started yet, both indices advance and the new current level becomes Available.
				if(CurrentIndex == VisibleIndex && (CurrentIndex == -1 || All[CurrentIndex].Status == LevelStatus.Cleard)) {
					VisibleIndex++;
					CurrentIndex++;
					level = All[CurrentIndex];
					level.Status = LevelStatus.Available;
				} else if(m_profile.Visitors.All.Find(v => v.Level.Status == LevelStatus.Available) != null) {
					VisibleIndex++;
					if(VisibleIndex >= All.Count) { return; }
					level = All[VisibleIndex];
					level.Status = LevelStatus.Visible;
				}
				// Falls back to the current level when no visitor holds it yet.
				if(level == null && m_profile.Visitors.All.All(v => v.Level.ConfigId != Current.ConfigId)) {
					level = Current;
				}
				if(level != null) {
					m_profile.Visitors.SpawnVisitor(level, table, place);
				} else {
					Debug.LogErrorFormat("Error, can't spawn visitor, Table = {0}, place = {1} ", table.Config, place);
				}
			}
		}

		/// <summary>
		/// Embedded friends and friends without a profile are skipped; the first stored friend
		/// score above myResult returns true.
		/// </summary>
		static bool IsMyFriendHasBetterResult(int myResult, List<FriendConfig> friends, Level level) {
			foreach(var friend in friends) {
				if(friend.Embedded || friend.Profile == null) { continue; }
				int friendResult = friend.Profile.GetScore(level.ConfigId);
				if(friendResult > myResult) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Проверяет - есть ли потеряли уровни и требует ли это корректировки
		/// Использовать ПОСЛЕ инициализации уровней
		/// </summary>
		void CheckLevelOrder (Profile profile) {
			// Cleared main-book levels in Number order; their progress is copied onto the first
			// slots so cleared levels form an unbroken run.
			var cleared = this[LevelStatus.Cleard].Where(c => c.Config.Number <= CountLevelsInMainBook).ToList();
			var levels = All.Take(CountLevelsInMainBook).ToList();

			int clearedLevelsCount = cleared.Count;

			// Example: cleared Numbers 1, 2, 4 copy onto slots 0–2, slot 3 becomes Available and
			// every later main-book level NotAvailable.
			for(int i = 0; i < clearedLevelsCount; i++) {
				var level = levels[i];
				level.FirstStar = cleared[i].FirstStar;
				level.SecondStar = cleared[i].SecondStar;
				level.ThirdStar = cleared[i].ThirdStar;
				level.BestScore = cleared[i].BestScore;
				level.PreviousBestScore = cleared[i].PreviousBestScore;
				level.Attempts = cleared[i].Attempts;
				level.GotEgg = cleared[i].GotEgg;
				level.Status = LevelStatus.Cleard;

				int nextIndex = i + 1;

				if(nextIndex == cleared.Count && levels.Count > nextIndex) {
					levels[nextIndex].Status = LevelStatus.Available;
					// закрываем следующие после available уровни
					var notAvailableLevels = levels.FindAll(l => l.Config.Number > levels[nextIndex].Config.Number);
					for(int j = 0; j < notAvailableLevels.Count; j++) {
						notAvailableLevels[j].Status = LevelStatus.NotAvailable;
					}
				}
			}

			// Only visitors whose level still has a config are considered.
			var visitors = profile.Visitors.All.FindAll(v => v.Level.Config != null);

			// The visitor repair below runs only when the map is ahead of the current level.
			if(CurrentIndex != VisibleIndex) {

				var tableCount = GetCountTablePlaces(profile);

				// смотрим сколько первых уровней, 
				// а это столы которые были бы заняты первыми уровнями
				while(visitors.FindAll(v => v.Level.Status == LevelStatus.NotAvailable).Count > tableCount) {
					//удаляем таблы последних уровней, если у нас места
					//в ресторане не хватает для всех уровней
					int max = visitors.FindAll(v => v.Level.Status == LevelStatus.NotAvailable).Max(v => v.Level.Config.Number);
					profile.Visitors.Remove(visitors.Find(v => v.Level.Config.Number == max));
					visitors.Remove(visitors.Find(v => v.Level.Config.Number == max));
				}

				var notAq = visitors.FindAll(v => v.Level.Status == LevelStatus.NotAvailable);
				if(notAq.Count > 0) {
					// Removes from the profile the Visible-level visitors whose Number minus the
					// place count is at least the current level's Number.
					foreach(var visibleVisitor in visitors.FindAll(v => { return v.Level.Status == LevelStatus.Visible && (v.Level.Config.Number - tableCount) >= Current.Config.Number; })) {
						profile.Visitors.Remove(visibleVisitor);
					}

					var notAvailableVisitor = visitors.FindAll(v => v.Level.Status == LevelStatus.NotAvailable);
					if(notAvailableVisitor.Count > 0) {
						VisibleIndex = visitors.FindAll(v => v.Level.Status == LevelStatus.NotAvailable).Max(v => v.Level.Config.Number) - 1;
					} else {
						if(visitors.Count > 0) {
							VisibleIndex = visitors.Max(v => v.Level.Config.Number) - 1;
						} else {
							VisibleIndex = CurrentIndex;
						}
					}
				} else if(visitors.Count > 0) {
					VisibleIndex = visitors.Max(v => v.Level.Config.Number) - 1;
				} else {
					// иначе - самый простой случай - ставим на следующий уровень
					VisibleIndex = CurrentIndex + 1;
				}

				// и убираем ВИП уровни
				if(visitors.Find(v => !v.Level.Config.IsCritic && v.Config.IsVip) != null) {
					// Only the first such VIP visitor on a non-critic level is removed.
					profile.Visitors.Remove(visitors.Find(v => !v.Level.Config.IsCritic && v.Config.IsVip));
				}

				// Keeps the map from pointing behind the current level.
				if(VisibleIndex < CurrentIndex) { VisibleIndex = CurrentIndex; }
			}	
		}

		static int GetCountTablePlaces(Profile profile) {
			var boughtTables = profile.Items.All.FindAll(t => (t.Config is TableConfig) && (t).Status == ItemStatus.Bought);

			// Example: 3 bought tables give 5; no tables give -1.
			int tableCount = (boughtTables.Count * 2) - 1;
			return tableCount;
		}

		/// <summary>
		/// Attempts and LifesRequiredFromPurchases of -1 mark unset values. Unfinished levels get 0
		/// attempts and Group20ToInf lives only when ParrotsSpent is above 20, otherwise 0. Cleared
		/// levels take attempts equal to the config's lives and no purchase lives.
		/// </summary>
		void CalculateAdditionalLives(Profile profile) {
			int additionalLives = 0;
			if(m_profile.PurchasesData.ParrotsSpent > 20) {
				additionalLives = m_balance.Settings.General.InappsSettings.Group20ToInf.Lives;
			}

			foreach(var level in All) {
				if(level.Attempts == -1) {
					switch(level.Status) {
					case LevelStatus.NotAvailable:
					case LevelStatus.Visible:
					case LevelStatus.Available:
						level.Attempts = 0;
						break;
					case LevelStatus.Cleard:
						//Может быть при обновлении профилей, для которы
						//не был проинициализрован  counter
						level.Attempts = level.Config.LifesRequired;
						break;
					}
				}
				if(level.LifesRequiredFromPurchases == -1) {
					switch(level.Status) {
					case LevelStatus.NotAvailable:
					case LevelStatus.Visible:
					case LevelStatus.Available:
						level.LifesRequiredFromPurchases = additionalLives;
						level.Attempts = 0;
						break;
					case LevelStatus.Cleard:
						level.LifesRequiredFromPurchases = 0;
						break;
					}
				}
			}

			// After more than 14 played days, sessions in the last 14 days tune lives from
			// CurrentIndex on. With 0 sessions, the next 4 levels needing lives get the negative
			// of their LifesRequired; with 1 session only one level does. With 11 or more, every
			// second such level gets 1; counts of 2 to 10 change nothing.
			if(profile.Visits.PlayedDays > 14) {
				var sessionFor14Days = profile.Visits.SessionsFor(14);
				if(sessionFor14Days == 0) {
					for(int i = CurrentIndex, loaded = 0; i < All.Count; i++) {
						if(All[i].Config.LifesRequired == 0) { continue; }
						All[i].LifesRequiredFromVisits = -All[i].LifesRequired;
						loaded++;
						if(loaded >= 4) { break; }
					}
				} else if(sessionFor14Days == 1) {
					for(int i = CurrentIndex, loaded = 0; i < All.Count; i++) {
						if(All[i].Config.LifesRequired == 0) { continue; }
						All[i].LifesRequiredFromVisits = -All[i].LifesRequired;
						loaded++;
						if(loaded >= 1) { break; }
					}
				} else if(sessionFor14Days >= 11) {
					for(int i = CurrentIndex, loaded = 0; i < All.Count; i++) {
						if(All[i].Config.LifesRequired == 0) { continue; }
						if(loaded % 2 == 1) {
							All[i].LifesRequiredFromVisits = 1;
						}
						loaded++;
					}
				}
			}
		}

		/// <summary>
		/// Uses place 1 of the second bought table, so at least two bought tables must exist. Any
		/// visitor already there swaps into the moved visitor's old seat.
		/// </summary>
		public void ForcePlaceVisitorToMiddlePlace(Visitor visitor) {
			var boughtTables = m_profile.Items.OfType<Table>(ItemStatus.Bought).ToList();
			var middleTable = boughtTables[1];
			var middlePlace = 1;

			var visitorToFreePlace = m_profile.Visitors.All.FirstOrDefault(a => a.Table == middleTable && a.TablePlace == middlePlace);
			if(visitorToFreePlace != null) {
				visitorToFreePlace.Table = visitor.Table;
				visitorToFreePlace.TablePlace = visitor.TablePlace;
			}

			visitor.Table = middleTable;
			visitor.TablePlace = middlePlace;
		}

		/// <summary>
		/// Clearing the current level advances CurrentIndex. The next level, at index Number, opens
		/// unless it uses a device recipe while the cleared one does not. Tables are then refilled.
		/// Every status change is forwarded, cleared or not.
		/// </summary>
		void OnLevelStatusChangedHandler (Level level, LevelStatus oldStatus) {
			if(level.Status == LevelStatus.Cleard) {
				if(level == Current) {
					CurrentIndex++;
				}

				bool isLastLevel = level.Config.Number >= m_profile.Levels.All.Count;
				if(!isLastLevel) {
					Level nextLevel = m_profile.Levels.All[level.Config.Number];
					bool counterDrink = m_profile.Recipes[level].Config.IsDeviceRecipe;
					bool counterDrinkNext = m_profile.Recipes[nextLevel].Config.IsDeviceRecipe;

					if(nextLevel != null && (counterDrink || !counterDrinkNext)) {
						nextLevel.Status = LevelStatus.Available;
					}
				}
				CheckTables();
			}
			ActionUtility.SafeInvoke<Level, LevelStatus>(OnLevelStatusChanged, level, oldStatus);
		}

		void OnBestScoreChangedHandler (Level level, int prevScore) {
			ActionUtility.SafeInvoke<Level,int>(OnBestScoreChanged, level, prevScore);
		}

		void OnVisitorRemovedHandler (Visitor visitor) {
			// The leaving visitor is passed along so its seat is not refilled at once.
			CheckTables (visitor);
		}

		void OnItemStatusChangedHandler (Item item, ItemStatus itemStatus) {
			// Only a table that has become Bought triggers a refill.
			if (item is Table) {
				if (item.Status == ItemStatus.Bought) {
					CheckTables ();
				}
			}
		}

		/// <summary>
		/// Scores are set just above the first or third star threshold. VisibleIndex equal to the
		/// count makes PlaceVisitor pick replay levels; CurrentIndex is left unchanged.
		/// </summary>
		public void OpenAll(bool allStars = false) {
			foreach (var level in All) {
				level.Status = LevelStatus.Cleard;
				level.BestScore = allStars ? level.Config.ThirdStar + 1 : level.Config.FirstStar + 1;
			}
			VisibleIndex = All.Count;
		}

		/// <summary>
		/// Example: Open(3) with 10 levels clears levels 0–2 and sets both indices to 3, then marks
		/// levels 3–9 NotAvailable with score 0, the level at CurrentIndex included.
		/// </summary>
		public void Open(int count) {
			count = Math.Min(count, All.Count);

			for(int i = 0; i < count; i++) {
				var level = All[i];
				level.Status = LevelStatus.Cleard;
				level.BestScore = level.Config.FirstStar + 1;
			}

			CurrentIndex = count;
			VisibleIndex = count;

			for(int i = count; i < All.Count; i++) {
				var level = All[i];
				level.Status = LevelStatus.NotAvailable;
				level.BestScore = 0;
			}
		}
	}
}
