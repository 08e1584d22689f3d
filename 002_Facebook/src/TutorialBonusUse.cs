/*
 * Closes a bonus tutorial once the player presses a jewel. Awake hooks a press handler onto every
 * item on the board. The inspector flags choose between a one-press hammer tutorial and a two-step
 * replace tutorial. The final press unhooks the handler from every item on the board and hides the
 * popup with an Ok result.
 */
using System.Collections.Generic;
using Core.Utility;
using UnityEngine;

public class TutorialBonusUse : TutorialPopup
{
    [SerializeField]
    private bool m_hummerBonusTutorial;

    [SerializeField]
    private bool m_replaceBonusTutorial;

    [SerializeField]
    private GameObject m_replaceBonusTutorialFirst;

    [SerializeField]
    private GameObject m_replaceBonusTutorialSecond;

    protected override void Awake()
    {
        base.Awake();

        List<JewelRenderer> jrs = new List<JewelRenderer>();
        // Grid entries are copied into a list first, and empty cells or renderers without an item
        // are skipped below.
        GridUtility.ForEach(GameManager.Inst.Board.Data.Jewels, (j) => { jrs.Add(j); });

        foreach (JewelRenderer jr in jrs)
        {
            if (jr != null && jr.Item != null)
            {
                // When both flags are set, only the hammer handler is attached.
                if (m_hummerBonusTutorial)
                {
                    jr.Item.OnDown += HummerBonusUsed;
                }
                else if (m_replaceBonusTutorial)
                {
                    jr.Item.OnDown += ReplaceBonusUsed;
                }
            }
        }

        // The replace tutorial always starts on its first step, whatever the prefab had active.
        if (m_replaceBonusTutorial)
        {
            m_replaceBonusTutorialFirst.SetActive(true);
            m_replaceBonusTutorialSecond.SetActive(false);
        }
    }

    private void HummerBonusUsed(Item2D item2D)
    {
        List<JewelRenderer> jrs = new List<JewelRenderer>();
        GridUtility.ForEach(GameManager.Inst.Board.Data.Jewels, (j) => { jrs.Add(j); });

        foreach (JewelRenderer jr in jrs)
        {
            if (jr != null && jr.Item != null)
            {
                jr.Item.OnDown -= HummerBonusUsed;
            }
        }

        HideOk();
    }

    private void ReplaceBonusUsed(Item2D item2D)
    {
        // activeInHierarchy is true only once the first press has switched steps and the popup
        // itself is active. The first press therefore only swaps the step objects, and the second
        // press unhooks and closes.
        if(m_replaceBonusTutorialSecond.activeInHierarchy)
        {
            List<JewelRenderer> jrs = new List<JewelRenderer>();
            GridUtility.ForEach(GameManager.Inst.Board.Data.Jewels, (j) => { jrs.Add(j); });

            foreach (JewelRenderer jr in jrs)
            {
                if (jr != null && jr.Item != null)
                {
                    jr.Item.OnDown -= ReplaceBonusUsed;
                }
            }

            HideOk();
        }
        else
        {
            m_replaceBonusTutorialFirst.SetActive(false);
            m_replaceBonusTutorialSecond.SetActive(true);
        }
    }
}
