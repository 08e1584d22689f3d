using UnityEngine;
using UnityEngine.UI;

namespace UI.Extensions
{
    /// <summary>
    /// A fill bar: the image's fill amount is Value / MaxValue, clamped to 0..1; Value itself is
    /// kept as set.
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField] private Image m_fill;
        [SerializeField] private float m_maxValue = 1f;

        private float m_value;

        public float MaxValue
        {
            get { return m_maxValue; }
            set
            {
                m_maxValue = value;
                Refresh();
            }
        }

        public float Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            m_fill.fillAmount = m_maxValue > 0f ? Mathf.Clamp01(m_value / m_maxValue) : 0f;
        }
    }
}
