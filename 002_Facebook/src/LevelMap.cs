using System.Collections.Generic;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// One recipe's page of the recipe book, found by its GameObject name. Its points are the bubble
/// places, one per level of the recipe in order; the book's bubbles are moved onto them.
/// </summary>
public class LevelMap : MonoBehaviour
{
    [SerializeField] private List<Transform> m_points = new List<Transform>();

    private readonly List<LevelMapItem> m_spawned = new List<LevelMapItem>();

    public IEnumerable<LevelMapItem> SpawnedItem
    {
        get { return m_spawned; }
    }

    /// <summary>
    /// Shows the page with a bubble on each level's point: critic levels take bubbles from
    /// vipItems, the others from items. A list with too few bubbles gets copies of its first one;
    /// bubbles left over are hidden.
    /// </summary>
    public void Initialize(Recipe recipe, List<LevelMapItem> items, List<LevelMapItem> vipItems)
    {
        gameObject.SetActive(true);
        m_spawned.Clear();
        RecipeBook book = GetComponentInParent<RecipeBook>();

        int common = 0;
        int vip = 0;
        List<int> levels = recipe.Config.Levels;
        for (int i = 0; i < levels.Count && i < m_points.Count; i++)
        {
            LevelConfig config = ProfileWrapper.Inst.Levels[levels[i]].Config;
            LevelMapItem item = config.IsCritic ? Take(vipItems, vip++) : Take(items, common++);
            item.transform.SetParent(m_points[i], false);
            item.transform.localPosition = Vector3.zero;
            item.Show(config, book);
            m_spawned.Add(item);
        }

        for (; common < items.Count; common++)
        {
            items[common].gameObject.SetActive(false);
        }
        for (; vip < vipItems.Count; vip++)
        {
            vipItems[vip].gameObject.SetActive(false);
        }
    }

    private static LevelMapItem Take(List<LevelMapItem> pool, int index)
    {
        if (index >= pool.Count)
        {
            pool.Add(Instantiate(pool[0]));
        }
        return pool[index];
    }
}
