// Stand-in for Unity's GameObject: components, active state, search (engine stand-in, stubs/UnityEngine).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_Placeholder;
        internal bool m_DontDestroy;
        internal Scene m_Scene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            // Every object gets a RectTransform here, while in Unity only UI objects carry one and
            // the rest carry a plain Transform.
            m_Components.Add(m_Transform);
            if (register) StubEngine.AddRoot(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public Scene scene => m_Transform.root.m_GameObject.m_Scene;
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept as the tag here, while Unity rejects a tag the project does not
        /// define.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p is null ? !m_IsAsset : p.m_GameObject.activeInHierarchy;
            }
        }

        internal bool ActiveIgnoringAsset
        {
            get
            {
                if (!m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p is null || p.m_GameObject.ActiveIgnoringAsset;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object ignores SetActive here, whereas Unity throws
            // MissingReferenceException.
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            StubEngine.ActivityChanged(this, was);
        }

        public void SendMessage(string methodName, object value) => StubEngine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => StubEngine.SendMessage(this, methodName, value, true, options);
        public void SendMessage(string methodName, SendMessageOptions options) => StubEngine.SendMessage(this, methodName, null, false, options);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => StubEngine.AddComponent(this, componentType, true);

        // An object that stands for authored content (scene root, wired child, placeholder prefab) carries any
        // component the caller asks of it; the stand-in's own lookups use Find.
        public T GetComponent<T>()
        {
            T found = Find<T>();
            if (found == null && m_Placeholder) found = (T)(object)StubEngine.PlaceholderComponent(this, typeof(T));
            return found;
        }

        internal T Find<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t) return t;
            return default(T);
        }

        internal Component Find(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        internal void CollectInChildren<T>(List<T> into, bool includeInactive, bool first)
        {
            if (!includeInactive && !ActiveIgnoringAsset) return;
            foreach (Component c in m_Components)
                if (c is T t) { into.Add(t); if (first) return; }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.CollectInChildren(into, includeInactive, first);
                if (first && into.Count > 0) return;
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive, true);
            if (list.Count == 0 && IsPlaceholder) return (T)(object)StubEngine.PlaceholderChild(this, typeof(T));
            return list.Count > 0 ? list[0] : default(T);
        }

        // A placeholder prefab (and its clones) carries any component the caller asks of its children.
        internal bool IsPlaceholder
        {
            get
            {
                for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
                    if (t.m_GameObject.m_Placeholder) return true;
                return false;
            }
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive, false);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
            {
                if (!t.m_GameObject.ActiveIgnoringAsset) continue;
                T found = t.m_GameObject.Find<T>();
                if (found != null) return found;
            }
            // Authored content carries what a parent holds only when no parent holds it.
            return ActiveIgnoringAsset ? GetComponent<T>() : default(T);
        }

        public static GameObject Find(string name)
        {
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in StubEngine.Roots())
                {
                    if (root.m_Name != rootName || !root.activeInHierarchy) continue;
                    Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
                    if (!(t is null) && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in StubEngine.AllSceneObjects(false))
                if (go.m_Name == name) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in StubEngine.AllSceneObjects(false))
                if (go.tag == tag) return go;
            return null;
        }
    }
}
