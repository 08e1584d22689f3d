using System;
using Core.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Extensions
{
    /// <summary>
    /// A number that counts up (or down) to the value set, shown with a suffix such as "/5". Each
    /// change is counted out in the count time; a frozen counter stands still until UnFreeze.
    /// </summary>
    public class TextCounter : MonoBehaviour
    {
        /// <summary>
        /// The shown value and the value it counts toward.
        /// </summary>
        public class AnimatedValue
        {
            public float Value { get; set; }

            public int Target { get; set; }

            public int IntValue
            {
                get { return Mathf.RoundToInt(Value); }
            }

            public bool Done
            {
                get { return IntValue == Target; }
            }

            public void Reset()
            {
                Value = 0;
                Target = 0;
            }
        }

        public event Action OnCompleteCount;

        [SerializeField] private Text m_text;
        [SerializeField] private float m_countTime = 0.5f;

        private readonly AnimatedValue m_counter = new AnimatedValue();
        private float m_speed;
        private bool m_frozen;
        private bool m_waitEnd;
        private string m_suffix = string.Empty;

        public AnimatedValue Counter
        {
            get { return m_counter; }
        }

        public string Suffix
        {
            get { return m_suffix; }
            set
            {
                m_suffix = value;
                Show();
            }
        }

        public void SetValue(int value)
        {
            m_counter.Target = value;
            m_speed = Mathf.Abs(value - m_counter.Value) / m_countTime;
        }

        public void Freeze()
        {
            m_frozen = true;
        }

        public void UnFreeze()
        {
            m_frozen = false;
        }

        /// <summary>
        /// OnCompleteCount is raised once, when the count reaches its target (next frame if it
        /// already has).
        /// </summary>
        public void WaitEndCallback()
        {
            m_waitEnd = true;
        }

        private void Update()
        {
            if (m_frozen)
            {
                return;
            }

            if (!m_counter.Done)
            {
                float step = m_speed * Time.deltaTime;
                float delta = m_counter.Target - m_counter.Value;
                m_counter.Value = Mathf.Abs(delta) <= step ? m_counter.Target : m_counter.Value + (delta > 0 ? step : -step);
                Show();
            }
            else if (m_waitEnd)
            {
                m_waitEnd = false;
                ActionUtility.SafeInvoke(OnCompleteCount);
            }
        }

        private void Show()
        {
            m_text.text = m_counter.IntValue + m_suffix;
        }
    }
}
