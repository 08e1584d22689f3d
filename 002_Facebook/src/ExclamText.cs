using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "Excellent!"-style exclamation over the board with its voice line. The popup hides itself after
/// its display time, so whoever waits on IsShown goes on.
/// </summary>
public class ExclamText : Popup
{
    /// <summary>
    /// One text object per voice line, in the order of ChuzzleSoundType from ExclamExcellentVoice.
    /// </summary>
    [SerializeField] private List<GameObject> m_texts = new List<GameObject>();
    [SerializeField] private float m_showTime = 1.5f;

    private static readonly ChuzzleSoundType[] s_randomVoices =
    {
        ChuzzleSoundType.ExclamExcellentVoice,
        ChuzzleSoundType.ExclamYummyVoice,
        ChuzzleSoundType.ExclamSuperbVoice,
        ChuzzleSoundType.ExclamPerfectVoice,
        ChuzzleSoundType.ExclamSplendidVoice,
        ChuzzleSoundType.ExclamJustAwesomeVoice,
        ChuzzleSoundType.ExclamHowSweetVoice,
        ChuzzleSoundType.ExclamJustAwesome2Voice
    };

    private Coroutine m_hideCoroutine;

    /// <summary>
    /// With randomType a voice is drawn from the exclamations (RecipesPassion stays for its own
    /// call); otherwise the given one plays. The text matching the voice is shown.
    /// </summary>
    public void Show(ChuzzleSoundType sound, bool randomType)
    {
        ChuzzleSoundType played = randomType ? MusicManager.Inst.PlayOneShot(s_randomVoices) : MusicManager.Inst.PlayOneShot(sound);

        int index = played - ChuzzleSoundType.ExclamExcellentVoice;
        for (int i = 0; i < m_texts.Count; i++)
        {
            m_texts[i].SetActive(i == index);
        }

        if (m_hideCoroutine != null)
        {
            StopCoroutine(m_hideCoroutine);
        }
        m_hideCoroutine = StartCoroutine(HideAfterShowTime());
    }

    private IEnumerator HideAfterShowTime()
    {
        yield return new WaitForSeconds(m_showTime);
        m_hideCoroutine = null;
        HideNone();
    }
}
