/*
 * Plays the effect segments of a DIY video, each being a camera transition named by TransitionId.
 * Prepare dispatches the transition signal. The transition's play-in signal is then taken as the
 * unit's will-end notice and its play-end signal as its end notice. The owner therefore prepares
 * the next unit during the transition and plays it once the transition ends. The cutscene control
 * is pointed at the scene camera before a transition is dispatched.
 */
using System.Collections.Generic;
using CameraCutscene;
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoPlayEffectUnit : DIYVideoPlayBaseUnit<DIYVideoContentEffectData>
    {
        private List<DIYVideoContentEffectData> _unitDatas;
        protected override List<DIYVideoContentEffectData> UnitDatas
        {
            get { return _unitDatas ?? (_unitDatas = ContentData.EffectDatas); }
        }

        public DIYVideoPlayEffectUnit() : base(DIYVideoUnitType.Effect)
        {
        }

        #region Cutscene

        [Inject]
        public PlayTransitionSignal PlayTransitionSignal { get; set; }

        [Inject]
        public TransitionPlayInSignal TransitionPlayInSignal { get; set; }

        [Inject]
        public TransitionPlayEndSignal TransitionPlayEndSignal { get; set; }

        [Inject]
        public CutsceneModule CutsceneModule { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();

            TransitionPlayInSignal.AddListener(OnTransitionPlayIn);
            TransitionPlayEndSignal.AddListener(OnTransitionPlayEnd);
        }

        protected override void RemoveListeners()
        {
            TransitionPlayInSignal.RemoveListener(OnTransitionPlayIn);
            TransitionPlayEndSignal.RemoveListener(OnTransitionPlayEnd);

            base.RemoveListeners();
        }

        private bool _isTransitionInited;

        private void InitTransition()
        {
            // Retried on each transition until the cutscene control exists, then done only once.
            if (_isTransitionInited)
            {
                return;
            }

            var cutsceneControl = CutsceneModule.Control;
            if (cutsceneControl == null)
            {
                return;
            }

            cutsceneControl.TargetCamera = Owner.SceneCamera;

            _isTransitionInited = true;
        }

        private void PlayTransition(DIYVideoContentEffectData effectData)
        {
            InitTransition();

            PlayTransitionSignal.Dispatch(null, effectData.TransitionId);
        }

        #endregion

        protected override void Prepare(DIYVideoContentEffectData unitData)
        {
            PlayTransition(unitData);
        }

        protected override void Play(DIYVideoContentEffectData unitData)
        {
        }

        /// <summary>
        /// The arguments are not used; the notice only makes the owner prepare the next unit.
        /// </summary>
        private void OnTransitionPlayIn(Transform toTrans, string transitionId)
        {
            OnUnitPlayWillEnd();
        }

        private void OnTransitionPlayEnd(Transform toTrans, string transitionId)
        {
            OnUnitPlayEnd();
        }
    }
}
