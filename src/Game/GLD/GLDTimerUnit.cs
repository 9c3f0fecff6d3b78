/*
 * Keeps game timers in GLDStateModel.TimerDic, keyed by the GLDTimerID name, and polls them to
 * raise a signal when a running timer reaches its target. InitState rebuilds the dictionary with
 * only the one-day DailyGift timer. InitConfig sets the list of polled ids and clears the
 * in-memory sent flags. TimerTick dispatches Owner.TimerTargetReachedSignal at most once per id,
 * until StartTimer restarts that timer and clears its flag.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;

namespace Game.GLD
{
    public class GLDTimerUnit : GLDControlUnitBase
    {
        #region Public technical methods

        public GLDTimerUnit(GLDControl owner) : base(owner) {}

        #endregion


        #region Protected technical methods

        protected override void InitConfig()
        {
            InitTimerConfigDatas();
        }

        protected override void InitState()
        {
            InitTimerDatas();
        }

        #endregion


        #region Timer data

        /// <summary>
        /// The ids TimerTick polls; only ids listed here ever raise the signal.
        /// </summary>
        private GLDTimerID[] _timerIds;
        /// <summary>
        /// One bit per timer id, shifted by the enum's integer value; it is not part of the saved
        /// state and starts at 0. An int shift uses only the low five bits of its count, so ids
        /// need values below 32 to get bits of their own.
        /// </summary>
        private int _timerSignalSendFlags;

        private void InitTimerDatas()
        {
            // Clearing first drops any timers already in the dictionary, leaving DailyGift as the
            // only entry.
            GLDStateModel.TimerDic.Clear();

            var dailyGiftTimerData = new TallenorTimerData(TimeSpan.FromDays(1), "txt_notification_daily_gift");
            GLDStateModel.TimerDic.Add(GLDTimerID.DailyGift.ToString(), dailyGiftTimerData);
        }

        public Dictionary<string, TallenorTimerData> TimerDic
        {
            get { return GLDStateModel.TimerDic; }
        }

        /// <summary>
        /// Callers get the interface type; the concrete entity is used only inside this class.
        /// </summary>
        public ITallenorTimerData GetTimerData(GLDTimerID timerId)
        {
            return GetTimerDataEntity(timerId);
        }

        private TallenorTimerData GetTimerDataEntity(GLDTimerID timerId)
        {
            return GLDStateModel.TimerDic.GetValue(timerId.ToString());
        }

        public bool IsTimerTargetReached(GLDTimerID timerId)
        {
            var timerData = GetTimerDataEntity(timerId);
            if (timerData == null)
            {
                return false;
            }

            return timerData.IsTargetReached;
        }

        /// <summary>
        /// Returns false only for an unknown id. It returns true even when the timer's own
        /// StartTimer reports no start, and only a reported start clears the sent flag and saves.
        /// </summary>
        public bool StartTimer(GLDTimerID timerId, bool saveDB = true)
        {
            var timerData = GetTimerDataEntity(timerId);
            if (timerData == null)
            {
                return false;
            }

            if (timerData.StartTimer())
            {
                SetTimerSignalSendFlag(timerId, false);

                if (saveDB)
                {
                    GLDStateModel.SaveState();
                }
            }

            return true;
        }

        public void FinishTimer(GLDTimerID timerId, bool saveDB = true)
        {
            var timerData = GetTimerDataEntity(timerId);
            if (timerData == null)
            {
                return;
            }

            // Finishing here and reaching the target below act only on a running timer; otherwise
            // nothing changes and nothing is saved.
            if (timerData.IsTiming)
            {
                timerData.FinishTimer();

                if (saveDB)
                {
                    GLDStateModel.SaveState();
                }
            }
        }

        public void ReachTargetNow(GLDTimerID timerId, bool saveDB = true)
        {
            var timerData = GetTimerDataEntity(timerId);
            if (timerData == null)
            {
                return;
            }

            if (timerData.IsTiming)
            {
                timerData.ReachTargetNow();

                if (saveDB)
                {
                    GLDStateModel.SaveState();
                }
            }
        }

        public void ResetTimerFinishCount(GLDTimerID timerId, bool saveDB = true)
        {
            var timerData = GetTimerDataEntity(timerId);
            if (timerData == null)
            {
                return;
            }

            // Saves whenever asked, whether or not the count changed.
            timerData.ResetFinishCount();

            if (saveDB)
            {
                GLDStateModel.SaveState();
            }
        }

        public int GetTimerFinishCount(GLDTimerID timerId)
        {
            var timerData = GetTimerDataEntity(timerId);
            if (timerData == null)
            {
                return 0;
            }

            return timerData.FinishCount;
        }

        #endregion


        #region Timer tick

        private void InitTimerConfigDatas()
        {
            _timerIds = new GLDTimerID[]
            {
                GLDTimerID.DailyGift,
            };

            _timerSignalSendFlags = 0;
        }

        /// <summary>
        /// Skips ids already signalled, missing timers, and timers that are stopped or not yet at
        /// their target. For example, once DailyGift reaches its target, the first tick sets its
        /// bit and dispatches; later ticks skip it until StartTimer clears the bit.
        /// </summary>
        public void TimerTick()
        {
            var timerDic = GLDStateModel.TimerDic;
            foreach (var timerId in _timerIds)
            {
                if (IsTimerSignalSended(timerId))
                {
                    continue;
                }

                var timerData = timerDic.GetValue(timerId.ToString());
                if (timerData == null)
                {
                    continue;
                }

                if (!timerData.IsTiming || !timerData.IsTargetReached)
                {
                    continue;
                }

                SetTimerSignalSendFlag(timerId, true);
                Owner.TimerTargetReachedSignal.Dispatch(timerId);
            }
        }

        private bool IsTimerSignalSended(GLDTimerID timerId)
        {
            return (_timerSignalSendFlags & (1 << (int)timerId)) != 0;
        }

        private void SetTimerSignalSendFlag(GLDTimerID timerId, bool send)
        {
            if (send)
            {
                _timerSignalSendFlags |= (1 << (int)timerId);
            }
            else
            {
                _timerSignalSendFlags &= ~(1 << (int)timerId);
            }
        }

        #endregion
    }
}
