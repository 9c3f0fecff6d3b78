/*
 * Lazily created singleton that holds the salon session state: hair colour, step lists, shampoo
 * counter, drag flag, win increase and the character's animation descriptors. It also provides
 * helpers that turn a 1-based palette index into a Color and apply a colour to a procedural hair
 * material. Init creates completeStepList, so it must run before AddFinishedCategory.
 */
using UnityEngine;
using System.Collections.Generic;

public class HairSalonData
{
	private static HairSalonData _this;
	public static float baseWinIncrease = 0.05f;

	public Color currentHairColor;
	private float _winIncrease;
	public List<HairsalonCategory> finishStepList;
	public List<HairsalonCategory> completeStepList;
	public bool canDrag;
	public int shampooCount;

	// hair animation
	public CCAnimationData CA_Salon_Standby01 = new CCAnimationData ("salon_standby", string.Empty, WrapMode.Loop);
	public CCAnimationData CA_Salon_Standby01_Noloop = new CCAnimationData ("salon_standby_01", string.Empty, WrapMode.Once);
	public CCAnimationData CA_Salon_Standby02 = new CCAnimationData ("salon_standby_02", "voice/player@salon_standby_02", WrapMode.Once);
	public CCAnimationData CA_Salon_Smile = new CCAnimationData ("salon_smile", "voice/player@salon_smile", WrapMode.Once);
	public CCAnimationData CA_Salon_Mirror01 = new CCAnimationData ("salon_zhaojingzi", "voice/player@salon_zhaojingzi", WrapMode.Once);
	public CCAnimationData CA_Salon_Mirror02 = new CCAnimationData ("salon_mirror_02", "voice/player@salon_mirror_02", WrapMode.Once);
	public CCAnimationData CA_Salon_Look = new CCAnimationData ("salon_zhangwang", string.Empty, WrapMode.Once);

	public GameObject oil;

	/// <summary>
	/// Created on first access with the default constructor; later calls return the same object.
	/// </summary>
	public static HairSalonData Instance
	{
		get
		{
			if (_this == null)
				_this = new HairSalonData ();

			return _this;
		}
	}

	public Color GetChangeColorByIndex(int index)
	{
		// The palette index is 1-based: index 1 reads the first entry and 21 reads the last.
		// Values outside 1..21 throw IndexOutOfRangeException.
		string[] Color16 = new string[21]{
			"FFFFFFFF",
			"222032FF",
			"FFC46CFF",
			"FDC718FF",
			"FF930BFF",
			"AE5600FF",
			"EE4F2BFF",
			"723224FF",
			"90583AFF",
			"C6474AFF",
			"C32715FF",
			"F03434FF",
			"F03486FF",
			"F74EF9FF",
			"9912E1FF",
			"672DE2FF",
			"2972EAFF",
			"26BEF0FF",
			"36EEC8FF",
			"45D746FF",
			"9FD745FF"};
		Color tmpItemColor = Color.white;
		// TryParseHtmlString needs the leading '#' added to each stored code.
		ColorUtility.TryParseHtmlString("#" + Color16[index - 1], out tmpItemColor);

		return tmpItemColor;
	}

	public float winIncrease
	{
		get{ return _winIncrease; }
		set{_winIncrease = value;}
	}

	public void clearWinIncrease()
	{
		_winIncrease = 0;
	}

	public static string GetRandomHairID()
	{
		// GetItemCount returns 9 for HairDress, so i falls in 1..9 and D3 pads it to three digits;
		// for example, 7 becomes "hair_007_001".
		int count = HairsalonCategoryExtensions.GetItemCount (HairsalonCategory.HairDress);

		int i = Random.Range (1, count+1);

		return string.Format("hair_{0:D3}_001",i);
	}

	public void ChangeHairColor(GameObject pObj,Color pColor)
	{
		// Uses the first SkinnedMeshRenderer under pObj. Renderer.material gives that renderer its
		// own material instance, so the recolour does not touch the shared asset.
		SkinnedMeshRenderer model = pObj.GetComponentInChildren<SkinnedMeshRenderer>();
		Material material = model.material;

		ProceduralMaterial pMaterial = material as ProceduralMaterial;

		pMaterial.SetProceduralColor("Output_Color", pColor);
		// Procedural textures are regenerated only after RebuildTextures, so the new colour
		// appears only once this call runs.
		pMaterial.RebuildTextures();
	}

	public static Color GetRandomHairColor()
	{
		// The range 1..21 covers the full palette that GetChangeColorByIndex accepts.
		int i = Random.Range (1, 22);
		return Instance.GetChangeColorByIndex (i);
	}

	public void Init()
	{
		// Resets only completeStepList and shampooCount; finishStepList and winIncrease are left
		// as they were.
		completeStepList = new List<HairsalonCategory> ();
		shampooCount = 0;
	}

	public void AddFinishedCategory(HairsalonCategory category)
	{
		// Duplicate categories are ignored, so each completed step appears once.
		if (!completeStepList.Contains(category)) {
			completeStepList.Add (category);
		}
	}
}
