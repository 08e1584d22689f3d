/*
 * Item bundle built on ConfigBundle for ItemConfig and ItemRenderer. It adds popup and not-bought
 * icons, plus a local position and scale that default to the origin and unit scale.
 */
using UnityEngine;
using UserData.Settings;

public class ItemBundle : ConfigBundle<ItemConfig, ItemRenderer>
{
    [SerializeField] private Sprite m_popupIcon;
    [SerializeField] private Sprite m_notBoughtIcon;
    [SerializeField] private Vector3 m_localPos = Vector3.zero;
    [SerializeField] private Vector3 m_localScale = Vector3.one;

    public Sprite PopupIcon {get { return m_popupIcon; }}
    public Sprite NotBoughtIcon { get { return m_notBoughtIcon; } }
    public Vector3 LocalPos { get { return m_localPos; } }
    public Vector3 LocalScale { get { return m_localScale; } }

    void Awake()
    {
        // If this object carries a Canvas, Awake points it at the main camera; Camera.main is null
        // when no camera is tagged MainCamera.
        var canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.worldCamera = Camera.main;
        }
    }
}
