/*
 * A reversible drawing action: Undo reverts it, and Redo applies it again.
 */
namespace DrawingBoard
{
    public interface IDrawingHistoryElement
    {
        void Undo();
        void Redo();
    }
}
