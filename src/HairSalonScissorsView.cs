/*
 * Scissors tool: while dragged, a 3D scissors model follows the mouse on a fixed depth plane,
 * shifted by m_Offset. The 2D image turns transparent except over m_Collider. Four small
 * rectangles near the head trigger cuts hair_01 to hair_04, each once, tracked in the shared
 * salonRoleControl.cutHairList. A hit sends the put-down signal with 1 to 4, hides the matching
 * tip and restarts the snip animation. A snip that ends with all four cuts recorded fires the
 * completion and next-step signals and disables the tool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ZenmeNia;

public class HairSalonScissorsView : HairSalonBaseItem
{
	public Image baseImg;//替身
	public Transform itemObjParent;//物体的父物体
	public Collider m_Collider;
	public Camera m_UICamera;
	public string m_3DItemName = string.Empty;//物体名称
	[SerializeField]
    private GameObject tip;//提示
    [SerializeField]
    private Image[] tips; //剪刀落下去显示发型的图片

	[SerializeField]
	Vector3 m_Offset = Vector3.zero;
	[SerializeField]
	Vector3 m_UIOffset = Vector3.zero;

	[Inject]
    public HairSalonToNextStepSignal toNextStepSignal { get; set; }

    [Inject]
    public HairSalonPlayCompletePSSignal completePsSignal { get; set; }
	[Inject]
	public HairSalonPutdownHairSignal putDownHairSignal { get; set; }
	[Inject]
	public HairSalonSwitchAnimationSignal switchAnimation { get; set; }
    GameObject itemObj; //物体

	HairSalonRoleControl salonRoleControl; //角色信息
	Coroutine scissorsAnimCoroutine;//动画协程
	Animation scissorsAnim;//剪刀动画

	protected override void Start()
	{
		base.Start();
		salonRoleControl = GetComponentInParent<HairSalonRoleControl>();
	}

	protected override void OnCCDragStart(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!enableDrag)
			return;
		base.OnCCDragStart(eventData);
		Load3DItem();
		if(Game.GameGlobalData.IsSafeArea())
		{
			tip.transform.SetLocal_Y(-40);
		}
        tip.SetActive(true);
		switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Standby01, false);
	}

	protected override void OnCCDragMove(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!enableDrag)
			return;
		base.OnCCDragMove(eventData);
		// While the mouse hits m_Collider the image is opaque and the tool moves by m_UIOffset on
		// every such move, so the shift adds up frame by frame.
		if (IsOutFrame())
		{
			baseImg.color = Color.white;
			transform.position += m_UIOffset;
            itemObj.SetActive(false);
		}
		else
		{
			// Hides the image through alpha 0 instead of disabling it, unlike the curler.
			Color tempColor = Color.white;
			tempColor.a = 0;
			baseImg.color = tempColor;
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
		baseImg.color = Color.white;
        if (itemObj != null)
        {
			itemObj.SetActive(false);
		}
        tip.SetActive(false);
	}

	/// <summary>
	/// 加载3D物体
	/// </summary>
	void Load3DItem()
	{
		// Loads the model once and caches its Animation; later drags reuse both until the model is
		// destroyed on completion.
		if (itemObj == null)
		{
			itemObj = TallenorLoad.Instantiate(m_3DItemName, itemObjParent);
            scissorsAnim  = itemObj.GetComponent<Animation>();
			itemObj.SetActive(false);
		}
		else
		{
			itemObj.SetActive(false);
		}
	}

	/// <summary>
	/// 移动到鼠标物体
	/// </summary>
	private void MoveTransform(UnityEngine.EventSystems.PointerEventData eventData)
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// The mouse ray meets the plane z = -0.23. For example, with origin z = -10 and direction
		// z = 0.5, distance is 19.54. The y value is floored at 0.15 before m_Offset is added.
		float distance = (-0.23f - ray.origin.z) / ray.direction.z;
		Vector3 transpos = ray.GetPoint(distance);
		if (transpos.y < 0.15f)
		{
			transpos.y = 0.15f;
		}
		itemObj.transform.position = transpos + m_Offset;

		// Zones are tested on the position without m_Offset. Unlike the curler there is no return,
		// but the four rectangles do not overlap, so one move adds at most one new cut.
		if (transpos.x > -0.075f && transpos.x < -0.022f && transpos.y > 1.41f && transpos.y < 1.465f && !salonRoleControl.cutHairList.Contains("hair_01"))
		{
			putDownHairSignal.Dispatch(1);
			tips[0].color = new Color(1, 1, 1, 0);
			salonRoleControl.cutHairList.Add("hair_01");
			// A new cut interrupts any running snip: its animation, sound and coroutine stop
			// before a fresh one starts.
			if (scissorsAnimCoroutine != null)
			{
                scissorsAnim.Stop();
				TallenorAudio.StopOnTarget(itemObj);
				StopCoroutine(scissorsAnimCoroutine);
			}
			scissorsAnimCoroutine = StartCoroutine(PlayScissorsAnim(eventData));
		}

		if (transpos.x > -0.035f && transpos.x < 0.008f && transpos.y>1.297f && transpos.y < 1.335f && !salonRoleControl.cutHairList.Contains("hair_02"))
		{
			putDownHairSignal.Dispatch(2);
			tips[1].color = new Color(1, 1, 1, 0);
			salonRoleControl.cutHairList.Add("hair_02");
			if (scissorsAnimCoroutine != null)
			{
                scissorsAnim.Stop();
				TallenorAudio.StopOnTarget(itemObj);
				StopCoroutine(scissorsAnimCoroutine);
			}
			scissorsAnimCoroutine = StartCoroutine(PlayScissorsAnim(eventData));
		}

		if (transpos.x > 0.1f && transpos.x < 0.15f && transpos.y > 1.4f  && transpos.y < 1.449f && !salonRoleControl.cutHairList.Contains("hair_03"))
		{
			putDownHairSignal.Dispatch(3);
			tips[2].color = new Color(1, 1, 1, 0);
			salonRoleControl.cutHairList.Add("hair_03");
			if (scissorsAnimCoroutine != null)
			{
                scissorsAnim.Stop();
				TallenorAudio.StopOnTarget(itemObj);
                StopCoroutine(scissorsAnimCoroutine);
			}
			scissorsAnimCoroutine = StartCoroutine(PlayScissorsAnim(eventData));
		}

		if (transpos.x > 0.135f && transpos.x < 0.19f && transpos.y > 1.24f && transpos.y < 1.3f && !salonRoleControl.cutHairList.Contains("hair_04"))
		{
			putDownHairSignal.Dispatch(4);
            tips[3].color = new Color(1, 1, 1, 0);
			salonRoleControl.cutHairList.Add("hair_04");
			if (scissorsAnimCoroutine != null)
			{
                scissorsAnim.Stop();
				TallenorAudio.StopOnTarget(itemObj);
                StopCoroutine(scissorsAnimCoroutine);
			}
			scissorsAnimCoroutine = StartCoroutine(PlayScissorsAnim(eventData));
		}
	}
	/// <summary>
	/// 判断是否离开外框
	/// </summary>
	private bool IsOutFrame()
	{
		return CCCollider.GetHitEnable(m_Collider, Input.mousePosition, m_UICamera);
	}

	IEnumerator PlayScissorsAnim(UnityEngine.EventSystems.PointerEventData eventData)
	{
        // Plays the default clip but waits on the clip named scissors, looping the snip sound
        // until that clip stops.
        scissorsAnim.Play();
        TallenorAudio.PlayOnTarget(itemObj, "sound_effect/hair_scissors1", true);
		while(scissorsAnim.IsPlaying("scissors"))
		{
			yield return new WaitForEndOfFrame();
		}
		TallenorAudio.StopOnTarget(itemObj);
		// The count is checked only when a snip finishes. A snip stopped by a newer cut skips the
		// check, and the newer snip repeats it.
		if (salonRoleControl.cutHairList.Count == 4)
		{
            completePsSignal.Dispatch(HairsalonCategory.Scissors);
            toNextStepSignal.Dispatch(HairsalonCategory.Scissors);
			// OnCCDragEnd still sees itemObj this frame, because Destroy is deferred to the end of
			// the frame.
			Destroy(itemObj);
			enableDrag = false;
			OnCCDragEnd(eventData);
		}
	}
}
