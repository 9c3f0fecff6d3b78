/*
 * Popup shown while the player's contest photo uploads. Start shows the first player photo with
 * its saved stickers and filter, then starts a dot animation on the loading text. Progress signals
 * tween the fill mask toward each reported value. When a value reaches 1, the popup closes after
 * 1.5 s. OnBackButtonPress returns true.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	public class ContestUploadingPanel : TallenorGenericPopupBase
	{
		[UnityEngine.SerializeField]
		private Image m_ContentImage;

		[UnityEngine.SerializeField]
		private Image m_ProgressMask;
		[UnityEngine.SerializeField]
		private Image m_ProImg1;

		[UnityEngine.SerializeField]
		private Text txtLoading;
		
		private readonly int PRO_IMG_W = 600;

		[Inject]
		public ContestData contestData { get; set; }

		protected override void Start()
		{
			base.Start();
			
			m_ContentImage.sprite = CCTool.TextureToSprite(contestData.playerPhotoDict[0]);
			contestData.CreateStickers(m_ContentImage.transform.parent, contestData.playerStickerSaveInfos);

			int filterType = contestData.playerFilterType;
			// -1 means no filter was chosen; any other value is cast to a filter type to look up
			// its material.
			if (filterType != -1)
			{
				GameInstaFilterData data = contestData.FilterDataDic[(GameInstaFilterType)filterType];
				m_ContentImage.material = data.GenerateFilterMaterial();
				// Marks the material dirty so the image redraws with the new filter material.
				m_ContentImage.SetMaterialDirty();
			}
			
			StartCoroutine(UpdateText());
			m_ProgressMask.fillAmount = 0;
			
			// Starts the strip at -900 (that is, -(600 + 300)); Update then moves it 1 unit right
			// each frame.
			m_ProImg1.transform.SetLocal_X(-(PRO_IMG_W + 300));
		}

		private IEnumerator UpdateText()
		{
			string txtVal = GameLocalization.Get("txt_uploading");
			// Cycles through one, two and three dots every 0.5 s, so a full cycle takes 1.5 s,
			// while the coroutine runs.
			while (true)
			{
				txtLoading.text = txtVal + " .";
				yield return new WaitForSeconds(0.5f);
				txtLoading.text = txtVal + " ..";
				yield return new WaitForSeconds(0.5f);
				txtLoading.text = txtVal + " ...";
				yield return new WaitForSeconds(0.5f);
			}
		}

		private void updateProgress(float val)
		{
			// The fill only ever moves forward, so a tween still running from an older, lower
			// value can't pull the bar back.
			if (m_ProgressMask.fillAmount < val)
			{
				m_ProgressMask.fillAmount = val;
			}
		}

		private void Update()
		{
			m_ProImg1.transform.AddLocal_X(1);
		}
		
		protected override void AddListeners()
		{
			base.AddListeners();
			
			contestData.signalCreateFactoryPhotoProgress.AddListener(createPhotoHandler);
		}

		protected override void RemoveListeners()
		{
			base.RemoveListeners();
			contestData.signalCreateFactoryPhotoProgress.RemoveListener(createPhotoHandler);

		}

		private void createPhotoHandler(float val)
		{
			LeanTween.cancel(m_ProgressMask.gameObject);
			// Tweens from the current fill to the reported value over 1 s; updateProgress drops
			// any step that would lower the fill.
			LeanTween.value(gameObject, updateProgress, m_ProgressMask.fillAmount, val, 1f);

			if (val >= 1)
			{
				// At full progress the popup waits 1.5 s, so the bar can finish its fill tween
				// before the popup closes.
				LeanTween.delayedCall(1.5f, Finish);
			}
		}

		private void Finish()
		{
			StopCoroutine(UpdateText());
			ClosePopup();
			LeanTween.cancel(m_ProgressMask.gameObject);
		}

		protected override bool OnBackButtonPress()
		{
			return true;
		}
	}	
}
