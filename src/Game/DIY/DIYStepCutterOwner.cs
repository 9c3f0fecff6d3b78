/*
 * Base for steps that cut the rough item. InitCutters walks the mesh renderers of the loaded dress
 * object, attaches a DIYMeshCutter to each renderer whose name has cut data, and hands it to the
 * subclass hook. At the same time it chooses the renderers used for alignment. CleanCutters
 * unhooks, cleans and removes those components. Both rely on PullStep having filled CurrItemData
 * and CurrDressGo.
 */
using System.Collections.Generic;
using CameraCutscene;
using UnityEngine;

namespace Game.DIY
{
	public abstract class DIYStepCutterOwner : DIYStepBase
	{
		protected List<DIYMeshCutter> Cutters;

		[SerializeField]
		DIYCanvasLine _linePrefab;

		protected abstract void OnCutterInit(DIYMeshCutter cutter);
		protected abstract void OnCutterClean(DIYMeshCutter cutter);

		protected DIYStepCutterOwner(DIYStepType stepType, CameraPoint cameraPoint, bool skipBack = false)
			: base(stepType, cameraPoint, DIYTargetItemType.Rough, skipBack)
		{
		}

		Renderer[] _alignTargetRenderers;
		public override Renderer[] AlignTargetRenderers
		{
			// Falls back to all renderers of the dress object when InitCutters has not run or
			// CleanCutters has reset the list.
			get { return _alignTargetRenderers ?? base.AlignTargetRenderers; }
		}

		protected void InitCutters()
		{
			// Without loaded data, Cutters is left as it was.
			if (CurrDressGo == null || CurrItemData == null)
			{
				return;
			}

			Dictionary<string, DIYMeshCutData> nameCutDataDic = CurrItemData.CutDatas;
			Cutters = new List<DIYMeshCutter>();
			Camera mainCamera = Owner.MainCamera;
			List<Renderer> alignTargetRenderers = new List<Renderer>();
			HashSet<string> alignTargetRendererNames = new HashSet<string>(CurrItemData.CutAlignTargetNames);
			Renderer dummyRender = null;
			Renderer[] renderers = CurrDressGo.GetComponentsInChildren<Renderer>();
			foreach (Renderer render in renderers)
			{
				// Only mesh and skinned mesh renderers are considered.
				if (!(render is MeshRenderer) && !(render is SkinnedMeshRenderer))
				{
					continue;
				}

				if (alignTargetRendererNames.Contains(render.name))
				{
					alignTargetRenderers.Add(render);
				}
				if (!nameCutDataDic.ContainsKey(render.name))
				{
					// The first mesh renderer without cut data is kept as a fallback alignment
					// target.
					if (dummyRender == null)
					{
						dummyRender = render;
					}
					continue;
				}

				DIYMeshCutter cutter = render.GetComponent<DIYMeshCutter>();
				// An existing cutter is reused without a second Init; a new one gets the current
				// list count as its index.
				if (cutter == null)
				{
					cutter = render.gameObject.AddComponent<DIYMeshCutter>();
					cutter.Init(nameCutDataDic[render.name], Cutters.Count, _linePrefab, mainCamera);
				}
				OnCutterInit(cutter);
				Cutters.Add(cutter);
			}

			// Named alignment targets come first, then the single fallback renderer, and null when
			// there is neither, which sends the property back to the base renderers.
			_alignTargetRenderers = alignTargetRenderers.Count > 0 ? alignTargetRenderers.ToArray() : dummyRender != null ? new Renderer[] {dummyRender} : null;
		}

		protected void CleanCutters()
		{
			_alignTargetRenderers = null;
			if (Cutters == null || Cutters.Count <= 0)
			{
				return;
			}

			foreach (DIYMeshCutter cutter in Cutters)
			{
				OnCutterClean(cutter);
				cutter.Clean();
				// Only the cutter component is destroyed; its GameObject and renderer remain.
				Destroy(cutter);
			}
			Cutters.Clear();
		}
	}
}
