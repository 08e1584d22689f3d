/*
 * Tutorial popup that points an arrow and a mask at a board piece matching the enabled flags: a
 * jewel with a booster, a random box or a down jewel. Show starts a coroutine that scans the board
 * every frame until a match appears. It then follows that piece's screen position while the window
 * is shown. HideOk is ignored until a target has been found.
 */
using System.Collections;
using Core;
using UnityEngine;

/// <summary>
/// Окно туториала первого бустера.
/// </summary>
public class TutorialWindow : TutorialPopup
{
    [SerializeField]
    private GameObject m_arrow = null;
    [SerializeField]
    private GameObject m_mask = null;
    [SerializeField]
    private bool m_showBooster = false;
    [SerializeField]
    private bool m_showRandombox = false;
    [SerializeField]
    private bool m_showDownJewel = false;
    [SerializeField]
    private Vector3 m_offset = new Vector3(-75f, 75f);
    
    private bool m_showed = false;

    public override void Show()
    {
        base.Show();
        this.StartCoroutine(this.FindCell());

        if (!m_showRandombox && !m_showBooster && !m_showDownJewel)
            throw new System.Exception("Tutorial window error. Use simple Popup or set visible cells.");
    }

    public override void HideOk()
    {
        if (m_showed)
            base.HideOk();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public IEnumerator FindCell()
    {
        GameObject targetCell = null;
        do
        {
            foreach (var index in GameManager.Inst.Board.Data.Jewels.Indices())
            {
                var jewel = GameManager.Inst.Board.Data.Jewels[index];
                if (jewel == null) continue;

                // For each jewel the booster check runs first, and the scan stops at the first
                // match in Indices order.
                if (m_showBooster && jewel.Booster != null)
                {
                    targetCell = jewel.gameObject;
                    break;
                }

                if (m_showRandombox && jewel is RandomBoxRenderer)
                {
                    targetCell = jewel.gameObject;
                    break;
                }

                if (m_showDownJewel && jewel is DownJewelRenderer)
                {
                    targetCell = jewel.gameObject;
                    break;
                }
            }

            // Waiting one frame between scans keeps the search from stalling the game when nothing
            // matches yet.
            yield return null;
        }
        while (targetCell == null);

        m_showed = true;
        while (this.IsShown && targetCell != null)
        {
            var position = Camera.main.WorldToScreenPoint(targetCell.transform.position);
            // The arrow is placed at the piece's screen point plus m_offset, which by default is
            // 75 units left and 75 up.
            m_arrow.transform.position = position + m_offset;
            if (!m_showDownJewel)
                m_mask.transform.position = position;
            yield return null;
        }
    }
}
