/*
 * Runs a UI drawing area that sits on a Canvas: it clamps positions to a content rectangle, hands
 * out rising sorting orders, restores its background color when cleaned, and renders a capture
 * rectangle into a Texture2D. Start records the canvas sorting order and the image color, and
 * NextSortingOrder and CleanContent build on those values. CaptureContent copies the canvas's
 * world camera and moves this hierarchy onto a dedicated layer so that only this hierarchy is
 * drawn. It then renders into a temporary render texture, scaled so the capture rectangle comes
 * out at the tile size, and reads the pixels back. Afterwards it restores the layer and the active
 * render target and destroys the copied camera.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using ZenmeNia;

namespace DrawingBoard
{
    public class DrawingArea : MonoBehaviour
    {
        /// <summary>
        /// Local-space bounds used by IsInContentRect and TrimInContentRect. The default spans -292
        /// to 292 on both axes.
        /// </summary>
        [SerializeField]
        private Rect _contentRect = new Rect(-292, -292, 584, 584);

        [SerializeField]
        private Transform _contentContainer;

        /// <summary>
        /// Start overwrites this with the canvas's sortingOrder. NextSortingOrder pre-increments
        /// it, so the first value handed out is the canvas order plus one.
        /// </summary>
        [SerializeField]
        private int _sortingOrder = 0;

        [SerializeField]
        private Canvas _areaCanvas;

        [SerializeField]
        private Image _areaImage;
        /// <summary>
        /// Captured in Start and written back by CleanContent. Until Start runs it holds the
        /// default Color.
        /// </summary>
        private Color _originalAreaColor;

        /// <summary>
        /// Rectangle in this transform's local space that CaptureContent renders. The default is
        /// 522x522, with its lower-left corner at (-261,-252).
        /// </summary>
        [Header("Capture")]
        [SerializeField]
        private Rect _captureRect = new Rect(-261, -252, 522, 522);

        /// <summary>
        /// Used both as the layer the hierarchy is moved to during capture and as the single bit in
        /// the capture camera's culling mask, so it must be in the range 0..31.
        /// </summary>
        [Range(0, 31)]
        [SerializeField]
        private int _captureAreaLayer = 31;

        /// <summary>
        /// Pixel width and height that the capture rectangle's on-screen size is scaled to.
        /// </summary>
        [SerializeField]
        private int _captureTileSize = 128;

        /// <summary>
        /// Number of tiles per side. The output texture is CaptureTileSize * CaptureTileCount
        /// pixels on each axis.
        /// </summary>
        [SerializeField]
        private int _captureTileCount = 1;

        #region Init
        /// <summary>
        /// Both property reads below resolve their components lazily, so this also works when the
        /// inspector fields are left empty.
        /// </summary>
        private void Start()
        {
            _sortingOrder = AreaCanvas.sortingOrder;
            _originalAreaColor = AreaColor;
        }
        #endregion

        #region Object
        public Transform ContentContainer
        {
            get { return _contentContainer; }
        }

        /// <summary>
        /// Every read mutates state: each access returns the next integer, so even an inspection
        /// changes the sequence.
        /// </summary>
        public int NextSortingOrder
        {
            get { return ++_sortingOrder; }
        }

        /// <summary>
        /// Falls back to the nearest Canvas in the parents when none is assigned, and caches it
        /// after the first lookup.
        /// </summary>
        public Canvas AreaCanvas
        {
            get
            {
                if (_areaCanvas == null)
                {
                    _areaCanvas = GetComponentInParent<Canvas>();
                }

                return _areaCanvas;
            }
        }

        /// <summary>
        /// Falls back to the Image on this same GameObject when none is assigned, and caches it.
        /// </summary>
        private Image AreaImage
        {
            get
            {
                if (_areaImage == null)
                {
                    _areaImage = GetComponent<Image>();
                }

                return _areaImage;
            }
        }

        public Color AreaColor
        {
            get { return AreaImage.color; }
            set { AreaImage.color = value; }
        }
        #endregion

        #region Content
        /// <summary>
        /// Rect.Contains with a Vector3 tests only x and y; z is ignored.
        /// </summary>
        public bool IsInContentRect(Vector3 pos)
        {
            return _contentRect.Contains(pos);
        }

        /// <summary>
        /// Clamps each axis on its own and leaves z unchanged. With the default rect, (400,-500,7)
        /// becomes (292,-292,7).
        /// </summary>
        public void TrimInContentRect(ref Vector3 pos)
        {
            if(pos.x < _contentRect.xMin)
            {
                pos.x = _contentRect.xMin;
            }
            else if(pos.x > _contentRect.xMax)
            {
                pos.x = _contentRect.xMax;
            }

            if(pos.y < _contentRect.yMin)
            {
                pos.y = _contentRect.yMin;
            }
            else if(pos.y > _contentRect.yMax)
            {
                pos.y = _contentRect.yMax;
            }
        }
        #endregion

        #region Clean
        /// <summary>
        /// Calls RemoveAllChildren on the content container, then puts back the color recorded in
        /// Start.
        /// </summary>
        public void CleanContent()
        {
            _contentContainer.RemoveAllChildren();
            AreaColor = _originalAreaColor;
        }
        #endregion

        #region Capture
        public int CaptureTileSize
        {
            get { return _captureTileSize; }
            set { _captureTileSize = value; }
        }

        public int CaptureTileCount
        {
            get { return _captureTileCount; }
            set { _captureTileCount = value; }
        }

        /// <summary>
        /// Temporarily changes the layer of this hierarchy and RenderTexture.active, and puts both
        /// back before returning; the caller owns the returned texture.
        /// </summary>
        public Texture2D CaptureContent()
        {
            Camera originalCamera = AreaCanvas.worldCamera;
            int originalLayer = gameObject.layer;

            // Capture camera
            Camera captureCamera = TallenorLoad.Instantiate<Camera>(originalCamera.gameObject, originalCamera.transform.parent, TallenorLoad.TransStayOption.Local);
            // The copied camera clears to the current area color, so pixels with no content match
            // the area background.
            captureCamera.clearFlags = CameraClearFlags.SolidColor;
            captureCamera.backgroundColor = AreaColor;
            // Only the capture layer is rendered. Together with the layer change below, this
            // isolates this area from the rest of the scene.
            captureCamera.cullingMask = 1 << _captureAreaLayer;

            // Capture layer
            transform.SetChildLayer(_captureAreaLayer);

            // Capture area in capture screen rect
            Rect captureScreenRect = GetCaptureScreenRect(captureCamera);

            // Make sure rect size = texture size by scaling factor            
            Vector2 scalingFactor = new Vector2(_captureTileSize / captureScreenRect.width, _captureTileSize / captureScreenRect.height);
            // Both position and size are scaled. For example, a 261x261 screen rect with a tile
            // size of 128 gives a factor of about 0.49, so the rect becomes about 128x128 and
            // still points at the same region of the smaller render texture.
            captureScreenRect.position = Vector2.Scale(captureScreenRect.position, scalingFactor);
            captureScreenRect.size = Vector2.Scale(captureScreenRect.size, scalingFactor);

            // Set render texture size to screen size * scaling factor
            int sourceWidth = Mathf.RoundToInt(Screen.width * scalingFactor.x);
            // The whole screen is rendered at the reduced scale. With a factor of about 0.49, a
            // 1920x1080 screen becomes roughly 941x529, and the scaled capture rect falls inside
            // it.
            int sourceHeight = Mathf.RoundToInt(Screen.height * scalingFactor.y);

            // Set active render texture
            RenderTexture sourceRenderTexture = RenderTexture.GetTemporary(sourceWidth, sourceHeight, 24, RenderTextureFormat.ARGB32);
            // The previous active texture is kept for restoring later. ReadPixels reads from
            // whatever RenderTexture.active is at the time.
            RenderTexture oldRenderTexture = RenderTexture.active;
            RenderTexture.active = sourceRenderTexture;

            // Render to render texture
            captureCamera.targetTexture = sourceRenderTexture;
            // Render draws this frame immediately into targetTexture instead of waiting for the
            // normal camera pass.
            captureCamera.Render();

            // Capture texture
            int destWidth = (int)captureScreenRect.width;
            // The casts truncate, so any fraction left after scaling is dropped from the tile
            // size.
            int destHeight = (int)captureScreenRect.height;

            // ARGB32 without mipmaps, sized to hold the full tile grid.
            Texture2D destTexture2D = new Texture2D(destWidth * _captureTileCount, destHeight * _captureTileCount, TextureFormat.ARGB32, false);
            for(int rowIndex = 0; rowIndex < _captureTileCount; ++rowIndex)
            {
                for(int columnIndex = 0; columnIndex < _captureTileCount; ++columnIndex)
                {
                    // ReadPixels copies the capture rect of the active render texture into the
                    // texture at the given pixel offset.
                    destTexture2D.ReadPixels(captureScreenRect, destWidth * rowIndex, destHeight * columnIndex);
                }
            }
            // Uploads the pixels to the GPU without building mipmaps, and keeps the CPU copy
            // readable.
            destTexture2D.Apply(false, false);

            // Clear render to
            captureCamera.targetTexture = null;
            // The previous render target must be restored before the temporary texture is released
            // back to the pool.
            RenderTexture.active = oldRenderTexture;
            RenderTexture.ReleaseTemporary(sourceRenderTexture);

            // Restore layer
            transform.SetChildLayer(originalLayer);
            // The layer is restored first so the canvas camera draws this area again. Destroy of
            // the copied camera is deferred until the end of the frame.
            Destroy(captureCamera.gameObject);
            
            return destTexture2D;
        }

        /// <summary>
        /// Transforms the min and max corners of _captureRect to world space, then to screen pixels
        /// through the given camera, and rounds the result to whole pixels.
        /// </summary>
        private Rect GetCaptureScreenRect(Camera captureCamera)
        {
            // Get capture rect in screen position
            Vector3 position = transform.TransformPoint(_captureRect.min);
            position = captureCamera.WorldToScreenPoint(position);

            Vector3 size = transform.TransformPoint(_captureRect.max);
            size = captureCamera.WorldToScreenPoint(size);

            // Taking Min and Abs keeps the rect valid even when the transform or camera flips an
            // axis and the max corner lands to the left of or below the min corner.
            Vector2 rectPosition = new Vector2(Mathf.Min(position.x, size.x), Mathf.Min(position.y, size.y));
            Vector2 rectSize = new Vector2(Mathf.Abs(size.x - position.x), Mathf.Abs(size.y - position.y));

            return new Rect((float)Mathf.RoundToInt(rectPosition.x), (float)Mathf.RoundToInt(rectPosition.y),
                (float)Mathf.RoundToInt(rectSize.x), (float)Mathf.RoundToInt(rectSize.y));
        }
        #endregion      
    }
}
