/*
 * Holds two inspector-filled sprite lists, one of opened bubbles and one of closed bubbles, and
 * exposes them through getters that return the list objects themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubbleSpritesContainer : MonoBehaviour
{
    [SerializeField] private List<Sprite> m_openedBubbles;
    [SerializeField] private List<Sprite> m_closedBubbles;

    public List<Sprite> OpenedBubbles
    {
        get
        {
            return m_openedBubbles;
        }
    }

    public List<Sprite> ClosedBubbles
    {
        get
        {
            return m_closedBubbles;
        }
    }
}
