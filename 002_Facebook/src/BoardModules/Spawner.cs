using System;
using System.Collections.Generic;
using Core.Utility;
using Puzzle;
using Puzzle.Cells;
using UnityEngine;
using UserData.Settings;

namespace BoardModules
{
    /// <summary>
    /// Board module that puts renderers on the board: a jewel for a cell, taken from the object
    /// pool and placed under the spawner, with the ice block or booster the cell carries. It knows
    /// the renderer prefab of every jewel id of the current recipe and of the special pieces.
    /// </summary>
    public class Spawner : Board.Module
    {
        /// <summary>
        /// Raised once for every jewel object the spawner brings out for the first time; a pooled
        /// jewel spawned again keeps what listeners attached to it.
        /// </summary>
        public event Action<JewelRenderer> OnJewelSpawned;

        /// <summary>
        /// The backdrop shown while the opening board is spawned.
        /// </summary>
        [SerializeField] private GameObject m_spawnBackground;

        private readonly Dictionary<int, JewelRenderer> m_jewels = new Dictionary<int, JewelRenderer>();
        private readonly Dictionary<int, BoosterRenderer> m_boosters = new Dictionary<int, BoosterRenderer>();
        private readonly HashSet<JewelRenderer> m_spawned = new HashSet<JewelRenderer>();

        /// <summary>
        /// Jewel config id to renderer prefab.
        /// </summary>
        public Dictionary<int, JewelRenderer> Jewels
        {
            get { return m_jewels; }
        }

        /// <summary>
        /// Booster config id to renderer prefab.
        /// </summary>
        public Dictionary<int, BoosterRenderer> Boosters
        {
            get { return m_boosters; }
        }

        public Transform Transform
        {
            get { return transform; }
        }

        /// <summary>
        /// Takes the prefabs of the recipe's jewels, of the special jewels and of the boosters from
        /// their bundles. A config whose bundle the bundle list does not name has no renderer.
        /// </summary>
        public void InitialiseRecipe()
        {
            m_jewels.Clear();
            m_boosters.Clear();
            m_spawned.RemoveWhere(c => c == null);

            foreach (int id in m_data.Recipe.Config.Jewels)
            {
                AddPrefab(m_jewels, id, BalanceWrapper.Inst.GetConfig<JewelConfig>(id).Guid);
            }

            foreach (SpecJewelConfig config in BalanceWrapper.Inst.GetConfigs<SpecJewelConfig>())
            {
                if (config is BoosterConfig)
                {
                    AddPrefab(m_boosters, config.Id, config.Guid);
                }
                else
                {
                    AddPrefab(m_jewels, config.Id, config.Guid);
                }
            }

            m_spawnBackground.SetActive(true);
        }

        /// <summary>
        /// The renderer of the cell at the position given: a frozen cell gets its inner jewel with
        /// an ice block on it, a booster cell the jewel of its colour with the booster on it.
        /// </summary>
        public JewelRenderer Spawn(Vector3 position, ICell cell)
        {
            FreezedCell freezed = cell as FreezedCell;
            if (freezed != null)
            {
                JewelRenderer jewel = Spawn(position, freezed.Unfreezed);
                JewelRenderer ice = Instantiate(m_jewels[m_data.Settings.JewelsSettings.GetId(FreezedCell.Name)]);
                jewel.SetBlock(ice.gameObject);
                return jewel;
            }

            JewelRenderer spawned = ObjectPoolManager.Inst.Get(m_jewels[cell.Id]);
            spawned.Transform.SetParent(transform);
            spawned.Transform.position = position;
            spawned.Transform.localScale = m_jewels[cell.Id].Transform.localScale;
            spawned.ResetJewel();

            IBoosterCell booster = cell as IBoosterCell;
            if (booster != null)
            {
                AddBoosterToJewel(spawned, booster);
            }

            if (m_spawned.Add(spawned))
            {
                ActionUtility.SafeInvoke(OnJewelSpawned, spawned);
            }
            return spawned;
        }

        /// <summary>
        /// Puts a new renderer of the booster's kind on the jewel.
        /// </summary>
        public void AddBoosterToJewel(JewelRenderer jewel, IBoosterCell cell)
        {
            BoosterRenderer booster = Instantiate(m_boosters[cell.BoosterId]);
            booster.Transform.position = jewel.Transform.position;
            booster.SetBehaviour(cell);
            jewel.SetBooster(booster);
        }

        /// <summary>
        /// Takes the spawn backdrop away once the opening board stands.
        /// </summary>
        public void RevertBackground()
        {
            m_spawnBackground.SetActive(false);
        }

        private static void AddPrefab<T>(Dictionary<int, T> prefabs, int id, string guid) where T : Bundle
        {
            T prefab = DataManager.GetBundleByGuid<T>(guid);
            if (prefab != null)
            {
                prefabs[id] = prefab;
            }
        }
    }
}
