/*
 * Positions an invite highlight over the start window's invite button and forwards the click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialInviteButton : TutorialPopup
{
    [SerializeField] private RectTransform m_arrow;
    [SerializeField] private RectTransform m_button;

    public override void Show()
    {
        base.Show();

        StartCoroutine(SetWindow());
    }

    private IEnumerator SetWindow()
    {
        // Waits one frame before reading the button's position.
        yield return null;

        var pos = Interface.Inst.GetStartGameWindow().InvitePlus.position;
        m_button.position = pos;

        var bottom = pos.y;

        var size = Interface.Inst.GetStartGameWindow().InvitePlus.rect;

        // The arrow sits one button height above it. For example, y 100 with height 50 gives y
        // 150.
        pos.y = bottom + size.height;
        m_arrow.position = pos;
    }

    public void InvateButton()
    {
        Interface.Inst.GetStartGameWindow().InviteButtonClick();
        HideOk();
    }

}
