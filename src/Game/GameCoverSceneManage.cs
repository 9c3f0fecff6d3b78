/*
 * Runs the cover scene. On start it plays the loading transition out, and one second later it asks
 * the service to show the age-gate popup. The start button animates in from OnLoadingFinished when
 * an age was already chosen, or when that popup closes. Pressing it enters the Map scene. The
 * intro button is hidden until the intro has been finished.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using TabTale;

namespace Game
{
	public class GameCoverSceneManage : GameGenericSceneBase
	{
		[SerializeField] GameObject m_Logo;
		[SerializeField] TallenorUITweenScaleButton m_BtnStart;
		[SerializeField] GameEndLoadingEffect m_loadingEffect;
		[SerializeField] GameObject m_IntroButton;

		protected override void Start()
		{
			base.Start();
			StartCoroutine(AfterLoading());

			if (!gameRecordStateModel.IsIntroFinished)
			{
				m_IntroButton.SetActive(false);
			}
		}
		IEnumerator AfterLoading()
		{
			StartCoroutine(m_loadingEffect.TransitionOut());
			yield return new WaitForSeconds(1);
			TallenorGcGpgsService.Instance.ShowAgeGatePopup();
		}

		private void EnterMapScene()
		{
			if(gameRecordStateModel.IsIntroFinished)
			{
				// The global flag makes the session-start signal fire once per run, even if the
				// cover scene is entered again.
				if (!TallenorGlobalData.m_GamePlayIsStarted)
				{
					TallenorGlobalData.m_GamePlayIsStarted = true;
					psdkSessionStartSignal.Dispatch();
				}
			}

			TallenorMainController.EnterScene(TallenorSceneID.Map);
		}

		protected override void OnLoadingFinished()
		{
			base.OnLoadingFinished();
			if(TallenorGcGpgsService.Instance.AgeGateAgeSelected)
			{
				// When returning from Map the loading effect is hidden and the button appears at
				// once; otherwise it waits one second.
				if (gameGlobalData.FrontSceneID == TallenorSceneID.Map)
				{
					m_loadingEffect.gameObject.SetActive(false);
					StartCoroutine(startButtonAnim());
				}
				else
				{
					StartCoroutine(startButtonAnim(1));
				}
			}
		}
		/// <summary>
		/// The button grows from zero with an elastic ease and then starts its idle scale tween.
		/// The particles start 0.15 s into the growth.
		/// </summary>
		IEnumerator startButtonAnim(float pTime=0)
		{
			yield return new WaitForSeconds(pTime);
			m_Logo.SetActive(true);
			m_BtnStart.transform.parent.gameObject.SetActive(true);
			m_BtnStart.transform.localScale = Vector3.zero;

			yield return new WaitForSeconds(0.2f);
			TallenorAudio.PlaySound(TallenorAudioID.Box_Open);
			LeanTween.scale(m_BtnStart.gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() =>
			{
				m_BtnStart.PlayTweenScale();
			});

			yield return new WaitForSeconds(0.15f);
			CCTool.PlayParticle(m_BtnStart.transform.parent.gameObject);
		}

		protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
		{
			base.OnButtonClickWithButtonId(button, buttonID);
			if (buttonID == TallenorUIButtonID.Map_Btn_Store)
			{

				TallenorMainController.Instance.ShowMainStorePopup(button.transform.position);


			}
		}

		protected override void OnButtonClickWithButtonName(TallenorUINormalButton button, string pButtonName)
		{
			base.OnButtonClickWithButtonName(button, pButtonName);
			if (button.ButtonKey == "btnCoverPageStart")
			{
				EnterMapScene();
			}
			else if(button.ButtonKey == "Intro")
			{
				TallenorMainController.EnterScene(TallenorSceneID.Intro);
			}
		}
		[Inject]
		public PsdkSessionStartSignal psdkSessionStartSignal{get;set;}

		protected override void PlayEnd()
		{
			CurRole.GetComponentInChildren<Animator>().runtimeAnimatorController = null;
			base.PlayEnd();
		}

		protected override void OnPopupClose(string key)
		{
			base.OnPopupClose(key);
			// Closing the age gate is the other way the start button appears, for when no age had
			// been chosen at loading time.
			if (key == "GameAgeGatePopup")
			{
				StartCoroutine(startButtonAnim());
			}
		}
	}
}
