using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool of inactive copies per prefab. Copies are made next to their prefab (under its
/// parent); a released copy goes back to the pool of the prefab it was made from.
/// </summary>
public class ObjectPoolManager : SingleBehaviour<ObjectPoolManager>
{
    private Dictionary<GameObject, Queue<GameObject>> m_pools = new Dictionary<GameObject, Queue<GameObject>>();

    private Dictionary<GameObject, GameObject> m_origins = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Tops the pool up to count inactive copies; a pool that already holds as many is left as it
    /// is.
    /// </summary>
    public void InitPool(GameObject prefab, int count)
    {
        Queue<GameObject> pool = GetPool(prefab);
        while (pool.Count < count)
        {
            GameObject instance = Create(prefab);
            instance.SetActive(false);
            pool.Enqueue(instance);
        }
    }

    public void InitPool<T>(T prefab, int count) where T : Component
    {
        InitPool(prefab.gameObject, count);
    }

    public GameObject Get(GameObject prefab, Vector3 position)
    {
        return Get(prefab, position, prefab.transform.rotation);
    }

    public GameObject Get(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject instance = Take(prefab);
        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.SetActive(true);
        return instance;
    }

    public T Get<T>(T prefab) where T : Component
    {
        GameObject instance = Take(prefab.gameObject);
        instance.SetActive(true);
        return instance.GetComponent<T>();
    }

    public T Get<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
    {
        return Get(prefab.gameObject, position, rotation).GetComponent<T>();
    }

    /// <summary>
    /// Deactivates the instance; one that no pool made is only deactivated.
    /// </summary>
    public void Release(GameObject instance)
    {
        instance.SetActive(false);

        GameObject prefab;
        if (m_origins.TryGetValue(instance, out prefab))
        {
            Queue<GameObject> pool = GetPool(prefab);
            if (!pool.Contains(instance))
            {
                pool.Enqueue(instance);
            }
        }
    }

    public void Release<T>(T instance) where T : Component
    {
        Release(instance.gameObject);
    }

    /// <summary>
    /// A pooled copy, skipping the ones destroyed with their parent meanwhile, or a new one when
    /// the pool is empty.
    /// </summary>
    private GameObject Take(GameObject prefab)
    {
        Queue<GameObject> pool = GetPool(prefab);
        while (pool.Count > 0)
        {
            GameObject instance = pool.Dequeue();
            if (instance != null)
            {
                return instance;
            }
        }
        return Create(prefab);
    }

    private GameObject Create(GameObject prefab)
    {
        GameObject instance = (GameObject)Instantiate(prefab, prefab.transform.parent);
        m_origins[instance] = prefab;
        return instance;
    }

    private Queue<GameObject> GetPool(GameObject prefab)
    {
        Queue<GameObject> pool;
        if (!m_pools.TryGetValue(prefab, out pool))
        {
            pool = new Queue<GameObject>();
            m_pools[prefab] = pool;
        }
        return pool;
    }
}
