/*
 * Edit frame for an element placed on the canvas, with an optional sprite preview. A press decides
 * the mode from the object under the pointer: the scale handle scales and rotates, the close
 * button deletes on release if there was no drag, and anything else moves. Each change is applied
 * locally and then reported to Editable. A Show overload must run before editing, because
 * InitFrame records the base size, scale and handle geometry. InitFrame also fetches the tutorial
 * signal and record model that Move, ScaleAndRotate and End use.
 */
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenmeNia;

namespace Game.DIY
{
    public class DIYStepElementUIEditBox : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        [SerializeField]
        private RectTransform _frameTrans;
        [SerializeField]
        private bool _hideFrameIfPreviewShow = true;
        [SerializeField]
        public GameObject _closeButton;
        [SerializeField]
        public GameObject _scaleButton;

        /// <summary>
        /// Bounds for the scale computed in ScaleAndRotate; the default is -100 to 100.
        /// </summary>
        [SerializeField]
        private Vector2 _scaleRange = new Vector2(-100, 100);
        public Vector2 ScaleRange
        {
            get => _scaleRange;
            set => _scaleRange = value;
        }
        
        /// <summary>
        /// Fetched from TallenorRoot in InitFrame rather than injected, so they stay null until a
        /// Show overload has run.
        /// </summary>
        private FTUEGuideSignal ftueGuideSignal;
        private GameRecordStateModel gameRecordStateModel;
        
        /// <summary>
        /// Projects the screen point onto the frame's plane and keeps the element's own z.
        /// </summary>
        public void UpdatePosition(Vector2 screenPos)
        {
            var pos = ScreenToWorldPosition(screenPos);
            pos.z = transform.position.z;
            transform.position = pos;
        }

        public void UpdateScale(float scale)
        {
            // Resizes the frame from the base size, while its localScale stays at the one set by
            // InitFrame; the preview is scaled through localScale instead.
            _frameTrans.sizeDelta = _baseSize * scale;

            if (!_isPreviewEnabled)
            {
                return;
            }

            _previewImage.rectTransform.localScale = new Vector3(scale, scale, 1);
        }

        public void UpdateAngle(float angle)
        {
            _frameTrans.localEulerAngles = new Vector3(0, 0, angle);

            if (!_isPreviewEnabled)
            {
                return;
            }

            _previewImage.rectTransform.localEulerAngles = _frameTrans.localEulerAngles;
        }

        /// <summary>
        /// Baselines recorded by InitFrame and read by UpdateScale and ScaleAndRotate.
        /// </summary>
        private Vector2 _baseSize;
        private float _baseScale;
        private float _scaleBaseDistance;
        private float _scaleBaseAngle;
        
        #region Preview

        [SerializeField]
        private Image _previewImage;
        /// <summary>
        /// True from InitPreview until CleanPreview. It gates the preview updates and the frame
        /// toggling in ShowPreview and HidePreview.
        /// </summary>
        private bool _isPreviewEnabled;

        public Image PreviewImage
        {
            get { return _previewImage; }
        }

        #endregion
        
        #region External

        public IDIYStepElementEditable Editable { get; set; }

        #endregion

        #region Event Data

        /// <summary>
        /// Keeps the grab point under the finger while moving. With the element at (500,300) and
        /// the press at (480,310), the offset is (20,-10), so a pointer at (600,400) moves the
        /// element to (620,390).
        /// </summary>
        private Vector2 _dragOffset;
        private bool _isDragged;
        
        #endregion

        #region Edit Mode

        private enum EditMode
        {
            None,
            Move,
            Scale,
            Delete,
        }

        private EditMode _editMode;

        #endregion

        #region IPointerDownHandler 接口实现
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            _editMode = DecideEditMode(eventData.pointerEnter);
            _isDragged = false;

