/*
 * A star view that drops into place, then flies to a target and reports its value before
 * destroying itself. init must run first to set the target, the value and the key. MoveToEnd
 * starts the flight, either directly or through the collect signal, which every listening star
 * hears, so one dispatch sends all of them.
 */
using System;
using TabTale;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A score star: it drops into its slot, and when tapped, dragged over or collected it flies
    /// to the counter and hands over its value.
    /// </summary>
    public class GameMoveStar : GameView
    {
        private const float DropHeight = 300f;
        private const float DropTime = 0.4f;
        private const float FlyTime = 0.5f;

        [Inject]
        public GameCollectStarSignal collectStarSignal { get; set; }

        /// <summary>
        /// Set by the first MoveToEnd and never cleared, because the star is destroyed when it
        /// arrives.
        /// </summary>
        private Transform m_FlyTarget;
        private int m_Value;
        private bool m_Moving;

        public int KeyIndex { get; private set; }

        public Action<GameMoveStar> StartMoveEvent { get; set; }

        public Action<int> EndMoveEvent { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            if (collectStarSignal != null)
            {
                collectStarSignal.AddListener(MoveToEnd);
            }
        }

        protected override void RemoveListeners()
        {
            if (collectStarSignal != null)
            {
                collectStarSignal.RemoveListener(MoveToEnd);
            }
            base.RemoveListeners();
        }

        public void init(Vector3 localTarget, Transform flyTarget, int value, int keyIndex)
        {
            m_FlyTarget = flyTarget;
            m_Value = value;
            KeyIndex = keyIndex;
            // The star starts DropHeight above its slot: a target of (10, 20, 0) starts at (10,
            // 320, 0) and eases back down with an overshoot.
            transform.localPosition = localTarget + Vector3.up * DropHeight;
            LeanTween.moveLocal(gameObject, localTarget, DropTime).setEase(LeanTweenType.easeOutBack);
        }

        public void MoveToEnd()
        {
            if (m_Moving)
            {
                return;
            }
            // After this, further calls are ignored, such as a tap and the signal arriving
            // together.
            m_Moving = true;
            if (StartMoveEvent != null)
            {
                StartMoveEvent(this);
            }
            // Stops a drop that is still running, so it cannot pull the star back while it flies.
            LeanTween.cancel(gameObject);
            // The flight uses world positions; with no fly target the star stays where it is and
            // still arrives after FlyTime.
            Vector3 target = m_FlyTarget != null ? m_FlyTarget.position : transform.position;
            LeanTween.move(gameObject, target, FlyTime).setEase(LeanTweenType.easeInQuad).setOnComplete(OnArrived);
        }

        private void OnArrived()
        {
            if (EndMoveEvent != null)
            {
                EndMoveEvent(m_Value);
            }
            Destroy(gameObject);
        }
    }
}
