/*
 * A decoration placed on a mesh surface that tracks its roll angle, uniform scale and the triangle
 * it sits on. MoveTo with a raycast hit aligns it to the surface normal and records the hit
 * triangle. MoveTo with a position detaches it. The AttachedTriangeIndex setter shows the object
 * when it becomes attached and hides it when it becomes detached. The collider is built lazily
 * from the child mesh.
 */
using ZenmeNia;
using UnityEngine;

namespace Game.DIY
{
    public class DIYDecorationItem : MonoBehaviour
    {
        private float _angle;
        private MeshCollider _collider;
        private Vector3 _extents;
        /// <summary>
        /// -1 means not attached to any triangle.
        /// </summary>
        private int _attachedTriangeIndex = -1;
        private float _scale = 1;

        public int Id { get; set; }
        
        public DIYDecorationData Data { get; set; }

        public int AttachedTriangeIndex
        {
            get { return _attachedTriangeIndex; }
            // Active state changes only when the value crosses between negative and non-negative.
            // For example, 5 to 7 does nothing, and 5 to -1 hides the object.
            set
            {
                var oldInex = _attachedTriangeIndex;
                _attachedTriangeIndex = value;
                if (_attachedTriangeIndex < 0)
                {
                    if (oldInex < 0)
                    {
                        return;
                    }
                    gameObject.SetActive(false);
                }
                else
                {
                    if (oldInex >= 0)
                    {
                        return;
                    }
                    gameObject.SetActive(true);
                }
            }
        }

        public void MoveTo(RaycastHit hit)
        {
            transform.position = hit.point;
            // Facing the normal resets roll, so the stored angle is reapplied around the new
            // forward axis.
            transform.forward = hit.normal;
            transform.Rotate(Vector3.forward, _angle);
            
            AttachedTriangeIndex = hit.triangleIndex;
        }
        
        public void MoveTo(Vector3 pos)
        {
            transform.position = pos;
            transform.localRotation = Quaternion.identity;
            transform.Rotate(Vector3.forward, _angle);

            // Detaching hides the object if it was attached.
            AttachedTriangeIndex = -1;
        }

        public float Scale
        {
            get { return _scale; }
        }

        public float Angle
        {
            get { return _angle; }
        }

        public void ScaleTo(float scale)
        {
            _scale = scale;
            transform.localScale = Vector3.one * _scale;
        }
        
        /// <summary>
        /// The transform already carries _angle, so only the difference is applied, e.g. 30 to 45
        /// rotates by 15.
        /// </summary>
        public void RotateTo(float angle)
        {
            var deltaAngle = angle - _angle;
            transform.Rotate(Vector3.forward, deltaAngle);
            _angle = angle;
        }

        /// <summary>
        /// Stays null when no MeshFilter exists in the children.
        /// </summary>
        public MeshCollider Collider
        {
            get
            {
                if (_collider == null)
                {
                    InitCollider();
                }
                return _collider;
            }
        }

        public Vector3 Extents
        {
            get { return _extents; }
        }

        private void InitCollider()
        {
            var meshFilter = GetComponentInChildren<MeshFilter>();
            if (meshFilter == null)
            {
                return;
            }

            _collider = TallenorLoad.GetOrAddComponent<MeshCollider>(meshFilter);
            _collider.sharedMesh = meshFilter.sharedMesh;
            _collider.convex = true;

            // Extents are read once from the world bounds at creation, so later ScaleTo calls do
            // not update them.
            _extents = _collider.bounds.extents;
        }
    }
}
