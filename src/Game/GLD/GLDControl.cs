/*
 * Central controller for the GLD feature that owns six sub-units, each created on first property
 * access with this control as owner. Startup marks the session active, starts a one-second loop
 * that calls TimerUnit.TimerTick, and refreshes the leaderboard AI likes. While the session is
 * active, pausing or quitting stores the current local time in GLDStateModel and saves it;
 * LastActiveTime reads that value back. The timer-target signal is subscribed in AddListeners and
 * only logged here.
 */
using System;
using System.Collections;
using TabTale;
using UnityEngine;

namespace Game.GLD
{
    public class GLDControl : GameView
    {
        private GLDTimerUnit _timerUnit;
        private GLDMissionUnit _missionUnit;
        private GLDStatisticsUnit _statisticsUnit;
        private GLDLikeUnit _likeUnit;
        private GLDVoteUnit _voteUnit;
        private GLDLeaderboardUnit _leaderboardUnit;

        protected override void AddListeners()
        {
            base.AddListeners();

            TimerTargetReachedSignal.AddListener(OnTimerTargetReached);
        }

        protected override void RemoveListeners()
        {
            TimerTargetReachedSignal.RemoveListener(OnTimerTargetReached);

            base.RemoveListeners();
        }

        public void Startup()
        {
            StartupActive();

            StartupTimerLoop();
            
            // This first access may create the leaderboard unit, which runs its one-time state
            // setup through GLDStateModel.
            LeaderboardUnit.RefreshAILikes();
        }
        
        [Inject]
        public GLDStateModel GLDStateModel { get; set; }
        
        [Inject]
        public GLDVoteResultGeneratedSignal VoteResultGeneratedSignal { get; set; }

        public GLDTimerUnit TimerUnit
        {
            // Creating a unit runs its base-class setup, including one-time state initialization.
            // The first access therefore decides when that happens, and it needs GLDStateModel
            // already injected.
            get { return _timerUnit ?? (_timerUnit = new GLDTimerUnit(this)); }
        }
        
        public GLDMissionUnit MissionUnit
        {
            get { return _missionUnit ?? (_missionUnit = new GLDMissionUnit(this)); }
        }
        
        public GLDStatisticsUnit StatisticsUnit
        {
            get { return _statisticsUnit ?? (_statisticsUnit = new GLDStatisticsUnit(this)); }
        }
        
        public GLDLikeUnit LikeUnit
        {
            get { return _likeUnit ?? (_likeUnit = new GLDLikeUnit(this)); }
        }
        
        public GLDVoteUnit VoteUnit
        {
            get { return _voteUnit ?? (_voteUnit = new GLDVoteUnit(this)); }
        }
        
        public GLDLeaderboardUnit LeaderboardUnit
        {
            get { return _leaderboardUnit ?? (_leaderboardUnit = new GLDLeaderboardUnit(this)); }
        }

        public DateTime LastActiveTime
        {
            get { return GLDStateModel.LastActiveTime; }
        }

        #region 记录最后活跃时间

        private bool _isActiving;

        private void StartupActive()
        {
            _isActiving = true;
        }

        void OnApplicationQuit()
        {
            RecordActiveTime();
        }
        
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                RecordActiveTime();
            }
        }
        
        private void RecordActiveTime()
        {
            // Before Startup, pausing or quitting keeps the time saved by an earlier session.
            if (!_isActiving)
            {
                return;
            }
            
            GLDStateModel.LastActiveTime = System.DateTime.Now;
            GLDStateModel.SaveState();
        }
        #endregion

        #region 定时器计时

        [Inject]
        public GLDTimerTargetReachedSignal TimerTargetReachedSignal { get; set; }
        
        private bool _timerIsRunning;

        private void StartupTimerLoop()
        {
            // Repeated Startup calls do not start a second loop.
            if (_timerIsRunning)
            {
                return;
            }

            _timerIsRunning = true;
            
            StartCoroutine(RunTimerLoop());
        }

        private IEnumerator RunTimerLoop()
        {
            // The first tick runs immediately, then one runs each second of scaled time, until
            // Unity stops the coroutine, for example when the GameObject is deactivated or
            // destroyed.
            while (true)
            {
                TimerUnit.TimerTick();
                
                yield return new WaitForSeconds(1f);
            }
        }

        private void OnTimerTargetReached(GLDTimerID timerId)
        {
            // Only logs the reached timer id, at error level.
            Debug.LogErrorFormat("{0}->OnTimerTargetReached: {1}", GetType().Name, timerId);
        }

        #endregion
    }
}
