/*
 * Records a drawn object: Undo deactivates it and Redo activates it again; the object is never
 * destroyed here.
 */
using UnityEngine;

namespace DrawingBoard
{
    public class DrawingHistoryObject : IDrawingHistoryElement
    {
        public GameObject Go;

        public void Undo()
        {
            Go.SetActive(false);
        }

        public void Redo()
        {
            Go.SetActive(true);
        }
    }
}
