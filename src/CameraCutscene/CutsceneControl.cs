/*
 * Plays camera cutscenes and transitions in response to injected signals. Awake indexes the tween
 * cutscenes by destination and then origin, and registers the transitions by id. A play request
 * resolves a chain of cutscenes leading from one point to another, runs a transition toward the
 * first cutscene's target, and queues the chain. When the transition reports its in moment through
 * TransitionIn, the queued chain starts, and each cutscene runs from the end callback of the one
 * before. Will-end and end signals are sent once per chain, and a stop clears both the queued and
 * the playing chain.
 */
using ZenmeNia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CameraCutscene
{
    public class CutsceneControl : TabTale.GameView
    {
        [SerializeField]
        private Camera _targetCamera;
        public Camera TargetCamera { get { return _targetCamera; } set { _targetCamera = value; } }

        [Inject]
        public CutsceneModule Module { get; set; }

        [Header("Cutscene")]
        [SerializeField]
        private TweenCutscene[] _tweenCutscenes;
        /// <summary>
        /// The outer key is a cutscene's ToPoint and the inner key its FromPoint; only the first
        /// cutscene registered for a given pair is kept.
        /// </summary>
        private Dictionary<CameraPoint, Dictionary<CameraPoint, Cutscene>> _cameraCutsceneDic;

        /// <summary>
        /// The chain now playing, or null when idle; RunCutscene(CutsceneInfo) drops callbacks from
        /// any chain that is no longer this one.
        /// </summary>
        private CutsceneInfo _currCutsceneInfo;
        /// <summary>
        /// A chain queued to start once none is playing, either at a transition's in moment or when
        /// the current chain ends; a newer request overwrites it.
        /// </summary>
        private CutsceneInfo _waitCutsceneInfo;

        [Header("Transition")]
        [SerializeField]
        private FadeTransition[] _fadeTransitions;
        [SerializeField]
        private AnimatorTransition[] _animatorTransitions;
        private List<Transition> _transitions;
        private Dictionary<string, Transition> _transitionDic;
        /// <summary>
        /// Non-null only while a transition runs, so IsInTransition decides whether StartCutscene
        /// attaches the camera itself.
        /// </summary>
        private Transition _currTransition;

        protected override void Awake()
        {
            base.Awake();

            InitCutscenes();
            InitTransitions();
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            // Makes this control reachable through CutsceneModule.Control; OnUnRegister clears it
            // only while this control is still the registered one.
            Module.RegisterControl(this);
        }

        protected override void OnUnRegister()
        {
            Module.UnRegisterControl(this);

            base.OnUnRegister();
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            PlayCutsceneSignal.AddListener(OnPlayCutscene);
            StopCutsceneSignal.AddListener(OnStopCutscene);

            PlayTransitionSignal.AddListener(OnPlayTransition);
        }

        protected override void RemoveListeners()
        {
            PlayCutsceneSignal.RemoveListener(OnPlayCutscene);
            StopCutsceneSignal.RemoveListener(OnStopCutscene);

            PlayTransitionSignal.RemoveListener(OnPlayTransition);

            base.RemoveListeners();
        }

        #region Cutscene

        private void InitCutscenes()
        {
            _cameraCutsceneDic = new Dictionary<CameraPoint, Dictionary<CameraPoint, Cutscene>>();

            CollectCutscenes(_tweenCutscenes);
        }

        private void CollectCutscenes<T>(T[] cutscenes) where T : Cutscene
        {
            foreach (var cutscene in cutscenes)
            {
                Dictionary<CameraPoint, Cutscene> cutsceneDic;
                if (!_cameraCutsceneDic.ContainsKey(cutscene.ToPoint))
                {
                    cutsceneDic = new Dictionary<CameraPoint, Cutscene>();
                    _cameraCutsceneDic.Add(cutscene.ToPoint, cutsceneDic);
                }
                else
                {
                    cutsceneDic = _cameraCutsceneDic[cutscene.ToPoint];
                }

                if (!cutsceneDic.ContainsKey(cutscene.FromPoint))
                {
                    cutsceneDic.Add(cutscene.FromPoint, cutscene);
                }

                cutscene.Init(this);
            }
        }

        /// <summary>
        /// Searches backwards from the destination. A direct entry returns a one-item list;
        /// otherwise each cutscene ending at toPoint is tried with its FromPoint as the new
        /// destination, and the found prefix gets that cutscene appended. For example, with A→B and
        /// B→C registered, a request A→C finds no A key under C, recurses for B, gets [A→B] and
        /// returns [A→B, B→C]. The first chain found in dictionary order wins, not necessarily the
        /// shortest. Null means no chain exists.
        /// </summary>
        private List<Cutscene> GetCutScenes(CameraPoint fromPoint, CameraPoint toPoint, HashSet<CameraPoint> throughPoints = null)
        {
            if (!_cameraCutsceneDic.ContainsKey(toPoint))
            {
                return null;
            }

            var cutsceneDic = _cameraCutsceneDic[toPoint];
            if (cutsceneDic.ContainsKey(fromPoint))
            {
                return new List<Cutscene>() { cutsceneDic[fromPoint] };
            }

            bool isFirstInvoke = (throughPoints == null);
            foreach (var kvp in cutsceneDic)
            {
                var currPoint = kvp.Key;
                if (isFirstInvoke)
                {
                    // A fresh set for each top-level branch, so points seen while exploring one
                    // branch do not block another, while deeper calls share their branch's set to
                    // stop cycles.
                    throughPoints = new HashSet<CameraPoint>();
                }

                if (throughPoints.Contains(currPoint))
                {
                    continue;
                }
                throughPoints.Add(currPoint);

                var cutscenes = GetCutScenes(fromPoint, currPoint, throughPoints);
                if (cutscenes != null)
                {
                    cutscenes.Add(kvp.Value);

                    return cutscenes;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first cutscene found whose FromPoint matches, whatever its destination, or
        /// null.
        /// </summary>
        private Cutscene GetCutsceneByFromPoint(CameraPoint fromPoint)
        {
            foreach (var cutsceneDic in _cameraCutsceneDic.Values)
            {
                if (cutsceneDic.ContainsKey(fromPoint))
                {
                    return cutsceneDic[fromPoint];
                }
            }

            return null;
        }

        [Inject]
        public PlayCutsceneSignal PlayCutsceneSignal { get; set; }
        [Inject]
        public CutscenePlayEndSignal CutscenePlayEndSignal { get; set; }
        [Inject]
        public CutscenePlayWillEndSignal CutscenePlayWillEndSignal { get; set; }
        [Inject]
        public StopCutsceneSignal StopCutsceneSignal { get; set; }

        private void OnPlayCutscene(CutsceneFromToPoint fromToPoint, bool showTransition)
        {
            // Arguments are the from/to pair and whether a transition plays before the chain.
            RunCutscene(fromToPoint, showTransition);
        }

        private void OnCutscenePlayEnd(CutsceneFromToPoint fromToPoint, bool finish)
        {
            CutscenePlayEndSignal.Dispatch(fromToPoint, finish);
        }

        private void OnCutscenePlayWillEnd(CutsceneFromToPoint fromToPoint)
        {
            CutscenePlayWillEndSignal.Dispatch(fromToPoint);
        }

        private void OnStopCutscene(Transform cameraParent)
        {
            // Both chains are dropped without end signals; later callbacks from the dropped chain
            // stop at the identity check in RunCutscene.
            _currCutsceneInfo = null;
            _waitCutsceneInfo = null;
            if (cameraParent != null)
            {
                // An empty id makes RunTransition pick a random transition.
                RunTransition(cameraParent, string.Empty);
            }
        }

        private void StartWaitingCutscene()
        {
            // Nothing starts while a chain plays; EndCutscene calls this again once that chain
            // finishes.
            if (_currCutsceneInfo != null || _waitCutsceneInfo == null)
            {
                return;
            }

            var cutsceneInfo = _waitCutsceneInfo;
            _waitCutsceneInfo = null;

            StartCutscene(cutsceneInfo);
        }

        /// <summary>
        /// Cutscenes call this when their exit time is reached or they end. Only the last cutscene
        /// of the current chain triggers the will-end signal, and IsWillEnded keeps it to one
        /// dispatch per chain.
        /// </summary>
        public void CutsceneWillEnd(Cutscene cutscene)
        {
            if (_currCutsceneInfo == null || _currCutsceneInfo.IsWillEnded)
            {
                return;
            }

            if(!_currCutsceneInfo.IsLastCutscene(cutscene))
            {
                return;
            }

            _currCutsceneInfo.IsWillEnded = true;
            OnCutscenePlayWillEnd(_currCutsceneInfo.FromToPoint);
        }

        public bool HasValidCutscene(CutsceneFromToPoint fromToPoint)
        {
            // Uses the same lookup as a play request; equal points count as invalid even though
            // playing them reports an immediate finish.
            return (fromToPoint.From != fromToPoint.To
                && GetCutScenes(fromToPoint.From, fromToPoint.To) != null);
        }

        private void RunCutscene(CutsceneFromToPoint fromToPoint, bool showTransition)
        {
            if (fromToPoint.From == fromToPoint.To)
            {
                OnCutscenePlayEnd(fromToPoint, true);
                return;
            }

            var cutscenes = GetCutScenes(fromToPoint.From, fromToPoint.To);
            if (cutscenes == null)
            {
                // With no chain, a cutscene starting at the destination is prepared and ended,
                // which for TweenCutscene restores its rig to the start pose; the request still
                // reports finish true.
                LocateOnFromPoint(fromToPoint.To);

                OnCutscenePlayEnd(fromToPoint, true);
                return;
            }

            var cuttsceneInfo = new CutsceneInfo(fromToPoint, cutscenes);
            // Without a transition the new chain replaces the current one at once: EndCutscene
            // reports the current chain, unfinished if its IsEnd is false, and then starts the
            // queued chain.
            if (!showTransition)
            {
                _waitCutsceneInfo = cuttsceneInfo;

                EndCutscene();
                return;
            }

            // The transition aims at the first cutscene's target, so the camera is already
            // attached there when the chain starts at the in moment.
            RunTransition(cutscenes[0].TargetTrans, string.Empty);
            _waitCutsceneInfo = cuttsceneInfo;
        }

        private void LocateOnFromPoint(CameraPoint fromPoint)
        {
            var cutscene = GetCutsceneByFromPoint(fromPoint);
            if (cutscene == null)
            {
                return;
            }

            cutscene.Prepare();
            cutscene.End();
        }

        private void StartCutscene(CutsceneInfo cutsceneInfo)
        {
            _currCutsceneInfo = cutsceneInfo;

            // During a transition the transition attaches the camera at its in moment, so the
            // camera is attached here only when no transition runs.
            if (!IsInTransition)
            {
                _targetCamera.SetParent(_currCutsceneInfo.StartTarget, TallenorLoad.TransStayOption.Non);
            }

            RunCutscene(_currCutsceneInfo);
        }

        /// <summary>
        /// Runs the chain one cutscene at a time: each end callback advances the index and
        /// recurses. The identity check drops callbacks from a chain that was stopped or replaced,
        /// and an exhausted chain ends through EndCutscene.
        /// </summary>
        private void RunCutscene(CutsceneInfo cutsceneInfo)
        {
            if (_currCutsceneInfo == null || cutsceneInfo != _currCutsceneInfo)
            {
                return;
            }

            var cutscene = cutsceneInfo.CurrCutscene;
            if (cutscene == null)
            {
                EndCutscene();
                return;
            }

            cutscene.Prepare();
            cutscene.Run(
                () =>
                {
                    cutsceneInfo.MoveNext();
                    RunCutscene(cutsceneInfo);
                });
        }

        private void EndCutscene()
        {
            if (_currCutsceneInfo != null)
            {
                var cutsceneInfo = _currCutsceneInfo;
                // Cleared before dispatching, so a handler that requests a new cutscene finds no
                // chain playing.
                _currCutsceneInfo = null;

                // A will-end signal goes out first if the last cutscene never raised one; the end
                // signal then carries true only when every cutscene ran.
                if (!cutsceneInfo.IsWillEnded)
                {
                    OnCutscenePlayWillEnd(cutsceneInfo.FromToPoint);
                }
                OnCutscenePlayEnd(cutsceneInfo.FromToPoint, cutsceneInfo.IsEnd);
            }

            StartWaitingCutscene();
        }

        /// <summary>
        /// Playback cursor over one resolved chain. For a chain of two, _currIndex goes 0, 1, 2:
        /// IsLastCutscene holds only at index 1 for the second cutscene, and IsEnd becomes true at
        /// 2.
        /// </summary>
        private class CutsceneInfo
        {
            private readonly List<Cutscene> _sequence;
            private int _currIndex;

            public CutsceneInfo(CutsceneFromToPoint fromToPoint, List<Cutscene> cutscenes)
            {
                FromToPoint = fromToPoint;
                _sequence = cutscenes;
                _currIndex = 0;
                IsWillEnded = false;
            }

            public CutsceneFromToPoint FromToPoint { get; private set; }

            public bool IsWillEnded { get; set; }

            public bool IsEnd { get { return (_currIndex >= _sequence.Count); } }

            public bool IsLastCutscene(Cutscene cutscene)
            {
                return (_currIndex == _sequence.Count - 1 && cutscene == _sequence[_currIndex]);
            }

            public Cutscene CurrCutscene { get { return IsEnd ? null : _sequence[_currIndex]; } }

            public Transform StartTarget { get { return (_sequence.Count > 0 ? _sequence[0].TargetTrans : null); } }

            public void MoveNext()
            {
                ++_currIndex;
            }

            public override string ToString()
            {
                return string.Format("FromToPoint: {0}, Sequence: {1}, CurrIndex: {2}, IsWillEnded: {3}",
                    FromToPoint, _sequence, _currIndex, IsWillEnded);
            }
        }

        #endregion Cutscene

        #region Transition

        private void InitTransitions()
        {
            // Fade and animator transitions go into one pool in declaration order.
            int transitionCnt = _fadeTransitions.Length + _animatorTransitions.Length;
            _transitions = new List<Transition>(transitionCnt);
            _transitionDic = new Dictionary<string, Transition>(transitionCnt);

            InitTransitions(_fadeTransitions);
            InitTransitions(_animatorTransitions);
        }

        private void InitTransitions<T>(T[] transitions) where T : Transition
        {
            foreach (var transition in transitions)
            {
                // A repeated id keeps the first transition, which is the only one initialized and
                // pooled.
                if (_transitionDic.ContainsKey(transition.Id))
                {
                    continue;
                }

                transition.Init(this);
                _transitionDic.Add(transition.Id, transition);
                _transitions.Add(transition);
            }
        }

        /// <summary>
        /// Also sets the mask on fade transitions skipped as duplicates, since the whole serialized
        /// array is walked.
        /// </summary>
        public void SetTransitionFadeMask(Image maskImage)
        {
            foreach (var transition in _fadeTransitions)
            {
                transition.FadeMask = maskImage;
            }
        }

        [Inject]
        public PlayTransitionSignal PlayTransitionSignal { get; set; }
        [Inject]
        public TransitionPlayEndSignal TransitionPlayEndSignal { get; set; }
        [Inject]
        public TransitionPlayInSignal TransitionPlayInSignal { get; set; }

        private void OnPlayTransition(Transform toTrans, string transitionId)
        {
            RunTransition(toTrans, transitionId);
        }

        private void OnTransitionPlayEnd(Transform toTrans, string transitionId)
        {
            TransitionPlayEndSignal.Dispatch(toTrans, transitionId);
        }

        private void OnTransitionPlayIn(Transform toTrans, string transitionId)
        {
            TransitionPlayInSignal.Dispatch(toTrans, transitionId);
        }

        private void RunTransition(Transform toTrans, string transitionId)
        {
            // Any running transition is ended first, which sends its end signal.
            EndTransition(_currTransition);

            if (!string.IsNullOrEmpty(transitionId) && _transitionDic.ContainsKey(transitionId))
            {
                _currTransition = _transitionDic[transitionId];
            }
            else
            {
				// An empty or unknown id picks a random registered transition; Random.Range's
				// upper bound is exclusive, so every index from 0 to Count - 1 can be chosen.
				_currTransition = _transitions[Random.Range(0, _transitions.Count)];
            }

            _currTransition.Prepare(_targetCamera, toTrans);
            _currTransition.Run(EndTransition);
        }

        /// <summary>
        /// Clears _currTransition before End, so the OnTransitionIn that End may raise is ignored
        /// by TransitionIn, and an end callback from a replaced transition fails the identity
        /// check.
        /// </summary>
        private void EndTransition(Transition transition)
        {
            if (_currTransition == null || transition != _currTransition)
            {
                return;
            }
            _currTransition = null;

            transition.End();
            OnTransitionPlayEnd(transition.ToTrans, transition.Id);
        }

        /// <summary>
        /// Called once per transition, after the camera has been attached to the target; it sends
        /// the in signal and starts the queued chain if none is playing.
        /// </summary>
        public void TransitionIn(Transition transition)
        {
            if (_currTransition == null || transition != _currTransition)
            {
                return;
            }

            OnTransitionPlayIn(transition.ToTrans, transition.Id);

            StartWaitingCutscene();
        }

        private bool IsInTransition { get { return (_currTransition != null); } }

        #endregion Transition
    }
}
