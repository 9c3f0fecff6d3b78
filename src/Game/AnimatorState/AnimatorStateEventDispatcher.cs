using System;
using UnityEngine;

namespace Game.AnimatorState
{
    /// <summary>
    /// Reports each animator state's enter and exit by its full path hash.
    /// </summary>
    public class AnimatorStateEventDispatcher : StateMachineBehaviour
    {
        public event Action<Animator, int> OnAnimatorStateEnter;
        public event Action<Animator, int> OnAnimatorStateExit;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (OnAnimatorStateEnter != null)
            {
                OnAnimatorStateEnter(animator, stateInfo.fullPathHash);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (OnAnimatorStateExit != null)
            {
                OnAnimatorStateExit(animator, stateInfo.fullPathHash);
            }
        }
    }
}
