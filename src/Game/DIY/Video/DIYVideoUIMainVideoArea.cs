/*
 * Main video area that can move its video entity into a full-screen parent and back. Both moves
 * reparent the entity and tween its anchored position and size delta to zero over
 * _fullScreenTweenTime. CanPlay is false while a tween runs or while in full-screen mode. Play
 * mode swaps the cover preview for the exit button, and the back-button properties report
 * full-screen mode.
 */
using ZenmeNia;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DIY.Video
{
	public class DIYVideoUIMainVideoArea : DIYVideoUIBaseVideoArea, IDIYBackButtonOwner
	{
		[SerializeField]
		private RectTransform _entityTrans;

        [SerializeField]
        private TallenorUINormalButton _playButton;

        [SerializeField]
        private TallenorUINormalButton _exitButton;

		[SerializeField]
		private float _fullScreenTweenTime = 0.2f;

		private bool _inFullScreenMode;

		private bool _isTweening;

        public override void Init()
        {
            base.Init();
            EnablePlayMode(false);
            EnablePlayButton(VideoData != null);
        }

        public override void Clean()
        {
            EnablePlayButton(false);
            base.Clean();
        }

		public Transform FullScreenParent { get; set; }

		public bool InFullScreenMode { get { return _inFullScreenMode; } }

		public bool CanPlay { get { return (VideoData != null) && (!_inFullScreenMode) && (!_isTweening); } }

		public void EnterFullScreenMode(Action endAction = null)
		{
			// The flag is set at once on entry, but on exit it is cleared only after the tween
			// back finishes.
			_inFullScreenMode = true;
            EnablePlayButton(false);
			TweenEntity(FullScreenParent, endAction);
		}

		public void ExitFullScreenMode(Action endAction = null)
		{
			TweenEntity(transform, () =>
			{
				// Back under this area, the entity is moved to the first sibling so that other
				// children draw over it.
				_entityTrans.SetAsFirstSibling();
				EnablePlayButton(true);
				_inFullScreenMode = false;
				if (endAction != null)
				{
					endAction();
				}
			});
		}

		private void TweenEntity(Transform parent, Action endAction)
		{
			// Cancelling first stops a running tween from writing over the new one.
			LeanTween.cancel(_entityTrans.gameObject);

			// SetParent keeps the world placement, so the start values captured next are the ones
			// that hold it still in the new parent.
			_entityTrans.SetParent(parent);

			Vector2 startPos = _entityTrans.anchoredPosition;
			Vector2 startSize = _entityTrans.sizeDelta;

			_isTweening = true;
			LeanTween
			  .value(_entityTrans.gameObject, (float val) =>
			  {
				  _entityTrans.anchoredPosition = Vector2.Lerp(startPos, Vector2.zero, val);
				  _entityTrans.sizeDelta = Vector2.Lerp(startSize, Vector2.zero, val);
			  }, 0, 1, _fullScreenTweenTime)
			  .setOnComplete(() =>
			  {
				  _isTweening = false;
				  if (endAction != null)
				  {
					  endAction();
				  }
			  });
		}

        private void EnablePlayButton(bool enable)
        {
            _playButton.gameObject.SetActive(enable);
        }

		private void EnableExitButton(bool enable)
		{
			_exitButton.gameObject.SetActive(enable);
		}

		public void EnterPlayMode()
		{
			EnablePlayMode(true);
		}

		public void ExitPlayMode()
		{
			EnablePlayMode(false);
		}

		private void EnablePlayMode(bool enable)
		{
			EnableExitButton(enable);
			EnableCoverPreview(!enable);
		}

        public TallenorUINormalButton CloseButton { get { return _exitButton; } }
        public bool IsShowed { get { return InFullScreenMode; } }
        public bool IsBackButtonHolded { get { return InFullScreenMode; } }
	}
}
