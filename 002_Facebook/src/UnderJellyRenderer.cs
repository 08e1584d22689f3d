/*
 * Renders a creature held under jelly and plays its release. SetSize turns on the body and scales
 * it, also rotating and mirroring it when size.I exceeds size.J. PlayDestroyAnim hides the jewel
 * sprite and plays the rabbit landing clip while untilting the body. It then flies the sprite to
 * the matching goal icon in the game HUD, shrinks it there and starts that goal's update
 * animation. HasArivial becomes true once this sequence ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using UnityEngine;

public class UnderJellyRenderer : SpecJewelRenderer
{
    [SerializeField] private SpriteRenderer m_spriteRenderer;
    [SerializeField] private Transform m_scalableTransform;
    [SerializeField] private GameObject m_body;
    [SerializeField] private Animation m_rabbit;
    [SerializeField] private AnimationClip m_rabbitAnimLand;
    [SerializeField] private AnimationClip m_rabbitAnimBye;
    [SerializeField] private AnimationClip m_rabbitAnimJump;
    [SerializeField] private float m_speedUnderJewel = 3000;

    private bool m_hasArivial;

    [SerializeField] private List<SpriteRenderer> m_rabbitSprites = new List<SpriteRenderer>();

    /// <summary>
    /// Far-off placeholder position, replaced when PlayDestroyAnim finds the target goal icon.
    /// </summary>
    private Vector3 m_target = new Vector3(int.MaxValue, int.MaxValue);

    public bool HasArivial {get { return m_hasArivial; } set { m_hasArivial = value; }}

    public void SetSize(Index2D size)
    {
        m_body.SetActive(true);
        if (size.I > size.J)
        {
            m_scalableTransform.localScale = new Vector3(size.J, size.J, 1);
            var rot = m_scalableTransform.localRotation;
            rot.eulerAngles = new Vector3(0, 0, 90);
            m_scalableTransform.localRotation = rot;
            var scale = m_scalableTransform.localScale;
            scale.x *= -1;
            m_scalableTransform.localScale = scale;
        }
        else
        {
            m_scalableTransform.localScale = new Vector3(size.I, size.I, 1);
        }
    }

    public override IEnumerator PlayDestroyAnim(float t = 0.5f)
    {
        float timer = 0f;
        Vector3 startRot = SpriteTransform.rotation.eulerAngles;
        Vector3 startScale = SpriteTransform.localScale;
        Sprite.enabled = false;

        // Lifts the rabbit sprites above the board with an order taken from the jewel index; for
        // example, index (2,3) gives 3*4*10 = 120. They return to 0 after arrival.
        m_rabbitSprites.ForEach(rs => rs.sortingOrder = (Index.I + 1)*(Index.J + 1)*10);

        m_rabbit.clip = m_rabbitAnimLand;
        m_rabbit.Play();
        // Over 0.4s, lerps the body's euler angles from the sprite's start rotation to zero while
        // the landing clip plays.
        while (timer < 0.4f) {
            yield return null;
            timer += Time.deltaTime;
            float perc = timer/0.4f;
            Quaternion q = default(Quaternion);
            q.eulerAngles = Vector3.Lerp(startRot, Vector3.zero, perc);
            m_scalableTransform.rotation = q;
        }

        yield return new WaitForSeconds(0.266f);

        var board = GameManager.Inst.Board;
        // Maps each goal's spawner jewel to its cell id. Add throws if two goals resolve to the
        // same jewel, and a goal id with no spawner entry gives a null key, which also throws.
        Dictionary<JewelRenderer, int> cellIdByJewel = new Dictionary<JewelRenderer, int>();
        foreach (var goal in Interface.Inst.GameHud.Goals) {
            var id = goal.CellId;
            cellIdByJewel.Add(board.Data.Spawner.Jewels.FirstOrDefault(c => c.Key == id).Value, id);
        }
        // The target is the goal whose cell id belongs to the first mapped jewel whose name
        // appears in this object's name; First throws if no name matches.
        var targetGoal = Interface.Inst.GameHud.Goals.Find(c => {
            return c.CellId == (cellIdByJewel[cellIdByJewel.Keys.First(d => name.Contains(d.name))]);
        });
            m_target = targetGoal.Icon.transform.position;
        Vector3 startPos = SpriteTransform.position;
        startPos.z = Transform.position.z;
        float distToTarget = Vector3.Distance(startPos, m_target);
        // Flight time is distance over speed; for example, 1500 units at the default 3000 per
        // second takes 0.5s.
        float timeToMove = distToTarget / m_speedUnderJewel;

        timer = 0;

        MusicManager.Inst.PlayOneShot(ChuzzleSoundType.UnderJellyFree);
        // Moves until within 5 units of the target. Lerp clamps perc above 1, so the sprite
        // settles on the target and the tilt stops at -15 degrees; if the start is already that
        // close, the loop is skipped.
        while (distToTarget > 5f)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = timer / timeToMove;
            Quaternion q = default(Quaternion);
            q.eulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0, 0, -15), perc);
            m_scalableTransform.rotation = q;
            SpriteTransform.position = Vector3.Lerp(startPos, m_target, perc);
            distToTarget = Vector3.Distance(SpriteTransform.position, m_target);
        }
        startScale = SpriteTransform.localScale;
        startPos = SpriteTransform.position;
        timer = 0;
        timeToMove = 0.3f;
        // Over 0.3s, the scale drops from full size to 0.1 of it as the sine rises to 1; halfway
        // it is about 1 - 0.9*0.707 = 0.36 of the start.
        while (timer < timeToMove)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = timer / timeToMove;
            SpriteTransform.localScale = startScale * 1f - startScale * 0.9f * Mathf.Sin(perc * Mathf.PI / 2f);
            SpriteTransform.position = Vector3.Lerp(startPos, m_target, perc);
        }
        targetGoal.PlayUpdateGoalAnimation();
        m_rabbitSprites.ForEach(rs => rs.sortingOrder = 0);
        // Set only after the goal animation has started and the rabbit sprites have dropped back
        // to order 0.
        m_hasArivial = true;
        yield return null;
    }
}
