/*
 * The framework's UI button family. TallenorUINormalButton turns pointer events into OnButtonPress
 * and OnClick, gated by IsTouchEnabled, and a trigger signal matched by id or key can click it
 * remotely. The subclasses add a selected mark, breathing scale tweens, a drag image that springs
 * back, direction-split dragging inside a ScrollRect, and purchase on click. The drag state lives
 * in m_InDrag, which the scroll variant and its subclasses also read.
 */
using System;
using Game;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// The framework's button: a finger down/up/click reaches OnButtonPress and, when touch is enabled, OnClick,
    /// which plays the click sound, dispatches TallenorUIButtonClickSignal and raises OnClickEvent. A
    /// TallenorUIButtonTriggerClickSignal naming this button's id or key clicks it too.
    /// </summary>
    public class TallenorUINormalButton : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Inject]
        public TallenorUIButtonClickSignal normalButtonClickSignal { get; set; }

        [Inject]
        public TallenorUIButtonTriggerClickSignal uiButtonTriggerClickSignal { get; set; }

        [SerializeField]
        private TallenorUIButtonID m_ButtonID;

        /// <summary>
        /// This chooses whether triggers match the button by m_ButtonID or by ButtonKey; setting
        /// ButtonID in code turns it on.
        /// </summary>
        [SerializeField]
        private bool m_UseButtonID;

        /// <summary>
        /// When this is empty, the GameObject's name serves as the key.
        /// </summary>
        [SerializeField]
        private string m_ButtonKey;

        [SerializeField]
        private TallenorAudioID m_ClickAudio = TallenorAudioID.Button_Click_01;

        private Image m_MainImage;
        /// <summary>
        /// Clearing this makes the button ignore both pointer clicks and trigger clicks.
        /// </summary>
        private bool m_HandleClick = true;

        public event Action<TallenorUINormalButton> OnClickEvent;

        public TallenorUIButtonID ButtonID
        {
            get { return m_ButtonID; }
            // Assigning an id also makes the button match triggers by id instead of by key.
            set
            {
                m_ButtonID = value;
                m_UseButtonID = true;
            }
        }

        public bool UseButtonID
        {
            get { return m_UseButtonID; }
        }

        public string ButtonKey
        {
            get { return string.IsNullOrEmpty(m_ButtonKey) ? name : m_ButtonKey; }
            set { m_ButtonKey = value; }
        }

        public bool handleClick
        {
            get { return m_HandleClick; }
            set { m_HandleClick = value; }
        }

        protected Image MainImage
        {
            get
            {
                if (m_MainImage == null)
                {
                    m_MainImage = GetComponent<Image>();
                }
                return m_MainImage;
            }
        }

        protected virtual bool IsTouchEnabled
        {
            // All three must hold: the main controller's global touch switch, this button's
            // handleClick, and the component being enabled.
            get { return TallenorMainController.Instance.TouchEnable && handleClick && enabled; }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            // A null trigger signal is skipped rather than subscribed to.
            if (uiButtonTriggerClickSignal != null)
            {
                uiButtonTriggerClickSignal.AddListener(OnTriggerClick);
            }
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            if (uiButtonTriggerClickSignal != null)
            {
                uiButtonTriggerClickSignal.RemoveListener(OnTriggerClick);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (IsTouchEnabled)
            {
                OnButtonPress(true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // The release always reaches OnButtonPress(false), even when touch is disabled, so a
            // press that began before touch was switched off still gets its release.
            OnButtonPress(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsTouchEnabled)
            {
                OnClick();
            }
        }

        private void OnTriggerClick(TallenorUIButtonIDProperty property)
        {
            // A trigger by id matches only buttons that use ids, and only with an equal id. A
            // trigger by key matches only buttons that use keys. For example, the key "Play"
            // clicks a button named "Play" that has no key set.
            bool match = property.UseButtonID ? UseButtonID && property.ButtonID == ButtonID : !UseButtonID && property.ButtonKey == ButtonKey;
            // Trigger clicks skip the global touch switch and the enabled check, but they need the
            // object active in the hierarchy and handleClick set.
            if (match && gameObject.activeInHierarchy && handleClick)
            {
                OnClick();
            }
        }

        protected virtual void OnButtonPress(bool press)
        {
        }

        protected virtual void OnClick()
        {
            // The order is sound, then the shared click signal, then the instance event; each step
            // is skipped when it is unset.
            if (m_ClickAudio != TallenorAudioID.None)
            {
                TallenorAudio.PlaySound(m_ClickAudio);
            }
            if (normalButtonClickSignal != null)
            {
                normalButtonClickSignal.Dispatch(this);
            }
            if (OnClickEvent != null)
            {
                OnClickEvent(this);
            }
        }
    }

    /// <summary>
    /// A button with a selected state shown by its selected mark.
    /// </summary>
    public class TallenorUISelectableButton : TallenorUINormalButton
    {
        [SerializeField]
        private GameObject m_SelectedMark;

        private bool m_IsSelected;

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                // The mark follows the state; if no mark is assigned, only the flag changes.
                m_IsSelected = value;
                if (m_SelectedMark != null)
                {
                    m_SelectedMark.SetActive(value);
                }
            }
        }
    }

    /// <summary>
    /// A button that can breathe (a looping scale tween) to draw attention.
    /// </summary>
    public class TallenorUITweenScaleButton : TallenorUINormalButton
    {
        private Vector3 m_NormalScale;

        public bool isTweenScaleing { get; private set; }

        public void PlayTweenScale()
        {
            // A second call while the button is breathing is ignored, so m_NormalScale keeps the
            // scale from before the tween instead of a mid-tween one.
            if (isTweenScaleing)
            {
                return;
            }
            isTweenScaleing = true;
            m_NormalScale = transform.localScale;
            // The button scales to 110% over 0.5 s and back, repeating until StopTweenScale.
            LeanTween.scale(gameObject, m_NormalScale * 1.1f, 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }

        public void StopTweenScale()
        {
            if (!isTweenScaleing)
            {
                return;
            }
            isTweenScaleing = false;
            // This cancels every LeanTween on this GameObject, not only the scale tween, and then
            // restores the saved scale.
            LeanTween.cancel(gameObject);
            transform.localScale = m_NormalScale;
        }
    }

    /// <summary>
    /// A looping scale effect that runs while enabled.
    /// </summary>
    public class TallenorTweenScale : MonoBehaviour
    {
        [SerializeField]
        private float m_Scale = 1.1f;

        [SerializeField]
        private float m_Time = 0.5f;

        private Vector3 m_NormalScale;

        private void OnEnable()
        {
            // The scale at enable time is the rest scale that OnDisable restores. For example, a
            // scale of 1 grows to 1.1 and back, taking 0.5 s each way.
            m_NormalScale = transform.localScale;
            LeanTween.scale(gameObject, m_NormalScale * m_Scale, m_Time).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }

        private void OnDisable()
        {
            LeanTween.cancel(gameObject);
            transform.localScale = m_NormalScale;
        }
    }

    /// <summary>
    /// A button whose drag image follows the finger and tweens back to its place when released.
    /// </summary>
    public class TallenorUIDragButton : TallenorUINormalButton, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        protected Transform m_DragTrans;

        [SerializeField]
        protected float m_MoveBackTime = 0.2f;

        protected bool m_InDrag;

        private Vector3 m_DragOrigin;
        private bool m_HasOrigin;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsTouchEnabled)
            {
                return;
            }
            m_InDrag = true;
            OnCCDragStart(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_InDrag)
            {
                OnCCDragMove(eventData);
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (m_InDrag)
            {
                OnCCDragEnd(eventData);
            }
        }

        protected virtual void OnCCDragStart(PointerEventData eventData)
        {
            LeanTween.cancel(m_DragTrans.gameObject);
            // The rest position is captured only on the first drag. A drag that starts during the
            // return tween, which is cancelled just above, still springs back to the true origin.
            if (!m_HasOrigin)
            {
                m_HasOrigin = true;
                m_DragOrigin = m_DragTrans.localPosition;
            }
        }

        protected virtual void OnCCDragMove(PointerEventData eventData)
        {
            if (!m_InDrag || eventData == null)
            {
                return;
            }
            // The drag image keeps its own z and takes the finger's x and y in UI world space.
            Vector3 world = CCTool.GetScreenToUIWorldPos(eventData.position);
            world.z = m_DragTrans.position.z;
            m_DragTrans.position = world;
        }

        protected virtual void OnCCDragEnd(PointerEventData eventData)
        {
            m_InDrag = false;
            // m_InDrag clears at once. The image then tweens back to its origin over
            // m_MoveBackTime, and OnMoveBackFinish runs when it arrives.
            LeanTween.moveLocal(m_DragTrans.gameObject, m_DragOrigin, m_MoveBackTime).setOnComplete(OnMoveBackFinish);
        }

        protected virtual void OnMoveBackFinish()
        {
        }
    }

    public enum TallenorDragMoveType
    {
        None,
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// A drag button inside a scroll list: a drag along its own direction drags the item (OnStartDarg), any other
    /// drag scrolls the list.
    /// </summary>
    public class TallenorScrollDragButton : TallenorUIDragButton
    {
        [SerializeField]
        protected TallenorDragMoveType m_DefaultDragType = TallenorDragMoveType.Horizontal;

        protected TallenorDragMoveType CurMoveType;

        private bool m_ItemDrag;
        private ScrollRect m_ScrollRect;

        public override void OnBeginDrag(PointerEventData eventData)
        {
            Vector2 delta = eventData.delta;
            // The first drag delta picks the direction. For example, (5, -3) is horizontal because
            // |5| ≥ |3|; ties also count as horizontal.
            CurMoveType = Mathf.Abs(delta.x) >= Mathf.Abs(delta.y) ? TallenorDragMoveType.Horizontal : TallenorDragMoveType.Vertical;
            // Only a drag along the default direction, with touch enabled, moves the item; any
            // other drag goes to the parent ScrollRect.
            m_ItemDrag = CurMoveType == m_DefaultDragType && IsTouchEnabled;
            // This is set for both kinds of drag so that OnDrag and OnEndDrag keep routing the
            // gesture.
            m_InDrag = true;
            if (m_ItemDrag)
            {
                OnCCDragStart(eventData);
                // An override of OnCCDragStart can cancel the item drag by clearing m_InDrag; in
                // that case OnStartDarg doesn't run.
                if (m_InDrag)
                {
                    OnStartDarg();
                }
                return;
            }
            // The ScrollRect is looked up among the parents on each scroll drag; without one, the
            // drag moves nothing.
            m_ScrollRect = GetComponentInParent<ScrollRect>();
            if (m_ScrollRect != null)
            {
                m_ScrollRect.OnBeginDrag(eventData);
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (!m_InDrag)
            {
                return;
            }
            if (m_ItemDrag)
            {
                OnCCDragMove(eventData);
            }
            else if (m_ScrollRect != null)
            {
                m_ScrollRect.OnDrag(eventData);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (!m_InDrag)
            {
                return;
            }
            if (m_ItemDrag)
            {
                // OnCCDragEnd clears m_InDrag for item drags; the scroll branch below clears it
                // itself.
                OnCCDragEnd(eventData);
                return;
            }
            m_InDrag = false;
            if (m_ScrollRect != null)
            {
                m_ScrollRect.OnEndDrag(eventData);
            }
        }

        protected virtual void OnStartDarg()
        {
        }
    }

    /// <summary>
    /// A store button: a click starts the purchase of its product.
    /// </summary>
    public class TallenorStoreItemButton : TallenorUINormalButton
    {
        [Inject]
        public TallenorStoreControl itemStoreControl { get; set; }

        [SerializeField]
        private TallenorStoreID m_StoreID;

        public TallenorStoreID StoreID
        {
            get { return m_StoreID; }
            set { m_StoreID = value; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            // A product that is already bought only plays the click. Otherwise the purchase starts
            // after the base click handling.
            if (itemStoreControl != null && !itemStoreControl.IsPurchased(m_StoreID))
            {
                itemStoreControl.Purchase(m_StoreID);
            }
        }
    }
}
