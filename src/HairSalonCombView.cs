/*
 * Comb tool that fills a progress value while the dragged pointer stays over m_Collider, as seen
 * by the UI camera. When the value is full the tool locks itself. On drag start and end, the icon
 * copies the pose of the drag-state or normal-state transform.
 */
using UnityEngine;

public class HairSalonCombView : HairSalonBaseItem
{
	[SerializeField]
	Collider m_Collider;
	[SerializeField]
	Transform m_IconTrans;
	[SerializeField]
	Transform m_NormalStateTrans;
	[SerializeField]
	Transform m_DragStateTrans;

	Camera UICamera;

	float value;

	bool m_SoundInPlay;

	bool isCanDrag = true;
	int tempValue = 1;
    #region 测试
    float speed = 1;
    #endregion
	protected override void Awake()
	{
		base.Awake();

		UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
	}

	protected override void OnCCDragStart(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnCCDragStart(eventData);

		m_IconTrans.transform.localPosition = m_DragStateTrans.localPosition;
		m_IconTrans.transform.localEulerAngles = m_DragStateTrans.localEulerAngles;
	}

	protected override void OnCCDragMove(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnCCDragMove(eventData);
		if(!isCanDrag)
		{
			return;
		}
		// The collider hit test drives both the sound flag and the progress; a miss only clears
		// the sound flag.
		bool coll = CCCollider.GetHitEnable(m_Collider, eventData.position, UICamera);

		PlaySound(coll);

		if (coll)
		{
			CombProgress();
		}
	}

	protected override void OnCCDragEnd(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnCCDragEnd(eventData);

		m_IconTrans.transform.localPosition = m_NormalStateTrans.localPosition;
		m_IconTrans.transform.localEulerAngles = m_NormalStateTrans.localEulerAngles;

		PlaySound(false);
	}

	/// <summary>
	/// Adds speed times frame time and clamps the result to 0..tempValue. With speed 1 and
	/// tempValue 1, about one second of hovering reaches the cap.
	/// </summary>
	void CombProgress()
	{
        value += speed * Time.deltaTime;

		value = Mathf.Clamp(value, 0, tempValue);
		if(value == tempValue)
		{
			ShowBugPop();
		}
	}

	/// <summary>
	/// Resets progress and blocks further combing; nothing in this class sets isCanDrag back to
	/// true.
	/// </summary>
	void ShowBugPop()
	{
		value = 0;
		isCanDrag = false;
		PlaySound(false);
	}

	void PlaySound(bool enable)
	{
		if (m_SoundInPlay == enable)
			return;

		m_SoundInPlay = enable;
	}
}
