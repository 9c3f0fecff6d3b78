/*
 * Curler tool: dragging it swaps the 2D image for a 3D curler that follows the mouse on a fixed
 * depth plane. Dropping it into one of three x bands over the head starts the matching curl
 * animation. The shared salonRoleControl.curlyAnimList records which of hair_001 to hair_003 are
 * done, so each band fires once. On the third entry the coroutine runs the oil sequence, sends the
 * completion and next-step signals and puts the hair down. Drag is off while a curl plays and back
 * on when the coroutine ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;

public class HairSalonCurlerView : HairSalonBaseItem
{
	public Transform itemObjParent;//物体的父物体
	public Collider m_Collider;
	public Camera m_UICamera;
	public string m_3DItemName = string.Empty;//物体的名称

	GameObject itemObj;//物体

	HairSalonRoleControl salonRoleControl;//角色信息

	[SerializeField]
    Image baseImg; //替身图
	[SerializeField]
	GameObject mask; //遮罩图片
	[SerializeField]
	Material[] mats; //卷曲时发色变浅

    [SerializeField]
    ParticleSystem oilPS;//烫卷发油粒子

	Color selfColor;

	bool canPlayAnim = true;

	[Inject]
	public HairSalonToNextStepSignal toNextStepSignal { get; set; }

    [Inject]
    public HairSalonPlayCompletePSSignal completePsSignal { get; set; }
	[Inject]
	public HairSalonSwitchAnimationSignal switchAnimation { get; set; }

	protected override void Start()
	{
		base.Start();
		salonRoleControl = GetComponentInParent<HairSalonRoleControl>();
		Material mat = baseImg.material;
		// The _Hue colour is read once from the image material and later copied into the material
		// of the hair that was curled.
		selfColor = mat.GetColor("_Hue");
	}

	protected override void OnCCDragStart(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!enableDrag)
			return;
		base.OnCCDragStart(eventData);
		Load3DItem();
		switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Standby01, false);
	}

	protected override void OnCCDragMove(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!enableDrag)
			return;
		base.OnCCDragMove(eventData);
		// IsOutFrame is true when the mouse hits m_Collider; there the 2D image shows and the 3D
		// curler hides, elsewhere the curler shows.
		if (IsOutFrame())
		{
			baseImg.enabled = true;
			itemObj.SetActive(false);
		}
		else
		{
			baseImg.enabled = false;
			if (itemObj != null)
			{
				itemObj.SetActive(true);
			}
		}

		MoveTransform(eventData);
	}

	protected override void OnCCDragEnd(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnCCDragEnd(eventData);
		// canPlayAnim is cleared when a band is hit and is not set again here, so after the first
		// curl the image stays hidden at drag end.
		if (canPlayAnim == true)
		{
			baseImg.enabled = true;
		}
		else
		{
			baseImg.enabled = false;
		}
		if (itemObj != null)
		{
			itemObj.SetActive(false);
		}
		// Returns the role to standby only if no curl has been recorded yet.
		if (salonRoleControl.curlyAnimList.Count == 0)
		{
			switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Standby01, false);
		}
	}

	/// <summary>
	/// 加载3D物体
	/// </summary>
	void Load3DItem()
	{
		// Creates the 3D curler once under itemObjParent and reuses it afterwards. It starts
		// hidden so that OnCCDragMove decides its visibility.
		if (itemObj == null)
		{
			itemObj = TallenorLoad.Instantiate(m_3DItemName, itemObjParent);
			itemObj.SetActive(false);
		}
		else
		{
			itemObj.SetActive(false);
		}
	}

	/// <summary>
	/// 判断是否离开外框
	/// </summary>
	bool IsOutFrame()
	{
		return CCCollider.GetHitEnable(m_Collider, Input.mousePosition, m_UICamera);
	}

	/// <summary>
	/// 移动到鼠标位置
	/// </summary>
	private void MoveTransform(UnityEngine.EventSystems.PointerEventData eventData)
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Intersects the mouse ray with the plane z = -0.23. For example, with origin z = -10 and
		// direction z = 1, distance is 9.77 and the point lands on that plane. The y value is then
		// floored at 0.15.
		float distance = (-0.23f - ray.origin.z) / ray.direction.z;
		Vector3 transpos = ray.GetPoint(distance);
		if (transpos.y < 0.15f)
		{
			transpos.y = 0.15f;
		}
		itemObj.transform.position = transpos;

		// All three bands share the y range 0.88 to 1.5 and map to hair_001..003 with mats[0..2].
		// Each hit ends the drag and destroys the curler, so the next drag recreates it. Each hit
		// also returns, so at most one band fires per move.
		if (transpos.x < -0.06f && transpos.x > -0.13f && transpos.y > 0.88f && transpos.y < 1.5f && !salonRoleControl.curlyAnimList.Contains("hair_001"))
		{
			salonRoleControl.curlyAnimList.Add("hair_001");
			canPlayAnim = false;
			Destroy(itemObj);
			enableDrag = false;
			OnCCDragEnd(eventData);
			StartCoroutine(PlayCurlyAnim("hair_001"));
			mask.SetActive(true);
			mats[0].SetColor("_Hue", selfColor);
			return;
		}

		if (transpos.x < -0.004f && transpos.x > -0.06f && transpos.y > 0.88f && transpos.y < 1.5f && !salonRoleControl.curlyAnimList.Contains("hair_002"))
		{
			salonRoleControl.curlyAnimList.Add("hair_002");
			canPlayAnim = false;
			Destroy(itemObj);
			enableDrag = false;
			OnCCDragEnd(eventData);
			StartCoroutine(PlayCurlyAnim("hair_002"));
			mask.SetActive(true);
			mats[1].SetColor("_Hue", selfColor);
			return;
		}

		if (transpos.x < 0.137f && transpos.x > -0.004f && transpos.y > 0.88f && transpos.y < 1.5f && !salonRoleControl.curlyAnimList.Contains("hair_003"))
		{
			salonRoleControl.curlyAnimList.Add("hair_003");
			canPlayAnim = false;
			Destroy(itemObj);
			enableDrag = false;
			OnCCDragEnd(eventData);
			StartCoroutine(PlayCurlyAnim("hair_003"));
			mask.SetActive(true);
			mats[2].SetColor("_Hue", selfColor);
			return;
		}
	}

	/// <summary>
	/// 播放卷发动画
	/// </summary>
	IEnumerator PlayCurlyAnim(string name)
	{
		// Blocks raycasts on the image while the curl plays, then polls once per frame until the
		// named clip stops.
		baseImg.raycastTarget = false;
		baseImg.enabled = false;
		salonRoleControl.hairAnim.Play(name);

		while (salonRoleControl.hairAnim.IsPlaying(name))
		{
			yield return new WaitForEndOfFrame();
		}

		TallenorAudio.StopOnTarget(gameObject);
		// Only the third finished curl runs the oil sequence: a 1 s slide-in, then the oil
		// animation, then particles after 0.5 s for 2.5 s, then cleanup and the look animation.
		if (salonRoleControl.curlyAnimList.Count == 3)
		{
            HairSalonData.Instance.oil = TallenorLoad.Instantiate("salon_oil");
			CCAction.MoveLocalX(HairSalonData.Instance.oil, 0, 1);
			HairSalonData.Instance.oil.transform.SetParent(roleControl.CurRole.transform);

			yield return new WaitForSeconds(1);

            Animation oilAnim = HairSalonData.Instance.oil.GetComponent<Animation>();
			oilAnim.Play();
			yield return new WaitForSeconds(0.5f);
			oilPS.Play();
			yield return new WaitForSeconds(2.5f);
            TallenorAudio.StopOnTarget(HairSalonData.Instance.oil);

            oilPS.Stop();

			Destroy(HairSalonData.Instance.oil);
			//播放卷发完成的动画
            switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Look, true);
            completePsSignal.Dispatch(HairsalonCategory.Curler);
			salonRoleControl.hairAnim.Play("hair_putdownhair");
			while (salonRoleControl.hairAnim.IsPlaying("hair_putdownhair"))
			{
				yield return new WaitForEndOfFrame();
			}
			switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Standby01, false);
            toNextStepSignal.Dispatch(HairsalonCategory.Curler);
		}
		// Runs after every curl, so the mask hides and the tool can be dragged again.
		mask.SetActive(false);
		enableDrag = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
        // Destroys the shared oil object if this view is destroyed before the sequence does so.
        if (HairSalonData.Instance.oil != null)
        {
            Destroy(HairSalonData.Instance.oil);
		}
	}
}
