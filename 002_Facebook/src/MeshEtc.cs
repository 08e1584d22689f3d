/*
 * Adapts a MeshRenderer to EtcRenderer; a mesh has no sprite, so one is built once from the
 * material's main texture, while Texture is read from whichever material is current.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]

public class MeshEtc : EtcRenderer
{
    private MeshRenderer m_renderer;
    private Sprite m_sprite;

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
            return (Texture2D) Material.mainTexture;
        }
    }

    public override Sprite Sprite
    {
        get
        {
            return m_sprite;
        }
    }

    protected override void Awake()
    {
        m_renderer = GetComponent<MeshRenderer>();
        // Built before base.Awake so UpdateMaterial sees a sprite; it is never rebuilt, so its
        // alpha-split state stays fixed.
        m_sprite = Sprite.Create((Texture2D) Material.mainTexture, new Rect(0f, 0f, 1f, 1f), Vector2.one);
        base.Awake();
    }
}
