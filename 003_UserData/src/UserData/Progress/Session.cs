/*
 * Holds the level being played and applies a finished game to the profile. Start must run first:
 * it sets Level, makes sure a visitor exists for it, disables the tutorial only for fair levels
 * and marks the current visit as played. Finish hands fair levels to FinishFairLevel. For other
 * levels it counts attempts, awards at most one star step per win with its points, coins and keys,
 * records the PrevLevel fields and reward-paid flags, and sets the egg flags.
 */
using Core.Utility;
using UserData.Settings;
using Puzzle;
using Puzzle.Steps;
using Utility;
using Object = UnityEngine.Object;

namespace UserData.Progress
{
	public class Session
	{
		public Level Level { get; set; }

		public void Start(GameData.Progress.Profile profile, Level level)
		{
			Level = level;

			var visitor = profile.Visitors[level];
			if (visitor == null)
			{
				// A visitor created here starts hidden.
				visitor = profile.Visitors.NewVisitor(level);
				visitor.Status = VisitorStatus.Hidden;
			}

			if (!(Level.Config is FairLevelConfig))
			{
				profile.Tutorial.IsEnabled = true;
			}
			else
			{
				profile.Tutorial.IsEnabled = false;
			}
			profile.Visits.Current.Played = true;
		}

		internal void Finish(GameData.Progress.Profile profile, Balance balance, Puzzle.Progress progress, GameResult finishType)
		{
			if (Level.Config is FairLevelConfig)
			{
				FinishFairLevel(profile, balance, progress, finishType);
			}
			else
			{
				// Attempts count only on the current, not yet cleared level, and only for a win or
				// a loss, not an interruption.
				if (profile.Levels.Current != null && profile.Levels.Current == Level &&
				    Level.Status != LevelStatus.Cleard)
				{
					switch (finishType)
					{
						case GameResult.Victory:
						case GameResult.Defeat:
						Level.Attempts++;
						break;
					}
				}

				if (finishType == GameResult.Victory && Level.Config.RandomBoxChance>0 && progress.RandomBoxId > 0)
				{
					profile.Tutorial[TutorialType.EggGained] = true;
				}

				var achieved = progress?.Score ?? 0;
				// PrevLevelId is set to this level here, so the later PrevLevelId checks in this
				// method always match.
				profile.Levels.PrevLevelId = Level.ConfigId;
				profile.Levels.PrevLevelResult = finishType;
				
				Logger.Log(finishType);

				switch (finishType)
				{
					case GameResult.Victory:
						if (Level.Status != LevelStatus.Cleard)
						{
							profile.AchievementsData.Increment(AchievementType.Visitors);
						}
						// Only one star step is granted per win, checked in order, so a fresh
						// level scoring past the third threshold still gets only the first star
						// now. Points are 1, 2 and 4 times PointsPerStar, for example 10, 20 and
						// 40.
						if (achieved >= Level.Config.FirstStar && !Level.FirstStar)
						{
							Level.FirstStar = true;
							profile.Stars.AddPoint(balance.Settings.General.Board.PointsPerStar);
							profile.Wallet[Currency.Coins] += balance.Settings.General.Board.Star1Reward.Coins;
							profile.Wallet[Currency.Keys] += balance.Settings.General.Board.Star1Reward.Keys;
						}
						else if (achieved >= Level.Config.SecondStar && !Level.SecondStar)
						{
							Level.SecondStar = true;
							profile.Stars.AddPoint(balance.Settings.General.Board.PointsPerStar * 2);
							profile.Wallet[Currency.Coins] += balance.Settings.General.Board.Star2Reward.Coins;
							profile.Wallet[Currency.Keys] += balance.Settings.General.Board.Star2Reward.Keys;
						}
						else if (achieved >= Level.Config.ThirdStar)
						{
							// Third-star points and the GoldLevels achievement come only once, but
							// its coins and keys are paid on every qualifying win.
							if (!Level.ThirdStar)
							{
								profile.Stars.AddPoint(balance.Settings.General.Board.PointsPerStar * 4);
								profile.AchievementsData.Increment(AchievementType.GoldLevels);
							}
							profile.Wallet[Currency.Coins] += balance.Settings.General.Board.Star3Reward.Coins;
							profile.Wallet[Currency.Keys] += balance.Settings.General.Board.Star3Reward.Keys;
							Level.ThirdStar = true;
						}

						// Levels numbered below 3 settle their rewards at once, paying critic
						// coins on the first clear. Later levels leave all four paid flags false
						// and record the score when it beats the best.
						if (Level.Config.Number < 3)
						{
							if (Level.Status != LevelStatus.Cleard &&  Level.Config.IsCritic)
							{
								profile.Wallet[Currency.Coins] += Level.Config.CoinsForCrictic;
							}

							profile.Levels.PrevLevelCoinsRewardWasPayed = true;
							profile.Levels.PrevLevelKeysRewardWasPayed = true;
							profile.Levels.PrevLevelStarsRewardWasPayed = true;
							profile.Levels.PrevLevelRewardWasPayed = true;
						}
						else
						{
							profile.Levels.PrevLevelRewardWasPayed = false;
							profile.Levels.PrevLevelCoinsRewardWasPayed = false;
							profile.Levels.PrevLevelKeysRewardWasPayed = false;
							profile.Levels.PrevLevelStarsRewardWasPayed = false;

							if (Level.ConfigId == profile.Levels.PrevLevelId && achieved > Level.BestScore)
							{
								profile.Levels.PrevLevelAchievedScore = achieved;
							}
						}

						// This is read before the status becomes Cleard below, so it is true only
						// on the first clear. Likewise, the best score is compared above before it
						// is updated here.
						profile.Levels.PrevLevelFirstTimePlayed = Level.Status != LevelStatus.Cleard;

						Level.Status = LevelStatus.Cleard;
						if (achieved > Level.BestScore)
						{
							Level.BestScore = achieved;
						}						
						break;
					case GameResult.Defeat:
						// On a loss, settles any reward still pending for this level. It pays
						// critic coins if this was a first-time clear, sets all paid flags and
						// removes the level's visitors. The Interrupt case does the same.
						if (!profile.Levels.AllCleared && profile.Levels.PrevLevelId == Level.ConfigId &&
						    !profile.Levels.PrevLevelRewardWasPayed)
						{
							if (profile.Levels.PrevLevelFirstTimePlayed && Level.Config.IsCritic)
							{
								profile.Wallet[Currency.Coins] += Level.Config.CoinsForCrictic;
							}

							profile.Levels.PrevLevelCoinsRewardWasPayed = true;
							profile.Levels.PrevLevelKeysRewardWasPayed = true;
							profile.Levels.PrevLevelStarsRewardWasPayed = true;
							profile.Levels.PrevLevelRewardWasPayed = true;
							profile.Visitors.All.RemoveAll(c=>c.Level.ConfigId==Level.ConfigId);
						}
						break;
					case GameResult.Interrupt:
						if (!profile.Levels.AllCleared && profile.Levels.PrevLevelId == Level.ConfigId &&
						    !profile.Levels.PrevLevelRewardWasPayed)
						{
							if (profile.Levels.PrevLevelFirstTimePlayed && Level.Config.IsCritic)
							{
								profile.Wallet[Currency.Coins] += Level.Config.CoinsForCrictic;
							}

							profile.Levels.PrevLevelCoinsRewardWasPayed = true;
							profile.Levels.PrevLevelKeysRewardWasPayed = true;
							profile.Levels.PrevLevelStarsRewardWasPayed = true;
							profile.Levels.PrevLevelRewardWasPayed = true;
							profile.Visitors.All.RemoveAll(c=>c.Level.ConfigId == Level.ConfigId);
						}

						break;
				}

				// The egg counts as gained when the board holds a random box and can no longer
				// create one.
				if (progress != null && !progress.RandomBoxCanBeCreated && progress.RandomBoxId > 0 &&
				    finishType == GameResult.Victory)
				{
					Level.GotEgg = true;
				}
			}
		}

