/*
 * Runs a popup from its scale-in to its removal. ShowPopup grows m_ScaleParent from zero to full
 * size. Clicks from the shared button signal are filtered to buttons under this popup, then routed
 * by button ID or by button key. Closing goes from CloseBtnClick through the shrink tween to
 * ClosePopup and then Dismiss, which unregisters from the main controller's popup manager, calls
 * Clean and destroys the object. Once closing starts, m_Closing blocks further clicks and repeat
 * closes, and m_Closed makes the work in Dismiss and ClosePopup run once.
 */
using System.Collections.Generic;
using Game;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Base of the popups: Start runs Init then ShowPopup; the show tween ends in OnShowFinished; CloseBtnClick
    /// tweens out and ends in ClosePopup, which cleans, removes the popup and dispatches its key.
    /// </summary>
    public class TallenorGenericPopupBase : GameView
    {
        /// <summary>
        /// One click signal is shared by every button, so each open popup and the scene all receive
        /// every click; OnUIButtonClick does the filtering.
        /// </summary>
        [Inject]
        public TallenorUIButtonClickSignal popupButtonClickSignal { get; set; }

        /// <summary>
        /// Dispatched with PopupKey only from ClosePopup; a popup removed by calling Dismiss
        /// directly, as CloseAllModals does, sends no key.
        /// </summary>
        [Inject]
        public TallenorPopupClosedSignal popupClosedKeySignal { get; set; }

        [SerializeField]
        protected GameObject m_ScaleParent;

        [SerializeField]
        protected bool m_NeedAudio = true;

        /// <summary>
        /// If left empty in the inspector, TallenorPopupManager.Register fills it from
        /// TallenorPopupTable.GetKey when the popup is shown.
        /// </summary>
        [SerializeField]
        private string m_PopupKey;

        /// <summary>
        /// Duration in seconds of both the show tween and the close tween.
        /// </summary>
        protected float mNormalAniTime = 0.3f;
        protected TallenorMainController m_MainController;
        protected TallenorPopupSoundManager soundManagerPop = new TallenorPopupSoundManager();

        /// <summary>
        /// Set when the close tween starts or by Dismiss; m_Closed is set only by Dismiss.
        /// </summary>
        private bool m_Closing;
        private bool m_Closed;

        public string PopupKey
        {
            get { return m_PopupKey; }
            set { m_PopupKey = value; }
        }

        protected override void Awake()
        {
            // Instance builds a controller on first use, so this field is set even in the first
            // scene.
            m_MainController = TallenorMainController.Instance;
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            Init();
            ShowPopup();
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            if (popupButtonClickSignal != null)
            {
                popupButtonClickSignal.AddListener(OnUIButtonClick);
            }
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            if (popupButtonClickSignal != null)
            {
                popupButtonClickSignal.RemoveListener(OnUIButtonClick);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Also covers a popup destroyed without Dismiss, such as on a scene unload;
            // List.Remove of an entry that is already gone does nothing.
            m_MainController.popManager.Remove(this);
        }

        protected virtual void Init()
        {
        }

        protected virtual void ShowPopup()
        {
            gameObject.SetActive(true);
            // Starts at zero so the tween grows the content to full size.
            m_ScaleParent.transform.localScale = Vector3.zero;
            // Ignoring time scale keeps the tween running while PauseGame has Time.timeScale at 0.
            LeanTween.scale(m_ScaleParent, Vector3.one, mNormalAniTime).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true).setOnComplete(OnShowFinished);
        }

        protected virtual void OnShowFinished()
        {
        }

        protected virtual void OnUIButtonClick(TallenorUINormalButton button)
        {
            // The IsChildOf check stops this popup from reacting to buttons of other popups or the
            // scene; a closing popup ignores all clicks.
            if (m_Closing || !button.transform.IsChildOf(transform))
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

        protected virtual void OnButtonClickWithButtonId(TallenorUIButtonID buttonID)
        {
        }

        protected virtual void OnButtonClickWithButtonName(string buttonName)
        {
        }

        protected virtual void CloseBtnClick()
        {
            if (m_Closing)
            {
                return;
            }
            m_Closing = true;
            // On completion the shrink calls ClosePopup, so the key is sent only after the popup
            // has visibly gone.
            LeanTween.scale(m_ScaleParent, Vector3.zero, mNormalAniTime).setEase(LeanTweenType.easeInBack).setIgnoreTimeScale(true).setOnComplete(ClosePopup);
        }

        protected virtual void ClosePopup()
        {
            // If Dismiss has already run, the closed key is not sent a second time.
            if (m_Closed)
            {
                return;
            }
            // Dismiss runs first, so the popup is already out of the manager when listeners to the
            // closed key run.
            Dismiss();
            if (popupClosedKeySignal != null)
            {
                popupClosedKeySignal.Dispatch(PopupKey);
            }
        }

        protected virtual void Clean()
        {
        }

        protected virtual bool OnBackButtonPress()
        {
            // By default, back acts like the close button, including its guard against a second
            // close.
            CloseBtnClick();
            return true;
        }

        internal bool PressBack()
        {
            return OnBackButtonPress();
        }

        internal void Dismiss()
        {
            if (m_Closed)
            {
                return;
            }
            // Both flags are set so that a pending click or a running close tween finds the popup
            // already closed.
            m_Closed = true;
            m_Closing = true;
            // OnDestroy calls Remove again later; that second call finds nothing to remove.
            m_MainController.popManager.Remove(this);
            Clean();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The popups' sound player: plays each named sound.
    /// </summary>
    public class TallenorPopupSoundManager
    {
        /// <summary>
        /// Plays each entry in list order through TallenorAudio with the same loop flag; an empty
        /// list plays nothing.
        /// </summary>
        public void PlaySound(List<string> sounds, SoundLayer layer, bool loop)
        {
            foreach (string sound in sounds)
            {
                TallenorAudio.PlaySound(sound, loop);
            }
        }
    }
}
