/*
 * Wraps prefab loading and instantiation from Resources, parenting and component lookup. It also
 * adds transform, layer, RectTransform, grid and animator helpers, plus serializable transform
 * data. Each Instantiate and InstantiateOrCreate overload ends in SetParent, whose TransStayOption
 * decides whether the new object's local transform is reset, kept, or changed to hold its world
 * pose. The generic overloads return the requested component and add it when the instance lacks
 * it. InstantiateOrCreate falls back to a new empty GameObject when the path is empty or does not
 * load.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    public static class TallenorLoad
    {
        /// <summary>
        /// Non resets local position, rotation and scale after parenting, Local keeps the existing
        /// local values, and World keeps the world pose.
        /// </summary>
        public enum TransStayOption
        {
            Non,
            Local,
            World,
        }

        public static GameObject Instantiate(string resPath, Transform parent = null, TransStayOption option = TransStayOption.Non)
        {
            return Instantiate(Resources.Load<GameObject>(resPath), parent, option);
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent = null, TransStayOption option = TransStayOption.Non)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab);
            // Reusing the prefab's name drops the (Clone) suffix Unity adds, so lookups by name
            // match the prefab.
            go.name = prefab.name;
            SetParent(go, parent, option);
            return go;
        }

        public static T Instantiate<T>(string resPath, Transform parent = null, TransStayOption option = TransStayOption.Non) where T : Component
        {
            return Instantiate<T>(Resources.Load<T>(resPath).gameObject, parent, option);
        }

        public static T Instantiate<T>(this GameObject prefab, Transform parent = null, TransStayOption option = TransStayOption.Non) where T : Component
        {
            // GetOrAddComponent returns a T already on the instance's root object or adds a new
            // one; children are not searched.
            return GetOrAddComponent<T>(Instantiate(prefab, parent, option));
        }

        public static GameObject InstantiateOrCreate(string resPath, Transform parent = null, TransStayOption option = TransStayOption.Non)
        {
            GameObject prefab = string.IsNullOrEmpty(resPath) ? null : Resources.Load<GameObject>(resPath);
            if (prefab != null)
            {
                return Instantiate(prefab, parent, option);
            }
            // The fallback object is named after resPath, or "GameObject" when the path is empty.
            GameObject go = new GameObject(string.IsNullOrEmpty(resPath) ? "GameObject" : resPath);
            SetParent(go, parent, option);
            return go;
        }

        public static T InstantiateOrCreate<T>(string resPath, Transform parent = null, TransStayOption option = TransStayOption.Non) where T : Component
        {
            T prefab = string.IsNullOrEmpty(resPath) ? null : Resources.Load<T>(resPath);
            if (prefab != null)
            {
                return Instantiate<T>(prefab.gameObject, parent, option);
            }
            // This fallback is named after the component type, not the path, and gets T added
            // below.
            GameObject go = new GameObject(typeof(T).Name);
            SetParent(go, parent, option);
            return GetOrAddComponent<T>(go);
        }

        public static void SetParent(this Component child, Transform parent, TransStayOption option = TransStayOption.Non)
        {
            Transform trans = child.transform;
            // worldPositionStays is true only for World, so Local and Non both keep the child's
            // local values at this point; Non then resets them to identity.
            trans.SetParent(parent, option == TransStayOption.World);
            if (option == TransStayOption.Non)
            {
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale = Vector3.one;
            }
        }

        public static void SetParent(this GameObject child, Transform parent, TransStayOption option = TransStayOption.Non)
        {
            // child.transform is a Component, so this forwards to the overload above.
            SetParent(child.transform, parent, option);
        }

        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T comp = go.GetComponent<T>();
            return comp != null ? comp : go.AddComponent<T>();
        }

        public static T GetOrAddComponent<T>(this Component c) where T : Component
        {
            return GetOrAddComponent<T>(c.gameObject);
        }

        public static void RemoveComponent<T>(GameObject go) where T : Component
        {
            T comp = go.GetComponent<T>();
            if (comp != null)
            {
                // Destroy is deferred to the end of the frame, so the component is still present
                // for the rest of this frame.
                UnityEngine.Object.Destroy(comp);
            }
        }
    }

    public static class TallenorTransformExtensions
    {
        public static void SetSelfAndChildLayer(this Transform t, int layer)
        {
            t.gameObject.layer = layer;
            // SetChildLayer and this method call each other to walk the whole subtree depth-first.
            SetChildLayer(t, layer);
        }

        public static void SetChildLayer(this Transform t, int layer)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                SetSelfAndChildLayer(t.GetChild(i), layer);
            }
        }

        public static void RemoveAllChildren(this Transform t)
        {
            // Walks from the last child down, so indices stay valid while children are detached.
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                Transform child = t.GetChild(i);
                // Detaching first makes childCount drop now, since Destroy removes the object only
                // at the end of the frame.
                child.SetParent(null, false);
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        public static void SetLocal_X(this Transform t, float x)
        {
            Vector3 p = t.localPosition;
            p.x = x;
            t.localPosition = p;
        }

        public static void SetLocal_Y(this Transform t, float y)
        {
            Vector3 p = t.localPosition;
            p.y = y;
            t.localPosition = p;
        }

        public static void AddLocal_X(this Transform t, float dx)
        {
            SetLocal_X(t, t.localPosition.x + dx);
        }

        public static Vector2 GetSize(this RectTransform rt)
        {
            // sizeDelta equals the on-screen size only when the anchors coincide; with stretched
            // anchors it is the difference from the anchor rect.
            return rt.sizeDelta;
        }

        public static void SetSize(this RectTransform rt, Vector2 size)
        {
            rt.sizeDelta = size;
        }

        public static void SetHeight(this RectTransform rt, float height)
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        }

        public static void SetInfo(this GridLayoutGroup grid, GridInfo info)
        {
            grid.cellSize = info.cellSize;
            grid.spacing = info.spacing;
            // A null padding keeps the grid's current padding.
            if (info.padding != null)
            {
                grid.padding = info.padding;
            }
        }
    }

    public static class TallenorAnimatorExtensions
    {
        public static void Sample(this Animator animator, float time, string stateName, bool normalized = false)
        {
            float normalizedTime = time;
            if (!normalized)
            {
                // Takes the length of the last clip whose clip name equals stateName; state names
                // themselves are not consulted.
                float length = 0f;
                if (animator.runtimeAnimatorController != null)
                {
                    foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
                    {
                        if (clip.name == stateName)
                        {
                            length = clip.length;
                        }
                    }
                }
                // Example: time 0.5 on a 2-second clip gives 0.25; no match, or a zero length,
                // gives 0, the start of the state.
                normalizedTime = length > 0f ? time / length : 0f;
            }
            animator.Play(stateName, 0, normalizedTime);
            // Update(0) applies the pose at once without advancing time, so the sampled frame
            // shows right away.
            animator.Update(0f);
        }
    }

    [Serializable]
    public class TallenorTransformInfo
    {
        /// <summary>
        /// Local chooses local or world position and rotation, both when the values are captured
        /// and when they are applied.
        /// </summary>
        public bool Local;
        public float[] Position;
        public float[] Rotation;
        public float[] Scale;

        public TallenorTransformInfo()
        {
        }

        public TallenorTransformInfo(Transform trans, bool local)
        {
            Local = local;
            Vector3 p = local ? trans.localPosition : trans.position;
            Quaternion r = local ? trans.localRotation : trans.rotation;
            Vector3 s = local ? trans.localScale : trans.lossyScale;
            Position = new float[] { p.x, p.y, p.z };
            // Rotation is stored as quaternion x, y, z, w, not as Euler angles.
            Rotation = new float[] { r.x, r.y, r.z, r.w };
            Scale = new float[] { s.x, s.y, s.z };
        }

        public void ApplyToTransform(Transform trans)
        {
            // Expects Position and Scale of length 3 and Rotation of length 4.
            Vector3 p = new Vector3(Position[0], Position[1], Position[2]);
            Quaternion r = new Quaternion(Rotation[0], Rotation[1], Rotation[2], Rotation[3]);
            if (Local)
            {
                trans.localPosition = p;
                trans.localRotation = r;
            }
            else
            {
                trans.position = p;
                trans.rotation = r;
            }
            // Scale is written to localScale in both modes; in world mode the captured value was
            // lossyScale.
            trans.localScale = new Vector3(Scale[0], Scale[1], Scale[2]);
        }
    }

    [Serializable]
    public class TallenorOptionalVector3Property
    {
        [SerializeField] private bool m_Used;
        [SerializeField] private Vector3 m_Value;

        public bool Used
        {
            get { return m_Used; }
            set { m_Used = value; }
        }

        public Vector3 Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
    }

    public class TallenorSceneObjectFollow : MonoBehaviour
    {
        public TallenorOptionalVector3Property followDumpping = new TallenorOptionalVector3Property();

        public Transform FollowTargetTrans { get; private set; }
        public Vector3 FollowTargetOffset { get; set; }
    }
}
