/*
 * Tracks per-recipe progress on top of RecipeConfig. A recipe counts as learned once all its
 * levels are cleared or its unlock device is bought, and as available while any of its levels is
 * available. FairRecipe is always learned and available and binds itself to the first
 * FairRecipeConfig in the balance. Recipes.InternalInitialize rebuilds the list from the balance's
 * non-fair recipe configs, reusing recipes already present by id and binding configs and the
 * profile. Lookups check FairRecipe before the list.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using System.Linq;
using UserData.Settings;
using Utility;
using Object = UnityEngine.Object;

namespace UserData.Progress
{
	public class Recipe : GameData.Progress.Progress<RecipeConfig>
	{
		private GameData.Progress.Profile m_profile = null;

		public virtual bool Learned
		{
			get
			{
                var learned = Config.Levels.TrueForAll(c => m_profile.Levels[c].Status == LevelStatus.Cleard);
                var item = m_profile.Items[Config.DeviceIdToUnlock];
                // A missing item counts as not bought, and Bought on the item's config counts as
                // bought.
                var isBough = item != null && (item.Config.Bought || item.Status == ItemStatus.Bought);
                return learned || isBough;
			}
		}

        public virtual bool Avaliable => Config.Levels.Any(c => m_profile.Levels[c].Status == LevelStatus.Available);

		public bool Liked { get; set; }

		public int LikesCount { get; set; }

		public Recipe() { }
		public Recipe(int id) : base(id)
		{
            if (Config != null)
            {
                LikesCount = Config.LikesCount;
            }
		}


		internal virtual void InternalInitialize(GameData.Progress.Profile profile)
		{
			m_profile = profile;

			if (LikesCount == 0)
			{
				LikesCount = Config.LikesCount;
			}
			// Once the profile's likes-update time has passed, likes grow by 1 to 4 percent and
			// are truncated. With 200 likes and a roll of 3 they become 206; 50 likes with a roll
			// of 1 stay at 50.
			if (DateTime.Now > m_profile.NextTimeRecipesLikesUpdate)
			{
				var rnd = new System.Random();
				var randLikes = rnd.Next(1, 5);
				LikesCount = (int)(LikesCount * (1+randLikes/100.0f));
			}
		}

		public bool HasStarForRecipe(int starIndex)
		{
			// A star counts only when every level of the recipe has it. Indices outside 0 to 2 are
			// logged and report false.
			switch (starIndex)
			{
				case 0:
					return Config.Levels.All(lvlId => m_profile.Levels[lvlId].FirstStar);
				case 1:
					return Config.Levels.All(lvlId => m_profile.Levels[lvlId].SecondStar);
				case 2:
					return Config.Levels.All(lvlId => m_profile.Levels[lvlId].ThirdStar);
				default:
					Logger.LogError("Unknown level star index " + starIndex);
					return false;
			}
		}
	}

	public class FairRecipe : Recipe
	{
		public override bool Avaliable => true;

		public override bool Learned => true;

		internal void InternalInitialize(Settings.Balance balance, GameData.Progress.Profile profile)
		{
			var fairConfig = balance.Configs.FirstOrDefault(a => a is FairRecipeConfig);
			if (fairConfig != null)
			{
				ConfigId = fairConfig.Id;
				Config = fairConfig as RecipeConfig;
			}
			base.InternalInitialize(profile);
		}
	}

	public class Recipes
	{
		public static int MusicDeviceId = 216;
		public const int CoffeMachineId = 204;

		public List<Recipe> All { get; set; }
		public FairRecipe FairRecipe { get; internal set; }

		public Recipe this[int recipeId] => FairRecipe != null && FairRecipe.ConfigId == recipeId ? FairRecipe : All.Find(c => c.ConfigId == recipeId);
		public Recipe this[RecipeConfig recipeConfig] => this[recipeConfig.Id];
		public Recipe this[Level level] => this[level.Config];
		/// <summary>
		/// Finds the recipe whose level list contains this level's id.
		/// </summary>
		public Recipe this[LevelConfig levelConfig] => FairRecipe != null && FairRecipe.Config.Levels.Contains(levelConfig.Id) ? FairRecipe : All.Find(c => c.Config.Levels.Contains(levelConfig.Id));

		public Recipe First => this[m_balance.Settings.RecipeOder[0]];
		public Recipe Last => this[m_balance.Settings.RecipeOder[m_balance.Settings.RecipeOder.Count - 1]];
		/// <summary>
		/// PreLast takes the entry three from the end of RecipeOder, for example index 7 of 10.
		/// </summary>
		public Recipe PreLast => this[m_balance.Settings.RecipeOder[m_balance.Settings.RecipeOder.Count - 3]];
		/// <summary>
		/// With no current level, it falls back to the recipe of the last level in the profile's
		/// list.
		/// </summary>
		public Recipe Current => m_profile.Levels.Current != null ? this[m_profile.Levels.Current] : this[m_profile.Levels.All[m_profile.Levels.All.Count - 1]];

		private Settings.Balance m_balance = null;
		private GameData.Progress.Profile m_profile = null;

		public Recipes()
		{
			All = new List<Recipe>();
			FairRecipe = new FairRecipe();
		}

		internal void InternalInitialize(Settings.Balance balance, GameData.Progress.Profile profile)
		{
			m_balance = balance;
			m_profile = profile;
			foreach (var recipeConfig in balance.GetConfigs<RecipeConfig>().Where(a => !(a is FairRecipeConfig)))
			{
				// Reuses a recipe already in All with this id. Fair configs are filtered out
				// above, so the fair recipe never matches here.
				var recipe = this[recipeConfig];
				if (recipe == null)
				{
					recipe = new Recipe(recipeConfig.Id);
					All.Add(recipe);
				}
				recipe.Config = m_balance.GetConfig<RecipeConfig>(recipe.ConfigId);
				recipe.InternalInitialize(profile);
			}

			// Drops any recipe left without a config.
			All.RemoveAll(c => c.Config == null);

			FairRecipe.InternalInitialize(balance, profile);
		}
	}
}
