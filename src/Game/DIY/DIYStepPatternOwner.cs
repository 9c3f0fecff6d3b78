/*
 * The abstract base for DIY steps where pattern items are dragged from a scrolling panel onto the
 * dress mesh. InitStep builds the dress side first, which creates a DIYCanvasMeshSpritePutter on
 * the dress's skinned mesh, and then the UI. Subclasses add their items by calling InitUIItems
 * from their InitUI override. The putter's add and remove events are turned into step-item and
 * lock usage. On push, the painted canvas textures are applied to the dress.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using CameraCutscene;
using System.Collections.Generic;
using System;

namespace Game.DIY
{
	public abstract class DIYStepPatternOwner : DIYStepPaintOwner
	{
		[SerializeField]
		GameObject _uiPrefabGo;
		protected DIYStepUIControl UIControl;

		[SerializeField]
		DIYPatternUIItem _itemPrefab;
		Dictionary<string, DIYPatternUIItem> _items;
		GridLayoutGroup _itemGrid;
		ScrollRect _scrollRect;

		[SerializeField]
		DIYCanvasMeshSpritePutter _spritePutterPrefab;
		SkinnedMeshRenderer _dressSmr;
		DIYCanvasMeshSpritePutter _meshSpritePutter;

		protected abstract string PutItemAudioName { get; }

		protected DIYStepPatternOwner(DIYStepType stepType, CameraPoint cameraPoint)
			: base(stepType, cameraPoint)
		{
		}

		public override void InitStep()
		{
			base.InitStep();
			// The dress must be set up first, because the items built during InitUI take
			// _meshSpritePutter as their Draggable.
			InitDress();
			InitUI();
		}

		public override void CleanStep()
		{
			CleanUI();
			CleanDress();
		}

		public override float UIPanelMinPosX { get { return UIControl.MinPosX; } }

		public override void CleanContent()
		{
			base.CleanContent();
			CleanDressContent();
		}

		protected override void ShowStep(Action endAction = null)
		{
			// The UI panel animates in first, and the step is then marked unfinished before the
			// base show runs with the caller's callback.
			UIControl.Show(() => { FinishStep(false); base.ShowStep(endAction); });
		}

		protected override void HideStep(Action endAction = null)
		{
			UIControl.Hide(() => { base.HideStep(endAction); });
		}

		public override void PushStep()
		{
			// The painted canvases are applied before the base push, so the pushed state includes
			// what was put on the dress.
			ApplyDress();
			base.PushStep();
		}

		#region UI
		protected virtual void InitUI()
		{
			UIControl = TallenorLoad.Instantiate<DIYStepUIControl>(_uiPrefabGo, Owner.UiCanvas.transform, TallenorLoad.TransStayOption.Local);
			InitUiScroll();
		}

		void CleanUI()
		{
			CleanUiScroll();

			if (UIControl != null)
			{
				GameObject.Destroy(UIControl.gameObject);
				UIControl = null;
			}

			_itemGrid = null;
		}

		/// <summary>
		/// The grid is looked up once and cached. CleanUI resets the cache so the next UIControl is
		/// searched again.
		/// </summary>
		protected GridLayoutGroup ItemGrid
		{
			get { return _itemGrid ?? (_itemGrid = UIControl.GetComponentInChildren<GridLayoutGroup>()); }
		}

		DIYPatternUIItem InitUIItem(DIYPatternData patternData)
		{
			DIYPatternUIItem item = TallenorLoad.Instantiate<DIYPatternUIItem>(_itemPrefab.gameObject, ItemGrid.transform, TallenorLoad.TransStayOption.Non);
			item.PatternData = patternData;
			item.Draggable = _meshSpritePutter;
			item.ScrollRect = UiPanelScrollRect;
			return item;
		}

		protected DIYPatternUIItem GetItem(string itemId)
		{
			return _items.GetValue(itemId);
		}

		protected void InitUIItems(List<DIYPatternData> patternDatas)
		{
			if (UiPanelScrollRect != null)
			{
				UiPanelScrollRect.StopMovement();
			}

			// An item is created for every entry. When two entries share an Id, only the first one
			// can be found by id afterwards.
			_items = new Dictionary<string, DIYPatternUIItem>(patternDatas.Count);
			foreach (DIYPatternData patternData in patternDatas)
			{
				DIYPatternUIItem item = InitUIItem(patternData);
				if (!_items.ContainsKey(patternData.Id))
				{
					_items.Add(patternData.Id, item);
				}
			}

			CorrectGridSize(ItemGrid, patternDatas.Count);
		}

		protected void CorrectGridSize(GridLayoutGroup grid, int itemCount)
		{
			RectTransform rt = grid.transform as RectTransform;
			if (rt == null) { return; }

			rt.anchoredPosition = Vector2.zero;
			// The height holds all cells plus the gaps between them plus the vertical padding. For
			// example, cell 100, spacing 10, 3 items and padding 20 give 300+20+20=340. The width
			// is kept, and the position is reset so the list starts at its origin.
			float h = grid.cellSize.y * itemCount + grid.spacing.y * (itemCount - 1) + grid.padding.vertical;
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, h);
		}

		protected void CleanUIItems()
		{
			// This destroys the grid's item objects. _items must be rebuilt with InitUIItems
			// before GetItem is used again.
			ItemGrid.transform.RemoveAllChildren();
			_items = null;
		}

		protected override ScrollRect UiPanelScrollRect { get { return _scrollRect; } }

		void InitUiScroll()
		{
			_scrollRect = UIControl.GetComponentInChildren<ScrollRect>();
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
		void InitDress()
		{
			_dressSmr = CurrDressGo.GetComponentInChildren<SkinnedMeshRenderer>();
			// The putter has no parent and is destroyed explicitly in CleanDress.
			_meshSpritePutter = TallenorLoad.Instantiate<DIYCanvasMeshSpritePutter>(_spritePutterPrefab.gameObject, null, TallenorLoad.TransStayOption.Local);
			_meshSpritePutter.TargetRenderer = _dressSmr;
			_meshSpritePutter.TargetCamera = TargetCamera;
			_meshSpritePutter.RotateTargetTrans = RotateTargetTrans;
			_meshSpritePutter.UICanvas = Owner.UiCanvas;
			_meshSpritePutter.PutItemAudioName = PutItemAudioName;
			// Placing an item records its lock usage, if the item is in this panel, and its step
			// usage with the fuzzy id.
			_meshSpritePutter.OnItemAdded += (itemId) =>
			{
				DIYPatternUIItem item = GetItem(itemId);
				if (item != null) { UseLockItem(item.PatternData.LockType); }
				UseStepItem(itemId, GetItemFuzzyId(itemId));
			};
			_meshSpritePutter.OnItemRemoved += (itemId) => { UnUseStepItem(itemId, GetItemFuzzyId(itemId)); };
		}

		string GetItemFuzzyId(string itemId)
		{
			DIYPatternUIItem item = GetItem(itemId);
			// An id with no matching item gives an empty fuzzy id instead of failing.
			return item == null ? string.Empty : item.PatternData.FuzzyId;
		}

		void CleanDress()
		{
			if (_meshSpritePutter == null) { return; }
			GameObject.Destroy(_meshSpritePutter.gameObject);
			_meshSpritePutter = null;
		}

		void ApplyDress()
		{
			if (_meshSpritePutter == null) { return; }
			_meshSpritePutter.ApplyCanvasTextures();
		}

		void CleanDressContent()
		{
			if (_meshSpritePutter == null) { return; }
			_meshSpritePutter.CleanCanvasContents();
		}

		protected override void OnDressRotateStarted()
		{
			base.OnDressRotateStarted();
			if (_meshSpritePutter != null)
			{
				// Rotating the dress clears the putter's current item.
				_meshSpritePutter.SwitchItem(null);
			}
		}

		protected void CollapseCanvas()
		{
			if (_meshSpritePutter == null) { return; }

			// The order is collapse, then clear, then commit. The canvas textures are collapsed
			// before their contents are cleared, and the video tick data is committed afterwards.
			_meshSpritePutter.CollapseCanvasTextures();
			_meshSpritePutter.CleanCanvasContents();
			_meshSpritePutter.CommitVideoCollapseTickData();
		}
		#endregion
	}
}
