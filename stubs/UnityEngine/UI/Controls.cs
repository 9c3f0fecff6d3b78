// Stand-in for Unity's UI controls (Selectable, Button, Toggle, Dropdown, InputField, ScrollRect) (engine stand-in, stubs/UnityEngine/UI).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Selects on any press, without the pointer-button and interactability checks that Unity's
        /// Selectable makes first.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Fires on any click of an active button. Unity also requires the left button and an
        /// interactable control.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        /// <summary>
        /// Unity exposes this state as isOn. This stub has no accessor and no toggle group, so the
        /// state starts off and changes only through clicks.
        /// </summary>
        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive()) return;
            m_IsOn = !m_IsOn;
            onValueChanged.Invoke(m_IsOn);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options { get; set; } = new List<OptionData>();
        /// <summary>
        /// Never invoked by this stub, which keeps no selected value. Unity raises it when the
        /// chosen option changes.
        /// </summary>
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) this.options.Add(new OptionData(s));
        }

        public void ClearOptions() { options.Clear(); }
    }

    public class InputField : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        private string m_Text = string.Empty;
        private Text m_TextComponent;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }

        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; UpdateLabel(); }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                UpdateLabel();
                onValueChanged.Invoke(m_Text);
            }
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }

        /// <summary>
        /// Only marks the field focused: no keyboard input or caret follows, unlike Unity.
        /// </summary>
        public void ActivateInputField()
        {
            if (IsActive()) isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    // Drags move the content by the pointer's travel since the press, one canvas unit per screen pixel (the stand-in's canvases are not scaled),
    // clamped at once to the view; inertia and elastic easing are not played.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        private Vector2 m_PointerStartLocalCursor;
        private Vector2 m_ContentStartPosition;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        public virtual void StopMovement() { }

        private void Bounds(out Vector2 viewMin, out Vector2 viewSize, out Vector2 contentMin, out Vector2 contentSize)
        {
            var view = (RectTransform)transform;
            Rect v = view.rect;
            viewMin = v.min;
            viewSize = v.size;
            contentMin = viewMin;
            contentSize = viewSize;
            if (m_Content == null) return;
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 a = view.InverseTransformPoint(corners[0]);
            Vector3 b = view.InverseTransformPoint(corners[2]);
            contentMin = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            contentSize = new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null) return;
            m_PointerStartLocalCursor = eventData.pressPosition;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || m_Content == null) return;
            Vector2 position = m_ContentStartPosition + (eventData.position - m_PointerStartLocalCursor);
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        // Let go, the content springs back inside the view (at once here).
        void LateUpdate()
        {
            if (m_Dragging || m_Content == null) return;
            Vector2 current = m_Content.anchoredPosition;
            Vector2 position = Clamp(current);
            if (position != current) m_Content.anchoredPosition = position;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 current = m_Content.anchoredPosition;
            if (!horizontal) position.x = current.x;
            if (!vertical) position.y = current.y;
            position = Clamp(position);
            if (position == current) return;
            m_Content.anchoredPosition = position;
        }

        private Vector2 Clamp(Vector2 position)
        {
            Vector2 viewMin, viewSize, contentMin, contentSize;
            Bounds(out viewMin, out viewSize, out contentMin, out contentSize);
            Vector2 shift = position - m_Content.anchoredPosition;
            for (int axis = 0; axis < 2; axis++)
            {
                float min = contentMin[axis] + shift[axis];
                float max = min + contentSize[axis];
                float viewMax = viewMin[axis] + viewSize[axis];
                float offset = 0f;
                // Content smaller than the view stays at its pivot's side of it.
                if (contentSize[axis] <= viewSize[axis]) offset = viewMin[axis] + (viewSize[axis] - contentSize[axis]) * m_Content.pivot[axis] - min;
                else if (min > viewMin[axis]) offset = viewMin[axis] - min;
                else if (max < viewMax) offset = viewMax - max;
                position[axis] += offset;
            }
            return position;
        }
    }
}
