// Stands in for Unity's legacy Animation and AnimationClip: a clip "plays" for its length of game time and moves nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        string m_playing;
        float m_endTime;

        public AnimationClip clip { get; set; }

        public bool isPlaying { get { return m_playing != null && Time.time < m_endTime; } }

        public bool Play() { return clip != null && Play(clip.name); }

        // Only the default clip is known by name; any other name plays for no time.
        public bool Play(string animation)
        {
            m_playing = animation;
            m_endTime = Time.time + (clip != null && clip.name == animation ? clip.length : 0f);
            return true;
        }

        public bool IsPlaying(string name) { return isPlaying && m_playing == name; }

        public void Stop() { m_playing = null; }
    }
}
