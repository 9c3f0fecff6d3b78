/*
 * Fills the canvas with a colour for one press. EntityInit records the current canvas colour in a
 * colour history element. DrawStart then applies the content colour to the canvas and stores it in
 * that element, and releasing ends the press. Tool and thickness changes are ignored.
 */
using UnityEngine;

namespace DrawingBoard
{
	public class DrawingAreaDrawer : DrawingDrawer
	{
		private bool _drawInArea = false;
		private DrawingHistoryColor _historyColor;


		internal override void UpdateByTool(DrawingTool tool)
		{
		}

		internal override void UpdateByToolContent(DrawingToolContent toolContent)
		{
			ContentArea.CanvasColor = toolContent.Color;
			// Keeps the history's new colour in step, so one element covers the whole press.
			_historyColor.Color = toolContent.Color;
		}

		internal override void UpdateByThicknessSize(DrawingThicknessSize thicknessSize)
		{
		}

		protected override bool HasEntity
		{
			get { return _drawInArea; }
		}

		internal override IDrawingHistoryElement EntityInit()
		{
			_drawInArea = true;

			_historyColor = new DrawingHistoryColor
			{
				ContentArea = this.ContentArea,
				LastColor = ContentArea.CanvasColor,
				Color = ContentArea.CanvasColor,
			};

			return _historyColor;
		}

		internal override void EntityStart(Vector3 pos)
		{
		}

		internal override void EntityMove(Vector3 pos)
		{
		}

		internal override void EntityEnd()
		{
			_drawInArea = false;
			_historyColor = null;
		}
	}
}
