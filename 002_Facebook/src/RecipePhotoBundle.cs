/*
 * Bundle that exposes a single inspector-assigned photo sprite.
 */
using UnityEngine;

public class RecipePhotoBundle : Bundle
{
    [SerializeField]
    private Sprite m_photo;

    public Sprite Photo
    {
        get { return m_photo; }
    }
}
