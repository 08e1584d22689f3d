using System.Collections;
using System.Collections.Generic;
using Core;
using Puzzle.Steps;
using UnityEngine;

/// <summary>
/// The swirl booster: rays from its cell to every jewel it takes. Handler also clones it as a
/// temporary sweeper for candies (EndGame set); such a clone plays the taken jewels' destroy
/// animations itself, while a booster on the board leaves them to Handler's destroy pass.
/// </summary>
public class DestroyerBoosterRenderer : BoosterRenderer
{
    [SerializeField] private float m_rayTime = 0.05f;

    private GameStep m_step;

    public bool EndGame { get; set; }

    /// <summary>
    /// The step being played: cells it activates fire as boosters of their own, so the rays pass
    /// them by.
    /// </summary>
    public void SetStep(GameStep step)
    {
        m_step = step;
    }

    protected override IEnumerator ActivateInternal(Index2D index, Board board, List<Index2D> toDestroy)
    {
        MusicManager.Inst.PlayOneShot(ChuzzleSoundType.SwirlBoosterRays);

        foreach (Index2D target in toDestroy)
        {
            if (m_step != null && m_step.Activated.Contains(target))
            {
                continue;
            }

            JewelRenderer jewel = board.Data.Jewels[target];
            if (EndGame && jewel != null)
            {
                jewel.Index = target;
                StartCoroutine(jewel.PlayDestroyAnim());
            }
            yield return new WaitForSeconds(m_rayTime);
        }

        MusicManager.Inst.PlayOneShot(ChuzzleSoundType.SwirlBoosterEnds);
    }
}
