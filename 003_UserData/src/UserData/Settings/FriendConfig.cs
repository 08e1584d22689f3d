/*
 * Describes a friend shown against the player's levels. An embedded friend scores the midpoint of
 * a level's first two star thresholds, while a real friend uses the best scores in a profile
 * preview. Runtime fields such as DbId, NetworkId, Cooldown and Profile are excluded from
 * serialization.
 */
using System.Collections.Generic;
using System;
using FullSerializer;
using GameData.Progress;

namespace UserData.Settings
{
	[Serializable]
	public class FriendConfig : Config, ICloneable
	{
		/// <summary>
		/// Defaults to an embedded friend.
		/// </summary>
		public FriendConfig()
			: this(true)
		{
		}

		public FriendConfig(bool embedded)
		{
			Embedded = embedded;
		}

		public FriendConfig(bool embedded, int id)
		{
			Embedded = embedded;
			Id = id;
		}

		public bool Embedded
		{
			get;
			set;
		}

        [fsIgnore]
		public int DbId
		{
			get;
			set;
		}

        [fsIgnore]
		public string NetworkId
		{
			get;
			set;
		}

        [fsIgnore]
		public DateTime Cooldown
		{
			get;
			set;
		}

		public int Star
		{
			get;
			set;
		}

        [fsIgnore]
		public ProfilePreview Profile
		{
			get;
			set;
		}

		/// <summary>
		/// A friend the server sent a profile preview for has played, so has the game installed.
		/// </summary>
		public bool AppInstalled
		{
			get { return Profile != null; }
		}

		/// <summary>
		/// The friend's best score per level, from the preview; none without one.
		/// </summary>
		public List<FriendLevelResult> Levels
		{
			get { return Profile != null ? Profile.Levels : new List<FriendLevelResult>(); }
		}

		public int GetScoreForLevel(LevelConfig level)
		{
			if (Embedded)
			{
				// Integer midpoint: thresholds 1000 and 1501 give 1250.
				return (level.FirstStar + level.SecondStar) / 2;
			}

			// Looked up by level id; with no preview, or a level absent from it, the score is 0.
			return Profile != null ? Profile.GetScore(level.Id) : 0;
		}

		public override string ToString()
		{
			return base.ToString() + "; Embedded=" + Embedded;
		}

		public object Clone()
		{
			// A shallow copy, so the clone shares the same ProfilePreview instance.
			return MemberwiseClone();
		}
	}

	[Serializable]
	public class FriendLevelResult
	{
		public int LevelId
		{
			get;
			set;
		}

		public int Score
		{
			get;
			set;
		}

		public FriendLevelResult(int levelId, int score)
		{
			LevelId = levelId;
			Score = score;
		}

		public FriendLevelResult()
		{
		}
	}
}
