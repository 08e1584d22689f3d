/*
 * Keeps a renderer's material in step with its sprite: whenever the sprite's texture changes, it
 * clones the starting material and sets _AlphaTex and AlphaEnable from the sprite's alpha-split
 * texture. Subclasses supply the renderer-specific Material, Texture and Sprite.
 */
using UnityEngine;

public abstract class EtcRenderer : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] private bool m_changeable;
#pragma warning restore 0649

    private Material m_default;
    private Texture2D m_texture;

    public abstract Material Material { get; set; }
    public abstract Texture2D Texture { get; }
    public abstract Sprite Sprite { get; }

    protected virtual void Awake()
    {
        // Captured before any swap, so every clone starts from the original material.
        m_default = Material;
        UpdateMaterial();
    }

    void Update()
    {
        UpdateMaterial();
    }

    void UpdateMaterial()
    {
        // m_texture starts null, so a null texture never triggers a swap.
        if (Sprite == null || Texture == m_texture)
        {
            return;
        }

        Material material = new Material(m_default);

        if (Sprite.associatedAlphaSplitTexture != null)
        {
            material.SetTexture("_AlphaTex", Sprite.associatedAlphaSplitTexture);
            material.SetFloat("AlphaEnable", 1f);
        }
        else
        {
            material.SetFloat("AlphaEnable", 0f);
        }

        m_texture = Texture;
        Material = material;

        // Unless changeable, the component removes itself after its first swap.
        if (!m_changeable)
        {
            Destroy(this);
        }
    }
}
