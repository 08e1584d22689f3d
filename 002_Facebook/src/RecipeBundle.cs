/*
 * Recipe bundle holding an icon, a bubble icon, and a local position and scale that default to the
 * origin and unit scale. All values are read-only after inspector setup.
 */
using UnityEngine;
using UserData.Settings;

public class RecipeBundle : Bundle
{
    [SerializeField] private Sprite m_icon;
    [SerializeField] private Sprite m_iconBubble;
    [SerializeField] private Vector3 m_localPos = Vector3.zero;
    [SerializeField] private Vector3 m_localScale = Vector3.one;

    public Sprite Icon { get { return m_icon; } }
    public Vector3 LocalPos { get { return m_localPos; } }
    public Vector3 LocalScale { get { return m_localScale; } }
    public Sprite IconBubble { get { return m_iconBubble; } }
}
