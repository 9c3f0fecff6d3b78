/*
 * Lets the player pick an age with down and up buttons, starting from 12 and clamped to 1 through
 * 99. On confirm it stores the age through TallenorGcGpgsService and closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    public class TallenorAgeGatePopup : TallenorGenericPopupBase
    {
        private const int MinAge = 1;
        private const int MaxAge = 99;

        [SerializeField] private Text m_AgeText;
        [SerializeField] private TallenorUINormalButton m_BtnAgeDown;
        [SerializeField] private TallenorUINormalButton m_BtnAgeUp;
        [SerializeField] private TallenorUINormalButton m_BtnAgeConfirm;

        private int m_Age = 12;

        protected override void Init()
        {
            base.Init();
            ShowAge();
        }

        /// <summary>
        /// The base handler runs first; then the pressed key is matched against each button's
        /// ButtonKey. Example: at 99, Up leaves the age at 99, and at 1, Down leaves it at 1.
        /// </summary>
        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            base.OnButtonClickWithButtonName(buttonName);
            if (buttonName == m_BtnAgeDown.ButtonKey)
            {
                m_Age = Mathf.Max(MinAge, m_Age - 1);
                ShowAge();
            }
            else if (buttonName == m_BtnAgeUp.ButtonKey)
            {
                m_Age = Mathf.Min(MaxAge, m_Age + 1);
                ShowAge();
            }
            else if (buttonName == m_BtnAgeConfirm.ButtonKey)
            {
                TallenorGcGpgsService.Instance.SelectAge(m_Age);
                CloseBtnClick();
            }
        }

        /// <summary>
        /// Takes no action of its own on back, so the age is neither changed nor saved.
        /// </summary>
        protected override bool OnBackButtonPress()
        {
            return true;
        }

        private void ShowAge()
        {
            m_AgeText.text = m_Age.ToString();
        }
    }
}
