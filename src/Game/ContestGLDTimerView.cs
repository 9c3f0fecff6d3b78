/*
 * Shows a countdown for one timer, chosen by m_TimeID, and animates a rotating frame around it.
 * Each frame, Update calls Launch, which reads the timer data and writes the remaining time as
 * text. While the timer runs, Launch starts the frame tween once and shows the children. Otherwise
 * it hides the children. The m_isRotating flag stops Launch from stacking tweens; OnEnable and
 * OnDisable reset it so the loop restarts after re-enabling.
 */
using System;
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

namespace Game
{
    public class ContestGLDTimerView : GameView
    {
        [Inject]
        public Game.GLD.GLDControl gldControll { get; set; }

        /// <summary>
        /// Key passed to the injected control's TimerUnit to look up the timer shown here; set per
        /// instance.
        /// </summary>
        public Game.GLD.GLDTimerID m_TimeID;
        [SerializeField]
		private Image m_TimeFrame;
		[SerializeField]
		private Text m_TxtTime;

        /// <summary>
        /// True while a fill tween chain is live; cleared on enable and on disable so Launch
        /// restarts the chain.
        /// </summary>
        bool m_isRotating = false;

        /// <summary>
        /// Rounds the current fill to 0 or 1 and tweens to the other end over 2 s, flipping
        /// direction each pass. It then calls itself on completion, so the frame keeps filling and
        /// emptying until OnDisable cancels it. Example: fill 0 gives a clockwise 0→1 pass, then
        /// fill 1 gives a counter-clockwise 1→0 pass.
        /// </summary>
        private void OnRotateFrame()
        {
            m_isRotating = true;
            var start = (int)Mathf.Round(m_TimeFrame.fillAmount);
            Debug.LogError(start);
            var target = start == 0 ? 1 : 0;
            var condition = start == 0;
            m_TimeFrame.fillClockwise = condition;
            LeanTween.value(m_TimeFrame.gameObject, UpdateAmount, (float)start, (float)target, 2f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnRotateFrame);
        }

        private void UpdateAmount(float value)
        {
            m_TimeFrame.fillAmount = value;
        }

        private void SetChildrenActive(bool active)
        {
            // Only toggles children whose state differs, so calling this every frame changes
            // nothing once they match.
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf != active)
                {
                    child.gameObject.SetActive(active);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_isRotating = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Tweens are tied to the frame's GameObject, so cancelling by that object stops the
            // self-restarting chain.
            if (m_TimeFrame != null)
            {
                LeanTween.cancel(m_TimeFrame.gameObject);
                m_isRotating = false;
            }
        }

        private void Update()
        {
            Launch();
        }

        private void Launch()
        {
            var timerData = gldControll.TimerUnit.GetTimerData(m_TimeID);
            if (timerData != null && !timerData.IsTargetReached)
            {
                // Uses only the Hours, Minutes and Seconds components, so whole days are not
                // shown. Example: 45 min 10 s left gives "45m 10sec".
                TimeSpan ts = timerData.TargetTime - System.DateTime.Now;

                if (ts.Hours > 0)
                {
                    m_TxtTime.text = string.Format("{0}h {1}min", ts.Hours, ts.Minutes);
                }
                else
                {
                    m_TxtTime.text = string.Format("{0}m {1}sec", ts.Minutes, ts.Seconds);
                }

                if (!m_isRotating)
                {
                    OnRotateFrame();
                }

                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
                SetChildrenActive(true);
            }
            else
            {
                // The GameObject itself stays active so Update keeps polling and can show the
                // timer again.
                SetChildrenActive(false);
            }
        }
    }
}
