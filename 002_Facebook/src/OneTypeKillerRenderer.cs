using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;

/// <summary>
/// The mortar of the one-type-killer bonus. While its clip plays, the jewels it will take light up
/// one after another; Board destroys them once the mortar is full.
/// </summary>
public class OneTypeKillerRenderer : MonoBehaviour
{
    [SerializeField] private Animation m_animation;
    [SerializeField] private float m_fillTime = 5f;

    public IEnumerator FillMortar(List<Index2D> indices)
    {
        m_animation.Play();

        float step = m_fillTime / Mathf.Max(1, indices.Count);
        foreach (Index2D index in indices)
        {
            GameManager.Inst.Board.Data.Jewels[index].PlayCanMatchAnim(1);
            yield return new WaitForSeconds(step);
        }
    }
}
