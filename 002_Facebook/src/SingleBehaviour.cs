using System;
using UnityEngine;

/// <summary>
/// Base of the components that exist once. Inst returns the live instance, else the one found in
/// the scene, else a new one: instantiated from the Resources prefab that SingleBehaviourAttribute
/// names (a new object carrying T when there is no attribute or no such prefab). The created
/// object is kept across scene loads unless the attribute says otherwise.
/// </summary>
public class SingleBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_inst;

    public static T Inst
    {
        get
        {
            if (s_inst == null)
            {
                s_inst = FindObjectOfType<T>();
            }

            if (s_inst == null)
            {
                s_inst = Create();
            }

            return s_inst;
        }
    }

    private static T Create()
    {
        SingleBehaviourAttribute attribute = (SingleBehaviourAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(SingleBehaviourAttribute));
        GameObject prefab = (attribute != null && !string.IsNullOrEmpty(attribute.ResourcePath)) ? Resources.Load<GameObject>(attribute.ResourcePath) : null;
        GameObject gameObject = (prefab != null) ? (GameObject)Instantiate(prefab) : new GameObject(typeof(T).Name);

        T inst = gameObject.GetComponent<T>();
        if (inst == null)
        {
            inst = gameObject.AddComponent<T>();
        }

        if (attribute == null || attribute.DontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }

        return inst;
    }
}
