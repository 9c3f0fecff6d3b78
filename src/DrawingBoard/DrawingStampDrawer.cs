/*
 * Places a single sprite stamp per press. The stamp is created from the prefab under EntityParent,
 * its sprite comes from the tool content and its scale from the thickness. Each start or move
 * point, clamped to the drawable area, moves the stamp rather than adding to it, and the stamp's
 * GameObject is the history element.
 */
using UnityEngine;
using ZenmeNia;

namespace DrawingBoard
{
	public class DrawingStampDrawer : DrawingDrawer
	{
		[Header("Stamp")]
		[SerializeField]
		private SpriteRenderer _stampPrefab;
		private SpriteRenderer _currStamp;
		private float _thicknessFactor = 100;


		internal override void UpdateByTool(DrawingTool tool)
		{
			var stampTool = tool as DrawingStampTool;
			if (stampTool == null)
				return;

			this._thicknessFactor = stampTool.StampThicknessFactor;
		}

		internal override void UpdateByToolContent(DrawingToolContent toolContent)
		{
			var icons = toolContent.IndicatorImages;
			if (icons.Length <= 0)
				return;

			// Uses the last indicator image; an empty array leaves the prefab's sprite.
			_currStamp.sprite = icons[icons.Length - 1].sprite;
		}

		internal override void UpdateByThicknessSize(DrawingThicknessSize thicknessSize)
		{
			// With the default factor 100, Size 0.5 gives scale (50, 50, 1); z stays 1.
			var size = thicknessSize.Size * _thicknessFactor;
			_currStamp.transform.localScale = new Vector3(size, size, 1);
		}

		protected override bool HasEntity
		{
			get { return _currStamp != null; }
		}

		internal override IDrawingHistoryElement EntityInit()
		{
			_currStamp = ZenmeNia.TallenorLoad.Instantiate<SpriteRenderer>(_stampPrefab.gameObject, this.EntityParent);
			_currStamp.transform.SetSelfAndChildLayer(this.EntityParent.gameObject.layer);
			_currStamp.transform.localPosition = EntityInitPos;

			_currStamp.sortingLayerID = ContentArea.SortingLayerId;
			_currStamp.sortingOrder = ContentArea.NextSortingOrder;

			var history = new DrawingHistoryObject
			{
				Go = _currStamp.gameObject
			};
			return history;
		}

		internal override void EntityStart(Vector3 pos)
		{
			UpdateStampPosition(pos);
		}

		internal override void EntityMove(Vector3 pos)
		{
			UpdateStampPosition(pos);
		}

		internal override void EntityEnd()
		{
			_currStamp = null;
		}
		
		private void UpdateStampPosition(Vector3 pos)
		{
			this.ContentArea.TrimInDrawableArea(ref pos);
			// Offsets by EntityInitPos, e.g. (0, 0, 1) plus (3, 2, 0) puts the stamp at (3, 2, 1).
			var transLocalPos = this.EntityInitPos + pos;
			_currStamp.transform.localPosition = transLocalPos;
		}
	}
}
