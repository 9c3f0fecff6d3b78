/*
 * Shows one pattern in a scrollable list and lets the player drag it onto a target. Start loads
 * and sizes the icon, then builds a lock-state control whose release callback is OnClick. Each
 * drag gesture is routed one of three ways. A mostly vertical drag is forwarded to the ScrollRect.
 * A drag on an unpurchased item triggers the state control and the rest of that gesture is
 * swallowed. Any other drag is sent to Draggable as an item drag. During the tutorial the scroll
 * view stays disabled until the first item drag.
 */
using ZenmeNia;
using Game.DIY.Customized;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.DIY
{
    public class DIYPatternUIItem : TallenorUINormalButton, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// PatternData, Draggable and ScrollRect are assigned from outside rather than injected.
        /// They must be set before Start, because Init only runs there and returns early while
        /// PatternData is null.
        /// </summary>
        [Inject] public DIYCustomizedControl CustomizedControl { get; set; }
        public DIYPatternData PatternData { get; set; }
        public IDIYStepItemDraggable<DIYPatternData> Draggable { get; set; }
        public ScrollRect ScrollRect { get; set; }
        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }
        [Inject] public FTUEGuideSignal ftueGuideSignal { get; set; }
        [Inject] public GameRecordStateModel gameRecordStateModel { get; set; }

        [Inject] public DIYConfigData DIYConfigData { get; set; }

        public GameButtonStateControl m_ButtonStateControl;

        /// <summary>
        /// Set from OnBeginDrag until OnEndDrag for an item drag, and decides where OnDrag and
        /// OnEndDrag send events.
        /// </summary>
        private bool _isItemDragging;
        /// <summary>
        /// Set when a drag begins mostly vertically; the next OnClick clears it and ignores that
        /// click.
        /// </summary>
        private bool isVerticalDrag;
        [SerializeField] private ParticleSystem _highlightEffectPrefab;
        private ParticleSystem _highlightEffect;

        protected override void Start()
        {
            base.Start();

            Init();
        }

        protected override void OnDestroy()
        {
            // Releases the sprite that Init loaded through the same control.
            CustomizedControl.UnloadPatternIcon(MainImage.sprite);

            base.OnDestroy();
        }

        private void Init()
        {
            if (PatternData == null)
            {
                return;
            }

            // Before the tutorial is finished the list cannot scroll; OnBeginDrag re-enables it
            // once an item drag starts.
            if(!gameRecordStateModel.IsFTUEFinished && ScrollRect != null)
            {
                ScrollRect.enabled = false;
            }

            ButtonID = TallenorUIButtonID.DIY_PatternItem;

            MainImage.sprite = CustomizedControl.LoadPatternIcon(PatternData);
            // Custom icons are fitted inside the existing box with their aspect kept. A 200x100
            // texture in a 100x100 box gives a scale of min(0.5, 1) = 0.5 and a size of 100x50.
            if (PatternData.IsCustomized)
            {
                Vector2 textureSize = MainImage.sprite.rect.size;
                Vector2 iconMaxSize = MainImage.rectTransform.sizeDelta;
                float calibrationScale = Mathf.Min(iconMaxSize.x/textureSize.x, iconMaxSize.y/textureSize.y);
                MainImage.rectTransform.sizeDelta = textureSize * calibrationScale;
            }
            else
            {
                MainImage.SetNativeSize();
            }

            this.InitInfo(PatternData.LockType);
        }

        
        
        protected override void OnClick()
        {
            if (isVerticalDrag)
            {
                isVerticalDrag = false;
                return;
            }
            
            // Purchased items do nothing on click, because they are used by dragging.
            if (!m_ButtonStateControl.IsPurchased)
            {
                m_ButtonStateControl.Work();
            }
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (ScrollRect != null)
            {
                // Compares the horizontal and vertical distance from the press point. A move of 10
                // right and 30 up counts as vertical and goes to the scroll view; equal distances
                // count as an item drag.
                float deltaX = Mathf.Abs(eventData.position.x - eventData.pressPosition.x);
                float deltaY = Mathf.Abs(eventData.position.y - eventData.pressPosition.y);
                if (deltaX < deltaY)
                {
                    isVerticalDrag = true;
                    // Because _isItemDragging stays false, the following OnDrag and OnEndDrag
                    // calls also go to the ScrollRect.
                    ScrollRect.OnBeginDrag(eventData);
                    return;
                }
            }

            if (Draggable == null)
            {
                return;
            }

            // On an unpurchased item the state control runs instead. firstTryLock makes OnDrag
            // ignore the rest of this gesture, and StopMovement halts any scrolling inertia.
            if (!m_ButtonStateControl.IsPurchased)
            {
                m_ButtonStateControl.Work();
                firstTryLock = true;
                if (ScrollRect != null)
                {
                    ScrollRect.StopMovement();
                }

                return;
            }

            _isItemDragging = true;

            // Removes any tutorial highlight once the player actually drags the item.
            HideHighlightEffect();
            Draggable.OnDraggableBegin(PatternData, eventData.position);
            // Dragging an item completes the tutorial steps for picking an item and a pattern, so
            // their hints are hidden.
            if(!gameRecordStateModel.IsFTUEFinished)
            {
                ftueGuideSignal.Dispatch(Game.DIY.FTUE.FTUEID.SelectItem, false);
                ftueGuideSignal.Dispatch(Game.DIY.FTUE.FTUEID.SelectPattern, false);

                if(ScrollRect != null)
                {
                    ScrollRect.enabled = true;
                }
            }
        }

        /// <summary>
        /// True from a blocked OnBeginDrag until the matching OnEndDrag clears it.
        /// </summary>
        private bool firstTryLock = false;
        
        public void OnDrag(PointerEventData eventData)
        {
            if (firstTryLock)
            {
                return;
            }

            if (_isItemDragging)
            {
                if (Draggable != null)
                {
                    Draggable.OnDraggableMove(eventData.position);
                }

                return;
            }

            // Reached only for drags that are not item drags, so scrolling continues.
            if (ScrollRect != null)
            {
                ScrollRect.OnDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (firstTryLock)
            {
                // Cleared at the end so the next gesture is handled normally.
                firstTryLock = false;
                return;
            }
            
            if (_isItemDragging)
            {
                if (Draggable != null)
                {
                    Draggable.OnDraggableEnd();
                }

                _isItemDragging = false;

                return;
            }

            if (ScrollRect != null)
            {
                ScrollRect.OnEndDrag(eventData);
            }
        }

        #region Highlight Effect

        /// <summary>
        /// Creates at most one effect, parented under this item; calls while one exists do nothing.
        /// </summary>
        public void ShowHighlightEffect()
        {
            if (_highlightEffect != null)
            {
                return;
            }
            
            _highlightEffect = TallenorLoad.Instantiate<ParticleSystem>(_highlightEffectPrefab.gameObject, transform, TallenorLoad.TransStayOption.Non);
        }

        private void HideHighlightEffect()
        {
            if (_highlightEffect == null)
            {
                return;
            }
            Destroy(_highlightEffect.gameObject);
            // Nulled so that ShowHighlightEffect can create the effect again.
            _highlightEffect = null;
        }

        #endregion

        /// <summary>
        /// Builds free lock data under the AllItems store id. In the Dress scene the lock type is
        /// forced to Non, so the pattern shows as unlocked there.
        /// </summary>
        private void InitInfo(TallenorLockType pLockType)
        {
            TallenorLockableItemData data = new TallenorLockableItemData();
            data.itemId = PatternData.Id;
            data.storeProductId = TallenorStoreID.AllItems;
            data.price = 0;
            
            if (DIYConfigData.CurrSceneType != DIYSceneType.Dress)
            {
                data.lockType = pLockType;
            }
            else
            {
                data.lockType = TallenorLockType.Non;
            }
            
            m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
            m_ButtonStateControl.InitState(data, dressStateModel);

            // The state control's release callback leads to OnClick, the only click path shown
            // here.
            m_ButtonStateControl.OnReleased = OnClick;
        }
    }
}
