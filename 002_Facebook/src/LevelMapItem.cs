using System.Collections.Generic;
using UI.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// One level bubble of a recipe page or of the fair book: the level's number and stars, an opened
/// or a closed bubble, and the mark of the level to play now.
/// </summary>
public class LevelMapItem : MonoBehaviour
{
    [SerializeField] private Image m_bubble;
    [SerializeField] private Text m_number;
    [SerializeField] private List<GameObject> m_stars = new List<GameObject>();
    [SerializeField] private GameObject m_selected;

    /// <summary>
    /// True for the level that is available to play now.
    /// </summary>
    public bool IsSelected { get; private set; }

    /// <summary>
    /// The bubble sprite comes from the book's opened or closed list, by the stars earned; without
    /// a book (the fair book) the bubble keeps its own sprite.
    /// </summary>
    public void Show(LevelConfig config, RecipeBook book)
    {
        Level level = ProfileWrapper.Inst.Levels[config];
        int stars = (level.FirstStar ? 1 : 0) + (level.SecondStar ? 1 : 0) + (level.ThirdStar ? 1 : 0);
        IsSelected = level.Status == LevelStatus.Available;

        m_number.text = config.GetLevelNumber();
        for (int i = 0; i < m_stars.Count; i++)
        {
            m_stars[i].SetActive(i < stars);
        }
        m_selected.SetActive(IsSelected);

        if (book != null)
        {
            List<Sprite> sprites = IsSelected || level.Status == LevelStatus.Cleard ? book.OpenedBubbles : book.ClosedBubbles;
            if (sprites.Count > 0)
            {
                m_bubble.sprite = sprites[Mathf.Min(stars, sprites.Count - 1)];
            }
        }
        gameObject.SetActive(true);
    }
}
