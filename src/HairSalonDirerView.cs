/*
 * Dryer tool: dragging hides the 2D image, shows a 3D dryer that follows the mouse and keeps
 * moveTarget on the tool. Each drag move asks the water control to clear drops near Trigger, with
 * clearWaterHandler as the callback. Once the handled count reaches the water control's Count, the
 * step is marked finished and the drag ends. After 0.5 s the pose is enabled and the completion
 * and next-step signals fire.
 */
using UnityEngine;
using TabTale;
using System.Collections;
using ZenmeNia;

public class HairSalonDirerView : HairSalonBaseItem
{
	[SerializeField]
	private UnityEngine.UI.Image baseImg;
	public RectTransform paoWaterParent;
	public RectTransform moveTarget;
	private Camera m_UICamera;
	int hasClearWaterCount = 0;

	[SerializeField]
	Collider m_Collider;

	[SerializeField]
	HairsalonWaterControl m_WaterControl;
	HairSalonRoleControl m_RoleControl;

    [Inject]
    public HairSalonToNextStepSignal toNextStepSignal { get; set; }
    [Inject]
    public HairSalonPlayCompletePSSignal completePsSignal { get; set; }
	public Transform itemObjParent;//物体的父物体
	public string m_3DItemName = string.Empty;//物体的名称

	GameObject itemObj;//物体
	protected override void Awake()
	{
		base.Awake();

		dragRoatationZ = 20;

		m_UICamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
		m_RoleControl = GetComponentInParent<HairSalonRoleControl>();		
	}

	/// <summary>
	/// 清理水动画播放完成后
	/// </summary>
	void clearWaterHandler()
	{
		// m_Finished stops late callbacks from counting again after completion.
		if (m_Finished)
			return;
		hasClearWaterCount++;
		if (hasClearWaterCount >= m_WaterControl.Count)
		{
			m_Finished = true;
			OnCCDragEnd(null);

			StartCoroutine(delayPlayZhaojingziAnmation());
		}
	}

	IEnumerator delayPlayZhaojingziAnmation()
	{
		// Drag stays off after completion; nothing here turns it back on.
		enableDrag = false;
		yield return new WaitForSeconds(0.5f);
		// The role's scene animation data must be a HairSalonAnimationData, otherwise the as-cast
		// yields null.
		HairSalonAnimationData animation = m_Role.Animation.SceneAnimData as HairSalonAnimationData;
		animation.SetPoseEnable(true);
        completePsSignal.Dispatch(HairsalonCategory.Direr);
        toNextStepSignal.Dispatch(HairsalonCategory.Direr);
		baseImg.color = Color.white;
		Destroy(itemObj);
	}

	protected override void OnCCDragStart(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!enableDrag)
			return;

		base.OnCCDragStart(eventData);
        TallenorAudio.PlayOnTarget(gameObject, Game.TallenorAudioID.Hair_Salon_Blower, true);
		baseImg.enabled = false;
		moveTarget.gameObject.SetActive(true);
		moveTarget.transform.position = transform.position;
		Load3DItem();
		m_RoleControl.PlayBlowAnimation(HailsalonAnimationType.Start);
		// m_GuideControl must have been set through SetGuide before the first drag.
		m_GuideControl.StopGuide();
	}

	protected override void OnCCDragMove(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnCCDragMove(eventData);
		// Unlike the start handler, this one calls its base before checking enableDrag.
		if (!enableDrag)
			return;
		m_WaterControl.RemoveDropWater(Trigger.position, clearWaterHandler);

		MoveTransform(eventData);

		moveTarget.transform.position = transform.position;
	}

	protected override void OnCCDragEnd(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnCCDragEnd(eventData);
		m_WaterControl.StopWaterShake();

		m_RoleControl.PlayBlowAnimation(HailsalonAnimationType.End);
		moveTarget.transform.position = transform.position;
		moveTarget.gameObject.SetActive(false);
		baseImg.enabled = true;
        if (itemObj != null)
        {
			itemObj.SetActive(false);
		}
		TallenorAudio.StopOnTarget(gameObject);
		// The guide only replays while the step is unfinished.
		if (!m_Finished)
			m_GuideControl.PlayGuide(HairsalonCategory.Direr, true);
	}

	protected override void OnMoveBackFinish()
	{
		base.OnMoveBackFinish();
		TallenorAudio.StopOnTarget(gameObject);
	}
	/// <summary>
	/// 判断是否离开外框
	/// </summary>
	private bool IsOutFrame()
	{
		return CCCollider.GetHitEnable(m_Collider, Input.mousePosition, m_UICamera);
	}

	/// <summary>
	/// 移动到鼠标位置
	/// </summary>
	private void MoveTransform(UnityEngine.EventSystems.PointerEventData eventData)
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Same plane intersection as the other tools: the mouse ray meets z = -0.23 and y is
		// floored at 0.15. No target zones are tested here.
		float distance = (-0.23f - ray.origin.z) / ray.direction.z;
		Vector3 transpos = ray.GetPoint(distance);
		if (transpos.y < 0.15f)
		{
			transpos.y = 0.15f;
		}
		itemObj.transform.position = transpos;
	}

	/// <summary>
	/// 加载3D物体
	/// </summary>
	void Load3DItem()
	{
		// Unlike the curler and scissors, the dryer becomes visible as soon as it is loaded.
		if (itemObj == null)
		{
			itemObj = TallenorLoad.Instantiate(m_3DItemName, itemObjParent);
			itemObj.SetActive(true);
		}
		else
		{
			itemObj.SetActive(true);
		}
	}
}
