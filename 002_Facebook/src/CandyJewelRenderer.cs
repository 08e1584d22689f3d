using System.Collections;
using UnityEngine;

/// <summary>
/// Candy piece that runs its idle clip on a loop forever and has no landed or destroy animation.
/// </summary>
public class CandyJewelRenderer : SpecJewelRenderer {

    [SerializeField] private AnimationClip m_idleAnim;

    protected override void Start() {
        base.Start();
        // The appear clip plays only once the board has a score, so a piece spawned mid-game pops
        // in while one placed at board setup does not.
        if (SingleBehaviour<GameManager>.Inst.Board.CurrentScore > 0) {
            Animation.clip = AppearAnim;
            Animation.Play();
        }
        StartCoroutine(PlayIdleAnimation());
    }

    // there are not landed anim for candy
    public override void PlayLanded() {
    }

    IEnumerator PlayIdleAnimation() {
        yield return new WaitForSeconds(0.4f);

        // this is hack, should not be used many times
        if (Booster == null) {
            SingleBehaviour<GameManager>.Inst.Board.Data.Handler.Pause = false;
        }

        Animation.clip = m_idleAnim;
        Animation.Play();

        // The loop never ends on its own and restarts the idle clip whenever another clip has
        // finished.
        while (true) {
            if (!Animation.isPlaying) {
                Animation.clip = m_idleAnim;
                Animation.Play();
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public override IEnumerator PlayDestroyAnim(float t = 0.5f) {
        // there must not be destroy animation
        yield return null;
    } 
}
