/*
 * Shows a video's like, dislike and view counts as fractions of their totals that grow with the
 * video's ViewTime. While auto update is on, Update advances ViewTime by frame time and pushes the
 * scaled counts to the three DIYVideoUIStatusValue displays; a ViewTime of -1 marks the growth as
 * finished. Auto update turns on when the video is posted or its status was already shown.
 * RefreshStatus plays a particle effect and a looping sound.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using ZenmeNia;
using UnityEngine.UI;
using Game.GLD;

namespace Game.DIY.Video
{
	public class DIYVideoUIStatusArea : DIYVideoUIBaseArea
	{
        [SerializeField]
        private ParticleSystem _likesGrowEffect;

        [SerializeField]
        private DIYVideoUIStatusValue _likeValue;

        [SerializeField]
        private DIYVideoUIStatusValue _dislikeValue;

        [SerializeField]
        private DIYVideoUIStatusValue _viewValue;

		private bool _isAutoUpdateEnabled;
		private float _updateDecayFactor;

		[Inject]
		public DIYVideoUIPostCurrVideoSignal UIPostCurrVideoSignal { get; set; }

		[Inject]
		public GLDControl GLDControl { get; set; }

		protected override void AddListeners()
		{
			base.AddListeners();
			UIPostCurrVideoSignal.AddListener(OnPostCurrVideo);
		}

		protected override void RemoveListeners()
		{
			UIPostCurrVideoSignal.RemoveListener(OnPostCurrVideo);
			base.RemoveListeners();
		}

		protected override void OnDestroy()
		{
            Clean();

            base.OnDestroy();
		}

		private void Update()
		{
			AutoUpdateValues();
		}

		public override void Init()
		{
            if (VideoData == null)
            {
                Clean();
                return;
            }

            // ViewTime is stored on the video data, so an area rebuilt for the same video starts
            // from the progress already reached.
            EnableAutoUpdate(VideoData.IsPosted || VideoData.IsStatusShowed);

            // The decay factor is read only when auto update turns on; otherwise it keeps its last
            // value, 0 at first, which gives progress 0 for a non-negative ViewTime.
            InitValue(ViewProgress);
            StopGrowEffect();
        }

        public override void Clean()
		{
            EnableAutoUpdate(false);
            InitValue(0f);
            StopGrowEffect();
        }

		private void ShowGrowEffect()
        {
            _likesGrowEffect.gameObject.SetActive(true);
            _likesGrowEffect.Play();
            TallenorAudio.PlaySound(TallenorAudioID.Contest_Score_Raising, true);

            // StopGrowEffect is handed to a wait on the particle system's playing state, and it
            // also stops the looping sound.
            StartCoroutine(TallenorWait.WaitForFunc(() => _likesGrowEffect.isPlaying, StopGrowEffect));
        }

        public void StopGrowEffect()
        {
            TallenorAudio.StopSound(TallenorAudioID.Contest_Score_Raising);
            if (_likesGrowEffect.isPlaying)
            {
                _likesGrowEffect.Stop();
            }
            _likesGrowEffect.gameObject.SetActive(false);
        }

		private void UpdateValue(float progress)
		{
			_likeValue.UpdateValue(VideoData.LikeCount * progress, true);
			_dislikeValue.UpdateValue(VideoData.DislikeCount * progress, true);
			_viewValue.UpdateValue(VideoData.ViewCount * progress, true);
		}

		private void InitValue(float progress)
		{
            if (VideoData != null)
            {
                _likeValue.InitValue(VideoData.LikeCount * progress);
                _dislikeValue.InitValue(VideoData.DislikeCount * progress);
                _viewValue.InitValue(VideoData.ViewCount * progress);
            }
            else
            {
                _likeValue.InitValue(0f);
                _dislikeValue.InitValue(0f);
                _viewValue.InitValue(0f);
            }
		}

		private float ViewProgress
		{
			get
			{
				if (VideoData.ViewTime < 0f)
				{
					return 1f;
				}

				// With a negative factor this rises from 0 toward 1; for example, factor -0.1 and
				// ViewTime 10 give 1 - e^-1, about 0.63.
				return 1f - Mathf.Exp(VideoData.ViewTime * _updateDecayFactor);
			}
		}

		private void OnPostCurrVideo()
		{
			if (VideoData == null)
			{
				return;
			}
			EnableAutoUpdate(VideoData.IsPosted);
		}

        public void RefreshStatus()
        {
			if (VideoData == null)
			{
				return;
			}

			ShowGrowEffect();
			EnableAutoUpdate(VideoData.IsStatusShowed);
        }

		private void EnableAutoUpdate(bool enable)
		{
			if (_isAutoUpdateEnabled == enable)
			{
				return;
			}
			_isAutoUpdateEnabled = enable;
			if (!_isAutoUpdateEnabled)
			{
				return;
			}
			_updateDecayFactor = GLDControl.LikeUnit.VideoGainDecayFactor;
		}

		private void AutoUpdateValues()
		{
			if (!_isAutoUpdateEnabled)
			{
				return;
			}
            if (VideoData.ViewTime < 0f)
            {
                return;
            }

			VideoData.ViewTime += Time.deltaTime;
			UpdateValue(ViewProgress);
			// Compares the rounded shown views; once they reach the total, ViewTime is set to -1
			// so that later frames and ViewProgress treat the counts as complete.
			if (_viewValue.Value >= VideoData.ViewCount)
			{
				VideoData.ViewTime = -1f;
			}
		}
	}
}
