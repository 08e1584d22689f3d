/*
 * Lets this special jewel skip its destroy animation. While NeedPlayDestroyAnimation is false,
 * both destroy coroutines end at once without running the base animation. ResetJewel turns the
 * flag back on for reuse.
 */
using System.Collections;
using UnityEngine;

public class ChocolateRenderer : SpecJewelRenderer {
    private bool m_needPlayDestroyAnimation = true;

    public bool NeedPlayDestroyAnimation {
        get { return m_needPlayDestroyAnimation; }
        set { m_needPlayDestroyAnimation = value; }
    }

    public override void ResetJewel() {
        m_needPlayDestroyAnimation = true;
        base.ResetJewel();
    }

    public override IEnumerator PlayDestroyAnim(float t = 0.5f) {
        if (NeedPlayDestroyAnimation) {
            yield return base.PlayDestroyAnim(t);
        }
    }
    public override IEnumerator PlayDestroyAnimWithDelay(float d) {
        if (NeedPlayDestroyAnimation) {
            yield return base.PlayDestroyAnimWithDelay(d);
        }
    }
}
