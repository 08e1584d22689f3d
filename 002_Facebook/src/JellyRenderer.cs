/*
 * Plays a jelly layer-removal clip and returns its configured length through waitFor. Once that
 * time has passed and the clip has stopped, TurnOnSprite stops the animation and resets the scale
 * to one.
 */
using System.Collections;
using UnityEngine;

public class JellyRenderer : SpecJewelLayeredRenderer {
    [SerializeField] private AnimationClip m_removeLayerAnim;
    [SerializeField] private float m_removeLayerAnimLenght = 1f;

    public void PlayRemoveLayerAnimation(out float waitFor) {
        Animation.clip = m_removeLayerAnim;
        Animation.Play();
        waitFor = m_removeLayerAnimLenght;
        StartCoroutine(TurnOnSprite());
    }

    private IEnumerator TurnOnSprite() {
        yield return new WaitForSeconds(m_removeLayerAnimLenght);
        while (Animation.isPlaying) {
            yield return null;
        }
        Animation.Stop();
        Transform.localScale = Vector3.one;
    }
}
