/*
 * Plays background music and sound effects for a Unity scene through one static instance. Clip
 * paths for the Resources folder come from inspector lists keyed by sound enums. Update runs a
 * small state machine: it fades the current track out, waits until a theme clip has been assigned,
 * then starts it and fades it up to a volume cap. Effects play either as one-shots on the shared
 * sfx source, with a short per-clip cooldown, or as loops on a pool of child AudioSources that
 * stop after a time or when a predicate turns false. SetCafeMusic and SetChuzzlesMusic only finish
 * once the matching Preload call has loaded its theme.
 */
using Core.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// A configurable sound entry: Name is the enum value's name, and Clip is the path later passed
    /// to Resources.LoadAsync.
    /// </summary>
    public interface ISound
    {
        string Name { get; }

        string Clip
        {
            get; set;
        }
    }

    /// <summary>
    /// The fields are private but serialized, so the inspector can edit them; GetClip matches on
    /// Type and returns Clip.
    /// </summary>
    [System.Serializable]
    public class ChuzzleSound : ISound
    {
        [SerializeField]
        private ChuzzleSoundType m_type;

        [SerializeField]
        private string m_clip = string.Empty;

        public ChuzzleSoundType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string Name
        {
            get { return this.m_type.ToString(); }
        }

        public string Clip
        {
            get
            {
                return this.m_clip;
            }
            set
            {
                this.m_clip = value;
            }
        }
    }

    [System.Serializable]
    public class CafeSound : ISound
    {
        [SerializeField]
        private CafeSoundType m_type;

        [SerializeField]
        private string m_clip = string.Empty;

        public CafeSoundType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string Name
        {
            get { return this.m_type.ToString(); }
        }

        public string Clip
        {
            get
            {
                return this.m_clip;
            }
            set
            {
                this.m_clip = value;
            }
        }
    }

    [System.Serializable]
    public class GeneralSound : ISound
    {
        [SerializeField]
        private GeneralSoundType m_type;

        [SerializeField]
        private string m_clip = string.Empty;

        public GeneralSoundType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string Name
        {
            get { return this.m_type.ToString(); }
        }

        public string Clip
        {
            get
            {
                return this.m_clip;
            }
            set
            {
                this.m_clip = value;
            }
        }
    }

    /// <summary>
    /// None does nothing each frame, Fade lowers the music to zero, Wait stays silent until a theme
    /// is assigned, and Play moves the volume toward m_maxVolume.
    /// </summary>
    private enum State
    {
        None,
        Fade,
        Play,
        Wait
    }

    //inspector, music sound

    [SerializeField]
    private AudioSource m_musicPlayer;

    public AudioSource MusicPlayer { get { return this.m_musicPlayer; } }

    [SerializeField]
    private AudioSource m_sfxPlayer;

    public AudioSource SfxPlayer { get { return this.m_sfxPlayer; } }

    /// <summary>
    /// Volume change per second during fades; at 1, going from full volume to silence takes about
    /// one second.
    /// </summary>
    [SerializeField]
    private float m_speed = 1;

    /// <summary>
    /// Size limit of the looped-effect pool; once it is reached, GetSource stops and reuses the
    /// entry at the end of the list.
    /// </summary>
    [SerializeField]
    private int m_maxSources = 10;

    /// <summary>
    /// Still serialized while hidden from the default inspector; GetClip uses the first entry of a
    /// type, so later duplicates are ignored.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private List<ChuzzleSound> m_chuzzleSounds = new List<ChuzzleSound>();

    public List<ChuzzleSound> ChuzzleSounds { get { return m_chuzzleSounds; } }

    [SerializeField]
    [HideInInspector]
    private List<CafeSound> m_cafeSounds = new List<CafeSound>();

    public List<CafeSound> CafeSounds { get { return m_cafeSounds; } }

    [SerializeField]
    [HideInInspector]
    private List<GeneralSound> m_generalSounds = new List<GeneralSound>();

    public List<GeneralSound> GeneralSounds { get { return m_generalSounds; } }

    //locals

    private List<AudioSource> m_audioSources = new List<AudioSource>();

    /// <summary>
    /// The clip Update should start next; while it is null, a finished fade stays in Wait.
    /// </summary>
    private AudioClip m_mainTheme;

    /// <summary>
    /// Loaded theme clips, which stay null until the matching Load coroutine completes.
    /// </summary>
    private AudioClip m_chuzzles;
    private AudioClip m_cafe;

    /// <summary>
    /// For each clip path, the Time.time before which further one-shots of that path are dropped.
    /// </summary>
    private Dictionary<string, float> m_cooldown = new Dictionary<string, float>();

    private State m_state = State.None;

    /// <summary>
    /// Target volume in Play; Update glides toward it rather than jumping when HalfVolume or
    /// NormalVolume changes it.
    /// </summary>
    private float m_maxVolume = 1f;

    private System.Random m_random;

    public static MusicManager Inst { get; set; }

    /// <summary>
    /// Only the first instance becomes Inst; a later one neither replaces it nor removes itself.
    /// </summary>
    private void Awake()
    {
        if (Inst == null)
        {
            Inst = this;
        }

        // Both players copy this component's enabled flag at wake time, so a disabled manager gets
        // disabled players.
        m_sfxPlayer.enabled = this.enabled;
        m_musicPlayer.enabled = this.enabled;

        m_random = new System.Random();
    }

    public IEnumerator Init()
    {
        // The music starts silent, so the first Play fade rises from zero.
        MusicPlayer.volume = 0;

        yield return null;
    }

    void Update()
    {
        // The volume changes by Time.deltaTime * m_speed each frame, which at 60 fps and speed 1
        // is about 0.017.
        switch (m_state)
        {
            case State.Fade:
                if (m_musicPlayer.volume > 0)
                {
                    m_musicPlayer.volume -= (Time.deltaTime * m_speed);
                    // The clamp lands exactly on 0, so the next frame fails the > 0 test and moves
                    // on to the next branch.
                    m_musicPlayer.volume = Mathf.Max(m_musicPlayer.volume, 0);
                }
                else if (m_mainTheme == null)
                {
                    m_state = State.Wait;
                }
                else
                {
                    // The fade is done and a theme is known; PlayMainTheme restarts at zero and
                    // switches to Play.
                    PlayMainTheme();
                }
                break;

            case State.Wait:
                if (m_mainTheme != null)
                {
                    PlayMainTheme();
                }
                break;

            case State.Play:
                // For example, calling HalfVolume while playing at 1 takes the second branch and
                // lowers the volume to 0.5 over about half a second at speed 1.
                if (m_musicPlayer.volume < m_maxVolume)
                {
                    m_musicPlayer.volume += (Time.deltaTime * m_speed);
                    m_musicPlayer.volume = Mathf.Min(m_musicPlayer.volume, m_maxVolume);
                }
                else if (m_musicPlayer.volume > m_maxVolume)
                {
                    m_musicPlayer.volume -= (Time.deltaTime * m_speed);
                    m_musicPlayer.volume = Mathf.Max(m_musicPlayer.volume, m_maxVolume);
                }
                break;
        }
    }

    public void HalfVolume()
    {
        m_maxVolume = 0.5f;
    }

    public void NormalVolume()
    {
        m_maxVolume = 1f;
    }

    public void PreloadChuzzles()
    {
        StartCoroutine(LoadChuzzlesTheme());
    }

    public void PreloadCafe()
    {
        StartCoroutine(LoadCafeTheme());
    }

    /// <summary>
    /// Starts the fade at once and clears m_mainTheme so Update cannot restart the old track; the
    /// coroutine assigns the cafe clip once it has loaded.
    /// </summary>
    public void SetCafeMusic()
    {
        StartCoroutine(WaitAndPlayCafeTheme());
    }

    public void SetChuzzlesMusic()
    {
        StartCoroutine(WaitAndPlayCuzzlesTheme());
    }

    private IEnumerator WaitAndPlayCafeTheme()
    {
        m_state = State.Fade;
        m_mainTheme = null;
        while (m_cafe == null)
        {
            yield return null;
        }

        m_mainTheme = m_cafe;
    }

    private IEnumerator WaitAndPlayCuzzlesTheme()
    {
        m_state = State.Fade;
        m_mainTheme = null;
        while (m_chuzzles == null)
        {
            yield return null;
        }

        m_mainTheme = m_chuzzles;
    }

    IEnumerator LoadCafeTheme()
    {
        // If the cafe list has no Theme entry, GetClip gives null as the path.
        var res = Resources.LoadAsync<AudioClip>(GetClip(CafeSoundType.Theme));
        yield return res;

        m_cafe = (AudioClip)res.asset;
    }

    IEnumerator LoadChuzzlesTheme()
    {
        var res = Resources.LoadAsync<AudioClip>(GetClip(ChuzzleSoundType.Theme));
        yield return res;

        m_chuzzles = (AudioClip)res.asset;
    }

    /// <summary>
    /// The argument means mute: true silences the shared player and every pooled source. Looped
    /// sources started later copy the shared player's mute flag.
    /// </summary>
    public void SetSfxMute(bool enable)
    {
        m_sfxPlayer.mute = enable;
        foreach (var source in m_audioSources)
        {
            source.mute = enable;
        }
    }

    /// <summary>
    /// Picks one of the given types through the Random extension and the shared generator, and
    /// returns it so the caller knows which variant was requested. Loading and the cooldown check
    /// happen later, so that variant may still be skipped.
    /// </summary>
    public ChuzzleSoundType PlayOneShot(params ChuzzleSoundType[] types)
    {
        var type = types.Random(m_random);

        var clipName = GetClip(type);

        StartCoroutine(PlayOneShotAsync(clipName));

        return type;
    }

    public void PlayLooped(ChuzzleSoundType type, float time)
    {
        var clipName = GetClip(type);

        StartCoroutine(PlayLoopedAsync(clipName, time));
    }

    public void PlayLooped(ChuzzleSoundType type, Func<bool> loop)
    {
        var clipName = GetClip(type);

        StartCoroutine(PlayLoopedAsync(clipName, loop));
    }

    public void PlayOneShot(params CafeSoundType[] types)
    {
        var type = types.Random(m_random);

        var clipName = GetClip(type);

        StartCoroutine(PlayOneShotAsync(clipName));
    }

    public void PlayOneShot(params GeneralSoundType[] types)
    {
        var type = types.Random(m_random);

        var clipName = GetClip(type);

        StartCoroutine(PlayOneShotAsync(clipName));
    }

    private IEnumerator PlayOneShotAsync(string sound)
    {
        var request = Resources.LoadAsync<AudioClip>(sound);
        yield return request;

        if (request!=null) {
            // The asset can be null when nothing loads from the path; the private overload ignores
            // a null clip.
            PlayOneShot(sound, (AudioClip)request.asset);
        }
    }

    private IEnumerator PlayLoopedAsync(string sound, float time)
    {
        var request = Resources.LoadAsync<AudioClip>(sound);
        yield return request;

        if (request != null) {
            StartCoroutine(PlayLooped((AudioClip)request.asset, time));
        }
    }

    private IEnumerator PlayLoopedAsync(string sound, Func<bool> loop)
    {
        var request = Resources.LoadAsync<AudioClip>(sound);
        yield return request;

        if (request!=null) {
            StartCoroutine(PlayLooped((AudioClip)request.asset, loop));
        }
    }

    /// <summary>
    /// Plays only while this component is enabled.
    /// </summary>
    public void ButtonClick()
    {
        if (this.enabled)
        {
            PlayOneShot(GeneralSoundType.ButtonClick);
        }
    }

    /// <summary>
    /// Returns the Clip of the first entry with this type, or null when there is none.
    /// </summary>
    private string GetClip(ChuzzleSoundType type)
    {
        var sound = m_chuzzleSounds.Find(c => c.Type == type);
        return (sound == null) ? null : sound.Clip;
    }

    /// <summary>
    /// Sets a 0.1 s cooldown per path: requests at Time.time 5.00 and 5.05 play once, and a request
    /// at 5.12 plays again.
    /// </summary>
    private void PlayOneShot(string clipName, AudioClip clip)
    {
        if (clip == null || (m_cooldown.ContainsKey(clipName) && Time.time < m_cooldown[clipName]))
        {
            return;
        }

        m_cooldown[clipName] = Time.time + 0.1f;

        SfxPlayer.PlayOneShot(clip);
    }

    /// <summary>
    /// Loops the clip on a pooled source and stops that source after time seconds.
    /// </summary>
    private IEnumerator PlayLooped(AudioClip clip, float time)
    {
        if (clip == null)
        {
            yield break;
        }

        var source = GetSource();

        source.clip = clip;
        source.loop = true;
        // Copies the current mute so the loop respects SetSfxMute.
        source.mute = m_sfxPlayer.mute;
        source.Play();

        yield return new WaitForSeconds(time);

        source.Stop();
    }

    private IEnumerator PlayLooped(AudioClip clip, Func<bool> loop)
    {
        if (clip == null)
        {
            yield break;
        }

        var source = GetSource();

        source.clip = clip;
        source.loop = true;
        source.mute = m_sfxPlayer.mute;
        source.Play();

        // The predicate is checked once per frame, and the source stops on the first frame it
        // returns false.
        while (loop())
        {
            yield return null;
        }

        source.Stop();
    }

    private string GetClip(GeneralSoundType type)
    {
        var sound = m_generalSounds.Find(c => c.Type == type);
        return (sound == null) ? null : sound.Clip;
    }

    private string GetClip(CafeSoundType type)
    {
        var sound = m_cafeSounds.Find(c => c.Type == type);
        return (sound == null) ? null : sound.Clip;
    }

    /// <summary>
    /// The list is ordered with the most recently handed-out source first. This takes the first
    /// idle source; if none is idle and the pool is full, it stops and reuses the last entry;
    /// otherwise it adds a new child source named by index. The chosen source moves to the front,
    /// so with ten playing out of ten, index 9 is the one taken.
    /// </summary>
    private AudioSource GetSource()
    {
        var source = m_audioSources.Find(c => c.isPlaying == false);
        if (source == null)
        {
            if (m_audioSources.Count == m_maxSources)
            {
                source = m_audioSources.Last();
                source.Stop();
            }
            else
            {
                var go = new GameObject("audio_source_" + m_audioSources.Count);
                go.transform.SetParent(this.transform);

                source = go.AddComponent<AudioSource>();
            }
        }

        // A reused source may still be set to loop from before, so this clears it; the looped
        // callers set it again.
        source.loop = false;
        m_audioSources.Remove(source);
        m_audioSources.Insert(0, source);

        return source;
    }

    /// <summary>
    /// Starts at zero volume so the Play state fades the theme in.
    /// </summary>
    private void PlayMainTheme()
    {
        m_musicPlayer.volume = 0;
        m_musicPlayer.Stop();
        m_musicPlayer.clip = m_mainTheme;
        m_musicPlayer.Play();
        m_musicPlayer.loop = true;
        m_state = State.Play;
    }
}
