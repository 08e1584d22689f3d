using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the recipe description from top to bottom with input blocked, then shows the tutorial.
/// </summary>
public class RecipeDescriptionTutorialPopup : TutorialPopup
{
    [SerializeField] private float m_scrollTime = 3f;
    [SerializeField] private float m_beforScrollTime = 1.5f;

    private Coroutine m_scrollCoroutine;

    public override void Show()
    {
        // Restarting stops any scroll in progress, so two coroutines never drive the scroll at
        // once; the stopped one's input lock is released.
        if (m_scrollCoroutine != null)
        {
            StopCoroutine(m_scrollCoroutine);
            MainManager.Inst.EnableEventSystem();
        }
        m_scrollCoroutine = StartCoroutine(Scroll());
    }

    private IEnumerator Scroll()
    {
        // If the coroutine is stopped by Hide before the end, Hide re-enables the event system.
        MainManager.Inst.DisabeleEventSystem();
        RecipeDescriptionNew des = Interface.Inst.RecipeDescription;
        des.ScrollSetPos(0);
        yield return new WaitForSeconds(m_beforScrollTime);
        float timer = 0f;
        while (timer < m_scrollTime)
        {
            timer += Time.deltaTime;
            // Normalized position from 0 to 1; with m_scrollTime 3 and 1.5 s elapsed the value is
            // 0.5.
            des.ScrollSetPos(timer / m_scrollTime);
            yield return null;
        }
        yield return null;
        // Sets exactly 1 because the last step can stop short of or overshoot the end.
        des.ScrollSetPos(1f);
        m_scrollCoroutine = null;
        base.Show();
        MainManager.Inst.EnableEventSystem();
    }

    public override void Hide()
    {
        if (m_scrollCoroutine != null)
        {
            StopCoroutine(m_scrollCoroutine);
            m_scrollCoroutine = null;
            MainManager.Inst.EnableEventSystem();
        }
        base.Hide();
    }
}
