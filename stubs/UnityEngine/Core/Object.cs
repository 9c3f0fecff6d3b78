// Stand-in for Unity's Object: identity, destroyed-equals-null, Destroy, Instantiate, Find (engine stand-in, stubs/UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_InstanceId = ++s_NextId;
        internal string m_Name;
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c ? (c.m_GameObject is null ? null : c.m_GameObject.m_Name) : m_Name;
            set { if (this is Component c) { if (!(c.m_GameObject is null)) c.m_GameObject.m_Name = value; } else m_Name = value; }
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => m_InstanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;

        static bool IsNull(Object o) => o is null || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        internal Object ShallowClone()
        {
            var o = (Object)MemberwiseClone();
            o.m_InstanceId = ++s_NextId;
            return o;
        }

        public static void Destroy(Object obj) => StubEngine.ScheduleDestroy(obj, 0f);
        public static void DestroyImmediate(Object obj) => StubEngine.DestroyNow(obj);
        public static void DestroyObject(Object obj) => StubEngine.ScheduleDestroy(obj, 0f);
        public static void DestroyObject(Object obj, float t) => StubEngine.ScheduleDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object, its root is marked here, whereas Unity warns that
            // DontDestroyOnLoad works only for root GameObjects.
            if (!IsNull(go)) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static Object Instantiate(Object original) => StubEngine.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)StubEngine.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)StubEngine.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)StubEngine.Clone(original, null, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in StubEngine.AllSceneObjects(false))
            {
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }
    }
}
