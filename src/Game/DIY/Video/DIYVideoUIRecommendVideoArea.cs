/*
 * Recommended video slot that, on click, plays a 0.1 second ping-pong shrink to 0.9 and then
 * dispatches DIYVideoUISwitchCurrVideoSignal with its video; empty slots and clicks during the
 * pulse are ignored.
 */
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;
using UnityEngine.UI;

namespace Game.DIY.Video
{
	public class DIYVideoUIRecommendVideoArea : DIYVideoUIBaseVideoArea, IPointerClickHandler
	{
		private bool _isTweening;

		[Inject]
		public DIYVideoUISwitchCurrVideoSignal SwitchCurrVideoSignal { get; set; }

		public void OnPointerClick(PointerEventData eventData)
		{
			if ((VideoData == null) || (_isTweening))
			{
				return;
			}

			_isTweening = true;

			LeanTween
			  .scale(gameObject, UnityEngine.Vector3.one * 0.9f, 0.1f)
			  .setLoopPingPong(1)
			  .setOnComplete(() =>
			  {
				  _isTweening = false;
				  SwitchCurrVideoSignal.Dispatch(VideoData);
			  });
		}
	}
}
