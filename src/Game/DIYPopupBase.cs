/*
 * Hooks every TallenorUINormalButton under this popup, including inactive ones, to its own click
 * handler in Awake. Each click is then routed by button ID or by button key. The inherited
 * OnUIButtonClick path is overridden to do nothing.
 */
using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class DIYPopupBase : TallenorGenericPopupBase
    {
        #region override metheds
        protected override void Awake()
        {
            base.Awake();
            InitButton();
        }

        protected override void OnUIButtonClick(TallenorUINormalButton button)
        {
            //Do nothing
        }
        #endregion

        protected virtual void OnButtonClick(TallenorUINormalButton button)
        {
            // Clicks that arrive while the popup or one of its parents is inactive are dropped.
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }

            if (button.UseButtonID)
            {
                OnButtonClickWithButtonId(button.ButtonID);
            }
            else
            {
                OnButtonClickWithButtonName(button.ButtonKey);
            }
        }

        /// <summary>
        /// This subscribes without unsubscribing first, so calling it again makes each button fire
        /// OnButtonClick twice.
        /// </summary>
        protected void InitButton()
        {
            TallenorUINormalButton[] buttons = GetComponentsInChildren<TallenorUINormalButton>(true);
            foreach (TallenorUINormalButton button in buttons)
            {
                button.OnClickEvent += OnButtonClick;
            }
        }
    }
}
