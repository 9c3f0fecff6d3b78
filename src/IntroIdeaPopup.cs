/*
 * Self-removing popup. Create instantiates the "intro_idea" prefab, and Awake hides it at zero
 * scale. Start then scales it up over 0.3 s, holds it until one second has passed, shrinks it over
 * 0.1 s and destroys it, about 1.1 s in all.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;

public class IntroIdeaPopup : MonoBehaviour {

	public static void Create(Transform parent)
	{ 
		TallenorLoad.Instantiate ("intro_idea", parent,TallenorLoad.TransStayOption.Local);
	}

	void Awake()
	{
		this.transform.localScale = Vector3.zero;
	}

	void Start () {
		StartCoroutine (Play ());
	}

	IEnumerator Play()
	{
		LeanTween.scale (this.gameObject, Vector3.one, 0.3f).setEaseInSine();
		yield return new WaitForSeconds (1);

		LeanTween.scale (this.gameObject, Vector3.zero, 0.1f).setEaseInSine();
		yield return new WaitForSeconds (0.1f);

		Destroy (this.gameObject);
	}
}
