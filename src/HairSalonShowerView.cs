/*
 * Draggable shower head. Drag start swaps the base image for moveTarget, starts looping shower
 * audio and stops the guide. Each drag move checks the splash area and asks the water control to
 * remove foam at the trigger position. Each removal callback raises a per-view counter; when it
 * reaches the water control's Count, the drag ends, drop water is added, and the completion and
 * next-step signals are dispatched with Shower.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;
using UnityEngine.EventSystems;

public class HairSalonShowerView : HairSalonBaseItem 
{
	
	[SerializeField]
	private Image m_BaseImg;
	[SerializeField]
	private ParticleSystem m_SplashPar;
	[SerializeField]
	private HairsalonWaterControl m_WaterControl;

    public RectTransform paoWaterParent;

	public RectTransform moveTarget;
	private int hasClearPaoCount = 0;
	private bool isPlayPar;

	[SerializeField]
	private Image shadow;

	[Inject]
	public HairSalonToNextStepSignal toNextStepSignal{ get; set;}
	[Inject]
	public HairSalonPlayCompletePSSignal completePsSignal { get; set;}

	private void showPaoHandler()
	{
		if (m_Finished)
			return;
		
		// Unlike the shampoo counter, this one belongs to this view only and starts at zero.
		hasClearPaoCount++;

		if (hasClearPaoCount >= m_WaterControl.Count)
		{
			// end drag
			m_Finished = true;
			// m_Finished is set first, so OnCCDragEnd skips replaying the guide.
			OnCCDragEnd (null);
            m_WaterControl.AddDropWater();
			completePsSignal.Dispatch (HairsalonCategory.Shower);
			toNextStepSignal.Dispatch (HairsalonCategory.Shower);
		}
	}

	protected override void OnCCDragStart (PointerEventData eventData)
	{
		if (enableDrag == false)
			return;

		base.OnCCDragStart (eventData);
		m_BaseImg.enabled = false;
		moveTarget.gameObject.SetActive (true);

		ZenmeNia.TallenorAudio.PlayOnTarget (gameObject, Game.TallenorAudioID.Hair_Salon_Shower_Head,true);


		m_GuideControl.StopGuide ();

		shadow.gameObject.SetActive (false);
	}

	protected override void OnCCDragMove (PointerEventData eventData)
	{
		base.OnCCDragMove (eventData);
		CheckSplash ();
		m_WaterControl.RemovePao (Trigger.position, showPaoHandler);
	}

	protected override void OnCCDragEnd (PointerEventData eventData)
	{
		base.OnCCDragEnd (eventData);
		m_BaseImg.enabled = true;
		moveTarget.gameObject.SetActive (false);

		ZenmeNia.TallenorAudio.StopOnTarget (gameObject);

		if (!m_Finished) {
			
			m_GuideControl.PlayGuide (HairsalonCategory.Shower, true);
		}

		shadow.gameObject.SetActive (true);
	}

	protected override void OnMoveBackFinish ()
	{
		base.OnMoveBackFinish ();
		// The rotation is cleared only after the return move has finished.
		transform.localEulerAngles = new Vector3 (0, 0, 0);
	}

	private void CheckSplash()
	{
		// The splash plays only while localPosition lies strictly inside x 374..581 and y
		// 400..700. For example, (450, 500) plays the splash and (450, 750) stops it.
		if(transform.localPosition.y>400)
		{
			if(transform.localPosition.y<700)
			{
				if(transform.localPosition.x>374)
				{
					if(transform.localPosition.x<581)
					{
						PlaySplashPar ();
						return;
					}
				}
			}
		}

		// Leaving the area stops the particles and clears the flag, so re-entering plays them
		// again.
		m_SplashPar.Stop ();
		isPlayPar = false;
	}

	private void PlaySplashPar()
	{
		// The flag makes Play run only on entering the area, not on every drag move inside it.
		if (!isPlayPar)
		{
			m_SplashPar.Play ();
			isPlayPar = true;
		}
	}
}
