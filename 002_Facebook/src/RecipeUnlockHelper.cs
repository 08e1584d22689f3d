/*
 * Once the device that unlocks a recipe is owned, the recipe's first level becomes Available and
 * its later locked levels become Visible.
 */
using GameData.Progress;
using UnityEngine;
using UserData.Progress;

    public static class RecipeUnlockHelper {
       public static void UnlockIfNeed( int recipeId, Profile profile ) {
           Recipe recipe = profile.Recipes[recipeId];

           if( recipe == null ) {
               Debug.LogError( "Cant find recipe to unlock." );
               return;
           }

           Item item = ProfileWrapper.Inst.Items[recipe.Config.DeviceIdToUnlock];
           var hasDevice = item != null && ( item.Config.Bought || item.Status == ItemStatus.Bought );
           if( !hasDevice ) {
               return;
           }

           var config = recipe.Config;

           // The recipe must list at least one level. The first one is raised only from
           // NotAvailable or Visible, so more advanced statuses stay.
           int levelId = config.Levels[0];

           if( profile.Levels[levelId].Status == LevelStatus.NotAvailable ||
               profile.Levels[levelId].Status == LevelStatus.Visible ) {
               profile.Levels[levelId].Status = LevelStatus.Available;
           }

           for( int i = 1; i < config.Levels.Count; i++ ) {
               levelId = config.Levels[i];
               Level level = profile.Levels[levelId];
               // Later levels only move from NotAvailable to Visible; other statuses are left
               // unchanged.
               if( level.Status == LevelStatus.NotAvailable ) {
                   level.Status = LevelStatus.Visible;
               }
           }
       }
   }
