using System.Linq;
using UnityEngine;
using UserData.Progress;

/// <summary>
/// Draws one café device or furniture piece: its sprites, their transparency and sorting order,
/// the collider that makes it clickable, and the "grow huge" animation played when it is placed.
/// </summary>
public class ItemRenderer : Bundle
{
    [SerializeField] private Animation m_animation;
    [SerializeField] private AnimationClip m_getHugeClip;

    private SpriteRenderer[] m_sprites;
    private int[] m_originalOrders;
    private Item m_item;

    protected Item Item
    {
        get { return m_item; }
    }

    /// <summary>
    /// The sprites and collider are the ones of this object and its children.
    /// </summary>
    private void Awake()
    {
        m_sprites = GetComponentsInChildren<SpriteRenderer>(true);
        m_originalOrders = m_sprites.Select(s => s.sortingOrder).ToArray();
    }

    public void Init(Item item)
    {
        m_item = item;
    }

    /// <summary>
    /// sortingOffset lifts the sprites above their original order, e.g. while the item flies to
    /// its place; SetOriginalOrder puts them back.
    /// </summary>
    public void ChangeVisible(bool visible, int sortingOffset = 0)
    {
        for (int i = 0; i < m_sprites.Length; i++)
        {
            m_sprites[i].enabled = visible;
            m_sprites[i].sortingOrder = m_originalOrders[i] + sortingOffset;
        }
    }

    public void SetOriginalOrder()
    {
        for (int i = 0; i < m_sprites.Length; i++)
        {
            m_sprites[i].sortingOrder = m_originalOrders[i];
        }
    }

    public void SetTransparent(float alpha)
    {
        foreach (var sprite in m_sprites)
        {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
    }

    public void SetClicable(bool isClicable)
    {
        foreach (var collider in GetComponentsInChildren<Collider2D>(true))
        {
            collider.enabled = isClicable;
        }
    }

    /// <summary>
    /// duration is the length of the animation, 0 without one.
    /// </summary>
    public void PlayGetHuge(out float duration)
    {
        duration = 0;
        if (m_animation != null && m_getHugeClip != null)
        {
            m_animation.clip = m_getHugeClip;
            m_animation.Play();
            duration = m_getHugeClip.length;
        }
    }
}
