/*
 * Draws a stroke as a DrawingLine. Each press creates a line from the prefab under EntityParent,
 * placed and sorted on the content area. Every start or move point is clamped to the drawable area
 * and appended, and the line's GameObject is the history element.
 */
using UnityEngine;
using ZenmeNia;

namespace DrawingBoard
{
	public class DrawingLineDrawer : DrawingDrawer
	{
		[Header("Line")]
		[SerializeField]
		private DrawingLine _linePrefab;
		private DrawingLine _currLine;
		private float _thicknessFactor = 1;


		internal override void UpdateByTool(DrawingTool tool)
		{
			var lineTool = tool as DrawingLineTool;
			if (lineTool == null)
				return;

			// Saved for UpdateByThicknessSize, which DrawStart calls after this method.
			this._thicknessFactor = lineTool.LineThicknessFactor;
			_currLine.SetMaterial(lineTool.LineMaterial);
			_currLine.offsetBetweenPoints = lineTool.LinePointSpacing;
			_currLine.createDots = lineTool.CreateDotSprite;
			_currLine.SetDotSprite(lineTool.DotSprite);
			_currLine.SetDotScaleFactors(lineTool.DotScaleFactor);
		}

		internal override void UpdateByToolContent(DrawingToolContent toolContent)
		{
			_currLine.SetColor(toolContent.Color);
		}

		internal override void UpdateByThicknessSize(DrawingThicknessSize thicknessSize)
		{
			// Same width at both ends, e.g. Size 2 with factor 0.5 gives width 1.
			var width = thicknessSize.Size * _thicknessFactor;
			_currLine.SetWidth(width, width);
		}

		protected override bool HasEntity
		{
			get { return _currLine != null; }
		}

		internal override IDrawingHistoryElement EntityInit()
		{
			_currLine = ZenmeNia.TallenorLoad.Instantiate<DrawingLine>(_linePrefab.gameObject, this.EntityParent);
			_currLine.transform.SetSelfAndChildLayer(this.EntityParent.gameObject.layer);
			_currLine.transform.localPosition = EntityInitPos;

			_currLine.SetSortLayerID(ContentArea.SortingLayerId);
			_currLine.SetSortingOrder(ContentArea.NextSortingOrder);

			var history = new DrawingHistoryObject
			{
				Go = _currLine.gameObject
			};
			return history;
		}

		internal override void EntityStart(Vector3 pos)
		{
			AddLinePoint(pos);
		}

		internal override void EntityMove(Vector3 pos)
		{
			AddLinePoint(pos);
		}

		internal override void EntityEnd()
		{
			// Dropping the reference ends HasEntity; the line itself stays in the scene.
			_currLine = null;
		}

		private void AddLinePoint(Vector3 pos)
		{
			// TrimInDrawableArea adjusts pos by reference before it is stored.
			ContentArea.TrimInDrawableArea(ref pos);
			_currLine.AddPoint(pos);
		}
	}
}
