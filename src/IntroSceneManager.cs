/*
 * Scene entry point that runs the serialized IntroManager's sequence and then switches to the map
 * scene.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;
using Game;


public class IntroSceneManager : GameGenericSceneBase 
{
	private TallenorRoleEntity m_Role;

	[SerializeField]
	private IntroManager m_IntroManager;

	[SerializeField]
	private IntroTransitionView m_TransitionView;
    
    // Use this for initialization
    protected override void Start () 
    {
        base.Start();
		StartCoroutine (Play ());
	}

	IEnumerator Play()
	{
		// Init is called here because the scene's IntroManager is not built through
		// IntroManager.Create.
		m_IntroManager.Init ();

		yield return m_IntroManager.Play ();

		TallenorMainController.EnterScene(TallenorSceneID.Map);
	}
}
