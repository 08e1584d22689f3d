/*
 * Keeps this tutorial open until any bonus in the current HUD raises HideTutorial. The VIP HUD is
 * used when the level config is critical, otherwise the normal HUD.
 */
using UnityEngine;

public class TutorialFriendBonus : TutorialPopup
{
    /// <summary>
    /// Guards the subscription so repeated Show calls attach HideOk only once.
    /// </summary>
    private bool m_sign;

    public override void Show()
    {
        base.Show();

        if (m_sign == false)
        {
            if (GameManager.Inst.Board.Data.Level.Config.IsCritic)
            {
                Interface.Inst.VipGameHud.Bonuses.ForEach((c) => c.HideTutorial += HideOk);
            }
            else
            {
                Interface.Inst.GameHud.Bonuses.ForEach((c) => c.HideTutorial += HideOk);
            }

            m_sign = true;
        }
    }

    public override void HideOk()
    {
        // Picks the HUD by the same IsCritic test as Show, so the handlers are removed from the
        // HUD they were added to.
        if (GameManager.Inst.Board.Data.Level.Config.IsCritic)
        {
            Interface.Inst.VipGameHud.Bonuses.ForEach((c) => c.HideTutorial -= HideOk);
        }
        else
        {
            Interface.Inst.GameHud.Bonuses.ForEach((c) => c.HideTutorial -= HideOk);
        }

        base.HideOk();
    }
}
