/*
 * Animator behaviour that reports enter and exit of states and sub-state machines to listeners.
 * The events receive the path hash, and the OnEnter/OnExit delegates receive the key set on this
 * behaviour, so listeners can tell states apart by key. The hash event always fires before the key
 * delegate.
 */
using System;
using UnityEngine;

public class IntroStateMachine : StateMachineBehaviour
{
	/// <summary>
	/// These are plain public delegate fields, not events, so outside code can both add handlers
	/// and replace them.
	/// </summary>
	public Action<Animator, string> OnEnter;
	public Action<Animator, string> OnExit;

	public string key;

	public event Action<Animator, int> OnAnimatorStateEnter;
	public event Action<Animator, int> OnAnimatorStateExit;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (OnAnimatorStateEnter != null)
		{
			OnAnimatorStateEnter (animator, stateInfo.fullPathHash);
		}

		if (OnEnter != null) 
		{
			OnEnter (animator, key);
		}
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (OnAnimatorStateExit != null)
		{
			OnAnimatorStateExit (animator, stateInfo.fullPathHash);
		}

		if (OnExit != null) 
		{
			OnExit (animator, key);
		}
	}


	/// <summary>
	/// Sub-state machine entry and exit use the same callbacks as states, so listeners cannot tell
	/// the two kinds apart.
	/// </summary>
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		if (OnAnimatorStateEnter != null) 
		{
			OnAnimatorStateEnter (animator, stateMachinePathHash);
		}

		if (OnEnter != null) 
		{
			OnEnter (animator, key);
		}
	}

	override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
	{
		if (OnAnimatorStateExit != null) 
		{
			OnAnimatorStateExit (animator, stateMachinePathHash);
		}

		if (OnExit != null)
		{
			OnExit (animator, key);
		}
	}

}
