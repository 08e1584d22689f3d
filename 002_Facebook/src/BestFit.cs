using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives its text the largest font size, up to the maximum, at which the text fits its box. The
/// size of the text is estimated from the character count: a glyph is taken as CharWidth of the
/// font size wide and a line as lineSpacing times the font size high.
/// </summary>
[RequireComponent(typeof(Text))]
public class BestFit : MonoBehaviour
{
    [SerializeField] private int m_minSize = 1;
    [SerializeField] private int m_maxSize = 60;
    [SerializeField] private float m_charWidth = 0.6f;

    private Text m_text;
    private string m_fittedText;

    private void Awake()
    {
        m_text = GetComponent<Text>();
    }

    private void Update()
    {
        if (m_text.text != m_fittedText)
        {
            Refit();
        }
    }

    public void Refit()
    {
        m_fittedText = m_text.text;
        Rect box = ((RectTransform)transform).rect;
        string[] lines = (m_fittedText ?? string.Empty).Split('\n');
        int longest = 1;
        foreach (string line in lines)
        {
            longest = Mathf.Max(longest, line.Length);
        }

        int size = m_maxSize;
        while (size > m_minSize && (longest * size * m_charWidth > box.width || lines.Length * size * m_text.lineSpacing > box.height))
        {
            size--;
        }
        m_text.fontSize = size;
    }
}
