/*
 * Runs the request flow on the map. It generates requests from mission data and opens the follower
 * and content panels from buttons. It sends the player into the DIY scene for a chosen request
 * and, on return, shows the result inside the video popup. The flow starts on
 * DIYRequestSystemStartupSignal and ends with DIYRequestSystemProcessFinishSignal.
 * _isPanelProcessing, set while the follower panel or video popup is open, pauses the request
 * timer and blocks the video and order buttons; _currContentData carries the chosen request from
 * the panels to the result.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using Game.DIY.Video;
using Game.GLD;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DIY.Request
{
    public class DIYRequestSystem : GameView
    {
        /// <summary>
        /// Follower ids currently free for a new request; see WaitingFollowerIds.
        /// </summary>
        private HashSet<string> _waitingFollowerIds;

        [SerializeField]
        private Transform _panelParent;

        /// <summary>
        /// Range in seconds for the delay before a new request appears; a fresh value is drawn from
        /// it on each startup.
        /// </summary>
        [SerializeField]
        private TallenorFloatRange _contentGenerateDelayTime = new TallenorFloatRange(3f, 10f);

        [Inject]
        public DIYRequestSystemStartupSignal RequestSystemStartupSignal { get; set; }

        [Inject]
        public DIYRequestSystemProcessFinishSignal RequestSystemProcessFinishSignal { get; set; }

        [Inject]
        public DIYRequestConfigData ConfigData { get; set; }

        [Inject]
        public DIYRequestData RequestData { get; set; }

        [Inject]
        public GameRecordStateModel RecordStateModel { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();

            ButtonClickSignal.AddListener(OnButtonClick);

            RequestSystemStartupSignal.AddListener(OnSystemStartup);
        }

        protected override void RemoveListeners()
        {
            ButtonClickSignal.RemoveListener(OnButtonClick);

            RequestSystemStartupSignal.RemoveListener(OnSystemStartup);

            base.RemoveListeners();
        }

        /// <summary>
        /// Each startup starts one generation coroutine, which makes at most one request. With a
        /// current video, the popup handles the result and the status, and finishing waits for the
        /// popup to close. Without one, no result can be shown, so the processing id is cleared and
        /// finishing is reported at once.
        /// </summary>
        private void OnSystemStartup()
        {
            StartCoroutine(GenerateRandomContent());

            if (HasCurrVideo)
            {
                ShowVideoPopup();
            }
            else
            {
                CancelProcessingContent();

                OnSystemProcessFinish();
            }
        }

        private void OnSystemProcessFinish()
        {
            RequestSystemProcessFinishSignal.Dispatch();
        }

        [Inject]
        public DIYRequestContentAmountChangedSignal ContentAmountChangedSignal { get; set; }

        [Inject]
        public GLDControl GLDControl { get; set; }

        /// <summary>
        /// Built on first use: every configured follower id, minus those that already have a stored
        /// request. After that, GenerateContent removes ids and RemoveCurrContent adds them back,
        /// so the set stays current without a rebuild.
        /// </summary>
        private HashSet<string> WaitingFollowerIds
        {
            get
            {
                if (_waitingFollowerIds == null)
                {
                    List<DIYRequestFollowerConfigData> followerDatas = ConfigData.FollowerDatas;
                    _waitingFollowerIds = new HashSet<string>();
                    foreach (DIYRequestFollowerConfigData followerData in followerDatas)
                    {
                        if (_waitingFollowerIds.Contains(followerData.Id)) 
                        {
                            continue;
                        }

                        _waitingFollowerIds.Add(followerData.Id);
                    }

                    List<DIYRequestContentData> contentDatas = RequestData.ContentDatas;
                    foreach (DIYRequestContentData contentData in contentDatas)
                    {
                        if (_waitingFollowerIds.Contains(contentData.FollowerId)) 
                        {
                            _waitingFollowerIds.Remove(contentData.FollowerId);
                        }
                    }
                }

                return _waitingFollowerIds;
            }
        }

        private IEnumerator GenerateRandomContent()
        {
            if (!RecordStateModel.IsFTUEFinished)
            {
                //第1次进入：FTUE
                if (RequestData.ContentDatas.Count <= 0)
                {
                    // During FTUE, a request is made without delay only when none is stored and
                    // the flow step is 4 or more; in every FTUE case the coroutine ends here.
                    if (RecordStateModel.GameFlowStep >= 4)
                    {
                        GenerateContent();
                    }
                }

                yield break;
            }

            // The countdown only runs on frames when no panel is processing. Example: a draw of 5
            // s with a panel open for 2 s in between takes about 7 s of real time.
            float delayTime = Random.Range(_contentGenerateDelayTime.From, _contentGenerateDelayTime.To);
            while (delayTime > 0)
            {
                yield return new WaitForEndOfFrame();

                if (!_isPanelProcessing)
                {
                    delayTime -= Time.deltaTime;
                }
            }

            GenerateContent();
        }

        private void GenerateContent()
        {
            // Does nothing once CONTENT_MAX_COUNT (3) requests are stored.
            if (IsRequestContentFull) 
            {
                return;
            }

            List<string> waitingList = new List<string>(WaitingFollowerIds);
            string wantFollowerId = TallenorData.GetRandomItem(waitingList);

            // When no follower is free, falls back to any configured follower, so one follower can
            // hold two requests. If that pick also gives nothing, the id passed on stays null or
            // empty.
            if (string.IsNullOrEmpty(wantFollowerId))
            {
                DIYRequestFollowerConfigData followerConfigData = TallenorData.GetRandomItem(ConfigData.FollowerDatas);
                if (followerConfigData != null)
                {
                    wantFollowerId = followerConfigData.Id;
                }
            }

            // The new request takes NextContentId; the save inside AddContentData stores the
            // counter after it is incremented.
            DIYRequestContentData contentData = GLDControl.MissionUnit.GenerateRequestContent(RequestData.NextContentId, wantFollowerId);

            RequestData.NextContentId++;

            // Removes the follower the generator actually chose, which may differ from the one
            // asked for.
            WaitingFollowerIds.Remove(contentData.FollowerId);

            RequestData.AddContentData(contentData);
            
            // Lets listeners such as the request badge count the requests again.
            ContentAmountChangedSignal.Dispatch();
        }

        private void FinishCurrContent(int stepCompleteCount)
        {
            if (_currContentData == null)
            {
                return;
            }

            // Complete only when every step was done. Example: with 3 steps, a count of 3 gives an
            // Excellent comment and the statistics flag, while 2 gives a Normal comment. A request
            // with no steps always counts as complete.
            bool isCompleted = (stepCompleteCount >= _currContentData.StepDatas.Count);

            CommitRequestFollowerComment(_currContentData, isCompleted);

            if (isCompleted)
            {
                GLDControl.StatisticsUnit.CompleteFlag(Game.GLD.GLDStatisticsFlagType.CompleteRequest, true);
            }
            RemoveCurrContent();
        }

        private void RemoveCurrContent()
        {
            if (_currContentData == null)
            {
                return;
            }

            // Only followers still in the configuration go back into the waiting pool.
            if (ConfigData.HasFollower(_currContentData.FollowerId))
            {
                WaitingFollowerIds.Add(_currContentData.FollowerId);
            }

            // Removes the request, clears the processing id and notifies listeners together, so
            // the badge and later popups no longer see the finished request.
            RequestData.RemoveContentData(_currContentData);
            _currContentData = null;

            CancelProcessingContent();
            
            ContentAmountChangedSignal.Dispatch();
        }

        private bool HasRequestContent
        {
            get { return RequestData.ContentDatas.Count > 0; }
        }

        private bool IsRequestContentFull
        {
            get { return RequestData.ContentDatas.Count >= DIYRequestConfigData.CONTENT_MAX_COUNT; }
        }

        private void CancelProcessingContent()
        {
            RequestData.ProcessingContentId = -1;
        }

        private bool _isPanelProcessing = false;

        private DIYRequestContentPanel _contentPanel;

        private DIYRequestContentData _currContentData;

        /// <summary>
        /// Ignored while a content panel exists. _currContentData is set before the panel is
        /// created, so later steps see the chosen request.
        /// </summary>
        private void ShowContentPanel(DIYRequestFollowerAvatar avatar)
        {
            if (_contentPanel != null || avatar == null) 
            {
                return;
            }

            _currContentData = avatar.ContentData;
            
            _contentPanel = TallenorLoad.Instantiate<DIYRequestContentPanel>(DIYRequestConfigData.CONTENT_PANEL_ASSET_PATH, _panelParent, TallenorLoad.TransStayOption.Local);
            _contentPanel.ContentData = _currContentData;

            RectTransform avatarRectTrans = avatar.transform as RectTransform;
            // Without a RectTransform, the panel keeps its default arrow offset and start
            // position.
            if (avatarRectTrans == null) 
            {
                return;
            }

            // Example: an anchored y of 100 and a height of 80 give an arrow offset of 140.
            _contentPanel.ArrowOffsetY = avatarRectTrans.anchoredPosition.y + (avatarRectTrans.sizeDelta.y / 2);
            _contentPanel.StartWorldPos = avatarRectTrans.position;
        }

        private void HideContentPanel(System.Action endAction = null)
        {
            // Only a fully shown panel is hidden. Otherwise endAction is not called, so the steps
            // chained after it by the Go and Close buttons do not run either.
            if (_contentPanel == null || !_contentPanel.IsShowed) 
            {
                return;
            }

            // Destroying the panel and clearing the field wait for the hide animation; endAction
            // runs last, so a following ShowContentPanel finds _contentPanel null.
            _contentPanel.Hide(() => {

                Destroy(_contentPanel.gameObject);
                _contentPanel = null;

                if (endAction != null) 
                {
                    endAction();
                }
            });
        }

        private void SwitchContentPanel(DIYRequestFollowerAvatar avatar)
        {
            if (avatar == null) 
            {
                return;
            }

            // The same request is already selected, so there is nothing to switch.
            if (avatar.ContentData == _currContentData)
            {
                return;
            }

            if (_contentPanel == null) 
            {
                ShowContentPanel(avatar);
            }
            else
            {
                // The panel is still animating, so the click is dropped rather than queued.
                if (!_contentPanel.IsShowed) 
                {
                    return;
                }
                
                HideContentPanel(() => {

                    ShowContentPanel(avatar);
                });
            }
        }

        private DIYRequestFollowerPanel _followerPanel;

        private void ShowFollowerPanel()
        {
            if (_followerPanel != null)
            {
                return;
            }

            // Pauses the request timer and blocks the video and order buttons until
            // HideFollowerPanel completes.
            _isPanelProcessing = true;

            _followerPanel = TallenorLoad.Instantiate<DIYRequestFollowerPanel>(DIYRequestConfigData.FOLLOWER_PANEL_ASSET_PATH, _panelParent, TallenorLoad.TransStayOption.Local);
            // The first avatar's content opens only after the follower panel has finished showing.
            _followerPanel.OnShowed += () => {

                DIYRequestFollowerAvatar firstAvatar = _followerPanel.FirstAvatar;

                ShowContentPanel(firstAvatar);
            };
        }

        private void HideFollowerPanel(System.Action endAction = null)
        {
            if (_followerPanel == null)
            {
                return;
            }

            _followerPanel.Hide(() => {

                Destroy(_followerPanel.gameObject);
                _followerPanel = null;

                // Cleared only after the hide finishes, so the buttons stay blocked during the
                // animation.
                _isPanelProcessing = false;

                if (endAction != null)
                {
                    endAction();
                }
            });
        }

        private void ShowRequestResult()
        {
            // The result panel is placed on the video popup's canvas, so a popup must be open.
            if (_videoPopup == null)
            {
                return;
            }

            Transform videoPanelParent = _videoPopup.PanelCanvas.transform;
            Vector3 closeBtnWorldPos = _videoPopup.CommentAreaWorldPos;

            DIYRequestResultPanel resultPanel = TallenorLoad.Instantiate<DIYRequestResultPanel>(DIYRequestConfigData.RESULT_PANEL_ASSET_PATH, videoPanelParent, TallenorLoad.TransStayOption.Local);
            resultPanel.ContentData = _currContentData;
            resultPanel.CloseWorldPos = closeBtnWorldPos;
            // Closing the result panel drives the next steps: finishing the request, then showing
            // the video status.
            resultPanel.OnClosed += OnRequestResultShowed;
        }

        /// <summary>
        /// Finishes and removes the request using the player's completed step count, destroys the
        /// result panel, then shows the video status.
        /// </summary>
        private void OnRequestResultShowed(DIYRequestResultPanel resultPanel)
        {
            FinishCurrContent(resultPanel.StepCompleteCount);

            Destroy(resultPanel.gameObject);

            ShowVideoStatus();
        }

        [Inject]
        public DIYVideoUIShowVideoStatusSignal UIShowVideoStatusSignal { get; set; }

        [Inject]
        public DIYVideoUIAddCommentAreaSignal UIAddCommentAreaSignal { get; set; }

        [Inject]
        public DIYVideoUIPostCurrVideoSignal UIPostCurrVideoSignal { get; set; }

        [Inject]
        public DIYVideoRecordData VideoRecordData { get; set; }

        private DIYVideoUIPopup _videoPopup;

        private void ShowVideoPopup()
        {
            if (_videoPopup != null)
            {
                return;
            }

            // Set before the popup is created, so the timer and buttons stay paused until
            // CloseVideoPopup's callback clears it.
            _isPanelProcessing = true;

            _videoPopup = TallenorLoad.Instantiate<DIYVideoUIPopup>("video/diy_video_popup", null, TallenorLoad.TransStayOption.Non);
            _videoPopup.ShowOnStart = false;
            // OnVideoPopupShowed picks the next step once Show calls back.
            _videoPopup.Show(OnVideoPopupShowed);
        }

        private void CloseVideoPopup()
        {
            // Closing is refused while the popup is in full screen mode.
            if (_videoPopup == null || _videoPopup.IsInFullScreenMode)
            {
                return;
            }

            DIYVideoUIPopup videoPopup = _videoPopup;
            // The field and the current video are cleared before the close animation, so
            // HasCurrVideo is false at the next startup and ShowVideoPopup can create a new popup.
            _videoPopup = null;

            VideoRecordData.CurrVideoData = null;
            
            videoPopup.Close(() => {

                Destroy(videoPopup.gameObject);

                _isPanelProcessing = false;

                // The end of the flow is reported only after the popup is destroyed.
                OnSystemProcessFinish();
            });
        }

        private void OnVideoPopupShowed()
        {
            // The Go button sets ProcessingContentId before entering the DIY scene. If that id
            // still resolves to a stored request, its result is shown first; otherwise only the
            // status is shown.
            _currContentData = RequestData.CurrContentData;
            if (_currContentData == null)
            {
                ShowVideoStatus();
            }
            else
            {
                ShowRequestResult();
            }
        }

        private bool HasCurrVideo
        {
            get { return VideoRecordData.CurrVideoData != null;}
        }

        private void CommitRequestFollowerComment(DIYRequestContentData contentData, bool completed)
        {
            DIYVideoData videoData = VideoRecordData.CurrVideoData;
            // A comment needs a current video to attach to.
            if (videoData == null || contentData == null)
            {
                return;
            }
            
            DIYVideoUICommentLevel commentLevel = completed ? DIYVideoUICommentLevel.Excellent : DIYVideoUICommentLevel.Normal;

            DIYVideoCommentData commentData = videoData.GenerateContentCommentData(commentLevel, contentData.FollowerId);
            if (commentData == null)
            {
                return;
            }

            videoData.AddCommentData(commentData);

            UIAddCommentAreaSignal.Dispatch(commentData);
        }

        private void PostCurrVideo()
        {
            DIYVideoData videoData = VideoRecordData.CurrVideoData;
            // IsPosted limits posting to once per video; the flag is saved before the UI signal is
            // sent and the popup closes.
            if (videoData == null || videoData.IsPosted)
            {
                return;
            }

            videoData.IsPosted = true;
            VideoRecordData.Save();
            UIPostCurrVideoSignal.Dispatch();

            CloseVideoPopup();
        }

        private void ShowVideoStatus()
        {
            DIYVideoData videoData = VideoRecordData.CurrVideoData;
            // The status is committed only the first time for each video: the like count goes to
            // the leaderboard and IsStatusShowed is saved. On later calls the signal is still
            // sent, with false.
            bool showStatus = ((videoData != null) && !videoData.IsStatusShowed);
            if (showStatus)
            {
                videoData.IsStatusShowed = true;
                VideoRecordData.Save();

                GLDControl.LeaderboardUnit.CommitMainRoleLikes(videoData.LikeCount, true, true);
            }

            UIShowVideoStatusSignal.Dispatch(showStatus);
        }

        [Inject]
        public TallenorUIButtonClickSignal ButtonClickSignal { get; set; }

        private void OnButtonClick(TallenorUINormalButton button)
        {
            switch (button.ButtonID) 
            {
            case TallenorUIButtonID.Map_Btn_Video:
                {
                    // The video and order buttons do nothing while a panel flow is running.
                    if (_isPanelProcessing)
                    {
                        break;
                    }

                    ShowVideoPopup();
                }
                break;

            case TallenorUIButtonID.Map_Btn_Order:
                {
                    if (_isPanelProcessing) 
                    {
                        break;
                    }

                    // Opens the follower panel only when at least one request is stored.
                    if (HasRequestContent)
                    {
                        ShowFollowerPanel();
                    }
                }
                break;
                
            case TallenorUIButtonID.DIY_Request_Avatar:
                {
                    // The cast gives null for other button types, and SwitchContentPanel ignores
                    // null.
                    SwitchContentPanel(button as DIYRequestFollowerAvatar); 
                }
                break;

            case TallenorUIButtonID.DIY_Request_Content_Go:
                {
                    // Both panels close in turn before the scene change. The scene type and
                    // ProcessingContentId set here are read back through CurrContentData when the
                    // video popup opens later.
                    HideContentPanel(() => {

                        HideFollowerPanel(() => {

                            if (_currContentData == null)
                            {
                                return;
                            }

                            DIYConfigData.Instance.CurrSceneType = _currContentData.SceneType;
                            RequestData.ProcessingContentId = _currContentData.Id;
                            TallenorMainController.EnterScene(TallenorSceneID.DIY);
                        });
                    });
                }
                break;

            case TallenorUIButtonID.DIY_Request_Content_Close:
                {
                    HideContentPanel(() => {
                        
                        HideFollowerPanel(() => {

                            // Cleared only after both panels have closed, so a later avatar click
                            // starts with nothing selected.
                            _currContentData = null;
                        });
                    });
                }
                break;

            case TallenorUIButtonID.DIY_VideoPopupClose:
                {
                    CloseVideoPopup();
                }
                break;

            case TallenorUIButtonID.DIY_VideoPost:
                {
                    PostCurrVideo();
                }
                break;
            }
        }
    }
}
