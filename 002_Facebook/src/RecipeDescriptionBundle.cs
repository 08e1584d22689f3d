/*
 * Shows a recipe description panel in stages and then translates its texts. ActivateContent
 * enables the visible content, then, after a short wait, the hidden content. It then translates
 * the listed texts in batches of ten, pausing between batches. CheckOrientation classes the screen
 * as portrait or landscape, and the orientation setter shows the background under the visible
 * content only in landscape.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RecipeDescriptionBundle : Bundle
{
    private ScreenOrientation curOrientation;
    [SerializeField] private GameObject m_visibleContent;
    [SerializeField] private GameObject m_invisibleContent;
    [SerializeField] private List<TranslatableText> m_texts;

    private ScreenOrientation SetOrientation
    {
        set
        {
            // A repeated value returns early, so the child lookup runs only on an actual change;
            // orientations other than the two handled ones are stored but trigger nothing.
            if (value == curOrientation)
                return;

            curOrientation = value;
            switch (curOrientation)
            {
                case ScreenOrientation.LandscapeLeft:
                    OnLanscape();
                    break;
                case ScreenOrientation.Portrait:
                    OnPortrait();
                    break;
                default:
                    break;
            }
        }
    }

    void Update()
    {
    }

    private void CheckOrientation()
    {
        // A square screen counts as landscape, since only a width strictly below the height gives
        // portrait.
        SetOrientation = Screen.width < Screen.height ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
    }

    private void OnLanscape()
    {
        // Finds the child by path on every call; FindChild returns null for a missing path, and
        // reading .gameObject on that would throw.
        var picked = transform.FindChild("back/visible_content/back").gameObject;
        picked.SetActive(true);
    }

    private void OnPortrait()
    {
        var picked = transform.FindChild("back/visible_content/back").gameObject;
        picked.SetActive(false);
    }

    public void ActivateContent()
    {
        StartCoroutine(ActivateContentCoroutine());
    }

    private IEnumerator ActivateContentCoroutine()
    {
        m_visibleContent.SetActive(true);
        // Waits about a hundredth of a second, at least one frame, before enabling the hidden
        // content.
        yield return new WaitForSeconds(0.01f);
        m_invisibleContent.SetActive(true);
        yield return StartCoroutine(TranslateCoroutine());
    }

    IEnumerator TranslateCoroutine()
    {
        // Waits 0.1s before the first text is translated.
        yield return new WaitForSeconds(0.1f);
        int counter = 0;
        // Translates ten texts and then pauses 0.05s before the next batch; for example, 25 texts
        // run as three batches with two pauses.
        foreach (var translatableText in m_texts)
        {
            translatableText.Translate();
            counter++;
            if (counter >= 10)
            {
                counter = 0;
                yield return new WaitForSeconds(0.05f);
            }
        }
    }
}
