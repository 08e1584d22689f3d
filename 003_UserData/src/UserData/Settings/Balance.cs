/*
 * Holds the game's settings and the flat list of all configs, with helpers that give each added
 * config a new id and keep linked item configs consistent when one is removed. Item configs form a
 * chain through PrevLevelId and NextLevelId, where -1 means no link; Bind, UnBind and Remove
 * maintain both ends. CashReferences builds a recipe-to-jewel lookup that GetJewels reads, so it
 * must run before GetJewels and reflects Configs only as of that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Serialization;
using GameData.Settings;

namespace UserData.Settings
{
    public class Balance
    {
        public GameData.Settings.Settings Settings { get; set; }

        public ulong Version { get; set; }

        public string MinBundle { get; set; }

        public List<Config> Configs { get; set; }

        //cashed data
        private Dictionary<RecipeConfig, List<JewelConfig>> m_mapJewels = null;
        


        public Balance()
        {
            Settings = new GameData.Settings.Settings();
            Version = 0;
            MinBundle = "00.00.00";
            Configs = new List<Config>();
        }


        /// <summary>
        /// Throws if CashReferences has not run or the recipe was added after it ran.
        /// </summary>
        public List<JewelConfig> GetJewels(RecipeConfig recipe)
        {
            return m_mapJewels[recipe];
        }


        /// <summary>
        /// The lookup is rebuilt from scratch. Jewels are kept in the order of the recipe's ids,
        /// and an id with no matching JewelConfig adds a null entry.
        /// </summary>
        public void CashReferences()
        {
            m_mapJewels = new Dictionary<RecipeConfig, List<JewelConfig>>();
            List<JewelConfig> jewels = GetConfigs<JewelConfig>().ToList();

            foreach (RecipeConfig recipe in (GetConfigs<RecipeConfig>().ToList()))
            {
                List<JewelConfig> jewelCfg = new List<JewelConfig>();
                foreach (int chuzzleId in recipe.Jewels)
				{
					JewelConfig jewel = jewels.Find(ch => ch.Id == chuzzleId);
					jewelCfg.Add(jewel);
				}

				m_mapJewels.Add(recipe, jewelCfg);
            }
        }

        public IEnumerable<T> GetConfigs<T>() where T : Config
        {
            return Configs.OfType<T>();
        }

        public T GetConfig<T>(int id) where T : Config
        {
            return Configs.Find(c => c.Id == id) as T;
        }

        /// <summary>
        /// New ids come from GenerateId, so they are unique among the configs currently in the
        /// list.
        /// </summary>
        public T AddConfig<T>() where T : Config, new()
        {
            T config = Config.Create<T>(GenerateId());
            Configs.Add(config);
            return config;
        }

        public T DuplicateConfig<T>(T from) where T : Config, ICloneable, new()
        {
            T config = Config.Duplicate(from, GenerateId());
            Configs.Add(config);
            return config;
        }

        /// <summary>
        /// Type-specific cleanup runs before the config leaves the list, because item removal looks
        /// up neighbours and swaps list positions. Device configs go through the item path.
        /// </summary>
        public void Remove<T>(T config) where T : Config
        {
            if (config is DeviceConfig)
            {
                Remove(config as DeviceConfig);
            }
            else if (config is ItemConfig)
            {
                Remove(config as ItemConfig);
            }
            else if (config is LevelConfig)
            {
                Remove(config as LevelConfig);
            }
            Configs.Remove(config);
        }

        /// <summary>
        /// Both ends must be free: prev may have no next and next may have no prev, or an exception
        /// is thrown before either is changed.
        /// </summary>
        public void Bind(ItemConfig prev, ItemConfig next)
        {
            if (prev.NextLevelId != -1)
            {
                throw new Exception("Error when trying bind '" + prev + "' and '" + next + "'. Prev already has Next item.");
            }
            if (next.PrevLevelId != -1)
            {
                throw new Exception("Error when trying bind '" + prev + "' and '" + next + "'. Next already has Prev item.");
            }
            prev.NextLevelId = next.Id;
            next.PrevLevelId = prev.Id;
        }

        /// <summary>
        /// Both ends must currently have a link; both are then reset to -1.
        /// </summary>
        public void UnBind(ItemConfig prev, ItemConfig next)
        {
            if (prev.NextLevelId == -1)
            {
                throw new Exception("Error when trying unbind '" + prev + "' and '" + next + "'. Prev already don't has Next item.");
            }
            if (next.PrevLevelId == -1)
            {
                throw new Exception("Error when trying unbind '" + prev + "' and '" + next + "'. Next already don't has Prev item.");
            }
            prev.NextLevelId = -1;
            next.PrevLevelId = -1;
        }

        public string ToJsonString()
        {
            return Serializer.Serialize(this, true);
        }


        /// <summary>
        /// One more than the highest id, or 0 for an empty list. For example, ids 0, 3 and 7 give
        /// 8.
        /// </summary>
        private int GenerateId()
        {
            return Configs.Count == 0 ? 0 : Configs.Max(c => c.Id) + 1;
        }

        private void Remove(ItemConfig config)
        {
            // Closes the gap around the removed item. A middle item links its neighbours to each
            // other, a head item leaves its next without a prev, and a tail item leaves its prev
            // without a next.
            if (config.PrevLevelId != -1 && config.NextLevelId != -1)
            {
                ItemConfig prev = GetConfig<ItemConfig>(config.PrevLevelId);
                ItemConfig next = GetConfig<ItemConfig>(config.NextLevelId);
                prev.NextLevelId = next.Id;
                next.PrevLevelId = prev.Id;
            }
            else if (config.NextLevelId != -1)
            {
                ItemConfig next = GetConfig<ItemConfig>(config.NextLevelId);
                next.PrevLevelId = -1;
            }
            else if (config.PrevLevelId != -1)
            {
                ItemConfig prev = GetConfig<ItemConfig>(config.PrevLevelId);
                if (prev != null)
                {
                    prev.NextLevelId = -1;
                }
            }

            // The removed config keeps its own links, so this still sees its next. That next is
            // moved into its list slot before Configs.Remove drops it. For example, chain A, B, C
            // in list order: removing B links A to C, reorders to A, C, B, then leaves A, C.
            if (config.NextLevelId != -1)
            {
                ItemConfig next = GetConfig<ItemConfig>(config.NextLevelId);

                int ind1 = Configs.IndexOf(config);
                int ind2 = Configs.IndexOf(next);

                Configs[ind1] = next;
                Configs[ind2] = config;
            }
        }

        private void Remove(DeviceConfig config)
        {
            Remove((ItemConfig)config);
        }

        /// <summary>
        /// Removing a level also strips its id from every recipe's level list.
        /// </summary>
        private void Remove(LevelConfig config)
        {
            foreach (RecipeConfig recipeConfig in GetConfigs<RecipeConfig>())
            {
                if (recipeConfig.Levels.Contains(config.Id))
                {
                    recipeConfig.Levels.Remove(config.Id);
                }
            }
        }
    }
}
