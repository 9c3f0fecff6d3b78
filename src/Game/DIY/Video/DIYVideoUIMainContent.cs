/*
 * Drives the main panel for the current video: copies RecordData.CurrVideoData into the video,
 * status, title and per-comment areas, and keeps the comment list growing. Comments arrive through
 * DIYVideoUIAddCommentAreaSignal or, once the video is posted, from a timer in Update that
 * generates a random follower comment every 5 to 20 seconds by default. Each new comment area is
 * instantiated under this panel, and OnSizeChanged is raised so the size fitter realigns. Clean
 * destroys the comment areas and resets the follower bookkeeping that Init builds.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.DIY.Request;
using ZenmeNia;
using strange.extensions.signal.impl;
using Game.DIY;
using Game.DIY.Customized;
using TabTale;

namespace Game.DIY.Video
{
    public class DIYVideoUIMainContent : DIYVideoUIBaseContent
    {
        private DIYVideoData _videoData;

        [SerializeField]
        private DIYVideoUIMainVideoArea _videoArea;

        private RectTransform _videoCloneTrans;

        [SerializeField]
        private DIYVideoUIStatusArea _statusArea;

        [SerializeField]
        private DIYVideoUITitleArea _titleArea;

        [SerializeField]
        private DIYVideoUICommentArea _commentsAreaPrefab;

        [SerializeField]
        private List<DIYVideoUICommentArea> _commentsAreas;

        /// <summary>
        /// Seconds between automatic comments; a fresh value is drawn from this range after each
        /// attempt.
        /// </summary>
        [SerializeField]
        private TallenorFloatRange _deltaIntervalRange = new TallenorFloatRange(5f, 20f);

        /// <summary>
        /// Holds the level each follower first commented with, so later generated comments by the
        /// same follower reuse it.
        /// </summary>
        private Dictionary<string, DIYVideoUICommentLevel> _commentFollowerLevels;
        private TallenorRandomIdGenerator _commentFollowerIdGenerator;

        private bool _isAutoUpdateEnabled;

        private float _deltaInterval;

        /// <summary>
        /// Follower of the most recent comment area, used to avoid two generated comments in a row
        /// from one follower.
        /// </summary>
        private string _lastCommendFollowerId = string.Empty;

        [Inject]
        public DIYVideoUIAddCommentAreaSignal UIAddCommentAreaSignal { get; set; }

        [Inject]
        public DIYVideoUIPostCurrVideoSignal UIPostCurrVideoSignal { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            UIAddCommentAreaSignal.AddListener(OnAddComment);
            UIPostCurrVideoSignal.AddListener(OnPostCurrVideo);
        }

        protected override void RemoveListeners()
        {
            UIPostCurrVideoSignal.RemoveListener(OnPostCurrVideo);
            UIAddCommentAreaSignal.RemoveListener(OnAddComment);
            base.RemoveListeners();
        }

        private void Update()
        {
            AutoUpdate();
        }

        public override float SizeRatio { get { return 0.625f; } }

        public override void Init()
        {
            // InitData must come first, because InitArea hands _videoData to each area before
            // calling its Init.
            InitData();
            InitVideo();
            InitStatus();
            //When first appear, ignore title visible control
            InitTitle();
            InitComments();
        }

        public override void Clean()
        {
            CleanVideo();
            CleanStatus();
            CleanTitle();
            CleanComments();
        }

		/// <summary>
		/// Areas read VideoData inside Init, so it is assigned first; CleanArea reverses the order
		/// and clears it after Clean.
		/// </summary>
		private void InitArea(DIYVideoUIBaseArea area)
		{
			area.VideoData = _videoData;
			area.Init();
		}

		private void CleanArea(DIYVideoUIBaseArea area)
		{
			area.Clean();
			area.VideoData = null;
		}

        private void InitData()
        {
            _videoData = RecordData.CurrVideoData;
        }

        public DIYVideoUIMainVideoArea VideoArea { get { return _videoArea; } }

        private void InitVideo()
        {
            InitArea(_videoArea);
        }

        private void CleanVideo()
        {
            CleanArea(_videoArea);
        }

        private void InitStatus()
        {
            InitArea(_statusArea);
        }

        private void CleanStatus()
        {
            CleanArea(_statusArea);
        }

        public void RefreshVideoStatus()
        {
            _statusArea.RefreshStatus();
        }

        public void StopStatusEffect()
        {
            _statusArea.StopGrowEffect();
        }

        private void InitTitle()
        {
            InitArea(_titleArea);
        }

        private void CleanTitle()
        {
            CleanArea(_titleArea);
        }

		public void ShowPostButtonEffect()
		{
            _titleArea.ShowPostButtonEffect();
		}

		public void StopPostButtonEffect()
		{
			_titleArea.StopPostButtonEffect();
		}

		private void InitComments()
		{
			if (_videoData == null)
			{
				return;
			}

			List<DIYVideoCommentData> comments = _videoData.CommentDatas;
			_commentsAreas = new List<DIYVideoUICommentArea>();

			List<DIYRequestFollowerConfigData> followers = DIYRequestConfigData.Instance.FollowerDatas;
			// Both are sized by the follower config count, and the generator's ids index into that
			// same follower list in GenerateCommentData.
			_commentFollowerLevels = new Dictionary<string, DIYVideoUICommentLevel>(followers.Count);
			_commentFollowerIdGenerator = new TallenorRandomIdGenerator(followers.Count);

			foreach (DIYVideoCommentData commentData in comments)
			{
                DIYVideoUICommentArea commentArea = GenerateCommentArea(commentData);
				_commentsAreas.Add(commentArea);
			}

			// Unposted videos show their stored comments but get no automatic ones until
			// DIYVideoUIPostCurrVideoSignal reports a post.
			EnableAutoUpdate(_videoData.IsPosted);
		}

		private void CleanComments()
		{
			EnableAutoUpdate(false);

			if (_commentsAreas != null) 
			{
				foreach (DIYVideoUICommentArea commentArea in _commentsAreas)
				{
					Destroy(commentArea.gameObject);
				}
				_commentsAreas = null;
			}

			_commentFollowerLevels = null;
			_commentFollowerIdGenerator = null;

			_lastCommendFollowerId = string.Empty;
		}

		private DIYVideoUICommentArea GenerateCommentArea(DIYVideoCommentData commentData)
		{
			DIYVideoUICommentArea commentArea = TallenorLoad.Instantiate<DIYVideoUICommentArea>(_commentsAreaPrefab.gameObject, transform, TallenorLoad.TransStayOption.Local);
			commentArea.CommentData = commentData;
            InitArea(commentArea);

			//Follower comment levels
			if (!_commentFollowerLevels.ContainsKey(commentData.FollowerId))
			{
                _commentFollowerLevels.Add(commentData.FollowerId, commentData.Level);
            }

			_lastCommendFollowerId = commentData.FollowerId;

			return commentArea;
		}

        private DIYVideoCommentData GenerateCommentData()
        {
            if (_videoData == null)
            {
                return null;
            }
            // Generation stops at 10 comments on the video, counting both stored and added ones.
            if (_videoData.CommentDatas.Count >= 10)
            {
                return null;
            }

            
            //Follower id
            List<DIYRequestFollowerConfigData> followerConfigs = DIYRequestConfigData.Instance.FollowerDatas;
            DIYRequestFollowerConfigData followerConfig = followerConfigs[_commentFollowerIdGenerator.RandomId];
            if (followerConfig == null)
            {
                return null;
            }
            // A repeat of the last follower triggers one redraw; the second draw is used even if
            // it matches again.
            if (followerConfig.Id == _lastCommendFollowerId)
            {
                followerConfig = followerConfigs[_commentFollowerIdGenerator.RandomId];
                if (followerConfig == null)
                {
                    return null;
                }
            }
            string followerId = followerConfig.Id;

            //Follower comment levels
            DIYVideoUICommentLevel commentLevel;
            if (_commentFollowerLevels.ContainsKey(followerId))
            {
                commentLevel = _commentFollowerLevels[followerId];
            }
			else
			{
				// Draws 0 to 199, and values below 180 give Normal, so a new follower is Normal 90
				// percent of the time and High 10 percent.
				int levelRand = UnityEngine.Random.Range(0, 200);
				commentLevel = ((levelRand < 180) ? DIYVideoUICommentLevel.Normal : DIYVideoUICommentLevel.High);
			}

            return _videoData.GenerateContentCommentData(commentLevel, followerId);
        }

        private void OnAddComment(DIYVideoCommentData commentData)
        {
            AddComment(commentData);
        }

        private void AddComment(DIYVideoCommentData commentData)
        {
            TallenorAudio.PlaySound(TallenorAudioID.Button_Click_06, false);

            DIYVideoUICommentArea commentArea = GenerateCommentArea(commentData);
            // Relies on InitComments having created _commentsAreas.
            _commentsAreas.Add(commentArea);
            
            // Lets the size fitter realign the panels for the added area.
            if (OnSizeChanged != null)
            {
                OnSizeChanged();
            }
        }

        private void OnPostCurrVideo()
        {
            if (_videoData == null)
            {
                return;
            }
            EnableAutoUpdate(_videoData.IsPosted);
        }

        private void EnableAutoUpdate(bool enable)
        {
            // Only a change of state acts, so enabling again does not restart a running countdown.
            if (_isAutoUpdateEnabled == enable)
            {
                return;
            }
            _isAutoUpdateEnabled = enable;
			if (_isAutoUpdateEnabled)
			{
				ResetDeltaInterval();
			}
		}

		private void ResetDeltaInterval()
		{
			_deltaInterval = UnityEngine.Random.Range(_deltaIntervalRange.From, _deltaIntervalRange.To);
		}

        private void AutoUpdate()
        {
            if (!_isAutoUpdateEnabled)
            {
                return;
            }

			// Counts down by frame time; when it reaches zero an attempt is made and a new
			// interval is drawn, even if no comment was generated.
			if (_deltaInterval > 0)
			{
				_deltaInterval -= Time.deltaTime;
				return;
			}

			AddRandomComment();
			ResetDeltaInterval();
        }

        public void AddRandomComment()
        {
            DIYVideoCommentData commentData = GenerateCommentData();
            if (commentData == null)
            {
                return;
            }
            // The comment is stored on the video data before its area is built, so it also counts
            // toward the limit of 10.
            _videoData.AddCommentData(commentData);
            AddComment(commentData);
        }
        
    }
}
