/*
 * Links a spawned DrawingCanvas to a RawImage on screen. Start instantiates the canvas prefab,
 * sizes it from the tile settings, and shows its render texture in the RawImage; OnDestroy
 * detaches the image and then destroys the canvas. The class also maps screen positions into the
 * RawImage's local space and clamps them to a drawable rectangle. It forwards color, reset and
 * capture calls to the canvas and hands out rising sorting orders.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using ZenmeNia;

namespace DrawingBoard
{
    public class DrawingContentArea : MonoBehaviour
    {
        [SerializeField]
        private DrawingCanvas _canvasPrefab;
        private DrawingCanvas _canvas;

        /// <summary>
        /// Multiplied by the tile height to get the canvas height.
        /// </summary>
        [SerializeField]
        private int _tileRowCount = 3;
        [SerializeField]
        private int _tileColumnCount = 3;

        [SerializeField]
        private Vector2 _tileSize = new Vector2(256, 256);

        /// <summary>
        /// Passed to the canvas as the square render texture size.
        /// </summary>
        [SerializeField]
        private int _canvasTextureSize = 256;

        /// <summary>
        /// Not serialized, so these local bounds stay fixed at -292..292 on both axes.
        /// </summary>
        private Rect _drawableArea = new Rect(-292, -292, 584, 584);

        [SerializeField]
        private RawImage _contentImage;

        [SerializeField]
        private int _sortingLayerId;

        /// <summary>
        /// Starting value; NextSortingOrder pre-increments it on every read.
        /// </summary>
        [SerializeField]
        private int _sortingOrder;
        private Camera _contentCamera;

        /// <summary>
        /// InitCanvas must come first, because InitContent reads the new canvas's TargetTexture.
        /// </summary>
        private void Start()
        {
            InitCanvas();
            InitContent();
        }

        /// <summary>
        /// The image is detached before the canvas, and with it the texture shown in the image, is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            CleanContent();
            CleanCanvas();
        }

        #region Layout
        /// <summary>
        /// These layout values are read only in InitCanvas, so changes take effect only when made
        /// before Start.
        /// </summary>
        public int TileRowCount
        {
            get { return _tileRowCount; }
            set { _tileRowCount = value; }
        }

        public int TileColumnCount
        {
            get { return _tileColumnCount; }
            set { _tileColumnCount = value; }
        }

        public Vector2 TileSize
        {
            get { return _tileSize; }
            set { _tileSize = value; }
        }

        public int CanvasTextureSize
        {
            get { return _canvasTextureSize; }
            set { _canvasTextureSize = value; }
        }
        #endregion

        #region Canvas
        private void InitCanvas()
        {
            // A null parent places the canvas at the scene root.
            _canvas = TallenorLoad.Instantiate<DrawingCanvas>(_canvasPrefab.gameObject, null, TallenorLoad.TransStayOption.Local);
            // The canvas's own Start has not run yet, so these values are still used by its
            // InitCamera. With the defaults, 256 * 3 gives a canvas height of 768.
            _canvas.CanvasSize = _tileSize.y * _tileRowCount;
            _canvas.TargetTextureSize = CanvasTextureSize;
        }

        private void CleanCanvas()
        {
            if (_canvas == null)
            {
                return;
            }

            // Destroying the GameObject triggers the canvas's OnDestroy, which clears its items
            // and texture.
            Destroy(_canvas.gameObject);
        }

        public void ResetCanvas()
        {
            _canvas.ResetCanvas();
        }

        public Transform CanvasItemContainer
        {
            get { return _canvas.ItemContainer; }
        }

        public Color CanvasColor
        {
            get { return _canvas.CanvasColor; }
            set { _canvas.CanvasColor = value; }
        }

        public Texture2D CaptureCanvas()
        {
            return _canvas.GenerateTexture();
        }
        #endregion

        #region Render
        public int SortingLayerId
        {
            get { return _sortingLayerId; }
        }

        public int NextSortingOrder
        {
            get { return ++_sortingOrder; }
        }

        /// <summary>
        /// Cached from the camera of the Canvas that contains the RawImage.
        /// </summary>
        public Camera ContentCamera
        {
            get
            {
                if (_contentCamera == null)
                {
                    _contentCamera = _contentImage.canvas.worldCamera;
                }

                return _contentCamera;
            }
        }

        private void InitContent()
        {
            // Reading TargetTexture here creates the texture at the size set in InitCanvas, and
            // the canvas camera later renders into that same object.
            _contentImage.texture = _canvas.TargetTexture;
        }

        private void CleanContent()
        {
            _contentImage.texture = null;
        }

        public bool IsInDrawableArea(Vector3 pos)
        {
            return _drawableArea.Contains(pos);
        }

        /// <summary>
        /// Clamps x and y independently and leaves z unchanged. For example, (-400,10,0) becomes
        /// (-292,10,0).
        /// </summary>
        public void TrimInDrawableArea(ref Vector3 pos)
        {
            if(pos.x < _drawableArea.xMin)
            {
                pos.x = _drawableArea.xMin;
            }
            else if(pos.x > _drawableArea.xMax)
            {
                pos.x = _drawableArea.xMax;
            }

            if(pos.y < _drawableArea.yMin)
            {
                pos.y = _drawableArea.yMin;
            }
            else if(pos.y > _drawableArea.yMax)
            {
                pos.y = _drawableArea.yMax;
            }
        }

        /// <summary>
        /// Maps a screen point to world space through ContentCamera, then into the RawImage's local
        /// space, which is the space _drawableArea uses. z is zeroed so the point lies on the image
        /// plane.
        /// </summary>
        public Vector3 GetPositonInCanvas(Vector2 screenPos)
        {
            Vector3 pos = ContentCamera.ScreenToWorldPoint(screenPos);
            pos = _contentImage.transform.InverseTransformPoint(pos);
            pos.z = 0;
            return pos;
        }
        #endregion
    }
}
