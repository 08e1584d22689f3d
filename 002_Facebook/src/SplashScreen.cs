using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The splash pages shown at launch, one after the other. The last page stays up while
/// IdleOnLastPage is true; once released the splash fades out and Active turns false.
/// </summary>
public class SplashScreen : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> m_pages = new List<GameObject>();

    [SerializeField]
    private float m_pageTime = 1.5f;

    [SerializeField]
    private float m_fadeTime = 0.5f;

    private bool m_active = true;

    public bool IdleOnLastPage { get; set; }

    public bool Active
    {
        get { return m_active; }
    }

    private IEnumerator Start()
    {
        for (int i = 0; i < m_pages.Count; i++)
        {
            for (int j = 0; j < m_pages.Count; j++)
            {
                m_pages[j].SetActive(i == j);
            }
            yield return new WaitForSeconds(m_pageTime);
        }

        // One frame first, so a starter that asks to idle in its own Start is heard.
        do
        {
            yield return null;
        }
        while (IdleOnLastPage);

        Graphic[] graphics = GetComponentsInChildren<Graphic>();
        for (float time = 0f; time < m_fadeTime; time += Time.deltaTime)
        {
            SetAlpha(graphics, 1f - time / m_fadeTime);
            yield return null;
        }
        SetAlpha(graphics, 0f);

        m_active = false;
    }

    private static void SetAlpha(Graphic[] graphics, float alpha)
    {
        foreach (Graphic graphic in graphics)
        {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }
}
