/*
 * Fades out dye-water meshes by step index. Awake maps keys 1..10 to single-renderer lists holding
 * s16..s25. HideByIndex chooses which keys to fade. Hide tweens each renderer to transparent white
 * over one second, and ClearWaterComplete then fixes every material in the group at zero alpha.
 */
using UnityEngine;
using System.Collections.Generic;

public class HairSalonDyeWaterHideControl : MonoBehaviour {

	public SkinnedMeshRenderer s16;
	public SkinnedMeshRenderer s17;
	public SkinnedMeshRenderer s18;
	public SkinnedMeshRenderer s19;
	public SkinnedMeshRenderer s20;
	public SkinnedMeshRenderer s21;
	public SkinnedMeshRenderer s22;
	public SkinnedMeshRenderer s23;
	public SkinnedMeshRenderer s24;
	public SkinnedMeshRenderer s25;

	private Dictionary<int,List<SkinnedMeshRenderer>> dic = new Dictionary<int, List<SkinnedMeshRenderer>>();
	// Use this for initialization
	void Awake () {
		dic.Add (1, new List<SkinnedMeshRenderer>(){s16});
		dic.Add (2, new List<SkinnedMeshRenderer>(){s17});
		dic.Add (3, new List<SkinnedMeshRenderer>(){s18});
		dic.Add (4, new List<SkinnedMeshRenderer>(){s19});
		dic.Add (5, new List<SkinnedMeshRenderer>(){s20});
		dic.Add (6, new List<SkinnedMeshRenderer>(){s21});
		dic.Add (7, new List<SkinnedMeshRenderer>(){s22});
		dic.Add (8, new List<SkinnedMeshRenderer>(){s23});
		dic.Add (9, new List<SkinnedMeshRenderer>(){s24});
		dic.Add (10,new List<SkinnedMeshRenderer>(){s25});
	}

	public void HideByIndex(int index)
	{
		// Index 8 fades key 10 (s25), index 7 fades keys 7, 8 and 9, and any other index fades its
		// own key. Indices that are not dictionary keys throw KeyNotFoundException.
		if (index == 8) {
			Hide (10);
		}else if (index == 7) {
			Hide (7);
			Hide (8);
			Hide (9);
		}else {
			Hide (index);
		}
	}
		
	void Hide(int index)
	{
		List<SkinnedMeshRenderer> list = dic [index];

		SkinnedMeshRenderer first = list [0];

		Color tmpColor = Color.white;

		Color destinationColor = Color.white;
		destinationColor.a = 0;

		for (int i = 0; i < list.Count; i++) {
			if (i == 0) {
				// Only the first renderer's tween carries the completion callback, with the key as
				// its parameter, so ClearWaterComplete runs once per group.
				LeanTween.color (first.gameObject, destinationColor, 1).setOnComplete (ClearWaterComplete).setOnCompleteParam (index);
			}else
			{
				LeanTween.color (list[i].gameObject, destinationColor, 1);
			}
		}
	}

	void ClearWaterComplete(object obj)
	{
		// Unboxes the key that was passed through setOnCompleteParam.
		int index = (int)obj;

		Color destinationColor = Color.white;
		destinationColor.a = 0;

		List<SkinnedMeshRenderer> list = dic [index];

		for (int i = 0; i < list.Count; i++) {
			// Sets the final colour directly on each material, so the group ends fully transparent
			// after the tween.
			list [i].material.color = destinationColor;
		}
	}

	void OnDestroy()
	{
		// Clears the map and drops the reference when the component is destroyed.
		if (dic != null) {
			dic.Clear ();
			dic = null;
		}
	}
}
