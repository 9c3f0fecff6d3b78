/*
 * Applies recorded pattern ticks to sprite items on the dress canvases. Items are kept in a
 * dictionary by item id and are created the first time a tick names them. Later ticks for the same
 * id move, hide or delete that same instance. A Collapse tick calls CollapseCanvasTextures and
 * then CleanCanvasContents on the base painter.
 */
using ZenmeNia;
using System.Collections.Generic;
using UnityEngine;

namespace Game.DIY.Video
{
	/// <summary>
	/// 视频的图案放置器，根据视频图案数据用于放置实体物品，与 <see cref="DIYCanvasMeshPutter" /> 类似
	/// </summary>
	public class DIYVideoPatternPutter : DIYCanvasMeshPainter
	{
		#region Attribute

		[SerializeField]
		private DIYCanvasMeshSpriteItem _spriteItemPrefab;
		private readonly Dictionary<int, DIYCanvasMeshSpriteItem> _spriteItems = new Dictionary<int, DIYCanvasMeshSpriteItem>();

		#endregion

		public Dictionary<string, DIYPatternData> PatternDatas { get; set; }

		/// <summary>
		/// 根据视频图案数据用于放置实体物品
		/// </summary>
		public void PatternTick(DIYVideoPatternTickData tickData)
		{
			// Any tick type other than Collapse, Delete and Hide is treated as a placement: rotate
			// the target, get the item, apply its transform and show it.
			switch (tickData.TickType)
			{
				case DIYVideoTickType.Collapse:
					CollapseCanvasTextures();
					CleanCanvasContents();
					break;
				case DIYVideoTickType.Delete:
					RemoveItem(tickData.ItemId);
					break;
				case DIYVideoTickType.Hide:
					// Hiding an id that has not been seen yet still creates the item, then hides
					// it.
					var hideItem = GetOrGenerateTickItem(tickData);
					hideItem.gameObject.SetActive(false);
					break;
				default:
					UpdateTargetRotateAngle(tickData.TargetAngle);
					var newItem = GetOrGenerateTickItem(tickData);
					UpdateItemTransform(newItem, tickData);
					newItem.gameObject.SetActive(true);
					break;
			}
		}

		private DIYCanvasMeshSpriteItem GetOrGenerateTickItem(DIYVideoPatternTickData tickData)
		{
			// The first tick for an id decides which pattern the item shows; PatternId on later
			// ticks is not read. The PatternId must exist in PatternDatas, or the indexer throws
			// KeyNotFoundException.
			if (_spriteItems.ContainsKey(tickData.ItemId))
			{
				return _spriteItems[tickData.ItemId];
			}
			var newItem = GenerateItem(tickData.ItemId, PatternDatas[tickData.PatternId]);
			_spriteItems.Add(newItem.Id, newItem);
			return newItem;
		}

		/// <summary>
		/// 生成一个图案实体
		/// </summary>
		private DIYCanvasMeshSpriteItem GenerateItem(int itemId, DIYPatternData patternData)
		{
			var item = TallenorLoad.Instantiate<DIYCanvasMeshSpriteItem>(_spriteItemPrefab.gameObject, transform, TallenorLoad.TransStayOption.Non);
			// 游戏对象默认的 Layer 不位于相机可见 Layer 层级内
			item.transform.SetSelfAndChildLayer(gameObject.layer);
			// Starts inactive and with no canvas, so a placement tick both parents and shows it.
			item.gameObject.SetActive(false);
			item.Id = itemId;
			item.InCanvas = null;
			var sprite = Customized.DIYCustomizedControl.Instance.LoadPatternSprite(patternData);
			item.Sprite = sprite;
			Customized.DIYCustomizedControl.Instance.UnloadPatternSprite(sprite);
			item.TileCount = patternData.TileCount;
			item.UpdateScale(patternData.Scale);
			return item;
		}

		private void RemoveItem(int itemId)
		{
			// Deleting an id that is not present is ignored.
			if (!_spriteItems.ContainsKey(itemId))
				return;
			var spriteItem = _spriteItems[itemId];
			Destroy(spriteItem.gameObject);
			_spriteItems.Remove(itemId);
		}

		private void UpdateItemTransform(DIYCanvasMeshSpriteItem spriteItem, DIYVideoPatternTickData tickData)
		{
			tickData.TransformInfo.ApplyToTransform(spriteItem.transform);
			// Reparenting is skipped when the item already sits on the tick's canvas. If the
			// canvas is not found, the item is parented to the putter itself.
			if (spriteItem.InCanvas != null && spriteItem.InCanvas.Id == tickData.CanvasId)
				return;
			var canvas = GetCanvas(tickData.CanvasId);
			var parent = canvas != null ? canvas.ItemContainer : transform;
			TallenorLoad.SetParent(spriteItem, parent, TallenorLoad.TransStayOption.Local);
		}

		private void UpdateTargetRotateAngle(float angle)
		{
			RotateTargetTrans.localEulerAngles = new Vector3(0f, angle, 0f);
		}
	}
}
