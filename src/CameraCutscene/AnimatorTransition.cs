/*
 * Plays a transition as an instantiated animator prefab. Init hashes the configured in and out
 * state names. Prepare instantiates the prefab under _animatorParent and subscribes to exit events
 * from its IntroStateMachine behaviours, and Run starts the in state. When the in state exits,
 * OnTransitionIn attaches the camera to the target and the out state plays. When the out state
 * exits, the prefab is destroyed and the base Run ends the transition and calls the stored end
 * action. Prepare must come before Run, because PlayAnimator does nothing while no animator
 * exists.
 */
using ZenmeNia;
using System;
using UnityEngine;

namespace CameraCutscene
{
    [Serializable]
    public class AnimatorTransition : Transition
    {
        [SerializeField]
        private Transform _animatorParent;

        [SerializeField]
        private string _animatorAssetPath = string.Empty;

        [SerializeField]
        private string _inStateName = "Base Layer.in";
        [SerializeField]
        private string _outStateName = "Base Layer.out";

        [SerializeField]
        private float _playSpeed = 1.0f;

        /// <summary>
        /// Stored by Run and passed on to the base Run only after the out state exits, so the owner
        /// hears of the end later, not during Run.
        /// </summary>
        private Action<Transition> _endAction;

        private Animator _animator;
        private IntroStateMachine[] _dispatchers;
        /// <summary>
        /// Computed once in Init, so OnStateExit compares integers, and state names changed after
        /// Init have no effect.
        /// </summary>
        private int _inStateHash;
        private int _outStateHash;

        public override void Init(CutsceneControl control)
        {
            base.Init(control);

            InitState();
        }

        public override void Prepare(Camera targetCamera, Transform toTrans)
        {
            base.Prepare(targetCamera, toTrans);

            InitAnimator();
        }

        public override void Run(Action<Transition> endAction)
        {
            _endAction = endAction;

            PlayAnimator(true);
        }

        private void InitState()
        {
            _inStateHash = Animator.StringToHash(_inStateName);
            _outStateHash = Animator.StringToHash(_outStateName);
        }

        private void InitAnimator()
        {
            _animator = TallenorLoad.Instantiate<Animator>(_animatorAssetPath, _animatorParent, TallenorLoad.TransStayOption.Non);
            // Speed scales both states, so a _playSpeed of 2 plays the in and out clips in half
            // their length.
            _animator.speed = _playSpeed;

            _dispatchers = _animator.GetBehaviours<IntroStateMachine>();

            foreach (var dispatcher in _dispatchers)
            {
                // CleanAnimator removes these handlers before the instance is destroyed.
                dispatcher.OnAnimatorStateExit += OnStateExit;
            }
        }

        private void CleanAnimator()
        {
            if(_dispatchers != null)
            {
                foreach (var dispatcher in _dispatchers)
                {
                    dispatcher.OnAnimatorStateExit -= OnStateExit;
                }
                _dispatchers = null;
            }

            if (_animator != null)
            {
                UnityEngine.GameObject.Destroy(_animator.gameObject);
                _animator = null;
            }
        }

        private void PlayAnimator(bool isIn)
        {
            if(_animator == null)
            {
                return;
            }

            _animator.Play(isIn ? _inStateHash : _outStateHash);
        }

        private void OnStateExit(Animator animator, int stateHash)
        {
            // Exits reported for any other animator are ignored.
            if(animator != _animator)
            {
                return;
            }

            if(stateHash == _inStateHash)
            {
                OnTransitionIn();

                PlayAnimator(false);
            }
            else if(stateHash == _outStateHash)
            {
                // Cleanup runs before base.Run so the prefab and its handlers are gone before the
                // end action reaches the owner, which may start another transition.
                CleanAnimator();

                base.Run(_endAction);
            }
        }
    }
}
