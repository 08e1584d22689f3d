/*
 * Asks the player to rate a level on a slider, and the popup shows itself on Start. The send
 * button stays greyed out and disabled until the slider moves, and the arrow turns to follow the
 * value. Sending reports a score from 0 to 10, while closing by cancel or none reports -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelRatePopup : Popup
{
    [SerializeField]
    Scrollbar m_scrollbar;
    [SerializeField]
    RectTransform m_arrow;
    [SerializeField]
    Button m_sendButton;
    [SerializeField]
    float m_arrowAngle = 35;

    public void Start()
    {

		Show();
    }

    public override void Show()
    {
        base.Show();
        // The slider starts at the middle, which points the arrow straight up.
        m_scrollbar.value = 0.5f;
        m_sendButton.enabled = false;
        m_sendButton.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public void OnValueChange()
    {
        // The value maps linearly from +m_arrowAngle to -m_arrowAngle: 0 gives 35 degrees, 0.5
        // gives 0, and 1 gives -35.
        float rotationAngle = Mathf.Lerp(m_arrowAngle, -m_arrowAngle, m_scrollbar.value);
        m_arrow.rotation = Quaternion.Euler(0, 0, rotationAngle);

        if (!m_sendButton.enabled)
        {
            m_sendButton.enabled = true;
            m_sendButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1);
        }
    }

    public void ButtonPress()
    {
        // Rounds the value to a whole number from 0 to 10: 0.73 gives 7, 0.75 gives 8.
        int rate = Mathf.RoundToInt(m_scrollbar.value * 10);
        Interface.Inst.GenerateRateLevelEvent(rate, true);
        HideOk();
    }
    
    public override void HideCancel()
    {
        Interface.Inst.GenerateRateLevelEvent(-1, false);
        base.HideCancel();
    }

    public override void HideNone()
    {
        Interface.Inst.GenerateRateLevelEvent(-1, false);
        base.HideNone();
    }
}
