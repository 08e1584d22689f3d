/*
 * Drives one board jewel's visuals and fall speed. Awake registers the jewel in two static maps,
 * keyed by its Item2D and by its Collider2D, so a board item or a hit collider can be mapped back
 * to its renderer; OnDestroy removes the entries. While the state is Move, Update raises the speed
 * toward a cap, and SetState resets it on each state change. The destroy paths play clips on the
 * legacy Animation and call PlayGoalsAnim, which sends at most one goal particle until ResetJewel
 * or PlayAppear clears the flag. Booster and block objects are parented under this transform.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Core;
using Puzzle;

public class JewelRenderer : Bundle {
    [SerializeField] private AnimationClip m_destroyAnim;
    [SerializeField] private AnimationClip m_boombAnim;
    [SerializeField] private AnimationClip m_appearAnim;
    [SerializeField] private AnimationClip m_boosterAppearAnim;
    [SerializeField] private AnimationClip m_landedAnim;
    [SerializeField] private AnimationClip m_canMathcAnim;
    [SerializeField] private SpriteRenderer m_sprite;
    [SerializeField] private SpriteRenderer m_shadow;
    [SerializeField] private Color m_color = Color.white;

    /// <summary>
    /// Speed starts at 1500, grows by 2000 per second while moving and is capped at 4000. After 1 s
    /// of Move it is 3500; at 1.25 s it reaches the cap.
    /// </summary>
    private float m_startSpeed = 1500;
    private float m_maxSpeed = 4000;
    private float m_accelerate = 2000;

    private Item2D m_item;
    private JewelState m_state;
    private Animation m_animation;
    private GameObject m_block;
    private BoosterRenderer m_booster;
    private float m_speed;
    private Core.Index2D m_index = new Index2D();
    private bool m_sendParticle = true;
    private bool m_canMatch;
    private Coroutine m_canMatchCoroutine;
    private bool m_alreadySendDot;
    private bool m_needBeSlim;
    private Transform m_spriteTransform;

    /// <summary>
    /// These maps are shared by all instances. Dictionary.Add throws if an item or collider is
    /// already registered, so each may belong to only one live renderer.
    /// </summary>
    private static Dictionary<Item2D, JewelRenderer> s_itemToJewel = new Dictionary<Item2D, JewelRenderer>();
    private static Dictionary<Collider2D, JewelRenderer> s_colliderToJewel = new Dictionary<Collider2D, JewelRenderer>();

    public Item2D Item {
        get { return m_item; }
    }
    public JewelState State {
        get { return m_state; }
        set { SetState(value); }
    }
    /// <summary>
    /// Looks up the Animation component on first use and caches it.
    /// </summary>
    public Animation Animation {
        get {
            if (m_animation == null) {
                m_animation = GetComponent<Animation>();
            }
            return m_animation;
        }
    }
    public BoosterRenderer Booster {
        get { return m_booster; }
    }
    public Color Color {
        get { return m_color; }
    }
    public float Speed {
        get { return m_speed; }
        set { m_speed = value; }
    }
    public float Accelerate {
        get { return m_accelerate; }
        set { m_accelerate = value; }
    }
    public Sprite Icon {
        get { return Sprite.sprite; }
    }
    public AnimationClip AppearAnim {
        get { return m_appearAnim; }
    }
    public AnimationClip DestroyAnim {
        get { return m_destroyAnim; }
    }
    public GameObject Block {
        get { return m_block; }
    }
    public Index2D Index {
        get { return m_index; }
        set { m_index = value; }
    }

    public SpriteRenderer Sprite {
        get { return m_sprite; }
    }

    public SpriteRenderer Shadow {
        get { return m_shadow; }
        set { m_shadow = value; }
    }

    public bool SendParticle {
        get { return m_sendParticle; }
        set { m_sendParticle = value; }
    }

    public Transform SpriteTransform {
        get { return m_spriteTransform; }
        set { m_spriteTransform = value; }
    }

    public AnimationClip BoosterAppearAnim {
        get { return m_boosterAppearAnim; }
    }

    public static JewelRenderer Get(Item2D item) {
        JewelRenderer result;
        if (s_itemToJewel.TryGetValue(item, out result)) {
            return result;
        }
        return null;
    }
    public static JewelRenderer Get(Collider2D collider) {
        JewelRenderer result;
        if (s_colliderToJewel.TryGetValue(collider, out result)) {
            return result;
        }
        return null;
    }

    /// <summary>
    /// Stops any clip, then squeezes the sprite's x scale from 1 toward 0.8 over 0.15 s. PlayLanded
    /// clears m_needBeSlim, which ends the loop early.
    /// </summary>
    public IEnumerator FallSliming() {
        if (Animation.isPlaying) {
            Animation.Stop();
        }

        transform.localScale = Vector3.one;
        m_needBeSlim = true;
        float time = 0f;
        float timetoMove = 0.15f;
        while (time < timetoMove && m_needBeSlim) {
            time += Time.deltaTime;
            m_spriteTransform.localScale = Vector3.Slerp(Vector3.one, new Vector3(0.8f, 1, 1), time / timetoMove);
            yield return null;
        }
    }

    /// <summary>
    /// m_sprite must be assigned, since its transform is read here. A jewel without an Item2D is
    /// not registered, so both Get overloads return null for it.
    /// </summary>
    protected virtual void Awake() {
        m_spriteTransform = m_sprite.transform;
        m_item = GetComponent<Item2D>();
        if (m_item != null) {
            s_itemToJewel.Add(m_item, this);
            s_colliderToJewel.Add(GetComponent<Collider2D>(), this);
        }
        m_speed = m_startSpeed;
    }

    protected virtual void Start() {
    }

    private void Update() {
        switch (State) {
            case JewelState.Move: {
                    m_speed += m_accelerate * Time.deltaTime;
                    m_speed = Mathf.Min(m_speed, m_maxSpeed);
                }
                break;
        }
    }

    /// <summary>
    /// Removing a key that is not in a map just returns false.
    /// </summary>
    private void OnDestroy() {
        if (m_item != null) {
            s_itemToJewel.Remove(m_item);
        }
        Collider2D c = GetComponent<Collider2D>();
        if (c != null) {
            s_colliderToJewel.Remove(GetComponent<Collider2D>());
        }
    }

    /// <summary>
    /// A BoomBoosterRenderer starts an endless idle loop on this jewel. SetParent keeps world scale
    /// by changing localScale, so the saved local scale is put back afterwards.
    /// </summary>
    public void SetBooster(BoosterRenderer booster) {
        if (booster is BoomBoosterRenderer) {
            StartCoroutine(BoombAnimIdel());
        }
        Vector3 size = booster.Transform.localScale;
        booster.Transform.SetParent(Transform);
        booster.Transform.localScale = size;
        m_booster = booster;
    }
    /// <summary>
    /// Starts the clip after half the delay (d = 1 starts it at 0.5 s) and does not wait for the
    /// clip to finish.
    /// </summary>
    public virtual IEnumerator PlayDestroyAnimWithDelay(float d) {
        yield return new WaitForSeconds(d / 2);
        Animation.clip = DestroyAnim;
        Animation.Play();
        PlayGoalsAnim();
    }
    /// <summary>
    /// Waits t seconds whatever the clip's length.
    /// </summary>
    public virtual IEnumerator PlayDestroyAnim(float t = 0.5f) {
        Animation.clip = DestroyAnim;
        Animation.Play();
        PlayGoalsAnim();
        yield return new WaitForSeconds(t);
    }
    /// <summary>
    /// Runs only when behaviour is non-null, and Booster is dereferenced then. It waits for the
    /// booster's activation and any ice block's break before sending the goal particle.
    /// </summary>
    public IEnumerator PlayDestroyAnim(IBoosterCell behaviour, Index2D index, Board board, List<Index2D> toDestroy) {
        if (behaviour != null) {
            yield return StartCoroutine(Booster.Activate(index, board, toDestroy));
            if (Block != null) {
                float waitFor;
                Block.GetComponent<IceRenderer>().PlayDestroyAnimation(index, out waitFor);
                yield return new WaitForSeconds(waitFor);
            }

            PlayGoalsAnim();
        }
    }

    /// <summary>
    /// Marks the particle as sent, which suppresses PlayGoalsAnim until a reset.
    /// </summary>
    public void DontSendParticle() {
        m_alreadySendDot = true;
    }

    /// <summary>
    /// In normal levels, each HUD goal is paired with the spawner jewel whose key equals its
    /// CellId. If this object's name contains a paired jewel's name, that goal's counter animation
    /// starts. In critic levels, the spawner key whose jewel name appears in this name goes to the
    /// VIP HUD instead.
    /// </summary>
    protected void PlayGoalsAnim() {
        var board = SingleBehaviour<GameManager>.Inst.Board;

        if (SingleBehaviour<GameManager>.Inst.Board.Data.Level.Config.IsCritic == false && SendParticle && !m_alreadySendDot) {
            var dictionary = new Dictionary<JewelRenderer, int>();
            foreach (var goal in SingleBehaviour<Interface>.Inst.GameHud.Goals) {
                var id = goal.CellId;
                dictionary.Add(board.Data.Spawner.Jewels.FirstOrDefault(c => c.Key == id).Value, id);
            }
            if (dictionary.Keys.Any(c => name.Contains(c.name))) {
                var goalItem =
                    SingleBehaviour<Interface>.Inst.GameHud.Goals.Find(
                        c => c.CellId == dictionary[dictionary.Keys.First(d => name.Contains(d.name))]);
                goalItem.StartUpdateAnim(Index, Transform.position);
            }

            // The flag is set even when no goal matched, so the particle counts as sent.
            m_alreadySendDot = true;
        } else if (SendParticle && !m_alreadySendDot) {
            SingleBehaviour<Interface>.Inst.VipGameHud.StartGoalAnimation(Sprite.sprite, Index, Transform.position,
                board.Data.Spawner.Jewels.FirstOrDefault(c => name.Contains(c.Value.name)).Key);
            m_alreadySendDot = true;
        }
    }

    public void PlaySelectAnim() {
        SingleBehaviour<GameManager>.Inst.Board.Cursor.SetActive(true);
        SingleBehaviour<GameManager>.Inst.Board.Cursor.transform.position = Transform.position;
    }

    /// <summary>
    /// Stops any earlier replay so only one runs. The clip repeats every 2.5 s until
    /// StopCanMatchAnim clears m_canMatch, which the loop notices on its next wake, up to 2.5 s
    /// later.
    /// </summary>
    public void PlayCanMatchAnim() {
        Animation.clip = m_canMathcAnim;
        Animation.Play();
        m_canMatch = true;
        if (m_canMatchCoroutine != null) {
            StopCoroutine(m_canMatchCoroutine);
        }
        m_canMatchCoroutine = StartCoroutine(PlayCanMatchAnimReplay());
    }
    private IEnumerator PlayCanMatchAnimReplay() {
        while (m_canMatch) {
            Animation.clip = m_canMathcAnim;
            Animation.Play();
            yield return new WaitForSeconds(2.5f);
        }
        m_canMatchCoroutine = null;
    }

    public void PlayCanMatchAnim(int times) {
        StartCoroutine(PlayCanMatchAnimReplay(times));
    }

    /// <summary>
    /// Plays the clip back to back `times` times, waiting each time until it stops; zero or a
    /// negative count plays nothing.
    /// </summary>
    private IEnumerator PlayCanMatchAnimReplay(int times) {
        int i = 0;
        while (i < times) {
            Animation.clip = m_canMathcAnim;
            Animation.Play();
            while (Animation.IsPlaying(m_canMathcAnim.name)) {
                yield return null;
            }
            i++;
        }
    }

    public void StopCanMatchAnim() {
        m_canMatch = false;
    }

    /// <summary>
    /// Falls back to the normal appear clip when no booster clip is set, and waits for the chosen
    /// clip's full length.
    /// </summary>
    public virtual IEnumerator PlayAppearBooster() {
        Animation.Stop();
        Animation.clip = BoosterAppearAnim != null ? BoosterAppearAnim : AppearAnim;
        Animation.Play();
        yield return new WaitForSeconds(Animation.clip.length);
    }

    /// <summary>
    /// After one frame, fast ends at once. Otherwise the jewel moves 2000 units down, plays the
    /// appear clip for 0.25 s, and destroys its booster and block. It is then deactivated, its
    /// particle flags are cleared, and it is released to the pool when isPoolObject is true.
    /// </summary>
    public virtual IEnumerator PlayAppear(bool fast = true, bool isPoolObject = true) {
        yield return null;
        if (fast) {
            yield break;
        }

        transform.position = transform.position - new Vector3(0, 2000);
        yield return null;

        Animation.Stop();
        Animation.clip = AppearAnim;
        Animation.Play();
        yield return new WaitForSeconds(0.25f);

        if (Booster != null) {
            GameObject.Destroy(Booster.gameObject);
        }
        if (Block != null) {
            GameObject.Destroy(Block.gameObject);
        }
        gameObject.SetActive(false);
        m_alreadySendDot = false;
        SendParticle = true;
        if (isPoolObject) {
            ObjectPoolManager.Inst.Release(this);
        }
    }
    
    public virtual void ResetJewel() {
        SendParticle = true;
        m_alreadySendDot = false;
    }

    /// <summary>
    /// Never ends on its own. It restarts the boomb clip only when nothing is playing, so other
    /// clips finish first.
    /// </summary>
    public IEnumerator BoombAnimIdel() {
        while (true) {
            yield return null;
            if (!Animation.isPlaying) {
                Animation.clip = m_boombAnim;
                Animation.Play();
            }
        }
    }

    /// <summary>
    /// The shadow draws one step below the sprite: order 10 gives the shadow 9.
    /// </summary>
    public void SetRenderOder(int number) {
        if (m_sprite != null) {
            m_sprite.sortingOrder = number;
        }
        if (m_shadow != null) {
            m_shadow.sortingOrder = number - 1;
        }
    }

    public void StopSelectAnim() {
        SingleBehaviour<GameManager>.Inst.Board.Cursor.SetActive(false);
    }

    /// <summary>
    /// Ends FallSliming's squeeze and restores the sprite scale before the landed clip plays.
    /// </summary>
    public virtual void PlayLanded() {
        m_needBeSlim = false;
        m_spriteTransform.localScale = Vector3.one;
        Animation.Play(m_landedAnim.name);
    }

    /// <summary>
    /// Places the block at local z = -1 with no rotation and copies the jewel's local scale onto
    /// it.
    /// </summary>
    public void SetBlock(GameObject block) {
        m_block = block;
        Block.transform.SetParent(Transform);
        Block.transform.rotation = Quaternion.identity;
        Block.transform.localPosition = new Vector3(0, 0, -1);
        Block.transform.localScale = Transform.localScale;
    }

    /// <summary>
    /// The block must carry a SpecJewelLayeredRenderer; the layer rules are those of that
    /// component's SetLayer.
    /// </summary>
    public void SetBlockLayer(int layer) {
        if (Block != null) {
            var blockRenderer = Block.GetComponent<SpecJewelLayeredRenderer>();
            blockRenderer.SetLayer(layer);
        }
    }
    public void DestroyBlock() {
        GameObject.DestroyImmediate(Block);
    }

    /// <summary>
    /// Resets speed only on an actual change, so setting Move again keeps the built-up speed.
    /// </summary>
    private void SetState(JewelState state) {
        if (m_state != state) {
            m_speed = m_startSpeed;
            m_state = state;
        }
    }
}