            var pos = (Vector2)eventData.pressEventCamera.WorldToScreenPoint(transform.position);
            _dragOffset = pos - eventData.pressPosition;
        }
        #endregion

        #region IDragHandler 接口实现
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            // Any drag marks the gesture, which cancels a pending delete.
            _isDragged = true;

            switch (_editMode)
            {
                case EditMode.Move:
                    Move(eventData.position + _dragOffset);
                    break;
                case EditMode.Scale:
                    ScaleAndRotate(eventData.position );
                    break;
            }
        }
        #endregion

        #region IPointerUpHandler 接口实现
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            // Deletes only when the press started on the close button and the pointer never
            // dragged.
            bool delete = _editMode == EditMode.Delete && !_isDragged;

            _editMode = EditMode.None;
            _isDragged = false;

            // End runs on every release, so Editable hears about the end of moves and scales too.
            End(delete);
        }
        #endregion

        #region
        private Camera _canvasCamera;

        public Camera CanvasCamera
        {
            get
            {
                // The lookup repeats on every access for as long as the result is null.
                if (_canvasCamera == null)
                {
                    var canvas = GetComponentInParent<Canvas>();
                    if (canvas != null)
                    {
                        _canvasCamera = canvas.worldCamera;
                    }
                }
                
                return _canvasCamera;
            }
        }
        #endregion
        
        #region 
        public void Show(Vector2 size)
        {
            this.CleanPreview();
            // Frame only, at scale 1.
            this.InitFrame(size, 1);
            this.ShowFrame();
        }

        public void Show(Sprite previewSprite, int tileCount, float scale)
        {
            this.InitPreview(previewSprite, tileCount, scale);
            // The frame takes the preview's unscaled size and the same scale, so both match.
            Vector2 frameSize = _previewImage.rectTransform.sizeDelta;
            this.InitFrame(frameSize, scale);
            this.ShowPreview();
        }

        public void Show(Sprite previewSprite, int tileCount, float scale, Vector2 size)
        {
            this.InitPreview(previewSprite, tileCount, scale);
            this.InitFrame(size, 1);
            this.ShowPreview();
        }

        public void Hide()
        {
            this.CleanPreview();
            this.HideFrame();
        }

        private void InitFrame(Vector2 size, float scale)
        {
            _frameTrans.sizeDelta = size * scale;
            _frameTrans.localScale = Vector3.one;
            _frameTrans.localRotation = Quaternion.identity;

            _baseSize = size;
            _baseScale = scale;
            
            // The scale handle's resting local position sets the reference. A handle at (50,50)
            // gives a base distance of about 70.7 and a base angle of 45 degrees.
            Vector2 v = _scaleButton.transform.localPosition;
            _scaleBaseDistance = v.magnitude;
            _scaleBaseAngle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
            
            ftueGuideSignal = TallenorRoot.GetInstance<FTUEGuideSignal>();
            gameRecordStateModel = TallenorRoot.GetInstance<GameRecordStateModel>();
        }
        
        private void ShowFrame()
        {
            _frameTrans.gameObject.SetActive(true);
        }

        private void HideFrame()
        {
            _frameTrans.gameObject.SetActive(false);
        }
        #endregion
        
        #region

        private void InitPreview(Sprite sprite, int tileCount, float scale)
        {
            _isPreviewEnabled = true;
            
            _previewImage.sprite = sprite;
            // Tiles when tileCount is above 1. A 64x64 sprite with a count of 3 gives a 192x192
            // image.
            _previewImage.type = tileCount > 1? Image.Type.Tiled : Image.Type.Simple;
            _previewImage.rectTransform.sizeDelta = sprite.rect.size * tileCount;
            _previewImage.rectTransform.localScale = new Vector3(scale, scale, 1);
            _previewImage.rectTransform.localRotation = Quaternion.identity;
        }

        private void CleanPreview()
        {
            // Cleared before HidePreview, so cleaning does not turn the frame back on.
            _isPreviewEnabled = false;
            this.HidePreview();
            _previewImage.sprite = null;
        }

        public void ShowPreview()
        {
            _previewImage.gameObject.SetActive(true);

            // When the option is set, the preview replaces the frame while shown, and HidePreview
            // brings the frame back.
            if (_isPreviewEnabled && _hideFrameIfPreviewShow )
            {
                this.HideFrame();
            }
        }

        public void HidePreview()
        {
            _previewImage.gameObject.SetActive(false);

            if (_isPreviewEnabled && _hideFrameIfPreviewShow )
            {
                this.ShowFrame();
            }
        }
        
        #endregion

        #region 
        private EditMode DecideEditMode(Object obj)
        {
            // Only an exact match with the handle objects counts; any other object, including
            // their children, selects Move.
            if (obj == _scaleButton)
            {
                return EditMode.Scale;
            }
            else if (obj == _closeButton)
            {
                return EditMode.Delete;
            }
            else
            {
                return EditMode.Move;
            }
        }

        private void Move(Vector3 screenPos)
        {
            this.UpdatePosition(screenPos);
            Editable.OnEditableMove(screenPos);
            
            if(!gameRecordStateModel.IsFTUEFinished)
            {
                ftueGuideSignal.Dispatch(Game.DIY.FTUE.FTUEID.SelectItem, false);
            }
        }

        private bool isScaleDraged = false;
        private void ScaleAndRotate(Vector3 screenPos)
        {
            var point = ScreenToWorldPosition(screenPos);
            // Works in the element's local space. With base scale 1 and base distance 70.7, a
            // pointer 141.4 away gives a scale of 2 before clamping. A pointer at 90 degrees gives
            // an angle of 90 - 45 = 45.
            point = transform.InverseTransformPoint(point);

            float scale = Mathf.Clamp(_baseScale * point.magnitude / _scaleBaseDistance, _scaleRange.x, _scaleRange.y);
            UpdateScale(scale);

            float angle = Mathf.Atan2(point.y, point.x) * Mathf.Rad2Deg - _scaleBaseAngle;
            UpdateAngle(angle);

            Editable.OnEditableScaleAndRotate(scale, angle);

            // Unlike Move, this dispatch is not limited to the tutorial.
            ftueGuideSignal.Dispatch(Game.DIY.FTUE.FTUEID.ScaleItem, false);

            // Once a scale drag has happened, every later End also dispatches the SelectItem hint.
            isScaleDraged = true;
        }

        private void End(bool delete)
        {
            if (delete)
            {
                this.Hide();
                
                ftueGuideSignal.Dispatch(Game.DIY.FTUE.FTUEID.ScaleItem, false);
            }

            if(isScaleDraged)
            {
                ftueGuideSignal.Dispatch(Game.DIY.FTUE.FTUEID.SelectItem, false);
            }

            Editable.OnEditableEnd(delete);
        }

        private Vector3 ScreenToWorldPosition(Vector2 screenPos)
        {
            Vector3 worldPosition;
            // Projects onto the plane of _frameTrans using the canvas camera.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_frameTrans, screenPos, CanvasCamera, out worldPosition);
            return worldPosition;
        }
        #endregion
    }
}
