/*
 * Special jewel that shows one sprite per remaining layer and switches only when the layer goes
 * down. ResetJewel sets the layer back to int.MaxValue, so the next SetLayer always applies.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class SpecJewelLayeredRenderer : SpecJewelRenderer
{
    [SerializeField] private Sprite[] sprites = new Sprite[0];

    private int m_currentLayer = int.MaxValue;

    public int CurrentLayer
    {
        get { return m_currentLayer; }
        set { m_currentLayer = value; }
    }

    public override void ResetJewel()
    {
        CurrentLayer = int.MaxValue;
        base.ResetJewel();
    }

    public virtual void SetLayer(int layer)
    {
        // Equal or higher layers are ignored. Layer N shows sprites[N-1], capped at the last
        // sprite, and layer 0 or below shows sprites[0]. For example, with 3 sprites layer 5 shows
        // sprites[2] and layer 2 shows sprites[1]. With no sprites, only the layer is recorded.
        if (CurrentLayer > layer)
        {
            CurrentLayer = layer;
            if (sprites.Length > 0)
            {
                if (layer >= sprites.Length)
                {
                    Sprite.sprite = sprites[sprites.Length - 1];
                }
                else if (layer > 0)
                {
                    Sprite.sprite = sprites[layer - 1];
                }
                else
                {
                    Sprite.sprite = sprites[0];
                }
            }
        }
    }
}
