/*
 * Stores the music and sound switches, both on by default, and raises OnChanged with a key and the
 * new state when either one actually changes.
 */
using System;
using Core.Utility;
using FullSerializer;

namespace GameData.Progress
{

    public class GameSettings
    {
        /// <summary>
        /// The private fields carry fsProperty so the serializer stores them, while the public
        /// properties add the change notification.
        /// </summary>
        [fsProperty]
        private bool m_isInMusic;

        [fsProperty]
        private bool m_isInSfx;

        public bool IsOnMusic
        {
            get { return m_isInMusic; }
            set
            {
                // Assigning the current value returns early with no event; otherwise the field is
                // updated before listeners run.
                if (value == m_isInMusic) return;
                m_isInMusic = value;
                ActionUtility.SafeInvoke(OnChanged, "MUSIC", m_isInMusic);
            }
        }

        public bool IsOnSfx
        {
            get { return m_isInSfx; }
            set
            {
                if (value == m_isInSfx) return;
                m_isInSfx = value;
                ActionUtility.SafeInvoke(OnChanged, "SOUND", m_isInSfx);
            }
        }

        public event Action<string, bool> OnChanged;

        public GameSettings()
        {
            m_isInMusic = true;
            m_isInSfx = true;
        }
    }
}
