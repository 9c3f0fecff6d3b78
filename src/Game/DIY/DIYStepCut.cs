/*
 * Implements the cut step for the rough item. Each cutter built by the base class subscribes to
 * OnMoveOut, and once the last cutter has moved out and been destroyed, the step records the item
 * use, plays a finish effect and advances after a delay. Touch input from the other part of the
 * class goes through PrepareCut, Cut, DecideCut and CutEnd. A touch prepares every cutter that
 * accepts the position, the first cut picks the closest prepared cutter and cancels the rest, and
 * a finished cut re-prepares at the same position so the drag can continue into another cutter.
 */
using System.Collections.Generic;
using CameraCutscene;
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DIY
{
	public partial class DIYStepCut : DIYStepCutterOwner
	{
		public DIYStepCut() : base(DIYStepType.Cut, CameraPoint.Cut, true)
		{
		}

		public override void InitStep()
		{
			InitCutters();
			InitScissor();
		}

		public override void CleanStep()
		{
			CleanCutters();
			CleanScissor();
		}

		public override float UIPanelMinPosX
		{
			get { return 0.0f; }
		}

		protected override void OnCutterInit(DIYMeshCutter cutter)
		{
			cutter.OnMoveOut += OnCutterMoveOut;
		}

		protected override void OnCutterClean(DIYMeshCutter cutter)
		{
			cutter.OnMoveOut -= OnCutterMoveOut;
		}

		/// <summary>
		/// Remove returns false for a cutter that is not listed, so a cutter is destroyed at most
		/// once; the step finishes only when the list is empty.
		/// </summary>
		void OnCutterMoveOut(DIYMeshCutter cutter)
		{
			if (Cutters.Remove(cutter))
			{
				GameObject.Destroy(cutter.gameObject);
			}

			if (Cutters.Count > 0)
			{
				return;
			}

			UseStepItem(CurrItemData.Id);
			StartCoroutine(ShowFinishEffect());

			//播放切割特效的過渡時間
			StartCoroutine(TallenorWait.WaitForTime(1.25f, () => FinishStep(true)));
		}

		protected override string StepAchievementId
		{
			get { return "achievement_cut"; }
		}

		/// <summary>
		/// Returning null here makes content-step clicks do nothing in this step.
		/// </summary>
		protected override ScrollRect UiPanelScrollRect
		{
			get { return null; }
		}

		protected override TallenorUINormalButton GetUiStepItem(string stepItemId)
		{
			return null;
		}

		/// <summary>
		/// Clearing _currCutter makes the next Cut call choose a cutter again.
		/// </summary>
		void PrepareCut(Vector2 screenPos)
		{
			_preparedCutters.Clear();
			foreach (DIYMeshCutter cutter in Cutters)
			{
				if (cutter.PrepareCut(screenPos))
				{
					_preparedCutters.Add(cutter);
				}
			}
			_currCutter = null;
		}

		/// <summary>
		/// Returns false when no cutter could be chosen or the chosen one rejects the position; the
		/// drag handler then prepares again.
		/// </summary>
		bool Cut(Vector2 screenPos)
		{
			if (_currCutter == null)
			{
				DecideCut(screenPos);
			}

			if (_currCutter == null)
			{
				return false;
			}

			if (!_currCutter.Cut(screenPos))
			{
				return false;
			}

			if (_currCutter.IsCutOver)
			{
				CutEnd();
				PrepareCut(screenPos);
			}
			return true;
		}

		/// <summary>
		/// The smallest distance wins, and a tie keeps the earlier cutter: distances 12, 5, 5
		/// choose the second. If every distance is infinite, nothing is chosen and the prepared
		/// list is kept.
		/// </summary>
		void DecideCut(Vector2 screenPos)
		{
			if (_preparedCutters.Count <= 0)
			{
				return;
			}

			float preCutDistance = float.PositiveInfinity;
			foreach (DIYMeshCutter cutter in _preparedCutters)
			{
				float cutDistance = cutter.DecideCut(screenPos);
				if (cutDistance < preCutDistance)
				{
					preCutDistance = cutDistance;
					_currCutter = cutter;
				}
			}

			if (_currCutter == null)
			{
				return;
			}
			foreach (DIYMeshCutter cutter in _preparedCutters)
			{
				if (cutter != _currCutter)
				{
					cutter.CancelCut();
				}
			}
			_preparedCutters.Clear();
		}

		/// <summary>
		/// Ends the active cut and drops any cutters still prepared, so the next touch starts from
		/// a fresh PrepareCut.
		/// </summary>
		void CutEnd()
		{
			if (_currCutter != null)
			{
				_currCutter.CutEnd();
				_currCutter = null;
			}
			if (_preparedCutters.Count > 0)
			{
				_preparedCutters.Clear();
			}
		}
	}
}
