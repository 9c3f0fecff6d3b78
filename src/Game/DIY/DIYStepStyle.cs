/*
 * The DIY step where the player picks a dress style from a list. Picking one loads that dress mesh
 * and its cutters. Button clicks arrive through the shared TallenorUIButtonClickSignal and go to
 * SwitchItem. SwitchItem keeps a single selected item and, for each switch, records lock and step
 * usage and reloads the dress. On pull, the rough and final target items are unloaded before the
 * base pull runs.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using System.Collections.Generic;
using System;

namespace Game.DIY
{
	public class DIYStepStyle : DIYStepCutterOwner
	{
		[SerializeField]
		GameObject _uiPrefabGo;

		[SerializeField]
		DIYStyleUIItem _itemPrefab;

		DIYStepUIControl _uiControl;
		Dictionary<string, DIYStyleUIItem> _items;

		DIYStyleUIItem _currItem;

		ScrollRect _scrollRect;

		public DIYStepStyle() :
			base(DIYStepType.Style, CameraCutscene.CameraPoint.Style, false)
		{
		}

		[Inject]
		public TallenorUIButtonClickSignal ButtonClickSignal { get; set; }

		public override void InitStep()
		{
			InitUI();
		}

		public override void CleanStep()
		{
			CleanUI();
		}

		public override float UIPanelMinPosX { get { return _uiControl.MinPosX; } }

		public override void PullStep()
		{
			Owner.UnloadTargetItemGo(DIYTargetItemType.Rough);
			Owner.UnloadTargetItemGo(DIYTargetItemType.Final);

			base.PullStep();

			//這裡為了把衣服腳本Destory掉, 這樣後面reload腳裡才不會被做新衣服時被衝掉
			Owner.DressItemData = null;
			Owner.DressItemData = CurrItemData;
		}

		protected override void ShowStep(Action endAction = null)
		{
			// The step is marked unfinished once the panel has shown, and then the caller's
			// callback runs. The base ShowStep is not called here.
			_uiControl.Show(() => { FinishStep(false); if (endAction != null) { endAction(); } });
		}

		protected override void HideStep(Action endAction = null)
		{
			_uiControl.Hide(endAction);
		}

		#region Implement IDIYStep
		protected override string StepAchievementId { get { return string.Empty; } }
		#endregion

		#region UI
		void InitUI()
		{
			_uiControl = TallenorLoad.Instantiate<DIYStepUIControl>(_uiPrefabGo, Owner.UiCanvas.transform, TallenorLoad.TransStayOption.Local);
			InitUiScroll();
			InitItems();

			// A listener is added on every InitUI and removed in CleanUI, so init/clean cycles do
			// not stack handlers.
			ButtonClickSignal.AddListener(OnButtonClicked);

			//record restore to refresh ui
			if (CurrItemData != null)
			{
				DIYStyleUIItem item = _items.GetValue(CurrItemData.Id);
				SwitchItem(item);
			}
		}

		void CleanUI()
		{
			// Only the selection reference is dropped here. The loaded dress is not unloaded.
			_currItem = null;

			ButtonClickSignal.RemoveListener(OnButtonClicked);

			CleanUiScroll();

			if (_uiControl != null)
			{
				GameObject.Destroy(_uiControl.gameObject);
				_uiControl = null;
			}
		}

		void InitItems()
		{
			LayoutGroup lg = _uiControl.GetComponentInChildren<LayoutGroup>();
			var itemDatas = Owner.SceneConfigData.ItemDatas;
			_items = new Dictionary<string, DIYStyleUIItem>(itemDatas.Count);
			// One item is created per config entry under the first LayoutGroup, keyed by the
			// config's dictionary key.
			foreach (var pair in itemDatas)
			{
				DIYStyleUIItem item = TallenorLoad.Instantiate<DIYStyleUIItem>(_itemPrefab.gameObject, lg.transform, TallenorLoad.TransStayOption.Non);
				item.ItemData = pair.Value;
				_items.Add(pair.Key, item);
			}
		}

		void OnButtonClicked(TallenorUINormalButton button)
		{
			// The signal fires for every button, so anything that is not a style item is ignored.
			if (button.ButtonID != TallenorUIButtonID.DIY_StyleItem) { return; }
			SwitchItem(button as DIYStyleUIItem);
		}

		void SwitchItem(DIYStyleUIItem item)
		{
			// Selecting the item that is already selected does nothing, so the dress is not
			// reloaded.
			if (item == _currItem) { return; }

			if (_currItem != null)
			{
				_currItem.IsSelected = false;
				UnloadDressItem();
				UnUseStepItem(_currItem.ItemData.Id, null);
			}

			_currItem = item;

			// A null item clears the selection and CurrItemData, and loads no dress.
			if (_currItem == null)
			{
				CurrItemData = null;
				return;
			}

			CurrItemData = _currItem.ItemData;
			UseLockItem(CurrItemData.LockType);
			UseStepItem(_currItem.ItemData.Id, null);
			LoadDressItem();
			_currItem.IsSelected = true;
		}

		protected override ScrollRect UiPanelScrollRect { get { return _scrollRect; } }

		void InitUiScroll()
		{
			_scrollRect = _uiControl.GetComponentInChildren<ScrollRect>();
		}

		void CleanUiScroll()
		{
			_scrollRect = null;
		}

		protected override TallenorUINormalButton GetUiStepItem(string stepItemId)
		{
			return _items.GetValue(stepItemId);
		}
		#endregion

		#region Dress
		void LoadDressItem()
		{
			Owner.DressItemData = CurrItemData;

			var dressMeshType = TargetItemType;

			// CurrDressGo is only set inside the load callback. Cutters are then created for the
			// new object, and the camera is reset.
			Owner.LoadTargetItemGo(dressMeshType, (go) =>
			{
				CurrDressGo = go;
				InitCutters();
				Owner.ResetCameraPosition();
			});
		}

		void UnloadDressItem()
		{
			// Cutters are cleaned before the dress object is unloaded, because they belong to it.
			if (CurrDressGo != null)
			{
				CleanCutters();
				Owner.UnloadTargetItemGo(TargetItemType);
				CurrDressGo = null;
			}
		}
		#endregion



		#region Cutters
		/// <summary>
		/// This step needs no extra setup or teardown for each cutter.
		/// </summary>
		protected override void OnCutterInit(DIYMeshCutter cutter)
		{
		}

		protected override void OnCutterClean(DIYMeshCutter cutter)
		{
		}
		#endregion
	}
}
