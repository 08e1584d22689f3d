/*
 * Loads prefab bundles by guid or by bundle type and caches them, refusing bundles whose modes
 * don't fit the current game mode. StartGame, StartCafe and StartChuzzles set the mode first. Each
 * then gathers the guids of that mode's preload bundles, plus bundles for spawned visitors or for
 * the level's jewels and visitor, and waits until they are loaded into the resource cache. Lookups
 * by guid check the downloaded-bundle dictionary first, then the resource cache, then load from
 * Resources. Real-gift sprites come from a separate web reference that LoadRealGifts fills.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using TasksPublic;
using UserData.Progress;
using UnityEngine;

public static class DataManager
{
    private static float s_lastLogTime;

    static DataManager()
    {
        // Both dictionaries exist before any member runs, so lookups and Unload never meet a null
        // dictionary.
        s_resources = new Dictionary<string, GameObject>();
        s_remote = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Changes only the mode used by the lookup checks. It preloads nothing.
    /// </summary>
    public static void SetMode(Bundle.Mode mode)
    {
        s_currentMode = mode;
    }

    public static IEnumerator StartGame()
    {
        s_currentMode = Bundle.Mode.Global;
        List<string> chuzzleBundles = new List<string>();

        foreach (BundleData bundleData in BundleContainer.Inst.Bundles)
        {
            if (bundleData.BundleModes.Contains(Bundle.Mode.Global) && bundleData.Preload)
            {
                chuzzleBundles.Add(bundleData.Guid);
            }
        }

        // Waits for every preload bundle to finish loading.
        yield return new Task(PreloadInMemory(chuzzleBundles), true).Wait();
        // Keeps waiting while s_loadCounter is above zero, so the game starts only after any
        // recipe download counted there has finished.
        while (IsDownloading)
        {
            yield return null;
        }
    }

    public static IEnumerator StartCafe()
    {
        s_currentMode = Bundle.Mode.Cafe;
        List<string> cafeBundles = new List<string>();

        foreach (BundleData bundleData in BundleContainer.Inst.Bundles)
        {
            if (bundleData.BundleModes.Contains(Bundle.Mode.Cafe) && bundleData.Preload)
            {
                cafeBundles.Add(bundleData.Guid);
            }
        }

        // Spawned visitors' bundles are preloaded too, so their prefabs are cached when the cafe
        // opens.
        foreach (Visitor visitor in ProfileWrapper.Inst.Visitors[VisitorStatus.Spawned])
        {
            cafeBundles.Add(visitor.Config.Guid);
        }

        yield return new Task(PreloadInMemory(cafeBundles), true).Wait();
    }

    public static IEnumerator StartChuzzles(Level level)
    {
        UserData.Settings.RecipeConfig recipe = ProfileWrapper.Inst.Recipes[level].Config;

        s_currentMode = Bundle.Mode.Chuzzles;
        // The list is named cafeBundles, but it holds the Chuzzles-mode guids for this level.
        List<string> cafeBundles = new List<string>();

        foreach (BundleData bundleData in BundleContainer.Inst.Bundles)
        {
            if (bundleData.BundleModes.Contains(Bundle.Mode.Chuzzles) && bundleData.Preload)
            {
                cafeBundles.Add(bundleData.Guid);
            }
        }

        foreach (int jewel in recipe.Jewels)
        {
            cafeBundles.Add(BalanceWrapper.Inst.GetConfig<UserData.Settings.JewelConfig>(jewel).Guid);
        }

        // If the visitor for this level can't be resolved, the error is logged and the visitor's
        // game bundle is left out. Preloading still goes ahead with the other guids.
        try
        {
            cafeBundles.Add(ProfileWrapper.Inst.Visitors[level].Config.GameGuid);
        }
        catch (System.Exception error)
        {
            Debug.LogError("error :> " + error.Message);
        }

        yield return new Task(PreloadInMemory(cafeBundles), true).Wait();
    }

    public static void Unload()
    {
        // Only the Resources cache is cleared. Downloaded bundles in s_remote and the current mode
        // stay, and later lookups reload from Resources.
        s_resources.Clear();
    }

    public static T GetBundleByGuid<T>(string guid)
        where T : Bundle
    {
        // Downloaded bundles are returned before any mode check or Resources lookup. An unknown
        // guid yields null data, and so a null result.
        if (s_remote.ContainsKey(guid))
        {
            return s_remote[guid].GetComponent<T>();
        }
        
        BundleData bundleData = BundleContainer.Inst.Bundles.FirstOrDefault(a => a.Guid == guid);
        return GetBundleByData<T>(bundleData);
    }

    public static void GetBundleByGuidAsync<T>(string guid, System.Action<T> callback)
        where T : Bundle
    {
        if (s_remote.ContainsKey(guid))
        {
            // For downloaded bundles the callback runs at once, before this method returns.
            // Otherwise it runs later from a coroutine on MainManager.
            callback.SafeInvoke(s_remote[guid].GetComponent<T>());
        }
        else
        {
            BundleData bundleData = BundleContainer.Inst.Bundles.FirstOrDefault(a => a.Guid == guid);
            MainManager.Inst.StartCoroutine(GetBundleByGuidAsyncCoroutine<T>(bundleData, callback));
        }
    }

    private static IEnumerator GetBundleByGuidAsyncCoroutine<T>(BundleData data, System.Action<T> callback)
        where T : Bundle
    {
        // The callback is never called when data is null or when the Resources asset is missing.
        if (data != null)
        {
            // A bundle is allowed if it is marked Global, Tutorial or the current mode, or is a
            // RecipeDescription bundle requested in Cafe mode. Example: a bundle marked only
            // Chuzzles, requested in Cafe mode, throws with modes "Chuzzles;".
            if (!data.BundleModes.Contains(Bundle.Mode.Global) &&
                !data.BundleModes.Contains(Bundle.Mode.Tutorial) && 
                !data.BundleModes.Contains(s_currentMode))
            {
                if (!(s_currentMode == Bundle.Mode.Cafe && data.BundleModes.Contains(Bundle.Mode.RecipeDescription)))
                {
                    string modes = string.Empty;

                    foreach (Bundle.Mode bundleMode in data.BundleModes)
                    {
                        modes += bundleMode + ";";
                    }
                    
                    throw new System.Exception("Bundle '" + data.Name + "' marked as '" + modes + "' but someone want load it in '" + s_currentMode + "'!");                
                }
            }

            // Turns the bundle name into a Resources path, e.g. "resources/ui/panel" becomes
            // "ui/panel". Every "resources/" in the name is removed, not just a leading one.
            string name = data.Name.Replace("resources/", string.Empty);
            
            // The null check skips cache entries left empty by a failed preload or holding a
            // destroyed object, so these are loaded again.
            if (s_resources.ContainsKey(data.Guid) && s_resources[data.Guid] != null)
            {
                callback.SafeInvoke(s_resources[data.Guid].GetComponent<T>());
                yield break;
            }

            ResourceRequest rr = Resources.LoadAsync(name);
            yield return rr;
                
            if (rr.asset != null)
            {
                // The asset is cast to GameObject, so an asset of another type throws here.
                s_resources[data.Guid] = (GameObject) rr.asset;
                callback.SafeInvoke(s_resources[data.Guid].GetComponent<T>());
            }
        }
    }

    public static T GetBundleByType<T>() where T : Bundle
    {
        // Matches the first bundle whose stored Type string equals T's full name. This path never
        // looks in s_remote.
        BundleData bundleData = BundleContainer.Inst.Bundles.FirstOrDefault(a => (a.Type == typeof(T).FullName));
        return GetBundleByData<T>(bundleData);
    }

    public static void GetBundleByTypeAsync<T>(System.Action<T> callback) where T : Bundle
    {
        BundleData bundleData = BundleContainer.Inst.Bundles.FirstOrDefault(a => (a.Type == typeof(T).FullName));
        MainManager.Inst.StartCoroutine(GetBundleByGuidAsyncCoroutine<T>(bundleData, callback));
    }

    /// <summary>
    /// Synchronous form of the async coroutine, with the same mode rule and cache. It returns null
    /// only when data is null.
    /// </summary>
    private static T GetBundleByData<T>(BundleData data) where T : Bundle
    {
        if (data != null)
        {
            if (!data.BundleModes.Contains(Bundle.Mode.Global) &&
                !data.BundleModes.Contains(Bundle.Mode.Tutorial) && 
                !data.BundleModes.Contains(s_currentMode))
            {
                if (!(s_currentMode == Bundle.Mode.Cafe && data.BundleModes.Contains(Bundle.Mode.RecipeDescription)))
                {
                    string modes = string.Empty;

                    foreach (Bundle.Mode bundleMode in data.BundleModes)
                    {
                        modes += bundleMode + ";";
                    }
                    
                    throw new System.Exception("Bundle '" + data.Name + "' marked as '" + modes + "' but someone want load it in '" + s_currentMode + "'!");                
                }
            }

            string name = data.Name.Replace("resources/", string.Empty);
            
            if (s_resources.ContainsKey(data.Guid) && s_resources[data.Guid] != null)
            {
                return s_resources[data.Guid].GetComponent<T>();
            }
            
            GameObject go = (GameObject) Resources.Load(name);
            // The loaded prefab is cached under the guid, so later guid or type lookups skip
            // Resources.
            s_resources[data.Guid] = go;
            return go.GetComponent<T>();
        }

        return null;
    }

    public static string GetNameByGuid(string guid)
    {
        BundleData bundleData = BundleContainer.Inst.Bundles.FirstOrDefault(a => a.Guid == guid);
        if (bundleData == null)
        {
            return null;
        }
        
        // Returns the last path segment, e.g. "resources/ui/panel" gives "panel". A name with no
        // slash makes LastIndexOf return -1, so the whole name is returned.
        return bundleData.Name.Substring(bundleData.Name.LastIndexOf("/") + 1);
    }

    [System.Diagnostics.Conditional("DEBUG_DATAMANAGER")]
    private static void Log(string message)
    {
        message = (UnityEngine.Time.time - s_lastLogTime) + ": " + message;
        s_lastLogTime = UnityEngine.Time.time;
        Debug.Log("[DATA MANAGER]] " + message);
    }

    /// <summary>
    /// Starts one task per known guid and skips guids with no BundleData. It finishes when all
    /// tasks are done.
    /// </summary>
    private static IEnumerator PreloadInMemory(List<string> guids)
    {
        List<Task> allTasks = new List<Task>();
        
        foreach (string guid in guids)
        {
            BundleData bundleData = BundleContainer.Inst.Bundles.FirstOrDefault(a => a.Guid == guid);
            if (bundleData != null)
            {
                allTasks.Add(new Task(LoadResourceAsync(bundleData), true));
            }
        }

        yield return allTasks.WaitForAll();
    }

    private static IEnumerator LoadResourceAsync(BundleData data)
    {
        string name = data.Name.Replace("resources/", string.Empty);   
        // The load itself is synchronous. The one-frame yield only spreads the storing across
        // frames, and a missing asset stores null.
        GameObject res = Resources.Load<GameObject>(name);
        yield return null;
        s_resources[data.Guid] = res;
    }
    
    private static void CheckDownloads()
    {
        IEnumerable<UserData.Settings.RecipeConfig> recipes = BalanceWrapper.Inst.GetConfigs<UserData.Settings.RecipeConfig>();
        
        foreach (UserData.Settings.RecipeConfig recipeConfig in recipes)
        {
            BundleData description = BundleContainer.Inst.Bundles.FirstOrDefault(a => a.Guid == recipeConfig.Guid);
            BundleData game = BundleContainer.Inst.Bundles.FirstOrDefault(a => a.Guid == recipeConfig.GameGuid);
            BundleData level = BundleContainer.Inst.Bundles.FirstOrDefault(a => a.Guid == recipeConfig.LevelGuid);
            
            if (description == null || game == null || level == null)
            {
                new Task(LoadRecipe(recipeConfig), true);
            }
        }
    }

    public static bool IsDownloading
    {
        // True while at least one LoadRecipe run is between its increment and its decrement.
        get { return s_loadCounter > 0; }
    }

    private static IEnumerator LoadRecipe(UserData.Settings.RecipeConfig recipe)
    {
        // The counter goes up before the download and down only after all three bundles are
        // registered, so IsDownloading covers the whole download.
        s_loadCounter++;
        RecipeWebRef recipeRef = new RecipeWebRef(recipe);
        Task task = new Task(recipeRef.LoadAsync(), true);
        yield return task.Wait();
        // Maps the recipe's description, game and level guids to the downloaded bundles, so
        // GetBundleByGuid finds them before looking in the bundle list.
        s_remote.Add(recipe.Guid, recipeRef.GetBundleByGuid(recipe.Guid));
        s_remote.Add(recipe.GameGuid, recipeRef.GetBundleByGuid(recipe.GameGuid));
        s_remote.Add(recipe.LevelGuid, recipeRef.GetBundleByGuid(recipe.LevelGuid));
        s_loadCounter--;
    }

    public static void LoadRealGifts()
    {
        // The task is started and not awaited. Callers learn nothing about when the gift icons are
        // ready.
        new Task(LoadRealGiftTask(), true);
    }

    private static IEnumerator LoadRealGiftTask()
    {
        // The reference is assigned before its load finishes, so GetRealGiftSprite can query it
        // while icons are still downloading.
        s_realGiftWebRef = new RealGiftWebRef(ProfileWrapper.Inst.RealGiftsData.CurrentRealGiftIcons);
        Task task = new Task(s_realGiftWebRef.LoadAsync(), true);
        yield return task.Wait();
    }

    public static Sprite GetRealGiftSprite(string url)
    {
        // Returns null until LoadRealGifts has created the web reference.
        if (s_realGiftWebRef == null)
        {
            return null;
        }

        return s_realGiftWebRef.GetSprite(url);
    }

    /// <summary>
    /// Cache of prefabs loaded from Resources, keyed by bundle guid. Entries may be null.
    /// </summary>
    private static Dictionary<string, GameObject> s_resources;
    /// <summary>
    /// Bundles from recipe downloads, keyed by guid. Unload does not clear it.
    /// </summary>
    private static Dictionary<string, GameObject> s_remote;

    /// <summary>
    /// Mode checked by every lookup that goes through the bundle list.
    /// </summary>
    private static Bundle.Mode s_currentMode;
    private static int s_loadCounter;
    private static RealGiftWebRef s_realGiftWebRef;
}
