// Stands in for Unity's AudioSource and AudioClip: a clip "plays" for its length of game time (or until stopped, when looped) and makes no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_playing;
        float m_endTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        public bool isPlaying { get { return m_playing && (loop || Time.time < m_endTime); } }

        public void Play()
        {
            m_playing = clip != null;
            m_endTime = Time.time + (clip != null ? clip.length : 0f);
        }

        public void Stop() { m_playing = false; }

        // A one-shot plays over the source's own clip and leaves its playing state alone.
        public void PlayOneShot(AudioClip clip) { }
    }
}
