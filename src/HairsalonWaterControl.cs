/*
 * Passes shampoo foam and water-drop hits to every water item under this object. Clearing a drop
 * also hides the matching drop in the head water of the role control found in a parent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class HairsalonWaterControl : MonoBehaviour {
	private List<HairsalonWaterItem> m_ItemList;
	private HairSalonRoleControl m_RoleControl;

	public int Count {
		get {
			return m_ItemList.Count;
		}
	}

	private void Start() {
		m_ItemList = new List<HairsalonWaterItem>();
		// Only active child items are gathered, once, at Start.
		m_ItemList.AddRange(GetComponentsInChildren<HairsalonWaterItem>());
		m_RoleControl = GetComponentInParent<HairSalonRoleControl>();
	}
    
    /// <summary>
    /// Stops at the first item that reports a hit, so a call shows foam on at most one item.
    /// </summary>
    public bool ShowPao(Vector3 positon, int shampooId, Action onShow) {
		foreach (HairsalonWaterItem item in m_ItemList) {
			bool ret = item.ShowPaoHit (positon, shampooId, onShow);
			if (ret) {
				return true;
			}
		}
		return false;
	}

	public void RemovePao(Vector3 positon, Action onClear) {
		foreach (HairsalonWaterItem item in m_ItemList) {
			item.ClearPaoHit(positon, onClear);
		}
	}

	public void AddDropWater() {
		foreach (HairsalonWaterItem item in m_ItemList) {
			item.AddDropWater();
		}
	}

	public void StopWaterShake() {
		foreach (HairsalonWaterItem item in m_ItemList) {
			item.StopWaterShake();
		}
	}

	/// <summary>
	/// An index of -1 means this item had no hit. Any other index hides that drop on HeadWater,
	/// which exists only after AddMoveWater has run.
	/// </summary>
	public void RemoveDropWater(Vector3 positon, Action onClear) {
		foreach (HairsalonWaterItem item in m_ItemList) {
			int textureIndex;
			item.ClearWaterHit(positon, out textureIndex, onClear);
			if (textureIndex != -1) {
				m_RoleControl.HeadWater.HideByIndex(textureIndex);
			}
		}
	}
}
