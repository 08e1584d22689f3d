/*
 * A selectable UI slot that shows a content sprite and count under a cover, reveals it with a
 * short particle burst, and can drop toward a goal. Init fills the sprite and count, Hide and Show
 * swap the cover and image, and Click plays a sound and raises OnClick. Fall runs a coroutine that
 * sinks the slot while the hide clip plays, moves it below the goal, plays the show clip, then
 * raises OnFall and the optional callback. Hide stops every coroutine this item runs.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using GameData;

using Core;
using Core.Utility;

using UserData.Settings;

public class RandomBoxDeviceWindowItem : MonoBehaviour
{
    [SerializeField] private Image m_image;
    [SerializeField] private Image m_ball;
    [SerializeField] private Button m_button;

    [SerializeField] private GameObject m_cover;

    [SerializeField] private Text m_count;

    [SerializeField] private ParticleSystem m_expl;

    [SerializeField] private Animation m_animation;

    [SerializeField] private AnimationClip m_appearAnimClip;
    [SerializeField] private AnimationClip m_showAnimClip;
    [SerializeField] private AnimationClip m_hideAnimClip;

    public event Action<RandomBoxDeviceWindowItem> OnClick;
    public event Action<RandomBoxDeviceWindowItem> OnFall;

    public void Init(RandomBoxDeviceContentConfigValue info, Sprite sprite)
    {
        m_image.sprite = sprite;
        m_count.text = info.ContentCount.ToString();

        // For invulnerability content the localized "hour" text is appended to the count, so a
        // count of 3 reads "3" followed by that text.
        if (info.ContentType == BubbleGumContentType.Invulnerability.ToString())
            m_count.text += LocalizationManager.Instance.GetString("hour");
    }

    public void Hide()
    {
        // Cancels any running fall, explosion or appear-sound coroutine so none of them changes
        // the item after it is hidden.
        StopAllCoroutines();

        m_cover.SetActive(true);
        m_image.gameObject.SetActive(false);

        m_expl.gameObject.SetActive(false);
    }

    public void Show()
    {
        m_cover.SetActive(false);
        m_image.gameObject.SetActive(true);

        // Unity cannot start a coroutine on an inactive object, so the burst only plays when the
        // item is active in the hierarchy.
        if (gameObject.activeInHierarchy)
            StartCoroutine(ShowExplousion());
    }

    private IEnumerator ShowExplousion()
    {
        m_expl.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.9f);
        m_expl.gameObject.SetActive(false);
    }

    public void Enable(bool val)
    {
        gameObject.SetActive(val);
    }

    public void Clickable(bool val)
    {
        m_button.enabled = val;
    }

    public void Fall(Transform goal, Action<RandomBoxDeviceWindowItem> callback = null)
    {
        StartCoroutine(FallCoroutine(goal, callback));
    }

    private IEnumerator FallCoroutine(Transform goal, Action<RandomBoxDeviceWindowItem> callback)
    {
        // Moving to the last sibling draws this item above the other slots while it falls.
        transform.SetAsLastSibling();
        yield return new WaitForSeconds(.5f);

        m_animation.clip = m_hideAnimClip;
        m_animation.Play();

        var time = 0f;
        // Sinks at 270 units per second for the hide clip's length, so a 1 second clip moves it
        // about 270 units down.
        while (time < m_animation.clip.length)
        {
            time += Time.deltaTime;
            yield return null;

            var v = transform.position;
            v.y -= 270.0f * Time.deltaTime;

            transform.position = v;
        }

        yield return new WaitForSeconds(.7f);

        goal.gameObject.SetActive(true);
        // Places the item 30 units below the goal, not on it.
        transform.position = goal.position + Vector3.down * 30;

        m_animation.clip = m_showAnimClip;
        m_animation.Play();

        // OnFall subscribers run before the per-call callback.
        OnFall.SafeInvoke(this);
        callback.SafeInvoke(this);
    }

    private IEnumerator PlaySoundForAppear()
    {
        // Delays the slot sound 0.2 seconds after the appear clip starts.
        yield return new WaitForSeconds(.2f);
        MusicManager.Inst.PlayOneShot(CafeSoundType.RandomboxSlot);
    }

    public void PlayAppearAnimation()
    {
        m_animation.clip = m_appearAnimClip;
        m_animation.Play();
        StartCoroutine(PlaySoundForAppear());
    }

    public void Click()
    {
        MusicManager.Inst.PlayOneShot(CafeSoundType.GetCoins);
        OnClick.SafeInvoke(this);
    }

    public Color BallColor()
    {
        return m_ball.color;
    }
}
