/*
 * Holds the touch and scissor side of the cut step. Entering the step registers drag and finger
 * handlers with the touch priority control, and exiting removes them before the base commits
 * usage. Every touch position is shifted by a fixed offset, scaled from canvas units to pixels,
 * before it reaches the cut logic and the on-screen scissor, which follows the active cutter. A
 * finish coroutine spawns a random configured effect, waits until its particles die, then destroys
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game.DIY
{
	public partial class DIYStepCut : DIYStepCutterOwner
	{
		Vector2 _cutOffsetPixel;
		DIYMeshCutter _currCutter;
		readonly List<DIYMeshCutter> _preparedCutters = new List<DIYMeshCutter>();

		protected override void OnStepEntered()
		{
			base.OnStepEntered();
			InitTouchs();
		}

		protected override void OnStepWillExit()
		{
			// Touch handlers are removed first, so no cut arrives after the base call has
			// committed usage.
			CleanTouchs();
			base.OnStepWillExit();
		}

		[SerializeField]
		DIYCutUIScissor _scissorPrefab;

		DIYCutUIScissor _scissor;

		/// <summary>
		/// Creates the scissor once under the UI canvas; repeated calls keep the existing one.
		/// </summary>
		void InitScissor()
		{
			if (_scissor != null)
			{
				return;
			}

			_scissor = TallenorLoad.Instantiate<DIYCutUIScissor>(_scissorPrefab.gameObject, Owner.UiCanvas.transform, TallenorLoad.TransStayOption.Local);
			_scissor.UICamera = Owner.UiCanvas.worldCamera;
		}

		void CleanScissor()
		{
			if (_scissor == null)
			{
				return;
			}

			GameObject.Destroy(_scissor.gameObject);
			_scissor = null;
		}

		void PrepareScissor(Vector2 screenPos)
		{
			_scissor.PrepareCutting(screenPos);
		}

		void UpdateScissor(DIYMeshCutter cutter, Vector2 screenPos)
		{
			_scissor.CutByCutter(cutter, screenPos);
		}

		void EndScissor()
		{
			_scissor.EndCutting();
		}

		[SerializeField]
		Vector2 _cutOffset = new Vector2(-40.0f, 60.0f);

		IEnumerator ShowFinishEffect()
		{
			DIYCutConfigData configData = Owner.ConfigData.CutConfigData;
			// Each missing piece (path, object or particle system) ends the coroutine quietly
			// without a sound.
			string assetPath = TallenorData.GetRandomItem<string>(configData.FinishEffectAssetPaths);
			if (string.IsNullOrEmpty(assetPath))
			{
				yield break;
			}

			GameObject effectGo = TallenorLoad.Instantiate(assetPath, Owner.UiCanvas.transform.parent, TallenorLoad.TransStayOption.Non);
			if (effectGo == null)
			{
				yield break;
			}

			ParticleSystem particle = effectGo.GetComponentInChildren<ParticleSystem>();
			if (particle == null)
			{
				yield break;
			}

			TallenorAudio.PlaySound(TallenorAudioID.Button_Click_05, false);

			yield return new WaitForEndOfFrame();

			// IsAlive is polled every frame until the particles have finished.
			yield return new WaitWhile(particle.IsAlive);
			GameObject.Destroy(effectGo);
		}

		[Inject]
		public TallenorTouchPriorityControl TouchPriorityControl { get; set; }

		void InitTouchs()
		{
			TouchPriorityControl.EnableGesture<DragGesture>(TallenorGestureType.Drag, OnSceneDrag);
			TouchPriorityControl.EnabledFingerEvent<FingerDownEvent>(TallenorGestureType.FingerDown, OnSceneFingerDown);
			TouchPriorityControl.EnabledFingerEvent<FingerUpEvent>(TallenorGestureType.FingerUp, OnSceneFingerUp);

			RectTransform uiCanvasTrans = Owner.UiCanvas.transform as RectTransform;
			// Canvas units are converted to pixels by the ratio of screen height to canvas height.
			// Example: a 1920-pixel screen with a canvas 1280 high gives 1.5, turning (-40, 60)
			// into (-60, 90). Without a RectTransform the scale is 1.
			float c = uiCanvasTrans != null ? Screen.height / uiCanvasTrans.sizeDelta.y : 1;
			_cutOffsetPixel = _cutOffset * c;
		}

		void CleanTouchs()
		{
			TouchPriorityControl.DisableGesture<DragGesture>(TallenorGestureType.Drag, OnSceneDrag);
			TouchPriorityControl.DisableFingerEvent<FingerDownEvent>(TallenorGestureType.FingerDown, OnSceneFingerDown);
			TouchPriorityControl.DisableFingerEvent<FingerUpEvent>(TallenorGestureType.FingerUp, OnSceneFingerUp);
		}

		/// <summary>
		/// Only the Started and Updated phases act; the finger-up handler ends the cut. A
		/// successful cut moves the scissor along the current cutter, and a failed one prepares
		/// again so a later drag can begin a new cut.
		/// </summary>
		void OnSceneDrag(DragGesture gesture)
		{
			switch (gesture.Phase)
			{
				case ContinuousGesturePhase.Started:
				case ContinuousGesturePhase.Updated:
					Vector2 screenPos = gesture.Position + _cutOffsetPixel;
					if (Cut(screenPos))
					{
						UpdateScissor(_currCutter, screenPos);
					}
					else
					{
						PrepareCut(screenPos);
						PrepareScissor(screenPos);
					}
					break;
			}
		}

		void OnSceneFingerDown(FingerDownEvent fingerEvent)
		{
			Vector2 screenPos = fingerEvent.Position + _cutOffsetPixel;
			PrepareCut(screenPos);
			PrepareScissor(screenPos);
		}

		void OnSceneFingerUp(FingerUpEvent fingerEvent)
		{
			CutEnd();
			EndScissor();
		}
	}
}