		internal void FinishFairLevel(GameData.Progress.Profile profile, Balance balance, Puzzle.Progress progress, GameResult finishType)
		{
			// Turns the tutorial back on, since Start disabled it for fair levels.
			profile.Tutorial.IsEnabled = true;

			if (finishType == GameResult.Victory && Level.Config.RandomBoxChance > 0 && progress.RandomBoxId > 0)
			{
				profile.Tutorial[TutorialType.EggGained] = true;
			}

			var achieved = progress?.Score ?? 0;
			// Writes the result to both the fair-level record and the main PrevLevel fields.
			profile.Levels.FairLevels.PrevLevelId = Level.ConfigId;
			profile.Levels.FairLevels.PrevLevelResult = finishType;
			profile.Levels.PrevLevelId = Level.ConfigId;
			profile.Levels.PrevLevelResult = finishType;

			Logger.Log(finishType);

			switch (finishType)
			{
				case GameResult.Victory:
					// Fair wins settle rewards immediately and pay critic coins only on the first
					// clear. No stars or best score are recorded.
					if (Level.Status != LevelStatus.Cleard && Level.Config.IsCritic)
					{
						profile.Wallet[Currency.Coins] += Level.Config.CoinsForCrictic;
					}
					profile.Levels.FairLevels.PrevLevelCoinsRewardWasPayed = true;
					profile.Levels.FairLevels.PrevLevelKeysRewardWasPayed = true;
					profile.Levels.FairLevels.PrevLevelStarsRewardWasPayed = true;
					profile.Levels.FairLevels.PrevLevelRewardWasPayed = true;

					Level.Status = LevelStatus.Cleard;
					break;
				case GameResult.Defeat:
					profile.Levels.FairLevels.Fail();
					break;
				case GameResult.Interrupt:
					// An interruption counts as a failure only once at least one turn was played.
					if (progress != null && progress.Turn > 0)
					{
						profile.Levels.FairLevels.Fail();
					}
					break;
			}

			if (progress != null && !progress.RandomBoxCanBeCreated && progress.RandomBoxId > 0 && finishType == GameResult.Victory)
			{
				Level.GotEgg = true;
			}
		}

	}
}
