/*
 * Turns a frame in endless 90-degree steps (z going down) for as long as the object is enabled.
 * Each step waits 0.3 s, tweens for 0.5 s, then starts the next step from its completion callback.
 * StopRotate breaks the loop by cancelling the frame's tweens.
 */
using UnityEngine;
using TabTale;

namespace Game
{
	public class TimerFrameRotate : GameView
	{
		[SerializeField]
		private Transform m_TimeFrame;

		private bool m_isRotating;

		public bool isRotating
		{
			get
			{
				return m_isRotating;
			}
		}

		[SerializeField]
		private bool isAuto = true;

		private void OnRotateFrame()
		{
			m_isRotating = true;
			Vector3 a = m_TimeFrame.localEulerAngles;
			a.z -= 90f;
			LeanTween.rotateLocal(m_TimeFrame.gameObject,a,0.5f).setEase(LeanTweenType.easeOutBack).setOnComplete(new System.Action(OnRotateFrame)).setDelay(0.3f);
		}

		public void StartRotate()
		{
			if(!m_isRotating)
				OnRotateFrame();
		}

		public void StopRotate()
		{
			if(m_isRotating && m_TimeFrame != null)
			{
				LeanTween.cancel(m_TimeFrame.gameObject);
				m_isRotating = false;
			}
				
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// The flag is reset on enable so that StartRotate is not blocked by a value left from
			// before.
			m_isRotating = false;
			if(isAuto)
				StartRotate();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			StopRotate();
		}
	}
}
