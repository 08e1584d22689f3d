/*
 * Draws an ice block over a cell and animates its removal. SetLayer acts only when the layer goes
 * down: it picks front and back sprites for the remaining layer and plays a short crack effect
 * through RemoveLayerAnim. PlayDestroyAnimation hands playback from the legacy Animation component
 * to the Animator for the full break and reports how long to wait. It then either destroys the
 * object or scales it to zero shortly before that clip ends. ResetJewel clears the flags so a
 * pooled instance starts fresh.
 */
using System.Collections;
using System.Linq;
using Core;

using UnityEngine;

public class IceRenderer : SpecJewelLayeredRenderer {
    private bool m_playingDestroyAnim;
    [SerializeField] private float m_destroyAnimLenght = 1f;
    [SerializeField] private SpriteRenderer m_backSpriteRenderer;
    [SerializeField] private Sprite[] m_backSprites;
    [SerializeField] private SpriteRenderer m_frontSpriteRenderer;
    [SerializeField] private Sprite[] m_frontSprites;
    [SerializeField] private GameObject m_bodyFX;
    [SerializeField] private GameObject m_body;
    [SerializeField] private Animator m_animator;
    private bool m_canPlayAnim;
    private bool m_canPlayDestroyAnim = true;

    public bool CanPlayDestroyAnim {
        get { return m_canPlayDestroyAnim; }
        set { m_canPlayDestroyAnim = value; }
    }

    public override void SetLayer(int layer) {
        // Layers only go down; an equal or higher value is ignored, so repeating the same layer
        // plays no animation.
        if (CurrentLayer > layer) {
            CurrentLayer = layer;
            if (m_frontSprites.Length > 0) {
                // The sprite index is layer - 1, clamped to the array. With three sprites, layer 5
                // shows index 2, layer 2 shows index 1, and layer 0 shows index 0, the same as
                // layer 1.
                if (layer >= m_frontSprites.Length) {
                    m_frontSpriteRenderer.sprite = m_frontSprites[m_frontSprites.Length - 1];
                } else if (layer > 0) {
                    m_frontSpriteRenderer.sprite = m_frontSprites[layer - 1];
                } else {
                    m_frontSpriteRenderer.sprite = m_frontSprites[0];
                }
            }

            // The back sprite array is checked for null as well as length; its indexing follows
            // the same clamp as the front.
            if (m_backSprites != null && m_backSprites.Length > 0) {
                if (layer >= m_backSprites.Length) {
                    m_backSpriteRenderer.sprite = m_backSprites[m_backSprites.Length - 1];
                } else if (layer > 0) {
                    m_backSpriteRenderer.sprite = m_backSprites[layer - 1];
                } else {
                    m_backSpriteRenderer.sprite = m_backSprites[0];
                }
            }

            // StartCoroutine runs RemoveLayerAnim up to its first yield at once, so the coroutine
            // sees m_canPlayAnim as it was before the next line. The first drop after ResetJewel
            // therefore plays no effect.
            StartCoroutine(RemoveLayerAnim());
            m_canPlayAnim = true;
        }
    }

    /// <summary>
    /// waitFor is the ice_destroy state length, or 0 when CanPlayDestroyAnim is false. In both
    /// cases the object is later destroyed, or shrunk to zero, 0.1 s before the current Animator
    /// state's length.
    /// </summary>
    public void PlayDestroyAnimation(Index2D index, out float waitFor, bool canDestroy = true) {
        if (CanPlayDestroyAnim) {
            m_playingDestroyAnim = true;
            m_bodyFX.SetActive(true);
            m_body.SetActive(false);
            gameObject.GetComponent<Animation>().enabled = false;
            m_animator.enabled = true;
            m_animator.Play("ice_destroy", 0, 0f);
            // Update(0) applies the Play at once, so the state info below reports ice_destroy's
            // length on this frame rather than the previous state's.
            m_animator.Update(0f);
            waitFor = m_animator.GetCurrentAnimatorStateInfo(0).length;
            // Outside critic levels, if the HUD shows a FreezedCells goal, that goal's counter
            // animation starts from this cell's position.
            if (SingleBehaviour<GameManager>.Inst.Board.Data.Level.Config.IsCritic == false) {
                if (SingleBehaviour<Interface>.Inst.GameHud.Goals.Any(g => g.ConditionType == Puzzle.Conditions.ConditionType.FreezedCells)) {
                    var iceGoal = SingleBehaviour<Interface>.Inst.GameHud.Goals.Find(g => g.ConditionType == Puzzle.Conditions.ConditionType.FreezedCells);
                    iceGoal.StartUpdateAnim(index, Transform.position);
                }
            }
        } else {
            waitFor = 0f;
        }
        if (canDestroy == true) {
            GameObject.Destroy(gameObject, m_animator.GetCurrentAnimatorStateInfo(0).length - 0.1f);
        } else {
            StartCoroutine(WaitAndChangeSize(m_animator.GetCurrentAnimatorStateInfo(0).length - 0.1f, Vector3.zero));
        }
    }
    /// <summary>
    /// Keeps the object alive but makes it vanish by setting its scale after the delay.
    /// </summary>
    IEnumerator WaitAndChangeSize(float time, Vector3 size) {
        yield return new WaitForSeconds(time);
        Transform.localScale = size;
    }

    public override void ResetJewel() {
        m_playingDestroyAnim = false;
        m_canPlayDestroyAnim = true;
        m_canPlayAnim = false;
        base.ResetJewel();
    }

    /// <summary>
    /// Plays the break effect on the Animator for m_destroyAnimLenght minus 0.1 s, then restores
    /// the legacy Animation and the body. It does nothing while the full destroy is running.
    /// </summary>
    private IEnumerator RemoveLayerAnim() {
        if (!m_playingDestroyAnim && m_canPlayAnim) {
            gameObject.GetComponent<Animation>().enabled = false;
            m_animator.enabled = true;

            m_bodyFX.SetActive(true);
            m_animator.Play("ice_destroy", 0, 0f);

            yield return new WaitForSeconds(m_destroyAnimLenght - 0.1f);

            m_bodyFX.SetActive(false);
            gameObject.GetComponent<Animation>().enabled = true;
            m_animator.enabled = false;
            m_body.SetActive(true);
        }
    }
}
