// Driver of the engine stand-in (not Unity API): a finger tapping or dragging an object and the device back key, dispatched as Unity's touch input module does (stubs/UnityEngine/UI).
namespace UnityEngine.EventSystems
{
    public static class StubInput
    {
        private const int DragSteps = 5;

        public static void Tap(GameObject go)
        {
            if (go == null) return;
            Vector2 pos = ScreenPositionOf(go);
            Input.StubQueuePointer(pos, TouchPhase.Began);
            Input.StubQueuePointer(pos, TouchPhase.Ended);
            var ev = Press(go, pos);
            Release(go, ev);
        }

        public static void Drag(GameObject go, Vector2 delta)
        {
            if (go == null) return;
            Vector2 pos = ScreenPositionOf(go);
            Input.StubQueuePointer(pos, TouchPhase.Began);
            var ev = Press(go, pos);
            Vector2 step = delta / DragSteps;
            for (int i = 0; i < DragSteps; i++)
            {
                pos += step;
                Input.StubQueuePointer(pos, TouchPhase.Moved);
                Input.StubSetMousePosition(pos);
                ev.position = pos;
                ev.delta = step;
                if (ev.pointerDrag == null) continue;
                // Dragging begins on the first move, with no drag threshold such as Unity's module
                // checks first.
                if (!ev.dragging)
                {
                    ExecuteEvents.Execute(ev.pointerDrag, ev, ExecuteEvents.beginDragHandler);
                    ev.dragging = true;
                }
                if (ev.pointerPress != ev.pointerDrag)
                {
                    ExecuteEvents.Execute(ev.pointerPress, ev, ExecuteEvents.pointerUpHandler);
                    ev.eligibleForClick = false;
                    ev.pointerPress = null;
                }
                ExecuteEvents.Execute(ev.pointerDrag, ev, ExecuteEvents.dragHandler);
            }
            Input.StubQueuePointer(pos, TouchPhase.Ended);
            ev.delta = Vector2.zero;
            // A finger lifted away from the object it went down on clicks nothing.
            Release(delta == Vector2.zero || (go.transform is RectTransform rect
                && RectTransformUtility.RectangleContainsScreenPoint(rect, pos, PointerEventData.EventCameraOf(go))) ? go : null, ev);
        }

        public static void Back()
        {
            Input.StubPressKey(KeyCode.Escape);
        }

        // Where the object is on the screen, through the camera that shows it.
        public static Vector2 ScreenPositionOf(GameObject go)
        {
            return RectTransformUtility.WorldToScreenPoint(PointerEventData.EventCameraOf(go), go.transform.position);
        }

        /// <summary>
        /// Unity's input module raycasts to find the pressed object; here the given object is
        /// pressed whatever covers it, and no initializePotentialDrag event goes out.
        /// </summary>
        private static PointerEventData Press(GameObject go, Vector2 pos)
        {
            Input.StubSetMousePosition(pos);
            var ev = new PointerEventData(EventSystem.current)
            {
                position = pos,
                pressPosition = pos,
                delta = Vector2.zero,
                eligibleForClick = true,
                pointerPressRaycast = new RaycastResult { gameObject = go },
                pointerEnter = go,
            };

            var es = EventSystem.current;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, ev);
            var pressed = ExecuteEvents.ExecuteHierarchy(go, ev, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            ev.pointerPress = pressed;
            ev.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            return ev;
        }

        private static void Release(GameObject go, PointerEventData ev)
        {
            // No drop event is sent on release, unlike Unity's module.
            ExecuteEvents.Execute(ev.pointerPress, ev, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (ev.pointerPress != null && ev.pointerPress == clickHandler && ev.eligibleForClick)
            {
                ExecuteEvents.Execute(ev.pointerPress, ev, ExecuteEvents.pointerClickHandler);
            }
            ev.eligibleForClick = false;
            ev.pointerPress = null;
            if (ev.pointerDrag != null && ev.dragging) ExecuteEvents.Execute(ev.pointerDrag, ev, ExecuteEvents.endDragHandler);
            ev.dragging = false;
            ev.pointerDrag = null;
            ev.pointerEnter = null;
        }
    }
}
