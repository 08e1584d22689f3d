using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A scroll rect whose dragging can be switched off: while InteractiveDrag is false, drags are
/// ignored and only code moves the content.
/// </summary>
public class CustomScrollRect : ScrollRect
{
    private bool m_interactiveDrag = true;

    public bool InteractiveDrag
    {
        get { return m_interactiveDrag; }
        set { m_interactiveDrag = value; }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (m_interactiveDrag)
            base.OnBeginDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (m_interactiveDrag)
            base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (m_interactiveDrag)
            base.OnEndDrag(eventData);
    }
}
