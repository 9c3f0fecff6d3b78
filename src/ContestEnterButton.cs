/*
 * Enters a configured scene when clicked, and after each frame's updates keeps itself positioned
 * over the flowRoot anchor in the 3D world.
 */
using UnityEngine;
using ZenmeNia;

public class ContestEnterButton : TallenorUINormalButton {

	[SerializeField]
	private Game.TallenorSceneID _sceneId;
	[SerializeField]
	private Transform flowRoot;
	private Camera renderCamera;

	protected override void OnClick()
	{
		TallenorMainController.EnterScene (_sceneId);
		base.OnClick ();
	}

	// Use this for initialization
	protected override void Start () 
	{
		renderCamera = GetComponentInParent<Canvas> ().worldCamera;
		base.Start();
	}

	void LateUpdate()
	{
		if (flowRoot == null) {
			return;
		}
		// Projects through the main camera into screen space, then back through the canvas camera.
		Vector3 pos = Camera.main.WorldToScreenPoint(flowRoot.position);
        pos = renderCamera.ScreenToWorldPoint(pos);
		transform.position = pos;
	}
}
