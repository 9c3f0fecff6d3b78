/*
 * Runs the video popup's main panel: it picks the current recorded video and builds the content
 * through the size fitter. Playing a video enters full screen on the video area, additively loads
 * a separate video scene, then hides the main entity and dispatches the start signal. Exiting
 * reverses this: stop the player, unload the scene and unused assets, then leave full screen. For
 * a new video, a coroutine flow shows the status effect, autoplays, waits for full screen to end,
 * shows random comments and then highlights the post button. The two stored enumerators let a
 * video switch or a close stop that flow partway.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using ZenmeNia;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.DIY.Video
{
    public class DIYVideoUIPanel : GameView
    {
		#region Serializable Fields
		/// <summary>
		/// Hand hint over the post button. It is shown only while the FTUE is unfinished and is
		/// hidden when the post button is clicked.
		/// </summary>
		[SerializeField] GameObject m_HandClick_post;
		[SerializeField]
		private DIYVideoUIPopup _owner;
		
		[SerializeField]
		private Canvas _canvas;
		
		[SerializeField]
		private GameObject _mainEntity;
		
		[SerializeField]
		private DIYVideoUIContentSizeFitter _contentSizeFitter;
		
		[SerializeField]
		private string _videoSceneName = "DIYVideo";
		
		/// <summary>
		/// Local Y that the scroll content is tweened to while random comments are added; it is
		/// tweened back to 0 afterwards.
		/// </summary>
		[SerializeField]
		private float _commentShowPosY = 420f;
		#endregion
		
		private bool m_isVideoButtonClicked;
		
		#region Init
		protected override void OnDestroy()
		{
			// Saves the record data when the panel is destroyed, so the current-video choice made
			// here is written out.
			if (RecordData != null)
			{
				RecordData.Save();
			}
			
			base.OnDestroy();
		}
		#endregion
	 	
		#region IOC Bind
		protected override void AddListeners()
		{
			base.AddListeners();
			
			ButtonClickSignal.AddListener(OnButtonClick);
			PlayerEndSignal.AddListener(OnPlayerEnd);
			SwitchCurrVideoSignal.AddListener(OnSwitchCurrVideo);
			UIShowVideoStatusSignal.AddListener(OnShowVideoStatus);
		}
        protected override void RemoveListeners()
		{
			SwitchCurrVideoSignal.RemoveListener(OnSwitchCurrVideo);
			PlayerEndSignal.RemoveListener(OnPlayerEnd);
			ButtonClickSignal.RemoveListener(OnButtonClick);
			UIShowVideoStatusSignal.RemoveListener(OnShowVideoStatus);
			
			base.RemoveListeners();
		}
		
		[Inject]
		public DIYVideoRecordData RecordData {get; set;}
		
		[Inject]
		public DIYVideoUISwitchCurrVideoSignal SwitchCurrVideoSignal {get; set;}
		
		[Inject]
		public GameRecordStateModel gameRecordStateModel { get; set; }
  		#endregion
  		
  		#region Init Contents
		public Canvas Canvas
		{
			get { return _canvas; }
		}
		
		public Vector3 CommentAreaWorldPos
		{
			get
			{
				RectTransform contentTrans = _contentSizeFitter.MainContent.RectTrans;
				// Returns the world position of a point one content height below the content's
				// local origin. For example, with sizeDelta.y 800 the local point (0, -800, 0) is
				// converted to world space.
				return contentTrans.TransformPoint(0f,  - contentTrans.sizeDelta.y, 0);
			}
		}
		
		private DIYVideoUIMainVideoArea _videoArea;
		
		public void InitContents()
		{
			// With no current video selected, the newest one (the last in the list) becomes
			// current. With an empty list it stays null, and the close button is left as it was.
			if (RecordData.CurrVideoData == null && RecordData.VideoDatas.Count > 0)
			{
				RecordData.CurrVideoData = RecordData.VideoDatas[RecordData.VideoDatas.Count - 1];
			}
			
			_canvas.worldCamera.depth = 12;
			_contentSizeFitter.Canvas = _canvas;
			
			_contentSizeFitter.InitContents();
			
			_videoArea = _contentSizeFitter.MainContent.VideoArea;
			_videoArea.FullScreenParent = transform;
			
			if (RecordData.CurrVideoData != null)
			{
				// The close button is shown only when the current video has been posted.
				_owner.EnableCloseButton(RecordData.CurrVideoData.IsPosted);
			}
		}
		
		/// <summary>
		/// Runs when video data changed
		/// </summary>
		/// <param name="videoData"></param>
		private void OnSwitchCurrVideo(DIYVideoData videoData)
		{
			// A switch is ignored while the video is full screen, so the playing video is not
			// interrupted.
			if (IsInFullScreenMode)
			{
				return;
			}
			
			StopNewVideoFlow();
			
			// Old content is cleared at once and rebuilt 0.5 s later. CurrVideoData is assigned
			// inside the callback, so InitContents reads the new video.
			_contentSizeFitter.CleanContents();
			
			StartCoroutine(TallenorWait.WaitForTime(0.5f, () =>
			{
				// New Data
				RecordData.CurrVideoData = videoData;
				
				_contentSizeFitter.InitContents();
				
				_owner.EnableCloseButton(videoData.IsPosted);
				
				ShowPostButtonEffect(videoData);
			}));
		}
		
		public void WillClose()
		{
			StopNewVideoFlow();
			_contentSizeFitter.MainContent.StopStatusEffect();
		}
		#endregion
		
		#region Button Click
		[Inject]
		public TallenorUIButtonClickSignal ButtonClickSignal {get; set;}	
        
		private void OnButtonClick(TallenorUINormalButton button)
		{	
			// Post only hides the hand hint here. Play and exit run the full-screen player steps.
			switch (button.ButtonID)
			{
			case TallenorUIButtonID.DIY_VideoPlay:
				
				PlayVideo();
				
				break;
				
			case TallenorUIButtonID.DIY_VideoExit:
				
				ExitVideo();
				
				break;

			case TallenorUIButtonID.DIY_VideoPost:
				if (m_HandClick_post != null)
				{
					m_HandClick_post.SetActive(false);
				}

				break;
			}
		}
		
		[Inject]
		public DIYVideoUIShowVideoStatusSignal UIShowVideoStatusSignal {get; set;}
		
		private void PlayVideo()
		{
			if (!_videoArea.CanPlay)
			{
				return;
			}
			
			_contentSizeFitter.MainContent.StopStatusEffect();
			
			// Order matters: the full-screen transition completes first, then the video scene
			// loads, and only then does StartPlayer run.
			_videoArea.EnterFullScreenMode(() =>
			{
				StartCoroutine(LoadVideoPlayerAsync(StartPlayer));
			});
		}
		
		private void ExitVideo()
		{
			// Only acts after StartPlayer has set the flag. Because both the exit button and the
			// player-end signal route here, the second of the two calls is ignored.
			if (!_isVideoPlaying)
			{
				return;
			}
			
			StopPlayer();
			
			StartCoroutine(UnloadVideoPlayerAsync(() =>
			{
				_videoArea.ExitFullScreenMode(null);
			}));
		}
		
		private void StartPlayer()
		{
			_videoArea.EnterPlayMode();
			_mainEntity.gameObject.SetActive(false);
			
			StartPlayerSignal.Dispatch();
			_isVideoPlaying = true;
		}
		
		private void StopPlayer()
		{
			// The flag is cleared before anything else, so another exit during the unload
			// coroutine returns at the guard.
			_isVideoPlaying = false;
			
			ExitPlayerSignal.Dispatch();
			_mainEntity.gameObject.SetActive(true);
			_videoArea.ExitPlayMode();
		}
		
		private void OnShowVideoStatus(bool isNewVideo)
		{
			DIYVideoData videoData = RecordData.CurrVideoData;
			
			if (videoData == null)
			{
				return;
			}
			
			// An old video only gets the post-button highlight. A new one cancels any running flow
			// and starts a fresh one.
			if (!isNewVideo)
			{
				ShowPostButtonEffect(videoData);
				return;
			}
			
			// Stop Current new video pre-flow
			StopNewVideoFlow();
			
			// Start new video flow
			_newVideoFlowEnumerator = ShowNewVideoFlow(videoData);
			StartCoroutine(_newVideoFlowEnumerator);
		}
		
		private void ShowPostButtonEffect(DIYVideoData videoData)
		{
			// Check is posted
			if (videoData == null || videoData.IsPosted)
			{
				return;
			}
			
			_contentSizeFitter.MainContent.ShowPostButtonEffect();

			if (!gameRecordStateModel.IsFTUEFinished)
			{
				m_HandClick_post.SetActive(true);
			}
		}
		
		[Inject]
		public DIYVideoStartPlayerSignal StartPlayerSignal {get; set;}
		
		[Inject]
		public DIYVideoExitPlayerSignal ExitPlayerSignal {get; set;}
		
		[Inject]
		public DIYVideoPlayerEndSignal PlayerEndSignal {get; set;}
		
		private void OnPlayerEnd()
		{
			ExitVideo();
		}
		#endregion
		
		#region Full Screen Mode
		public bool IsInFullScreenMode
		{
			get { return _videoArea.InFullScreenMode; }
		}
		
		private bool _isVideoPlaying;
		private IEnumerator _newVideoFlowEnumerator;
		private IEnumerator _randomCommentEnumerator;
		
		private IEnumerator LoadVideoPlayerAsync(System.Action endAction)
		{
			// endAction runs only after the scene has fully loaded and two more frames have ended.
			yield return SceneManager.LoadSceneAsync(_videoSceneName, LoadSceneMode.Additive);
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			if (endAction != null)
			{
				endAction();
			}
		}
		
		private IEnumerator UnloadVideoPlayerAsync(System.Action endAction)
		{
			yield return new WaitForEndOfFrame();
			yield return SceneManager.UnloadSceneAsync(_videoSceneName);
			yield return new WaitForEndOfFrame();
			// The AsyncOperation from UnloadUnusedAssets is not yielded; only one more frame
			// passes before endAction runs.
			Resources.UnloadUnusedAssets();
			yield return new WaitForEndOfFrame();
			
			if (endAction != null)
			{
				endAction();
			}
		}
		#endregion
		
		#region New Video Flow
		[Inject]
		public TallenorUIButtonTriggerClickSignal UIButtonTriggerClickSignal {get; set;}
		
		[SerializeField]
		private ScrollRect _scrollRect;
		
		private ScrollRect ScrollRect
		{
			get
			{
				if (_scrollRect == null)
				{
					// When no ScrollRect is assigned, falls back to the first one found under the
					// main entity and caches it.
					_scrollRect = _mainEntity.GetComponentInChildren<ScrollRect>();
				}
				return _scrollRect;
			}
		}
		
		private IEnumerator ShowNewVideoFlow(DIYVideoData videoData)
		{
			// Show new video effect
			_contentSizeFitter.MainContent.RefreshVideoStatus();
			
			yield return new WaitForSeconds(2f);
			
			// Play video
			PlayVideo();
			
			// Resumes once full screen ends. If PlayVideo returned early because the video cannot
			// play, this passes immediately.
			yield return new WaitWhile(() => _videoArea.InFullScreenMode);
			
			_randomCommentEnumerator = ShowRandomComments();
			
			yield return _randomCommentEnumerator;
			
			// Show post button
			ShowPostButtonEffect(videoData);
		}
		
		private void StopNewVideoFlow()
		{
			// Returns when no flow is running. Random comments are only started from the flow, so
			// nothing else needs stopping.
			if (_newVideoFlowEnumerator == null)
			{
				return;
			}
			
			StopRandomComments();
			_contentSizeFitter.MainContent.StopPostButtonEffect();
			
			StopCoroutine(_newVideoFlowEnumerator);
			
			_newVideoFlowEnumerator = null;
		}
		
		private IEnumerator ShowRandomComments()
		{
			if (ScrollRect != null)
			{
				ScrollRect.StopMovement();
				// Scrolling is disabled and its motion stopped so user drags cannot move the
				// content while it is being tweened.
				ScrollRect.enabled = false;
				yield return ScrollContentToPos(ScrollRect.content, _commentShowPosY);
			}
			
			
			yield return new WaitForSeconds(0.5f);
			
			// The integer Range excludes its maximum, so 1 to 3 comments are added, each followed
			// by a 0.5–1 s pause.
			int commentCount = Random.Range(1, 4);
			
			for (int i = 0; i < commentCount; i ++)
			{
				_contentSizeFitter.MainContent.AddRandomComment();
				
				float commentInterval = Random.Range(0.5f, 1f);
				
				yield return new WaitForSeconds(commentInterval);
			}
			
			yield return new WaitForSeconds(0.5f);
			
			if (ScrollRect != null)
			{
				yield return ScrollContentToPos(ScrollRect.content, 0);
				ScrollRect.enabled = true;
			}
		}
		
		private void StopRandomComments()
		{
			if (_randomCommentEnumerator == null)
			{
				return;
			}
			
			if (ScrollRect != null)
			{
				// Cancels any scroll tween and re-enables scrolling. A coroutine stopped midway
				// would otherwise leave the ScrollRect disabled.
				LeanTween.cancel(ScrollRect.content.gameObject);
				ScrollRect.enabled = true;
			}
			
			StopCoroutine(_randomCommentEnumerator);
			
			_randomCommentEnumerator = null;
		}
		
		private IEnumerator ScrollContentToPos(RectTransform contentTrans, float posY)
		{
			if (contentTrans == null)
			{
				yield break;
			}
			
			float time = 0.3f;
			
			// Existing tweens on the content are cancelled first so repeated calls don't stack.
			// The coroutine then waits the full 0.3 s tween time.
			LeanTween.cancel(contentTrans.gameObject);
			LeanTween.moveLocalY(contentTrans.gameObject, posY, time);
			
			yield return new WaitForSeconds(time);
		}
		#endregion
	}
}
