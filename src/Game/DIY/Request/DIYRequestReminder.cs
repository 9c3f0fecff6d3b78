/*
 * Shows a reminder of the current request's steps and counts how often the player uses each one.
 * Setup is lazy: OnRegister, or the first signal through HasContent, reads CurrContentData once
 * and builds a clickable DIYRequestContent. It also builds one counter per step type, keyed to the
 * content id the request expects. Use and unuse signals change the counters; going from 0 to 1
 * hides the reminder, and returning to 0 shows it again. Commit writes IsFinished from the
 * counters into the step data. The first show previews all steps for one second before collapsing
 * to the current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;
using Game.DIY;
using Game.DIY.Request;

namespace Game.DIY.Request
{
    /// <summary>
    /// 要求提示视图
    /// </summary>
    public class DIYRequestReminder : GameView
    {
        /// <summary>
        /// Guards Init so it runs at most once, although HasContent calls it on every signal.
        /// </summary>
        private bool _isInited = false;

        [SerializeField]
        private TallenorTweenShowOrHide _entity;

        /// <summary>
        /// The step type shown most recently; it starts as the enum's default value.
        /// </summary>
        private DIYStepType _currStepType;

        /// <summary>
        /// The counter value when the current step type was entered; ResetContentStepUsage rolls
        /// back to it.
        /// </summary>
        private int _currStepStartCount;

        /// <summary>
        /// _allStepShowing is true while the one-time preview runs, and _allStepShowed once it has
        /// ended. _shouldHided records a hide asked for before then, applied when the preview ends.
        /// </summary>
        private bool _allStepShowed, _allStepShowing, _shouldHided;

        #region GameView

        protected override void OnRegister()
        {
            base.OnRegister();
            Init();
        }

        #endregion

        private void Init()
        {
            if (_isInited) return;

            InitData();

            // This is set before the content check, so when CurrContentData is null no later call
            // retries.
            _isInited = true;

            if (_contentData == null) return;

            InitContent(_contentData);
            InitStepCounters(_contentData);
        }

        #region Signals

        protected override void AddListeners()
        {
            base.AddListeners();
            RequestShowReminderSignal.AddListener(OnShowReminder);
            RequestHideReminderSignal.AddListener(OnHideReminder);
            RequestUseContentStepSignal.AddListener(OnUseContentStep);
            RequestUnUseContentStepSignal.AddListener(OnUnUseContentStep);
            RequestResetContentStepUsageSignal.AddListener(OnResetContentStepUsage);
            RequestHoldContentStepUsageSignal.AddListener(OnHoldContentStepUsage);
            RequestResetContentUsageSignal.AddListener(OnResetContentUsage);
            RequestCommitContentUsageSignal.AddListener(OnCommitContentUsage);
        }

        protected override void RemoveListeners()
        {
            RequestShowReminderSignal.RemoveListener(OnShowReminder);
            RequestHideReminderSignal.RemoveListener(OnHideReminder);
            RequestUseContentStepSignal.RemoveListener(OnUseContentStep);
            RequestUnUseContentStepSignal.RemoveListener(OnUnUseContentStep);
            RequestResetContentStepUsageSignal.RemoveListener(OnResetContentStepUsage);
            RequestHoldContentStepUsageSignal.RemoveListener(OnHoldContentStepUsage);
            RequestResetContentUsageSignal.RemoveListener(OnResetContentUsage);
            RequestCommitContentUsageSignal.RemoveListener(OnCommitContentUsage);

            base.RemoveListeners();
        }

        #endregion

        #region Reminder

        [Inject]
        public DIYRequestShowReminderSignal RequestShowReminderSignal { get; set; }

        [Inject]
        public DIYRequestHideReminderSignal RequestHideReminderSignal { get; set; }

        private void OnShowReminder(DIYStepType stepType)
        {
            if (!HasContent) return;

            Pair<String, int> stepCounter = GetStepCounter(stepType);

            // Entering a new step type saves its current count as the baseline for a later reset.
            if (stepType != _currStepType)
            {
                _currStepType = stepType;
                HoldContentStepUsage(stepType);
            }

            // Step types missing from the request never show the reminder, though they still
            // update _currStepType and the baseline.
            if (stepCounter == null) return;

            // During the preview, a show cancels a pending hide; before the preview, a show starts
            // it; after it, the reminder appears only for a step not yet used. Example: Cut at 0
            // collapses to Cut and shows; Cut at 2 does nothing.
            if (_allStepShowing)
            {
                _shouldHided = false;
            }
            else if (!_allStepShowed)
            {
                ShowAllSteps();
            }
            else
            {
                if (stepCounter.Second > 0) return;

                _content.ResetStep(stepType);
                _entity.Show(null);
            }
        }

        private void OnHideReminder()
        {
            if (!HasContent) return;

            // Until the preview has ended, a hide is only recorded in _shouldHided, which is
            // checked when the preview finishes.
            if (!_allStepShowed)
            {
                _shouldHided = true;
            }
            else
            {
                _entity.Hide(null);
            }
        }

        private void ShowAllSteps()
        {
            _allStepShowing = true;
            _content.ResetAllSteps();
            // Every step and tool snaps to full size and the entity shows. One second after the
            // show ends, all steps but the current one tween to zero and any pending hide is
            // applied.
            _entity.Show(() =>
            {
                StartCoroutine(TallenorWait.WaitForTime(1f, () =>
                    {
                        _allStepShowing = false;
                        _allStepShowed = true;
                        // This reads _currStepType when the wait ends, so a step change during the
                        // preview is respected.
                        _content.HideOtherStep(_currStepType);

                        if (_shouldHided)
                        {
                            _shouldHided = false;
                            _entity.Hide(null);
                        }
                    }));
            });
        }

        #endregion

        #region Content

        #region Data

        [Inject]
        public DIYRequestData RequestData { get; set; }

        private DIYRequestContentData _contentData;

        private void InitData()
        {
            _contentData = RequestData.CurrContentData;
        }

        /// <summary>
        /// Calling Init here lets a signal that arrives before OnRegister still build the content.
        /// </summary>
        private bool HasContent { get { Init(); return _contentData != null; } }

        [SerializeField]
        private DIYRequestContent _contentPrefab;
        private DIYRequestContent _content;

        private void InitContent(DIYRequestContentData contentData)
        {
            _content = TallenorLoad.Instantiate<DIYRequestContent>(_contentPrefab.gameObject, transform, TallenorLoad.TransStayOption.Non);

            RectTransform contentTrans = _content.transform as RectTransform;
            if (contentTrans != null)
            {
                // With a zero pivot, the content's lower-left corner sits at _contentPos in this
                // object's local space.
                contentTrans.pivot = Vector2.zero;
                contentTrans.localPosition = _contentPos;
            }

            _content.ContentData = contentData;
            // Unlike the detail panel, the reminder makes steps clickable and shows the
            // background.
            _content.IsStepClickable = true;
            _content.Init();
            _content.ShowBgPanel(true);
        }

        [SerializeField]
        private Vector3 _contentPos = new Vector3(-52, 24, 0);

        #endregion

        #region Signals

        [Inject]
        public DIYRequestUseContentStepSignal RequestUseContentStepSignal { get; set; }

        [Inject]
        public DIYRequestUnUseContentStepSignal RequestUnUseContentStepSignal { get; set; }

        [Inject]
        public DIYRequestResetContentStepUsageSignal RequestResetContentStepUsageSignal { get; set; }

        [Inject]
        public DIYRequestHoldContentStepUsageSignal RequestHoldContentStepUsageSignal { get; set; }

        [Inject]
        public DIYRequestResetContentUsageSignal RequestResetContentUsageSignal { get; set; }

        [Inject]
        public DIYRequestCommitContentUsageSignal RequestCommitContentUsageSignal { get; set; }

        private void OnUseContentStep(DIYStepType stepType, String stepContentId)
        {
            if (!HasContent) return;

            UseContentStep(stepType, stepContentId);
        }

        private void OnUnUseContentStep(DIYStepType stepType, String stepContentId)
        {
            if (!HasContent) return;

            UnUseContentStep(stepType, stepContentId);
        }

        private void OnResetContentStepUsage(DIYStepType stepType)
        {
            if (!HasContent) return;

            ResetContentStepUsage(stepType);
        }

        private void OnResetContentUsage()
        {
            if (!HasContent) return;

            ResetContentUsage();
        }

        private void OnHoldContentStepUsage(DIYStepType stepType)
        {
            if (!HasContent) return;

            HoldContentStepUsage(stepType);
        }

        private void OnCommitContentUsage()
        {
            if (!HasContent) return;

            CommitContentUsage();
        }

        #endregion

        /// <summary>
        /// Per step type, holds the expected content id (FuzzyId if set, otherwise ContentId) and
        /// the use count.
        /// </summary>
        private Dictionary<DIYStepType, Pair<String, int>> _contentStepCounters;

        private void InitStepCounters(DIYRequestContentData contentData)
        {
            List<DIYRequestContentStepData> stepDatas = contentData.StepDatas;
            _contentStepCounters = new Dictionary<DIYStepType, Pair<String, int>>(stepDatas.Count);

            foreach (DIYRequestContentStepData stepData in stepDatas)
            {
                // Only the first step of each type gets a counter; later steps of the same type
                // are ignored.
                if (_contentStepCounters.ContainsKey(stepData.StepType)) continue;

                String id = String.IsNullOrEmpty(stepData.FuzzyId) ? stepData.ContentId : stepData.FuzzyId;
                _contentStepCounters.Add(stepData.StepType, new Pair<String, int>(id, 0));
            }
        }

        private Pair<String, int> GetStepCounter(DIYStepType stepType)
        {
            return _contentStepCounters.GetValue(stepType);
        }

        private Pair<String, int> GetStepCounter(DIYStepType stepType, String stepContentId)
        {
            if (!_contentStepCounters.ContainsKey(stepType)) return null;

            Pair<String, int> stepCounter = _contentStepCounters[stepType];
            // Requires an exact, case-sensitive id match. Example: with counter ("a", 0), using
            // "b" for the same type returns null and nothing changes.
            return stepCounter.First == stepContentId ? stepCounter : null;
        }

        private void UseContentStep(DIYStepType stepType, String stepContentId)
        {
            Pair<String, int> stepCounter = GetStepCounter(stepType, stepContentId);
            if (stepCounter == null) return;

            stepCounter.Second++;
            OnStepCounterChanged(stepCounter, stepType, true);
        }

        private void UnUseContentStep(DIYStepType stepType, String stepContentId)
        {
            Pair<String, int> stepCounter = GetStepCounter(stepType, stepContentId);
            if (stepCounter == null) return;

            // The count can briefly go below zero; OnStepCounterChanged clamps it back to 0
            // without showing the reminder.
            stepCounter.Second--;
            OnStepCounterChanged(stepCounter, stepType, false);
        }

        private void ResetContentStepUsage(DIYStepType stepType)
        {
            Pair<String, int> stepCounter = GetStepCounter(stepType);
            if (stepCounter == null) return;

            // Rolls back only when usage grew since the baseline. Example: baseline 1 and count 3
            // set it to 1, and the reminder stays hidden because 1 is not 0. With baseline 0,
            // resetting shows it again.
            if (stepCounter.Second <= _currStepStartCount) return;

            stepCounter.Second = _currStepStartCount;
            OnStepCounterChanged(stepCounter, stepType, false);
        }

        private void HoldContentStepUsage(DIYStepType stepType)
        {
            Pair<String, int> stepCounter = GetStepCounter(stepType);
            // A step type without a counter gets a baseline of 0.
            _currStepStartCount = stepCounter != null ? stepCounter.Second : 0;
        }

        private void ResetContentUsage()
        {
            foreach (Pair<String, int> stepCounter in _contentStepCounters.Values)
            {
                // Zeroes every count without triggering any show or hide.
                stepCounter.Second = 0;
            }
        }

        private void CommitContentUsage()
        {
            foreach (KeyValuePair<DIYStepType, Pair<String, int>> keyValuePair in _contentStepCounters)
            {
                DIYRequestContentStepData stepData = _contentData.GetStepData(keyValuePair.Key);
                if (stepData == null) continue;

                // A step counts as finished if it was used at least once; types missing from the
                // step data are skipped.
                stepData.IsFinished = keyValuePair.Value.Second > 0;
            }
        }

        private void OnStepCounterChanged(Pair<String, int> stepCounter, DIYStepType stepType, bool increase)
        {
            if (increase)
            {
                // Only the first use hides the reminder; later uses do not repeat the hide.
                if (stepCounter.Second == 1)
                {
                    OnHideReminder();
                }
            }
            else
            {
                if (stepCounter.Second == 0)
                {
                    // Falling back to zero uses shows the reminder for that step again.
                    OnShowReminder(stepType);
                }
                else if (stepCounter.Second < 0)
                {
                    // A negative count is clamped to zero and no reminder is shown.
                    stepCounter.Second = 0;
                }
            }
        }

        #endregion
    }
}
