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

    // The first cut ends the looping cut hint: a hide of index 3 is the plain StopGuide.
    public enum eFIGUE
    {
        DIY_First_Cut = 3,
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
        // Paint hints: a brush move stops the paint finger (a hide of index 3, the plain StopGuide), a stroke's end shows the
        // tap hand on Next (index 0).
        public enum FtueType
        {
            PaintFingerDrag = 3,
            PaintFingerTap = 0,
        }
    }
}
