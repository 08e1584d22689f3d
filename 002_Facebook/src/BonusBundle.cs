/*
 * Bundle that only exposes one inspector-assigned icon sprite through a read-only property.
 */
using UnityEngine;

public class BonusBundle : Bundle
{
    [SerializeField] private Sprite m_icon;

    public Sprite Icon {get { return m_icon; }}
}
