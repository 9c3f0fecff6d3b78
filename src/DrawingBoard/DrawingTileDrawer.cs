/*
 * Draws the same stroke repeatedly in a grid of tiles by owning one child drawer per tile and
 * forwarding every tool, content, thickness and entity call to each child. Each press creates one
 * group transform under EntityParent, and the children create their entities inside it, each
 * offset by its tile position. Only the group is returned as the history element, so the tiled
 * stroke is one element. The grid is built in Start from the content area, which must be set by
 * then.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace DrawingBoard
{
	public class DrawingTileDrawer : DrawingDrawer
	{
		[SerializeField]
		private DrawingDrawer _tileDrawerPrefab;
		private List<DrawingDrawer> _tileDrawers;
		private Transform _currTileGroup;
		
		
		private void Start()
		{
			InitTileDrawers();
		}

		internal override void UpdateByTool(DrawingTool tool)
		{
			foreach (var tileDrawer in this._tileDrawers)
				tileDrawer.UpdateByTool(tool);
		}

		internal override void UpdateByToolContent(DrawingToolContent toolContent)
		{
			foreach (var tileDrawer in this._tileDrawers)
				tileDrawer.UpdateByToolContent(toolContent);
		}

		internal override void UpdateByThicknessSize(DrawingThicknessSize thicknessSize)
		{
			foreach (var tileDrawer in this._tileDrawers)
				tileDrawer.UpdateByThicknessSize(thicknessSize);
		}

		protected override bool HasEntity
		{
			get { return _currTileGroup != null; }
		}

		internal override IDrawingHistoryElement EntityInit()
		{
			_currTileGroup = ZenmeNia.TallenorLoad.InstantiateOrCreate<Transform>(string.Empty, this.EntityParent);
			_currTileGroup.name = "tile_group";
			_currTileGroup.localPosition = this.EntityInitPos;

			foreach (var tileDrawer in this._tileDrawers)
			{
				tileDrawer.EntityParent = _currTileGroup;
				// The children's returned history elements are dropped, and calling EntityInit
				// directly skips their own DrawStart checks.
				tileDrawer.EntityInit();
			}
			_currTileGroup.SetSelfAndChildLayer(this.EntityParent.gameObject.layer);

			var history = new DrawingHistoryObject
			{
				Go = _currTileGroup.gameObject
			};
			return history;
		}

		internal override void EntityStart(Vector3 pos)
		{
			foreach (var tileDrawer in this._tileDrawers)
				tileDrawer.EntityStart(pos);
		}

		internal override void EntityMove(Vector3 pos)
		{
			foreach (var tileDrawer in this._tileDrawers)
				tileDrawer.EntityMove(pos);
		}

		internal override void EntityEnd()
		{
			foreach (var tileDrawer in this._tileDrawers)
				tileDrawer.EntityEnd();

			_currTileGroup = null;
		}

		private void InitTileDrawers()
		{
			int tileRowCount = this.ContentArea.TileRowCount;
			int tileColumnCount = this.ContentArea.TileColumnCount;
			Vector2 tileSize = this.ContentArea.TileSize;
			// Counts are rounded to odd so a centre tile exists: 4 rows give offset 2 and 5 rows,
			// 3 give 3, and 0 or negative give 1.
			int gridRowOffset = Mathf.Max(tileRowCount / 2, 0);
			int gridColumnOffset = Mathf.Max(tileColumnCount / 2, 0);
			tileRowCount = gridRowOffset * 2 + 1;
			tileColumnCount = gridColumnOffset * 2 + 1;
			
			this._tileDrawers = new List<DrawingDrawer>(tileRowCount * tileColumnCount);
			Vector3 curTileDrawerPosition = new Vector3(0, -gridRowOffset * tileSize.y, 0);
			
			for (int i = 0; i < tileRowCount; i++)
			{
				curTileDrawerPosition.x = -gridColumnOffset * tileSize.x;
				for (int j = 0; j < tileColumnCount; j++)
				{
					// The centre cell is skipped here and added last at zero; e.g. a 3 by 3 grid
					// with tile size (2, 1) yields eight children at x in {-2, 0, 2}, y in {-1, 0,
					// 1}, and the centre ninth.
					if (i != gridRowOffset || j != gridColumnOffset)
						this._tileDrawers.Add(CreateTileDrawer(curTileDrawerPosition));
					
					curTileDrawerPosition.x += tileSize.x;
				}
				curTileDrawerPosition.y += tileSize.y;
			}
			this._tileDrawers.Add(CreateTileDrawer(Vector3.zero));
		}

		private DrawingDrawer CreateTileDrawer(Vector3 entityPos)
		{
			var tileDrawer = ZenmeNia.TallenorLoad.Instantiate<DrawingDrawer>(_tileDrawerPrefab.gameObject, this.transform);
			tileDrawer.ContentArea = this.ContentArea;
			tileDrawer.EntityInitPos = entityPos;
			return tileDrawer;
		}
	}
}
