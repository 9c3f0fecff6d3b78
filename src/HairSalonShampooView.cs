/*
 * Draggable shampoo bottle. On each drag move it asks the water control to show foam at the
 * trigger position, using this bottle's id. Each foam callback raises the shared
 * HairSalonData.shampooCount. When the count reaches the water control's Count, the drag is ended
 * and the completion and next-step signals are dispatched with Shampoo. Drag start tilts the
 * bottle and hides its shadow; drag end resets the pose, stops the sound and replays the guide
 * unless the step is finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HairSalonShampooView : HairSalonBaseItem 
{
	
	[SerializeField]
	private HairsalonWaterControl m_WaterControl;
	[SerializeField]
	private Transform m_MovePos;
	[SerializeField]
	private Transform m_MoveRoot;

	[SerializeField]
	private int m_ShampooId = 1;

	[SerializeField]
	private Image shadow;

	private bool m_worked = false;

	[Inject]
	public HairSalonToNextStepSignal toNextStepSignal { get; set;}
	[Inject]
	public HairSalonPlayCompletePSSignal completePsSignal { get; set;}
	[Inject]
	public HairSalonSwitchAnimationSignal switchAnimation {get; set;}

	private void showPaoHandler()
	{
		// Once finished, later foam callbacks neither count nor dispatch again.
		if (m_Finished)
			return;

		// The counter lives on the singleton, so every shampoo view shares it and only
		// HairSalonData.Init resets it.
		HairSalonData.Instance.shampooCount++;

		if (HairSalonData.Instance.shampooCount >= m_WaterControl.Count)
		{
			// end drag
			m_Finished = true;
			// m_Finished is set before the drag is ended, so OnCCDragEnd skips replaying the
			// guide.
			OnCCDragEnd (null);
			completePsSignal.Dispatch (HairsalonCategory.Shampoo);

			toNextStepSignal.Dispatch (HairsalonCategory.Shampoo);


		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	protected override void OnCCDragStart (PointerEventData eventData)
	{
		if (enableDrag == false)
			return;
		
		base.OnCCDragStart (eventData);
		m_MoveRoot.localPosition = m_MovePos.localPosition;
		// Tilts to dragRoatationZ when it is positive and to 30 degrees otherwise.
		transform.localEulerAngles = new Vector3 (0, 0, dragRoatationZ > 0 ? dragRoatationZ : 30);
		m_GuideControl.StopGuide ();

		shadow.enabled = false;
	}

	protected override void OnCCDragMove (PointerEventData eventData)
	{
		base.OnCCDragMove (eventData);
		bool tmp = m_WaterControl.ShowPao (Trigger.position, m_ShampooId, showPaoHandler);

		// m_worked becomes true the first time foam appears and stays true afterwards.
		if (!m_worked && tmp) {
			m_worked = tmp;
		}

		if (tmp) {
			// The shampoo sound is started on every move where foam was shown.
			ZenmeNia.TallenorAudio.PlayOnTarget (gameObject, Game.TallenorAudioID.Hair_Salon_Shampoo, false);
		}
	}

	protected override void OnCCDragEnd (PointerEventData eventData)
	{
		base.OnCCDragEnd (eventData);
		m_MoveRoot.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;

		ZenmeNia.TallenorAudio.StopOnTarget (gameObject);

		if (!m_Finished) {
			m_GuideControl.PlayGuide (HairsalonCategory.Shampoo, true);
		}

		shadow.enabled = true;
	}

}
