// Instantiate of the engine stand-in: deep clone of a GameObject tree with references remapped (engine stand-in, stubs/UnityEngine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class StubEngine
    {
        static readonly Dictionary<Type, List<FieldInfo>> s_ClonedFields = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src is null)
            {
                // Unity deep-copies such an object's serialized data, so lists and nested
                // serializable objects get copies; here only array fields get new arrays, and
                // their elements are not copied.
                Object copy = original.ShallowClone();
                foreach (FieldInfo f in ClonedFields(original.GetType()))
                    if (f.GetValue(copy) is Array a) f.SetValue(copy, a.Clone());
                copy.m_Destroyed = false;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(src, map, pairs);
            clone.m_Name = src.m_Name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
                foreach (FieldInfo f in ClonedFields(p.Key.GetType()))
                    if (TryCloneValue(f.GetValue(p.Key), map, 0, out object v)) f.SetValue(p.Value, v);

            Transform ct = clone.m_Transform, st = src.m_Transform;
            if (parent is null) AddRoot(clone);
            else
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
            }
            if (position.HasValue)
            {
                ct.position = position.Value;
                ct.rotation = rotation.Value;
            }
            else if (parent is null || worldStays)
            {
                ct.position = st.position;
                ct.rotation = st.rotation;
            }
            if (clone.activeInHierarchy) Activate(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.m_Name, false) { m_ActiveSelf = src.m_ActiveSelf, m_Placeholder = src.m_Placeholder, layer = src.layer, tag = src.tag };
            RectTransform s = src.m_Transform, d = go.m_Transform;
            d.m_LocalPosition = s.m_LocalPosition;
            d.m_LocalRotation = s.m_LocalRotation;
            d.m_LocalScale = s.m_LocalScale;
            d.m_AnchorMin = s.m_AnchorMin;
            d.m_AnchorMax = s.m_AnchorMax;
            d.m_Pivot = s.m_Pivot;
            d.m_SizeDelta = s.m_SizeDelta;
            map[src] = go;
            map[s] = d;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in s.m_Children)
            {
                GameObject cg = CloneTree(child.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = d;
                d.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static bool IsStandInType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);

        static List<FieldInfo> ClonedFields(Type type)
        {
            if (s_ClonedFields.TryGetValue(type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                if (!IsStandInType(t)) continue;
                foreach (FieldInfo f in t.GetFields(kAll))
                    if (!f.IsLiteral) list.Add(f);
            }
            foreach (FieldInfo f in SerializedFields(type))
                if (!IsStandInType(f.DeclaringType)) list.Add(f);
            s_ClonedFields[type] = list;
            return list;
        }

        static bool TryCloneValue(object value, Dictionary<object, Object> map, int depth, out object result)
        {
            result = value;
            if (value == null || value is string) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            Type t = value.GetType();
            if (t.IsValueType) return true;
            if (value is UnityEventBase ev)
            {
                var events = (UnityEventBase)Activator.CreateInstance(t, true);
                foreach (KeyValuePair<Object, string> p in ev.m_Persistent)
                    events.m_Persistent.Add(new KeyValuePair<Object, string>(map.TryGetValue(p.Key, out Object target) ? target : p.Key, p.Value));
                result = events;
                return true;
            }
            if (value is Delegate || depth > 8) return false;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCloneValue(array.GetValue(i), map, depth + 1, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                    list.Add(TryCloneValue(item, map, depth + 1, out object e) ? e : (et.IsValueType ? Activator.CreateInstance(et) : null));
                result = list;
                return true;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
            object inst = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in SerializedFields(t))
                if (TryCloneValue(f.GetValue(value), map, depth + 1, out object v)) f.SetValue(inst, v);
            result = inst;
            return true;
        }
    }
}
