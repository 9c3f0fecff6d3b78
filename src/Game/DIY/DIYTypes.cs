using UnityEngine;

namespace Game.DIY
{
    public enum DIYStepType
    {
        Style,
        Cut,
        Pattern,
        Custom,
        Sticker,
        Paint,
        Decoration,
        Marker,
    }

    public enum DIYSceneType
    {
        Undefined,
        None,
        Top,
        Dress,
    }

    public enum DIYTargetItemType
    {
        Rough,
        Final,
    }

    public interface IDIYStepItemDraggable<T>
    {
        void OnDraggableBegin(T data, Vector2 screenPos);
        void OnDraggableMove(Vector2 screenPos);
        void OnDraggableEnd();
    }

    public interface IDIYStepElementEditable
    {
        void OnEditableMove(Vector2 screenPos);
        void OnEditableScaleAndRotate(float scale, float angle);
        void OnEditableEnd(bool delete);
    }

    // Hint indexes of FTUEGuideControl.ShowGuide: 0 next or gallery click, 1 scroll list, 2 scale, 3 gallery drag.
    public static class FTUEGuideType
    {
        public const int ClickNext = 0;
        public const int ClickHand = 0;
    }

    public static class FTUEStatus
    {
        public const int BackFaceType = 2;
    }

    public enum eFIGUE
    {
        DIY_First_Cut = 0,
    }

    public enum PagePopIconGuideID
    {
        DIYDecorationPut = 2,
    }
}

namespace Game.DIY.FTUE
{
    public static class FTUEID
    {
        public const int SelectItem = 1;
        public const int ScaleItem = 2;
        public const int SelectPattern = 3;
    }
}

namespace Logic.Popups
{
    public class DIYPopupModel
    {
        // Paint hints: FTUEGuideControl shows none of them, so they are outside its 0..3.
        public enum FtueType
        {
            PaintFingerDrag = 4,
            PaintFingerTap = 5,
        }
    }
}
