using UnityEngine;

/// <summary>
/// Root component of every prefab that DataManager loads by guid or by type.
/// </summary>
public class Bundle : MonoBehaviour
{
    /// <summary>
    /// The game modes a bundle may be loaded in. Global and Tutorial bundles load in every mode.
    /// </summary>
    public enum Mode
    {
        Global,
        Cafe,
        Chuzzles,
        Tutorial,
        RecipeDescription
    }

    private Transform m_transform;

    public Transform Transform
    {
        get
        {
            if (m_transform == null)
            {
                m_transform = transform;
            }
            return m_transform;
        }
    }
}
