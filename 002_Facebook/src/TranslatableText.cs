/*
 * Component that treats its Text label's content as a localization key and replaces it with the
 * localized string. It then refits the text when a BestFit component is present.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Объект для обертки текста в прилжении.
/// </summary>
[RequireComponent(typeof(Text))]
public class TranslatableText : MonoBehaviour
{
    private Text m_text = null;
    /// <summary>
    /// Текст.
    /// </summary>
    public Text Text
    {
        get
        {
            return this.m_text ?? (this.m_text = this.GetComponent<Text>());
        }
    }

    private BestFit m_bestFit = null;

    [SerializeField]
    private bool m_autoTranslate = true;

	// Use this for initialization
	void Start () {
        if (m_autoTranslate)
            this.Translate();
	}

    public void Translate()
    {
        this.m_bestFit = this.GetComponent<BestFit>();

        // The label stays disabled while its text and fit change, and it is enabled again after
        // the refit.
        this.Text.enabled = false;
        // An empty label skips the lookup but is still refitted.
        if (this.Text.text != string.Empty)
        {
            var st = LocalizationManager.Instance.GetString(this.Text.text);
            this.Text.text = st;
        }
        if (this.m_bestFit != null)
            this.m_bestFit.Refit();
        this.Text.enabled = true;
    }
}
