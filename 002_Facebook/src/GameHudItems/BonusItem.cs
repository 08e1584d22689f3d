using System;
using Core.Utility;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;

namespace GameHudItems
{
    /// <summary>
    /// A bonus button of the HUD: shows how many of its bonus the player owns and toggles the
    /// bonus's selection on a click. Board hears the toggle through OnClickBonus.
    /// </summary>
    public class BonusItem : MonoBehaviour
    {
        public event Action<BonusType, bool> OnClickBonus;

        public event Action HideTutorial;

        [SerializeField] private BonusType m_category;
        [SerializeField] private Button m_button;
        [SerializeField] private Text m_count;
        [SerializeField] private GameObject m_selected;

        private bool m_isSelected;

        public BonusType Category
        {
            get { return m_category; }
        }

        private void Awake()
        {
            m_button.onClick.AddListener(Click);
        }

        private void Start()
        {
            UpdateItem();
        }

        public void UpdateItem()
        {
            m_count.text = ProfileWrapper.Inst.Bonuses[m_category].Count.ToString();
        }

        public void UnselectItem()
        {
            m_isSelected = false;
            m_selected.SetActive(false);
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// A bonus the player has none of cannot be selected; deselecting always works.
        /// </summary>
        private void Click()
        {
            ActionUtility.SafeInvoke(HideTutorial);

            if (!m_isSelected && ProfileWrapper.Inst.Bonuses[m_category].Count <= 0)
            {
                return;
            }

            m_isSelected = !m_isSelected;
            m_selected.SetActive(m_isSelected);
            ActionUtility.SafeInvoke(OnClickBonus, m_category, m_isSelected);
        }
    }
}
