using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;

namespace UserData.Settings
{
    /// <summary>
    /// Fair recipe config.
    /// </summary>
    [Serializable]
    public class FairRecipeConfig : RecipeConfig
    {
    }
}
