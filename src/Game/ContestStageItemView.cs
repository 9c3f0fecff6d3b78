/*
 * Drives one contest stage button (Free, Normal or VIP) in the stage selection UI. Start loads the
 * stage info that matches the serialized type and shows a guide hand on the Free stage during the
 * first guide or before the FTUE finishes. It also fills the reward text from the like generator.
 * OnUpdateStoreHandler runs at Start and on each store update signal; once the Contest product is
 * purchased, it hides the lock overlay and finishes or advances the Normal and VIP timers. Update
 * stops after purchase, and until then it keeps the VIP reward, result and vote labels in sync.
 * OnClick dispatches the stage selection while the status is Available, then sets the animation
 * phase by type.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	public class ContestStageItemView : TallenorUINormalButton
	{
		/// <summary>
		/// Set in the inspector. It picks which stage ID Start loads into info, which timers the
		/// store handler and coroutine touch, and whether the guide hand or the VIP label logic
		/// runs.
		/// </summary>
		public ContestStageType type = ContestStageType.Free;
		
		[UnityEngine.SerializeField]
		private GameObject imgGreyMask;
		
		[UnityEngine.SerializeField] 
		private GameObject m_Store;
		
		[UnityEngine.SerializeField] 
		private GameObject m_TimeUnitCD;
		[UnityEngine.SerializeField] 
		private GameObject m_TimeUnitResult;
		
		[UnityEngine.SerializeField]
		private Text txtRewardGold;
		[UnityEngine.SerializeField]
		private Text txtVote;
		[UnityEngine.SerializeField]
		private Text txtResult;
		
		[UnityEngine.SerializeField]
		private GameObject m_GuideMask;
		
		[UnityEngine.SerializeField]
		private GameObject m_BgMask;

		
		public GLD.GLDContestType gldContestType = GLD.GLDContestType.First;

		[Inject]
		public ContestData contestData { get; set; }

		[Inject]
		public GLD.GLDControl GLDControl { get; set; }

		[Inject] public TallenorDressStateModel dressStateModel { get; set; }

		[Inject] public TallenorStoreUpdateStateSignal m_UpdateStoreStateSingal { get; set; }
		
		[Inject] public TallenorStoreControl StoreControl { get; set; }

		[Inject]
		public GameRecordStateModel gameRecordStateModel { get; set; }
		
		/// <summary>
		/// Starts as None and is set to Available in Start. OnClick only dispatches the selection
		/// while the status is Available.
		/// </summary>
		protected ContestStageStatus m_Status = ContestStageStatus.None;
		
		protected GameButtonStateControl m_StateControl;

		private ContestStageInfo info;

		private CCGuideManager guideManager;

		/// <summary>
		/// Cached by OnUpdateStoreHandler. While it is true, Update returns at once, so the
		/// per-frame label syncing stops.
		/// </summary>
		private bool m_isPurchased = false;

		protected override void AddListeners()
		{
			base.AddListeners();
			// Re-checks the purchase whenever the store reports a change, so a purchase made while
			// this view is open unlocks the stage without rebuilding it.
			m_UpdateStoreStateSingal.AddListener(OnUpdateStoreHandler);
		}

		protected override void RemoveListeners()
		{
			base.RemoveListeners();
			m_UpdateStoreStateSingal.RemoveListener(OnUpdateStoreHandler);
		}

		protected override void Start()
		{
			base.Start();
			// Checks the purchase once at startup, so m_isPurchased is set before the first Update
			// runs.
			OnUpdateStoreHandler();
			
			if (type == ContestStageType.Free)
			{
				if (contestData.InFirstGuide || !gameRecordStateModel.IsFTUEFinished)
				{
					// The guide manager is created under the parent and the hand is placed at this
					// button's world position.
					guideManager = CCGuideManager.Create(transform.parent);
					guideManager.ShowHandClick(transform.position);
				}
			}
			else if (type == ContestStageType.VIP)
			{
				bool isNeedResult = contestData.contestSaveData.isNeedResult;
				
				// Shows the result text and the reward gold line as opposites: a pending result
				// replaces the reward line.
				txtResult.gameObject.SetActive(isNeedResult);
				txtRewardGold.transform.parent.gameObject.SetActive(!isNeedResult);
			}
			
			// Every stage starts Available with the lock overlay hidden, whatever the purchase
			// state.
			m_Status = ContestStageStatus.Available;
			SetTimeVisible(false);
			
			if (type == ContestStageType.Free) 
				info = contestData.getStageInfoByID(ContestStageID.DiyStudio);
			else if (type == ContestStageType.Normal) 
				info = contestData.getStageInfoByID(ContestStageID.DiyStudio_2);
			else if (type == ContestStageType.VIP) 
				info = contestData.getStageInfoByID(ContestStageID.DiyStudio_3);

			int reward = GLDControl.LikeUnit.GenerateContestBaseLikes(GLD.GLDVotePlace.First);
			// Example: a reward of 12500 becomes "+12,500" with the N0 pattern; the group
			// separator follows the current culture.
			txtRewardGold.text = "+" + string.Format("{0:N0}", reward);
			
		}

		[Inject] public TallenorGlobalRecordModel globalRecordModel { get; set; }
		
		private void OnUpdateStoreHandler()
		{
			m_isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest);
			// When the product is not purchased, nothing changes here, and Update keeps running
			// its per-frame checks.
			if (!m_isPurchased)
			{
				return;
			}
			
			SetTimeVisible(false);
			m_Status = ContestStageStatus.Available;
			
			if (type == ContestStageType.Normal)
			{
				GLDControl.TimerUnit.FinishTimer(GLD.GLDTimerID.ContestStageNormal, true);
			}
			else if (type == ContestStageType.VIP)
			{
				// For VIP, both the cooldown timer and the result timer are advanced. The labels
				// are then re-synced to isNeedResult, and the vote label is hidden.
				GLDControl.TimerUnit.FinishTimer(GLD.GLDTimerID.ContestStageVIP, true);
				
				GLDControl.TimerUnit.ReachTargetNow(GLD.GLDTimerID.ContestStageVIPResult, true);
				
				bool isNeedResult = contestData.contestSaveData.isNeedResult;
				
				txtResult.gameObject.SetActive(isNeedResult);
				txtRewardGold.transform.parent.gameObject.SetActive(!isNeedResult);
				txtVote.gameObject.SetActive(false);
				
			}
		}

		private void Update()
		{
			if (m_isPurchased)
			{
				return;
			}
			
			if (type == ContestStageType.Normal)
			{
				var timeData = GLDControl.TimerUnit.GetTimerData(GLD.GLDTimerID.ContestStageNormal);
			}
			else if (type == ContestStageType.VIP)
			{
				// Each flag holds the wanted visibility of one label. isReward is set only when no
				// result is pending. Each SetActive below runs only when the current state
				// differs, so nothing is toggled on frames with no change.
				bool isReward = false;
				bool isResult = false;
				bool isVote = false;
				if (!contestData.contestSaveData.isNeedResult)
				{
					var timeData = GLDControl.TimerUnit.GetTimerData(GLD.GLDTimerID.ContestStageVIP);
					isReward = true;
				}
				else
				{
					var timeData = GLDControl.TimerUnit.GetTimerData(GLD.GLDTimerID.ContestStageVIPResult);
				}
				
				if(txtRewardGold.transform.parent.gameObject.activeSelf != isReward)
				{
					txtRewardGold.transform.parent.gameObject.SetActive(isReward);
				}

				if (txtResult.gameObject.activeSelf != isResult)
				{
					txtResult.gameObject.SetActive(isResult);
				}
				
				if(txtVote.transform.parent.gameObject.activeSelf != isVote)
				{
					txtVote.transform.parent.gameObject.SetActive(isVote);
				}
			}
		}

		private void SetTimeVisible(bool isShow)
		{
			// imgGreyMask's own active state works as the guard: showing runs only while the mask
			// is hidden, and hiding only while it is shown, so repeated calls do nothing. The
			// store, cooldown and result objects follow the mask, and each of them is optional.
			if (isShow)
			{
				if (imgGreyMask && !imgGreyMask.activeSelf)
				{
					imgGreyMask.SetActive(isShow);

					if (m_Store != null)
					{
						m_Store.SetActive(isShow);
						// Store data is built only when showing; InitStore returns early once
						// m_StateControl exists.
						InitStore();
					}

					if (m_TimeUnitCD != null)
					{
						m_TimeUnitCD.SetActive(isShow);
					}

					if (m_TimeUnitResult != null)
					{
						m_TimeUnitResult.SetActive(isShow);
					}
				}

			}
			else if (imgGreyMask && imgGreyMask.activeSelf)
			{
				imgGreyMask.SetActive(isShow);

				if (m_Store != null)
				{
					m_Store.SetActive(isShow);
				}

				if (m_TimeUnitCD != null)
				{
					m_TimeUnitCD.SetActive(isShow);
				}

				if (m_TimeUnitResult != null)
				{
					m_TimeUnitResult.SetActive(isShow);
				}
			}
		}

		/// <summary>
		/// Tracks whether the pingpong scale tween is running, so repeated play or stop requests
		/// don't restart or cancel it twice.
		/// </summary>
		private bool isScaling = false;

		private void UpdateLoopPingpong(bool isPlay)
		{
			if (type != ContestStageType.VIP)
			{
				return;
			}

			if (contestData.InFirstGuide)
			{
				return;
			}
			
			if (isPlay)
			{
				if (!isScaling)
				{
					isScaling = true;
					// Cancels any tween on this object and resets the scale first, so the loop
					// always pulses between 1 and 1.03, taking one second each way.
					LeanTween.cancel(gameObject);
					transform.localScale = Vector3.one;
					LeanTween.scale(gameObject, Vector3.one * 1.03f, 1).setLoopPingPong();
				}
			}
			else
			{
				if (isScaling)
				{
					isScaling = false;
					LeanTween.cancel(gameObject);
				}
			}
		}

		protected override void OnClick ()
		{
			// When the stage is not Available, a non-Free stage whose state control reports it is
			// not purchased starts that control's flow and returns before the phase is set.
			if (m_Status == ContestStageStatus.Available)
			{
				contestData.signalSelectStage.Dispatch(info);
			}
			else
			{
				if (type != ContestStageType.Free)
				{
					if (m_StateControl != null)
					{
						if (!m_StateControl.IsPurchased)
						{
							m_StateControl.Work();
							return;
						}
					}
					
				}
			}
			
			// Free and Normal stages use the no-phone animation phase, and VIP uses the phone
			// phase.
			if (type == ContestStageType.Free || type == ContestStageType.Normal)
				ContestAnimationData.gamePhase = ContestAnimationData.GameAnimationPhase.NoPhone;
			else if (type == ContestStageType.VIP)
				ContestAnimationData.gamePhase = ContestAnimationData.GameAnimationPhase.Phone;
		}

		private void resultRVHandler()
		{
			StartCoroutine(OnResultRVHandler());
		}

		private IEnumerator OnResultRVHandler()
		{
			// After a 0.12 s wait, completes the timer that matches the type: for VIP, the result
			// timer if a result is pending, otherwise the cooldown. It then dispatches the
			// selection with info.
			yield return new WaitForSeconds(0.12f);
			if (type == ContestStageType.Normal)
			{
				GLDControl.TimerUnit.FinishTimer(GLD.GLDTimerID.ContestStageNormal, true);
			}
			else if (type == ContestStageType.VIP)
			{
				if (contestData.contestSaveData.isNeedResult)
				{
					GLDControl.TimerUnit.ReachTargetNow(GLD.GLDTimerID.ContestStageVIPResult, true);
				}
				else
				{
					GLDControl.TimerUnit.FinishTimer(GLD.GLDTimerID.ContestStageVIP, true);
				}
			}
			contestData.signalSelectStage.Dispatch(info);
		}
		
		private void InitStore()
		{
			if (m_StateControl != null)
			{
				return;
			}
			TallenorLockableItemData data = new TallenorLockableItemData();
			// Example: type VIP gives the item ID Contest_Stage_VIP.
			data.itemId = $"Contest_Stage_{type.ToString()}";
			data.storeProductId = TallenorStoreID.Contest;
			data.price = 0;
			
			// VIP uses an IAP lock while its cooldown timer has not reached its target; every
			// other case uses an RV lock.
			if (type == ContestStageType.VIP && !GLDControl.TimerUnit.GetTimerData(GLD.GLDTimerID.ContestStageVIP).IsTargetReached)
			{
				data.lockType = TallenorLockType.IAP;
			}
			else
			{
				data.lockType = TallenorLockType.RV;
			}
		}
	}	
}
