/*
 * Shows a dialog box with localized text and, on AsideHideSignal, animates it away and optionally
 * destroys the whole view. SetType places the dialog and fills its text from the table built in
 * Awake, but only when nothing is already showing. The hide handler either runs the exit animation
 * and then ForDestory, or calls ForDestory straight away if nothing is showing. On destruction the
 * view clears globalData.asideControl, so AsideShowCommand creates a fresh instance on the next
 * show.
 */
using ZenmeNia;
using TabTale;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game
{
    public class AsideControl : GameView
    {
        [SerializeField]
        private Transform m_RoleParent;
        [SerializeField]
        private Transform m_Dialog;
        [SerializeField]
        private Transform m_BtnShield;
        [SerializeField]
        private Camera m_CameraPlayer;
        [SerializeField]
        private Camera m_CameraUi;
        [SerializeField]
        private Text m_TxtDialog;

        [Inject]
        public AsideHideSignal hideSignal
        {
            get;
            set;
        }

        [Inject]
        public Game.GameGlobalData globalData
        {
            get;
            set;
        }

        [Inject]
        public TallenorRoleControl roleControl
        {
            get;
            set;
        }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal
        {
            get;
            set;
        }

        private TallenorRoleEntity m_CurRole;
        /// <summary>
        /// True from a SetType that started showing until the next hide; while it is set, further
        /// SetType calls are ignored, so only the first type takes effect.
        /// </summary>
        private bool m_IsAsideShowing;
        /// <summary>
        /// Copied from every hide signal; ForDestory reads it after the exit animation, or
        /// immediately when nothing was showing.
        /// </summary>
        private bool m_IsDestory;
        /// <summary>
        /// Filled once in Awake with three types; SetType with any other type throws
        /// KeyNotFoundException from the indexer after the flag and position are already set.
        /// </summary>
        private readonly Dictionary<AsideType, string> m_AsideLanguage = new Dictionary<AsideType, string>();

        protected override void Awake()
        {
            base.Awake();

            // Each text is fetched once here, so the stored strings stay as they were at Awake.
            m_AsideLanguage.Add(AsideType.Contest_VoteForOther, GameLocalization.Get("txt_contest_voteplease"));
            m_AsideLanguage.Add(AsideType.Contest_ResultAre, GameLocalization.Get("txt_conteset_result"));
            m_AsideLanguage.Add(AsideType.Contest_Ready, GameLocalization.Get("txt_sameDress"));
        }

        public void SetType(AsideType pType)
        {
            if (!m_IsAsideShowing)
            {
                m_IsAsideShowing = true;

                // Contest_Ready puts the dialog at local (-250, 315); every other type uses (-225,
                // 220).
                if (pType == AsideType.Contest_Ready)
                {
                    m_Dialog.SetLocal_X(-250f);
                    m_Dialog.SetLocal_Y(315f);
                }
                else
                {
                    m_Dialog.SetLocal_X(-225f);
                    m_Dialog.SetLocal_Y(220f);
                }

                
                m_TxtDialog.text = m_AsideLanguage[pType];

                StartCoroutine(ShowAside());
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            hideSignal.AddListener(OnHideHandler);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            hideSignal.RemoveListener(OnHideHandler);
        }

        private void OnHideHandler(bool pIsDestory)
        {
            m_IsDestory = pIsDestory;

            if (m_IsAsideShowing)
            {
                m_IsAsideShowing = false;

                StopCoroutine(ShowAside());
                // The exit coroutine ends by calling ForDestory, so destruction waits until the
                // animations are done.
                StartCoroutine(OnHideAside());
            }
            else
            {
                // With nothing on screen there is nothing to animate, and only a destroy request
                // has any effect.
                ForDestory();
            }
        }

        IEnumerator ShowAside()
        {
            yield return new WaitForEndOfFrame();
        }

        IEnumerator OnHideAside()
        {
            m_BtnShield.gameObject.SetActive(false);

            // Cancelling first stops any earlier tween on the dialog from fighting the shrink.
            LeanTween.cancel(m_Dialog.gameObject);
            LeanTween.scale(m_Dialog.gameObject, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInBack);
            // Waits 0.3 s against a 0.35 s shrink, so the camera move starts during the last 0.05
            // s of the shrink.
            yield return new WaitForSeconds(0.3f);

            LeanTween.cancel(m_CameraPlayer.gameObject);
            // Moves the player camera to local Y 2.35 over 0.3 s; the next wait matches it, so
            // both cameras are disabled only after the move ends.
            LeanTween.moveLocalY(m_CameraPlayer.gameObject, 2.35f, 0.3f);
            yield return new WaitForSeconds(0.3f);
            m_CameraPlayer.gameObject.SetActive(false);
            m_CameraUi.gameObject.SetActive(false);

            ForDestory();
        }

        private void ForDestory()
        {
            if (m_IsDestory)
            {
                Object.Destroy(gameObject);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_CurRole != null)
            {
                Object.Destroy(m_CurRole.gameObject);
            }
            m_CurRole = null;
            // Clearing the shared reference makes the next AsideShowCommand instantiate the prefab
            // again instead of calling into a destroyed view.
            globalData.asideControl = null;
        }
    }
}
