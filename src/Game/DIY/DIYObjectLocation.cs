/*
 * Parents a given object under this transform and, when an align area size is set, fits the object
 * into it. It scales the object uniformly until its renderer bounds fit the area on every axis,
 * then offsets it so the bounds centre lands on this transform's origin.
 */
using ZenmeNia;
using UnityEngine;

namespace Game.DIY
{
    public class DIYObjectLocation : MonoBehaviour
    {
        #region Properties

        [SerializeField] private TallenorOptionalVector3Property _alignAreaSize;

        #endregion

        #region Methods

        public void PutInObject(GameObject go)
        {
            TallenorLoad.SetParent(go, this.transform, TallenorLoad.TransStayOption.Non);
            AlignObject(go);
        }

        private void AlignObject(GameObject go)
        {
            if (!_alignAreaSize.Used)
                return;

            Bounds bounds = GetObjectBounds(go);
            Transform trans = go.transform;

            Vector3 objSize = bounds.size;
            Vector3 alignSize = _alignAreaSize.Value;
            // The tightest axis sets the scale: an area of (1,1,1) and an object of (2,4,1) give
            // ratios 0.5, 0.25 and 1, so 0.25 is used.
            float alignRatio = Mathf.Min(alignSize.x / objSize.x, alignSize.y / objSize.y, alignSize.z / objSize.z);
            trans.localScale = Vector3.one * alignRatio;

            // The bounds were measured before rescaling, so the local centre offset is scaled by
            // the same ratio and negated. This centres the object correctly if it sat at the local
            // origin with unit scale when measured.
            Vector3 newCenter = this.transform.InverseTransformPoint(bounds.center);
            trans.localPosition = -newCenter * alignRatio;
        }

        private Bounds GetObjectBounds(GameObject go)
        {
            // Without arguments, GetComponentsInChildren skips inactive renderers, so hidden parts
            // do not count toward the size.
            var renderers = go.GetComponentsInChildren<Renderer>();
            Bounds totalBounds = new Bounds();
            bool flag = false;
            foreach (var renderer in renderers)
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
