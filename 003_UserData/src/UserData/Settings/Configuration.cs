using System;
using FullSerializer;
using UnityEngine;
using Utility;
using GameData.Settings;
using Puzzle.Conditions;
using Core;
using Core.Serialization;
using System.Linq.Expressions;
using GameData.Progress;
using GameData;

namespace UserData.Settings
{
    /// <summary>
    /// Config for booster/dummy jewels.
    /// </summary>
    [Serializable]
    public abstract class SpecJewelConfig : Config, ICloneable
    {
        #region ICloneable implementation

        /// <summary>
        /// MemberwiseClone gives a shallow copy, so any reference-typed members inherited from
        /// Config stay shared with the original.
        /// </summary>
        public object Clone()
        {
            // Returns the runtime type, so cloning a BoosterConfig yields a BoosterConfig rather
            // than the abstract base.
            return MemberwiseClone();
        }

        #endregion
    }

    /// <summary>
    /// Конфиг бустера.
    /// </summary>
    public class BoosterConfig : SpecJewelConfig
    {
        /// <summary>
        /// Очки за использование.
        /// </summary>
        [ShowInInspector]
        public int Score { get; set; }
    }

    /// <summary>
    /// Конфиг позиции, над которой упадёт конфета.
    /// </summary>
    public class DownJewelConfig : SpecJewelConfig
    {
    }

    /// <summary>
    /// Config for game object jewels (red, gold, green ...)
    /// </summary>
    [Serializable]
    public class JewelConfig : Config, ICloneable
    {
        #region ICloneable implementation

        /// <summary>
        /// Shallow copy: reference-typed members of the clone point at the same objects as the
        /// original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }

    /// <summary>
    /// Конфиг джема под конфеткой.
    /// </summary>
    [Serializable]
    public class UnderJellyConfig : SpecJewelConfig
    {
    }
}
