using System;
using Core.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns a horizontal swipe over its object into one event: OnLeftDrag when the pointer ended at
/// least m_minDistance left of where the drag began, OnRightDrag when as far right.
/// </summary>
public class DragHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [SerializeField] private float m_minDistance = 50f;

    private Vector2 m_start;

    public event Action OnLeftDrag;
    public event Action OnRightDrag;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_start = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float delta = eventData.position.x - m_start.x;
        if (delta <= -m_minDistance)
            OnLeftDrag.SafeInvoke();
        else if (delta >= m_minDistance)
            OnRightDrag.SafeInvoke();
    }
}
