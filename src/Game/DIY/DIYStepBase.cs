/*
 * Defines the shared lifecycle of one step in the DIY scene. A step is registered with its scene
 * manager, pulls the current item data and loads its target object, then enters and later exits
 * through hook methods that subclasses override. Entering clears the per-step achievement tally
 * and dispatches a reminder signal, and exiting commits the tallied item ids to GameCenterData and
 * hides the reminder. Subclasses report item use through UseStepItem and UnUseStepItem, which
 * update both the tally and the request-content signals. A content-step click signal scrolls the
 * step's UI panel to the matching item with a tween.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCutscene;
using ZenmeNia;
using Game.DIY.Request;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DIY
{
	public abstract class DIYStepBase : GameView
	{
		/// <summary>
		/// Set by PullStep from Owner.DressItemData and cleared by PushStep; the edge-ratio
		/// properties dereference it, so they need a PullStep first.
		/// </summary>
		protected DIYItemData CurrItemData;
		/// <summary>
		/// Assigned inside the LoadTargetItemGo callback, so it stays null until the owner calls
		/// back.
		/// </summary>
		protected GameObject CurrDressGo;

		public abstract void InitStep();
		public abstract void CleanStep();
		public abstract float UIPanelMinPosX
		{
			get;
		}

		/// <summary>
		/// May be null, in which case a content-step click scrolls nothing.
		/// </summary>
		protected abstract ScrollRect UiPanelScrollRect
		{
			get;
		}

		protected abstract TallenorUINormalButton GetUiStepItem(string stepItemId);
		/// <summary>
		/// A null or empty id turns off all achievement tallying and committing for the step.
		/// </summary>
		protected abstract string StepAchievementId
		{
			get;
		}

		/// <summary>
		/// Use count per item id for the current entry; an id is removed when its count reaches
		/// zero, so the keys are exactly the ids still in use.
		/// </summary>
		readonly Dictionary<string, int> _achievementItems = new Dictionary<string, int>();

		protected DIYStepBase(DIYStepType stepType, CameraPoint cameraPoint, DIYTargetItemType itemType, bool skipBack = false)
		{
			StepType = stepType;
			CameraPoint = cameraPoint;
			TargetItemType = itemType;
			ShouldSkipBack = skipBack;
		}

		public DIYStepType StepType
		{
			get;
			private set;
		}

		public CameraPoint CameraPoint
		{
			get;
			private set;
		}

		public bool ShouldSkipBack
		{
			get;
			private set;
		}

		public DIYTargetItemType TargetItemType
		{
			get;
			private set;
		}

		/// <summary>
		/// Subscribes the content-step click handler; RemoveListeners drops it before the base
		/// teardown, in reverse order.
		/// </summary>
		protected override void AddListeners()
		{
			base.AddListeners();
			RequestContentStepClickSignal.AddListener(OnContentStepClick);
		}

		protected override void RemoveListeners()
		{
			RequestContentStepClickSignal.RemoveListener(OnContentStepClick);
			base.RemoveListeners();
		}

		protected DIYSceneManager Owner
		{
			get;
			private set;
		}
		/// <summary>
		/// Must be called before PullStep, FinishStep or any scrolling, all of which go through
		/// Owner.
		/// </summary>
		public void RegisterStep(DIYSceneManager owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// With toNext the owner moves straight to the next step; otherwise only the next button is
		/// shown and the user advances.
		/// </summary>
		protected void FinishStep(bool toNext = false)
		{
			if (toNext)
			{
				Owner.SwitchNextStep();
			}
			else
			{
				Owner.ShowNextButton(true);
			}
		}

		public virtual void CleanContent()
		{
			ResetStepItemUsage();
		}

		public virtual Renderer[] AlignTargetRenderers
		{
			get { return CurrDressGo.GetComponentsInChildren<Renderer>(); }
		}

		public Vector2 AlignTargetEdgeXRatio
		{
			get {
				// An item with no dress data for TargetItemType yields a zero ratio.
				DIYItemDressData dressData = CurrItemData.GetDressData(TargetItemType);
				return dressData != null ? dressData.EdgeXRatio : Vector2.zero;
			}
		}

		public Vector2 AlignTargetEdgeYRatio
		{
			get {
				DIYItemDressData dressData = CurrItemData.GetDressData(TargetItemType);
				return dressData != null ? dressData.EdgeYRatio : Vector2.zero;
			}
		}

		/// <summary>
		/// Only RV and IAP locks notify the owner; every other lock type is ignored.
		/// </summary>
		protected void UseLockItem(TallenorLockType lockType)
		{
			switch (lockType) {
				case TallenorLockType.RV:
				case TallenorLockType.IAP:
					Owner.OnRVItemUsed();
					break;
			}
		}

		/// <summary>
		/// OnStepWillEnter runs at once, then OnStepEntered and endAction run from ShowStep's
		/// completion callback; with the base ShowStep all of this is synchronous.
		/// </summary>
		public void EnterStep(System.Action endAction = null)
		{
			OnStepWillEnter();
			ShowStep(() => {
				OnStepEntered();
				if (endAction != null)
				{
					endAction();
				}
			});
		}

		public void ExitStep(System.Action endAction = null)
		{
			OnStepWillExit();
			HideStep(() => {
				OnStepExited();
				if (endAction != null)
				{
					endAction();
				}
			});
		}

		protected virtual void OnStepWillEnter()
		{
		}

		/// <summary>
		/// Usage is committed here, before HideStep starts, so the tally is recorded even while the
		/// exit animation is still running.
		/// </summary>
		protected virtual void OnStepWillExit()
		{
			CommitStepItemUsage();
		}

		protected virtual void OnStepEntered()
		{
			// Runs on every entry, so each visit starts with an empty tally.
			InitStepItemUsage();
		}

		protected virtual void OnStepExited()
		{
		}

		/// <summary>
		/// CurrDressGo is only set when the owner invokes the load callback, which may happen after
		/// this method returns.
		/// </summary>
		public virtual void PullStep()
		{
			CurrItemData = Owner.DressItemData;
			Owner.LoadTargetItemGo(TargetItemType, (GameObject go) => CurrDressGo = go);
		}

		/// <summary>
		/// After this, CurrItemData is null until the next PullStep.
		/// </summary>
		public virtual void PushStep()
		{
			Owner.DressItemData = CurrItemData;
			CurrItemData = null;
		}

		/// <summary>
		/// The base version has no animation and calls back immediately.
		/// </summary>
		protected virtual void ShowStep(System.Action endAction = null)
		{
			if (endAction != null)
			{
				endAction();
			}
		}

		protected virtual void HideStep(System.Action endAction = null)
		{
			if (endAction != null)
			{
				endAction();
			}
		}

		protected virtual void OnScrollReachedItem(TallenorUINormalButton stepItem)
		{
		}

		/// <summary>
		/// Moves the panel so the item lines up with the screen point at the right edge and half
		/// the screen height. That point goes from screen to world through the UI camera, then into
		/// the content's local space; the difference in y is the scroll. Example: point at local y
		/// -500, item at -800 gives distance 300, so the content rises by 300.
		/// </summary>
		void ScrollUiPanelToStepItem(string stepItemId)
		{
			if (UiPanelScrollRect == null)
			{
				return;
			}

			TallenorUINormalButton stepItem = GetUiStepItem(stepItemId);
			if (stepItem == null)
			{
				return;
			}

			RectTransform panelTrans = UiPanelScrollRect.content;
			Vector3 stepItemWorldPos = new Vector3(Screen.width, Screen.height / 2f, 0);
			stepItemWorldPos = Owner.UiCanvas.worldCamera.ScreenToWorldPoint(stepItemWorldPos);
			stepItemWorldPos = panelTrans.transform.InverseTransformPoint(stepItemWorldPos);
			float distance = stepItemWorldPos.y - stepItem.transform.localPosition.y;
			ScrollUiPanel(distance, () => OnScrollReachedItem(stepItem));
		}

		/// <summary>
		/// The target y is clamped between half the viewport height and the content height minus
		/// that half. Example: viewport 600, content 2000 gives a range of 300 to 1700, so a
		/// current 1500 plus distance 300 stops at 1700.
		/// </summary>
		void ScrollUiPanel(float distance, System.Action endAction)
		{
			RectTransform viewTrans = UiPanelScrollRect.transform as RectTransform;
			RectTransform contentTrans = UiPanelScrollRect.content.transform as RectTransform;
			if (viewTrans == null || contentTrans == null)
			{
				return;
			}

			float minY = viewTrans.sizeDelta.y / 2;
			float maxY = contentTrans.sizeDelta.y - minY;
			float targetY = Mathf.Clamp(contentTrans.localPosition.y + distance, minY, maxY);

			// The ScrollRect is stopped and disabled so its inertia or dragging cannot fight the
			// tween, and any running tween on the content is cancelled so repeated clicks do not
			// stack.
			UiPanelScrollRect.StopMovement();
			UiPanelScrollRect.enabled = false;
			LeanTween.cancel(contentTrans.gameObject);
			LeanTween.moveLocalY(contentTrans.gameObject, targetY, 0.3f).setEaseInOutQuad().setOnComplete(() => {
				// The ScrollRect may have been destroyed during the 0.3 second tween, so it is
				// checked before being re-enabled.
				if (UiPanelScrollRect != null)
				{
					UiPanelScrollRect.enabled = true;
				}
				if (endAction != null)
				{
					endAction();
				}
			});
		}

		/// <summary>
		/// These signals are filled by property injection; every dispatch helper below relies on
		/// them being set.
		/// </summary>
		[Inject]
		public DIYRequestShowReminderSignal RequestShowReminderSignal { get; set; }
		[Inject]
		public DIYRequestHideReminderSignal RequestHideReminderSignal { get; set; }
		[Inject]
		public DIYRequestUseContentStepSignal RequestUseContentStepSignal { get; set; }
		[Inject]
		public DIYRequestUnUseContentStepSignal RequestUnUseContentStepSignal { get; set; }
		[Inject]
		public DIYRequestResetContentStepUsageSignal RequestResetContentStepUsageSignal { get; set; }
		[Inject]
		public DIYRequestHoldContentStepUsageSignal RequestHoldContentStepUsageSignal { get; set; }
		[Inject]
		public DIYRequestContentStepClickSignal RequestContentStepClickSignal { get; set; }

		void ShowRequestReminder()
		{
			RequestShowReminderSignal.Dispatch(StepType);
		}

		void HideRequestReminder()
		{
			RequestHideReminderSignal.Dispatch();
		}

		void UseRequestContent(string stepContentId)
		{
			RequestUseContentStepSignal.Dispatch(StepType, stepContentId);
		}

		void UnUseRequestContent(string stepContentId)
		{
			RequestUnUseContentStepSignal.Dispatch(StepType, stepContentId);
		}

		void ResetContentStepUsage()
		{
			RequestResetContentStepUsageSignal.Dispatch(StepType);
		}

		void HoldContentStepUsage()
		{
			RequestHoldContentStepUsageSignal.Dispatch(StepType);
		}

		void OnContentStepClick(DIYRequestContentStepData stepData)
		{
			// Clicks without a content id are ignored.
			if (stepData == null || string.IsNullOrEmpty(stepData.ContentId))
			{
				return;
			}

			ScrollUiPanelToStepItem(stepData.ContentId);
		}

		void InitAchievementItems()
		{
			_achievementItems.Clear();
		}

		void UseAchievementItem(string itemId)
		{
			if (string.IsNullOrEmpty(StepAchievementId))
			{
				return;
			}
			if (_achievementItems.ContainsKey(itemId))
			{
				_achievementItems[itemId] += 1;
			}
			else
			{
				_achievementItems.Add(itemId, 1);
			}
		}

		/// <summary>
		/// Ids that are not tracked are ignored, so a count never goes below one while stored.
		/// </summary>
		void UnUseAchievementItem(string itemId)
		{
			if (string.IsNullOrEmpty(StepAchievementId))
			{
				return;
			}
			if (!_achievementItems.ContainsKey(itemId))
			{
				return;
			}
			_achievementItems[itemId] -= 1;
			if (_achievementItems[itemId] <= 0)
			{
				_achievementItems.Remove(itemId);
			}
		}

		void ResetAchievementItems()
		{
			_achievementItems.Clear();
		}

		/// <summary>
		/// Only the distinct ids are sent, not their counts: using "a" twice and "b" once sends
		/// ["a", "b"]. Nothing is sent when the tally is empty.
		/// </summary>
		void CommitAchievementItems()
		{
			if (string.IsNullOrEmpty(StepAchievementId))
			{
				return;
			}
			if (_achievementItems.Count <= 0)
			{
				return;
			}
			string[] itemIds = _achievementItems.Keys.ToArray();
			GameCenterData.Instance.AddUserData(StepAchievementId, itemIds);
		}

		void InitStepItemUsage()
		{
			InitAchievementItems();
			ShowRequestReminder();
		}

		/// <summary>
		/// The tally always uses itemId, while the signal uses fuzzyId when it is given:
		/// UseStepItem("x", "y") tallies "x" and dispatches "y".
		/// </summary>
		protected virtual void UseStepItem(string itemId, string fuzzyId = null)
		{
			UseAchievementItem(itemId);
			UseRequestContent(string.IsNullOrEmpty(fuzzyId) ? itemId : fuzzyId);
		}

		protected virtual void UnUseStepItem(string itemId, string fuzzyId = null)
		{
			UnUseAchievementItem(itemId);
			UnUseRequestContent(string.IsNullOrEmpty(fuzzyId) ? itemId : fuzzyId);
		}

		void ResetStepItemUsage()
		{
			ResetAchievementItems();
			ResetContentStepUsage();
		}

		/// <summary>
		/// Only dispatches the hold signal; the achievement tally is left as it is.
		/// </summary>
		protected void HoldStepItemUsage()
		{
			HoldContentStepUsage();
		}

		void CommitStepItemUsage()
		{
			CommitAchievementItems();
			HideRequestReminder();
		}
	}
}
