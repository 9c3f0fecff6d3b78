/*
 * Plays the "in" and "out" animator states and reports when each ends. Init subscribes OntateExit
 * to every IntroStateMachine on the Animator. An exit with key "in" or "out" runs the matching
 * callback and clears m_InPlay, which the coroutines poll at each end of frame. Create calls Init,
 * and Init must run before any play method.
 */
using UnityEngine;
using System;
using System.Security;
using System.Collections;
using ZenmeNia;
public class IntroTransitionView : MonoBehaviour 
{
	Action InEvent;
	Action OutEvent;

	Animator m_Animator;
	bool m_InPlay;



	public static IntroTransitionView Create(Transform parent, Action inAction = null, Action outAction = null)
	{
		IntroTransitionView ret = TallenorLoad.Instantiate<IntroTransitionView> ("transition_intro", parent, TallenorLoad.TransStayOption.Non);
		ret.Init (inAction, outAction);
		return ret;
	}

	public void Init(Action inAction, Action outAction)
	{
		InEvent = inAction;
		OutEvent = outAction;

		m_Animator = GetComponent<Animator> ();

		IntroStateMachine[] machines = m_Animator.GetBehaviours<IntroStateMachine> ();

		foreach(IntroStateMachine machine in machines)
		{
			machine.OnExit += OntateExit;
		}
	}

	void OntateExit(Animator animator, string key)
	{
		// Exits with any other key are ignored, so a waiting coroutine keeps polling.
		if (key == "in") 
		{
			if (InEvent != null) 
			{
				InEvent ();
			}

			m_InPlay = false;
		} else if (key == "out")
		{
			if (OutEvent != null)
			{
				OutEvent ();
			}

			m_InPlay = false;
		}
	}

	public void Play()
	{
		StartCoroutine (AutoPlay ());
	}

	IEnumerator AutoPlay()
	{
		m_InPlay = true;
		m_Animator.Play ("in");
		while (m_InPlay)
		{
			yield return new WaitForEndOfFrame ();
		}

		// The flag is raised again because the "in" exit has just cleared it.
		m_InPlay = true;
		m_Animator.Play ("out");
		while (m_InPlay)
		{
			yield return new WaitForEndOfFrame ();
		}
	}

	/// <summary>
	/// Can be yielded by a caller to wait for the "in" state alone; PlayOut does the same for
	/// "out".
	/// </summary>
	public IEnumerator PlayIn()
	{
		m_InPlay = true;
		m_Animator.Play ("in");
		while (m_InPlay)
		{
			yield return new WaitForEndOfFrame ();
		}
	}

	public IEnumerator PlayOut()
	{
		m_InPlay = true;
		m_Animator.Play ("out");
		while (m_InPlay)
		{
			yield return new WaitForEndOfFrame ();
		}

	}
}
