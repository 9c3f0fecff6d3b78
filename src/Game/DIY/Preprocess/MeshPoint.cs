/*
 * Marker object for one numbered mesh point in the editing tool; it shows its id as text and
 * colours itself by state. Selected and key states are linked: key can be set only on a selected
 * point, and clearing the selection also clears key. Every state change renames the object and
 * updates its colours.
 */
using UnityEngine;

namespace Game.DIY.Preprocess
{
    public class MeshPoint : MonoBehaviour
    {
        [SerializeField] private int _id;
        [SerializeField] private Renderer _pointRenderer;
        [SerializeField] private TextMesh _textMesh;
        [SerializeField] private Collider _pointCollider;

        private bool _isSelected;
        private bool _isKeyPoint;

        public int Id { get { return _id; } }

        public Collider PointCollider { get { return _pointCollider; } }

        public void Init(int id, Vector3 pos)
        {
            _id = id;
            transform.localPosition = pos;

            // Any serialized reference that is missing is looked up on the object or its children
            // before the label text is set.
            if (_pointRenderer == null)
                _pointRenderer = GetComponent<Renderer>();
            if (_textMesh == null)
                _textMesh = GetComponentInChildren<TextMesh>();
            if (_pointCollider == null)
                _pointCollider = GetComponent<Collider>();

            _textMesh.text = _id.ToString();
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Key state is checked first, so a key point shows red with yellow text even though it
            // is also selected.
            if (IsKeyPoint)
            {
                name = string.Format("{0}{1}", _id, "_key_selected");
                _pointRenderer.material.color = Color.red;
                _textMesh.color = Color.yellow;
            }
            else if (IsSelected)
            {
                name = string.Format("{0}{1}", _id, "_selected");
                _pointRenderer.material.color = Color.yellow;
                _textMesh.color = Color.red;
            }
            else
            {
                name = _id.ToString();
                _pointRenderer.material.color = Color.cyan;
                _textMesh.color = Color.green;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                if (!_isSelected)
                    _isKeyPoint = false;
                UpdateDisplay();
            }
        }

        public bool IsKeyPoint
        {
            get { return _isKeyPoint; }
            set
            {
                // Ignored unless the point is selected.
                if (!_isSelected || _isKeyPoint == value)
                    return;

                _isKeyPoint = value;
                UpdateDisplay();
            }
        }
    }
}
