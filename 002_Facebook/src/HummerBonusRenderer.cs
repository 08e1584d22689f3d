using System.Collections;
using UnityEngine;

/// <summary>
/// The hammer of the Hummer bonus. Board places it over the target cell and waits on the smash.
/// </summary>
public class HummerBonusRenderer : MonoBehaviour
{
    [SerializeField] private Animation m_animation;
    [SerializeField] private AnimationClip m_smashClip;

    public Transform Transform
    {
        get { return transform; }
    }

    /// <summary>
    /// Plays the smash clip and ends with it.
    /// </summary>
    public IEnumerator SmashAnimation()
    {
        m_animation.clip = m_smashClip;
        m_animation.Play();
        yield return new WaitForSeconds(m_smashClip.length);
    }
}
