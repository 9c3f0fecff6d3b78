/*
 * Owns an orthographic camera that renders a child item container into a lazily created square
 * render texture, and copies that texture into a Texture2D on request. Start puts the camera and
 * container under this object, sizes the camera from CanvasSize, and places the container halfway
 * through the clip range. The camera's background color serves as the canvas color. ResetCanvas
 * restores that color and clears the items, while OnDestroy also destroys the render texture.
 */
using UnityEngine;

using ZenmeNia;

namespace DrawingBoard
{
    public class DrawingCanvas : MonoBehaviour
    {
        [SerializeField]
        private Camera _camera;
        private Color _canvasOriginalColor;

        [SerializeField]
        private Transform _itemContainer;

        /// <summary>
        /// Far clip distance. The item container sits at half of this depth, so items placed near
        /// it stay inside the rendered range.
        /// </summary>
        [SerializeField]
        private float _cameraClipping = 100;

        /// <summary>
        /// World-space height that the camera shows. It is read only in InitCamera, so it has to be
        /// set before Start.
        /// </summary>
        [SerializeField]
        private float _canvasSize = 256;

        /// <summary>
        /// Square pixel size used only when TargetTexture first creates the texture. Later changes
        /// do not resize an existing texture.
        /// </summary>
        [SerializeField]
        private int _targetTextureSize = 256;
        private RenderTexture _targetTexture;

        /// <summary>
        /// InitCamera reads TargetTexture and so creates the texture; the size must be set before
        /// this runs.
        /// </summary>
        private void Start()
        {
            InitCamera();
            InitContainer();
        }

        private void OnDestroy()
        {
            CleanCanvas();
        }

        #region Camera
        public float CanvasSize
        {
            get { return _canvasSize; }
            set { _canvasSize = value; }
        }

        /// <summary>
        /// Reads and writes the camera's background color directly, which is also the color
        /// ResetCanvas restores.
        /// </summary>
        public Color CanvasColor
        {
            get { return _camera.backgroundColor; }
            set { _camera.backgroundColor = value; }
        }

        private void InitCamera()
        {
            _camera.SetParent(transform, TallenorLoad.TransStayOption.Non);
            _camera.orthographic = true;
            // orthographicSize is half the visible height. For example, a canvas size of 768 gives
            // 384.
            _camera.orthographicSize = _canvasSize / 2f;
            _camera.nearClipPlane = 0;
            _camera.farClipPlane = _cameraClipping;
            _camera.targetTexture = TargetTexture;
            // Only objects on this GameObject's layer are rendered, so items added to the
            // container need the same layer.
            _camera.cullingMask = 1 << gameObject.layer;
            // Taken after setup, so ResetCanvas returns to the camera's configured color.
            _canvasOriginalColor = _camera.backgroundColor;
        }
        #endregion

        #region Reset
        private void CleanCanvas()
        {
            CleanContainer();
            CleanTexture();
        }

        /// <summary>
        /// Keeps the render texture, so RawImages showing it stay valid.
        /// </summary>
        public void ResetCanvas()
        {
            _camera.backgroundColor = _canvasOriginalColor;
            CleanContainer();
        }
        #endregion

        #region Container
        public Transform ItemContainer
        {
            get { return _itemContainer; }
        }

        private void InitContainer()
        {
            _itemContainer.SetParent(transform, TallenorLoad.TransStayOption.Non);
            // With the default clipping of 100, items sit at z = 50, midway between the near plane
            // at 0 and the far plane at 100.
            _itemContainer.localPosition = new Vector3(0, 0, _cameraClipping/2);
        }

        private void CleanContainer()
        {
            _itemContainer.RemoveAllChildren();
        }
        #endregion

        #region Texture
        public int TargetTextureSize
        {
            get { return _targetTextureSize; }
            set { _targetTextureSize = value; }
        }

        public RenderTexture TargetTexture
        {
            get
            {
                if (_targetTexture == null)
                {
                    // 24-bit depth buffer, automatically generated mipmaps, and 2x MSAA.
                    _targetTexture = new RenderTexture(TargetTextureSize, TargetTextureSize, 24, RenderTextureFormat.ARGB32)
                    {
                        useMipMap = true,
                        autoGenerateMips = true,
                        antiAliasing = 2,
                    };
                }

                return _targetTexture;
            }
        }

        private void CleanTexture()
        {
            if (_targetTexture == null)
            {
                return;
            }

            // A RenderTexture is a native object and has to be destroyed explicitly. Clearing the
            // field lets TargetTexture create a new one if it is accessed again.
            Destroy(_targetTexture);
            _targetTexture = null;
        }

        /// <summary>
        /// Returns null when the texture has never been created. Otherwise it copies the whole
        /// render texture through RenderTexture.active and restores the previous active target.
        /// </summary>
        public Texture2D GenerateTexture()
        {
            if (_targetTexture == null)
            {
                return null;
            }

            RenderTexture originalActiveRenderTexture = RenderTexture.active;
            RenderTexture.active = _targetTexture;

            Texture2D newTexture = new Texture2D(_targetTexture.width, _targetTexture.height, TextureFormat.ARGB32, false);
            newTexture.ReadPixels(new Rect(0, 0, _targetTexture.width, _targetTexture.height), 0, 0, false);
            newTexture.Apply();
            
            RenderTexture.active = originalActiveRenderTexture;

            return newTexture;
        }
        #endregion
    }
}
