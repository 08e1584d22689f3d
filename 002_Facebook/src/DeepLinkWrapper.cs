/*
 * Reads the Android launch link once in Init and turns it into a recipe to show and an optional
 * coin gift. ShowRecipeCoroutine later opens the cafe, waits for the scene and the loading screen,
 * and then shows the linked recipe, so it needs Init to have found a Recipe.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GameData.Progress;

using UserData.Progress;
using UserData.Settings;

using ImageManager.Promotion;

public class DeepLinkWrapper
{
    public static string DeepLink { get; private set; }
    public static UserData.Progress.Recipe Recipe { get; private set; }

    public static void Init()
    {
        DeepLink = AndroidDeepLink.GetURL();
        // The literal text null counts as no link.
        if (DeepLink == "null")
            DeepLink = null;

        Recipe = null;

        if (DeepLink != null && DeepLink != "null")
        {
            string recipeName = AndroidDeepLink.GetValueInString("recipe");
            Debug.Log("LinkRecipe: " + recipeName);
            if (recipeName != null && recipeName != "null")
                Recipe = ProfileWrapper.Inst.Recipes.All.FirstOrDefault(a => a.Config.Name == recipeName);

            int coins = AndroidDeepLink.GetValueInInt("money");
            Debug.Log("Money: " + coins);
            // Only a nonzero amount creates a gift.
            if (coins != 0)
            {
                Gift gift = new Gift();

                // Up to 10 random ids are tried against the received gifts; if all 10 collide, the
                // last one is kept. The int Range excludes Int32.MaxValue.
                for (int i = 10; i > 0; i--)
                {
                    gift.Id = UnityEngine.Random.Range(0, Int32.MaxValue);
                    if (ProfileWrapper.Inst.Gifts.Received.All(a => !a.Id.Equals(gift.Id)))
                        break;
                }
                gift.CoinsCount = coins;

                ProfileWrapper.Inst.Gifts.AddIfNotExists(new List<Gift>() { gift });
            }
        }
    }

    public static IEnumerator ShowRecipeCoroutine()
    {
        SingleBehaviour<GameManager>.Inst.StartCafe();
        CafeHud.JustLoaded = true;
        while (Application.loadedLevelName != "cafe")
            yield return null;
        while (Interface.Inst.Loading.IsShown)
            yield return null;

        Interface.Inst.CloseAll();
        // Recipe.Config is used here, so Recipe must be non-null.
        Interface.Inst.RecipeDescription.ShowAllStaff(Recipe);
        PuzzleAnalyticsManager.Inst.ShowDeepLinkRecipe(Recipe.Config.Name);

        // Waiting until the description closes means a caller that yields on this coroutine
        // resumes only after that.
        while (Interface.Inst.RecipeDescription.IsShown)
            yield return null;
    }
}
