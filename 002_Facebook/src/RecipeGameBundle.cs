/*
 * Bundle for a recipe during play, holding a bubble icon, the in-game objects and an offset used
 * on the result screen.
 */
using UnityEngine;

public class RecipeGameBundle : Bundle
{
    [SerializeField] private Sprite m_bubbleIcon;
    [SerializeField] private GameObject[] m_inGame;
    /// <summary>
    /// Vector2.zero converts implicitly to a Vector3 with z set to zero.
    /// </summary>
    [SerializeField] private Vector3 m_offsetResultScreen = Vector2.zero;

    public Sprite BubbleIcon { get { return m_bubbleIcon; } }
    public GameObject[] InGame { get { return m_inGame; } }

    public Vector3 OffsetResultScreen
    {
        get { return m_offsetResultScreen; }
    }
}
