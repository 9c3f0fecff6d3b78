/*
 * Frames the combined world-space bounds of a set of renderers in a perspective camera, leaving
 * configurable margins at the frustum edges. It works out how far back the camera must sit so the
 * bounds fit both vertically and horizontally, then keeps the larger distance. It then shifts the
 * camera sideways and vertically so that unequal margins are honoured. The result is placed on the
 * +z side of the bounds centre and faced back with a fixed 180° yaw. Align can also be run from
 * the component's context menu.
 */
using UnityEngine;

namespace Game.DIY
{
    public class DIYCameraControl : MonoBehaviour
    {
        #region Properties

        [SerializeField] private Camera _camera;
        [SerializeField] private Renderer[] _alignTargetRenderers;

        [SerializeField] private bool _controlParent = true;
        /// <summary>
        /// The two components of each ratio are the fractions reserved at the two opposite edges,
        /// so their sum must stay below 1 or the divisors in Align reach zero or go negative.
        /// </summary>
        [SerializeField] private Vector2 _alignTargetEdgeXRatio = Vector2.zero;
        [SerializeField] private Vector2 _alignTargetEdgeYRatio = Vector2.zero;
        [SerializeField] private Vector2 _edgeXRatio = new Vector2(0.05f, 0.2f);
        [SerializeField] private Vector2 _edgeYRatio = new Vector2(0.05f, 0.05f);

        public Camera Camera { get { return _camera; } set { _camera = value; } }
        /// <summary>
        /// When _controlParent is set, the parent is moved and the camera keeps its local offset
        /// inside it.
        /// </summary>
        public Transform CameraTargetTrans { get { return _controlParent ? _camera.transform.parent : _camera.transform; } }

        public Renderer[] AlignTargetRenderers { get { return _alignTargetRenderers; } set { _alignTargetRenderers = value; } }
        public Vector2 AlignTargetEdgeXRatio { get { return _alignTargetEdgeXRatio; } set { _alignTargetEdgeXRatio = value; } }
        public Vector2 AlignTargetEdgeYRatio { get { return _alignTargetEdgeYRatio; } set { _alignTargetEdgeYRatio = value; } }
        public Vector2 EdgeXRatio { get { return _edgeXRatio; } set { _edgeXRatio = value; } }
        public Vector2 EdgeYRatio { get { return _edgeYRatio; } set { _edgeYRatio = value; } }

        #endregion

        #region Methods

        [ContextMenu("align")]
        public void Align()
        {
            if (_alignTargetRenderers == null || _alignTargetRenderers.Length <= 0)
                return;

            //To align the bounds of targets to the edge of the camera frustum,
            //First, compare the horizontal distances with the vertical distances for the camera distance.
            //Second, get the center of the bounds and calculate the horizontal and vertical shift ratios.
            Bounds totalBounds = GetTargetBounds(_alignTargetRenderers);

            // Unity's fieldOfView is the vertical angle in degrees. With the default edge Y ratio
            // (0.05, 0.05), halfVertical is 0.9 and the half-height needed is extents.y / 0.9.
            float halfHeightAngle = _camera.fieldOfView / 2f;
            float halfVertical = 1 - _edgeYRatio.x - _edgeYRatio.y;
            float yDist = totalBounds.extents.y / (halfVertical * (1 - _alignTargetEdgeYRatio.x - _alignTargetEdgeYRatio.y));
            float yCamDist = yDist / Mathf.Tan(halfHeightAngle * Mathf.Deg2Rad);

            int pixWidth = _camera.pixelWidth;
            int pixHeight = _camera.pixelHeight;

            // Swapping treats the longer side as the width, so on a portrait screen the horizontal
            // fit is computed as if the screen were landscape.
            if (pixWidth < pixHeight)
            {
                var temp = pixWidth;
                pixWidth = pixHeight;
                pixHeight = temp;
            }

            // The half-angle is scaled linearly by the aspect ratio: at 1920x1080 and 60° FOV, 30°
            // becomes about 53.3°.
            float halfWidthAngle = halfHeightAngle * pixWidth / pixHeight;
            float halfHorizontal = 1 - _edgeXRatio.x - _edgeXRatio.y;
            float xDist = totalBounds.extents.x / (halfHorizontal * (1 - _alignTargetEdgeXRatio.x - _alignTargetEdgeXRatio.y));
            float xCamDist = xDist / Mathf.Tan(halfWidthAngle * Mathf.Deg2Rad);

            // The larger distance is taken so that the bounds fit on both axes at once.
            float camDist = xCamDist > yCamDist ? xCamDist : yCamDist;

            // With the default X ratios (0.05, 0.2), the angle is 53.3 * -0.15 ≈ -8°, so the
            // camera moves about camDist * tan(-8°) toward -x.
            float horiAngleDiff = halfWidthAngle * (_edgeXRatio.x - _edgeXRatio.y);
            float xTransDist = camDist * Mathf.Tan(horiAngleDiff * Mathf.Deg2Rad);

            // Unlike the horizontal shift, the vertical one also accounts for the target-edge
            // ratio difference, scaled by halfVertical.
            float vertAngleDiff = halfHeightAngle * (_edgeYRatio.x - _edgeYRatio.y + halfVertical * (_alignTargetEdgeYRatio.x - _alignTargetEdgeYRatio.y));
            float yTransDist = camDist * Mathf.Tan(vertAngleDiff * Mathf.Deg2Rad);

            Vector3 camPos = totalBounds.center;
            camPos.x += xTransDist;
            camPos.y += yTransDist;
            camPos.z += camDist;

            CameraTargetTrans.SetPositionAndRotation(camPos, Quaternion.Euler(0, 180, 0));
        }

        /// <summary>
        /// The first renderer's bounds seed the total, so that the default zero-size Bounds at the
        /// origin is never encapsulated. An empty array returns that default, which Align avoids by
        /// returning early.
        /// </summary>
        private Bounds GetTargetBounds(Renderer[] targetRenderers)
        {
            Bounds totalBounds = new Bounds();
            bool flag = false;
            foreach (var renderer in targetRenderers)
            {
                if (!flag)
                {
                    totalBounds = renderer.bounds;
                    flag = true;
                }
                else
                    totalBounds.Encapsulate(renderer.bounds);
            }
            return totalBounds;
        }

        #endregion
    }
}
