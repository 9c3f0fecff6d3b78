/*
 * Drives a scene from its module binding up to the moment it is left. Awake initialises
 * TallenorRoot and every scene module in the scene before base.Awake, so the bindings exist first.
 * Start registers the scene with the main controller, calls initCharacter in the same frame, and
 * starts a coroutine that waits one frame and then for as long as m_WaitInitFinish is set. The
 * main controller's EnterScene calls Leave, which sets m_Left; after that, clicks are ignored and
 * loading steps not yet run are skipped.
 */
using System.Collections;
using Game;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Base of the scene managers. Awake makes sure the scene module has bound its types before the injection;
    /// Start runs initCharacter, then (next frame, and after TallenorSceneInitFinishSignal(true) when the scene sent
    /// false) OnLoadingFinished and PlayStart. Leaving runs PlayEnd and cleanCharacter. Clicks arrive through
    /// TallenorUIButtonClickSignal; the device back key arrives as OnBackButtonPress.
    /// </summary>
    public class TallenorGenericSceneBase : GameView
    {
        [Inject]
        public TallenorUIButtonClickSignal sceneButtonClickSignal { get; set; }

        /// <summary>
        /// A dispatch of false holds OnLoadingFinished and PlayStart back until a dispatch of true.
        /// </summary>
        [Inject]
        public TallenorSceneInitFinishSignal sceneInitFinishSignal { get; set; }

        protected TallenorMainController m_MainController;
        protected TallenorSceneID m_SceneID;

        /// <summary>
        /// Starts false, so with no false dispatch the loading steps run one frame after Start.
        /// </summary>
        private bool m_WaitInitFinish;
        private bool m_Left;

        protected override void Awake()
        {
            // Runs before the modules, which also call TallenorRoot.Init in InitModule.
            TallenorRoot.Init();
            // InitModule acts only once per module, so each module's own Awake later adds nothing.
            foreach (TallenorSceneModuleBase module in FindObjectsOfType<TallenorSceneModuleBase>())
            {
                module.InitModule();
            }
            m_MainController = TallenorMainController.Instance;
            // EnterScene sets CurSceneID before loading, so this is the id that was requested for
            // this scene.
            m_SceneID = TallenorMainController.CurSceneID;
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // From here on, the back key and the next EnterScene reach this scene.
            TallenorMainController.OnSceneStart(this);
            StartCoroutine(WaitLoadingFinished());
            // StartCoroutine runs the body only up to its first yield, so initCharacter still runs
            // before OnLoadingFinished.
            initCharacter();
        }

        private IEnumerator WaitLoadingFinished()
        {
            yield return null;
            while (m_WaitInitFinish)
            {
                yield return null;
            }
            // The scene was left during the wait, so the start steps must not run on it.
            if (m_Left)
            {
                yield break;
            }
            try
            {
                OnLoadingFinished();
                PlayStart();
            }
            finally
            {
                // In finally, so the switch lock in the main controller clears even if
                // OnLoadingFinished or PlayStart throws.
                TallenorMainController.OnSceneReady();
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            if (sceneButtonClickSignal != null)
            {
                sceneButtonClickSignal.AddListener(OnUIButtonClick);
            }
            if (sceneInitFinishSignal != null)
            {
                sceneInitFinishSignal.AddListener(OnSceneInitFinish);
            }
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            if (sceneButtonClickSignal != null)
            {
                sceneButtonClickSignal.RemoveListener(OnUIButtonClick);
            }
            if (sceneInitFinishSignal != null)
            {
                sceneInitFinishSignal.RemoveListener(OnSceneInitFinish);
            }
        }

        private void OnSceneInitFinish(bool finished)
        {
            // For example, false in one frame and true a few frames later releases the coroutine
            // on the frame after the true.
            m_WaitInitFinish = !finished;
        }

        private void OnUIButtonClick(TallenorUINormalButton button)
        {
            // Unlike the popups, no IsChildOf filter is applied here, so the scene also receives
            // clicks on popup buttons.
            if (m_Left)
            {
                return;
            }
            if (button.UseButtonID)
            {
                OnButtonClickWithButtonId(button, button.ButtonID);
            }
            else
            {
                OnButtonClickWithButtonName(button, button.ButtonKey);
            }
        }

        internal void Leave()
        {
            if (m_Left)
            {
                return;
            }
            // Set before PlayEnd so that a second Leave returns at once.
            m_Left = true;
            PlayEnd();
            cleanCharacter();
        }

        internal bool PressBack()
        {
            return OnBackButtonPress();
        }

        protected virtual void initCharacter()
        {
        }

        protected virtual void cleanCharacter()
        {
        }

        protected virtual void OnLoadingFinished()
        {
        }

        protected virtual void PlayStart()
        {
        }

        protected virtual void PlayEnd()
        {
        }

        protected virtual void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
        {
        }

        protected virtual void OnButtonClickWithButtonName(TallenorUINormalButton button, string pButtonName)
        {
        }

        protected virtual bool OnBackButtonPress()
        {
            OnBackButtonClick();
            return true;
        }

        protected virtual void OnBackButtonClick()
        {
            // From any scene other than None or Map, back goes to Map; on Map, and on None, back
            // does nothing.
            if (m_SceneID != TallenorSceneID.None && m_SceneID != TallenorSceneID.Map)
            {
                TallenorMainController.EnterScene(TallenorSceneID.Map);
            }
        }
    }
}
