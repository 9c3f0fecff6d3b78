/*
 * Plays the intro sequence. Create instantiates the "Intro" prefab and calls Init, which hides the
 * bubble and builds a temporary role with the intro animator; Init must run before Play, because
 * it sets m_Role. Play waits for intro_001, then starts the cloth animations and intro_002
 * together.
 */
using UnityEngine;
using System.Collections;

using ZenmeNia;
using System.Collections.Generic;

using TabTale;

public class IntroManager : GameView 
{
	private TallenorRoleEntity m_Role;


	[SerializeField]
	private GameObject m_Bubble;
	[SerializeField]
	private Animation m_Cloth_001;
	[SerializeField]
	private Animation m_Cloth_002;
	[SerializeField]
	private Animation m_Cloth_003;
	[SerializeField]
	private GameObject camera;
	[SerializeField]
	private GameObject cameraEnd;

	[Inject]
	public TallenorRoleControl roleControl { get; set; }
	[Inject]
	public PsdkSessionStartSignal psdkSessionStartSignal { get; set; }

	public static IntroManager Create()
	{
		IntroManager pObj = TallenorLoad.Instantiate<IntroManager> ("Intro", null, TallenorLoad.TransStayOption.Local);

		pObj.Init ();
		return pObj;

	}

	public void Init()
	{
		m_Bubble.transform.localScale = Vector3.zero;
		m_Role = roleControl.CreateTempRole("tallenor", "intro", transform, false);
		m_Role.Animation.SetAnimatorController ("intro_animator");
	}

	public IEnumerator Play()
	{
		yield return m_Role.Animation.StartPlay ("intro_001");

		m_Cloth_001.Play ();
		m_Cloth_002.Play ();
		m_Cloth_003.Play ();

		// The coroutine is started rather than yielded, so the steps below run while intro_002
		// plays.
		StartCoroutine(m_Role.Animation.StartPlay ("intro_002"));
		AnimationClip clip = m_Role.Animation.GetAnimationClip("intro_002");

		float time = clip.length;
			
		// Fires two seconds before intro_002 ends, then waits those two seconds. For example, a 5
		// s clip gives a 3 s wait here, so Play returns at about the moment the clip ends.
		yield return new WaitForSeconds(time-2);

		LeanTween.scale (m_Bubble, Vector3.one, 0.3f).setEaseInSine();
		// The camera moves over 1 s, inside the final 2 s window.
		LeanTween.move (camera, cameraEnd.transform.position, 1f);

		yield return new WaitForSeconds(2f);	
	}

}
