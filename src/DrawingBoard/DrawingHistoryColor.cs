/*
 * Records a canvas color change: Undo sets the content area's canvas color back to LastColor and
 * Redo sets it to Color. ContentArea must be assigned before either is called.
 */
using UnityEngine;

namespace DrawingBoard
{
    public class DrawingHistoryColor : IDrawingHistoryElement
    {
        public DrawingContentArea ContentArea;
        public Color LastColor;
        public Color Color;

        public DrawingHistoryColor()
        {
        }

        public void Undo()
        {
            ContentArea.CanvasColor = LastColor;
        }

        public void Redo()
        {
            ContentArea.CanvasColor = Color;
        }
    }
}
