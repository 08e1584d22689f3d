/*
 * Adapts a UI Image to EtcRenderer, reading and writing the Image's material and taking the sprite
 * and texture from the Image's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]

public class ImageEtc : EtcRenderer
{
    private Image m_image;

    public override Material Material
    {
        get
        {
            return m_image.material;
        }

        set
        {
            m_image.material = value;
        }
    }

    public override Texture2D Texture
    {
        get
        {
            return Sprite == null ? null : Sprite.texture;
        }
    }

    public override Sprite Sprite
    {
        get
        {
            return m_image.sprite;
        }
    }

    protected override void Awake()
    {
        // Must be cached before base.Awake, which reads Material and Sprite through it.
        m_image = GetComponent<Image>();
        base.Awake();
    }
}
