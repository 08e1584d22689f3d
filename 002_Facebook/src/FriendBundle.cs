/*
 * Bundle that only exposes one inspector-assigned icon sprite, read-only.
 */
using UnityEngine;

public class FriendBundle : Bundle
{
    [SerializeField] private Sprite m_icon;

    public Sprite Icon {get { return m_icon; }}
}
