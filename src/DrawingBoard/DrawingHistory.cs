/*
 * Keeps a linear undo/redo list. The first _activeCount entries of _elements are applied and the
 * rest are undone steps that can be redone. Undo steps back and calls Undo on the last applied
 * element, while Redo reapplies the next one. Adding an element while redo entries exist discards
 * them first.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DrawingBoard
{
    public class DrawingHistory : MonoBehaviour
    {
        /// <summary>
        /// Invariant: 0 &lt;= _activeCount &lt;= _elements.Count.
        /// </summary>
        private int _activeCount;
        private readonly List<IDrawingHistoryElement> _elements = new List<IDrawingHistoryElement>();

        public void Add(IDrawingHistoryElement element)
        {
            // Drops the redo branch. For example, with 5 elements and 3 active, 2 are removed, and
            // after the add there are 4 elements, all active.
            if (CanRedo)
            {
                _elements.RemoveRange(_activeCount, _elements.Count - _activeCount);
            }

            _elements.Add(element);
            _activeCount = _elements.Count;
        }

        /// <summary>
        /// Only forgets the entries; no element's Undo or Redo is called.
        /// </summary>
        public void Clean()
        {
            _elements.Clear();
            _activeCount = 0;
        }

        public bool Undo()
        {
            if (!CanUndo)
            {
                return false;
            }

            // Decrementing first makes the index point at the last applied element.
            _activeCount--;
            _elements[_activeCount].Undo();

            return true;
        }

        public bool Redo()
        {
            if (!CanRedo)
            {
                return false;
            }

            // The element at _activeCount is the first undone one; it is reapplied and then
            // counted as active.
            _elements[_activeCount].Redo();
            _activeCount++;

            return true;
        }

        public bool CanUndo
        {
            get { return _activeCount > 0; }
        }

        public bool CanRedo
        {
            get { return _activeCount < _elements.Count; }
        }
    }
}
