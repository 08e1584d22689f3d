/*
 * Adapts a SpriteRenderer to EtcRenderer: reads use the shared material, writes assign the
 * renderer's material, and the sprite and texture come from the renderer.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]

public class SpriteEtc : EtcRenderer
{
    private SpriteRenderer m_renderer;

    public override Material Material
    {
        get
        {
            return m_renderer.sharedMaterial;
        }

        set
        {
            m_renderer.material = value;
        }
    }

    public override Texture2D Texture
    {
        get
        {
            // Null without a sprite, which makes UpdateMaterial skip.
            return Sprite == null ? null : Sprite.texture;
        }
    }

    public override Sprite Sprite
    {
        get
        {
            return m_renderer.sprite;
        }
    }

    protected override void Awake()
    {
        // Cached before base.Awake, which reads Material and Sprite through it.
        m_renderer = GetComponent<SpriteRenderer>();
        base.Awake();
    }
}
