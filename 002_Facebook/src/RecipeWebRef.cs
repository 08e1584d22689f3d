using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UserData.Settings;

/// <summary>
/// The bundles of one recipe that the local bundle list lacks: its description, game and level
/// bundles, fetched by guid. The engine here downloads nothing, so they are asked of the engine's
/// resources; one that is not there stays null.
/// </summary>
public class RecipeWebRef
{
    private readonly RecipeConfig m_recipe;
    private readonly Dictionary<string, GameObject> m_bundles = new Dictionary<string, GameObject>();

    public RecipeWebRef(RecipeConfig recipe)
    {
        m_recipe = recipe;
    }

    public IEnumerator LoadAsync()
    {
        foreach (string guid in new[] { m_recipe.Guid, m_recipe.GameGuid, m_recipe.LevelGuid })
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>(guid);
            yield return request;
            m_bundles[guid] = request.asset as GameObject;
        }
    }

    public GameObject GetBundleByGuid(string guid)
    {
        GameObject bundle;
        m_bundles.TryGetValue(guid, out bundle);
        return bundle;
    }
}
