/*
 * Plays the boom booster's sound and shows one explosion effect, the first if it is assigned and
 * not yet active in the hierarchy and the second otherwise. The shown effect is moved under the
 * board and destroyed after three seconds, while the bomb object is hidden for 0.3 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Puzzle.Cells;

public class BoomBoosterRenderer : BoosterBehaviour<BoomBooster>
{
    [SerializeField] private GameObject m_effectExplosionFirst;
    [SerializeField] private GameObject m_effectExplosionSecond;
    [SerializeField] private GameObject m_boomb;

    protected override IEnumerator ActivateInternal(Index2D index, Board board, List<Index2D> toDestroy)
    {
        MusicManager.Inst.PlayOneShot( ChuzzleSoundType.BoomBooster );

        if (m_effectExplosionFirst != null && !m_effectExplosionFirst.activeInHierarchy)
        {
            m_effectExplosionFirst.SetActive(true);
            // Once this effect is destroyed, Unity's overloaded null check reports it as null, so
            // later activations take the second effect.
            TurnOffObject(m_effectExplosionFirst.transform, 3);
        }
        else
        {
            m_effectExplosionSecond.SetActive(true);
            TurnOffObject(m_effectExplosionSecond.transform, 3);
        }
        m_boomb.SetActive(false);

        yield return new WaitForSeconds(0.3f);
        m_boomb.SetActive(true);
    }

    private void TurnOffObject(Transform transf, float delay)
    {
        // Reparents the effect to the board's transform before scheduling its destruction, so it
        // no longer follows this renderer's hierarchy.
        transf.SetParent(SingleBehaviour<GameManager>.Inst.Board.transform);
        Destroy(transf.gameObject, delay);
    }
}
