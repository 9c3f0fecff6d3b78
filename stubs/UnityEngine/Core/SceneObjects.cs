// Scene data that describes authored objects, as a scene or prefab file holds them (engine stand-in, stubs/UnityEngine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static partial class StubEngine
    {
        static readonly Dictionary<string, Type> s_ComponentTypes = new Dictionary<string, Type>();

        // The scene data of the component's types, base first, then the values given to this one object; returns the
        // reference fields given null, which stay None rather than wired.
        static HashSet<string> ApplySceneData(Component c, HashSet<Type> path, JObject values)
        {
            var none = new HashSet<string>();
            var types = new List<Type>();
            for (Type t = c.GetType(); t != null && !IsCoreType(t); t = t.BaseType) types.Insert(0, t);
            foreach (Type t in types)
                if (s_SceneData.TryGetValue(t, out string data)) ApplySceneData(c, JObject.Parse(data), path, none);
            if (values != null) ApplySceneData(c, values, path, none);
            return none;
        }

        // A component or GameObject reference (or array or list of them) given an object in scene data is an authored object: a blank child named after
        // the field (an asset when the field names a prefab) carrying the component "$type" names (else the field's type) with the
        // values given, at the local "$position" [x, y] or [x, y, z], turned by the local Euler angles "$rotation" [x, y, z], its rect "$size" [w, h]; "$children" lists its child objects, each carrying its "$type", named
        // "$name" (else the type's name); "$parent" names an object between the owner and it (the owner's child of that name, else a
        // blank one), or gives it as {"$name", "$active"}; "$active": false holds the object inactive; "$tag" tags it. A reference given a string
        // points at the scene's object at that path ("Root/Child/..."), an object the scene holds or one already authored, else at
        // the one at that path below the owner ("Child/...", one its "$children" authored). The
        // component's own "$children" are authored below it. "$onClick": "Method" gives the object a Button whose serialized
        // onClick calls the owner's public method of that name. "$with" gives a further component of the same object, in the same form.
        static void ApplySceneData(Component c, JObject values, HashSet<Type> path, HashSet<string> none)
        {
            if (values["$children"] is JArray children)
            {
                AuthorChildren(c, children, path);
                values.Remove("$children");
            }
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : SlotType(f.FieldType) ?? f.FieldType;
                JToken v = values[f.Name];
                if (v != null && v.Type == JTokenType.Null && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) none.Add(f.Name);
                if (!(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) || v == null) continue;
                if (v.Type == JTokenType.String)
                    f.SetValue(c, SceneObjectAt(c, (string)v, ft));
                else if (v is JObject one)
                    f.SetValue(c, Authored(c, f.Name, ft, one, path));
                else if (v is JArray many && ft != f.FieldType && many.Count > 0 && many.All(e => e is JObject || e.Type == JTokenType.String))
                {
                    var items = (System.Collections.IList)(f.FieldType.IsArray ? Array.CreateInstance(ft, many.Count) : Activator.CreateInstance(f.FieldType));
                    for (int i = 0; i < many.Count; i++)
                    {
                        object item = many[i] is JObject given ? Authored(c, f.Name, ft, given, path) : SceneObjectAt(c, (string)many[i], ft);
                        if (f.FieldType.IsArray) items[i] = item; else items.Add(item);
                    }
                    f.SetValue(c, items);
                }
                else continue;
                values.Remove(f.Name);
            }
            if (values.Count > 0) JsonUtility.FromJsonOverwrite(values.ToString(), c);
        }

        // A GameObject (or Transform) field is given the object itself (its transform), carrying "$type" (if any).
        static object Authored(Component owner, string name, Type fieldType, JObject values, HashSet<Type> path)
        {
            JObject between = values["$parent"] as JObject ?? (values["$parent"] == null ? null : new JObject { ["$name"] = values["$parent"] });
            Transform parent = between == null ? owner.transform : owner.transform.Find((string)between["$name"]) ?? NewChild(owner, (string)between["$name"]);
            if (between?["$active"] != null) parent.m_GameObject.m_ActiveSelf = (bool)between["$active"];
            GameObject go = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                ? new GameObject(name, false) { m_IsAsset = true, m_Placeholder = true }
                : NewChild(parent, name).m_GameObject;
            Component comp = Author(go, values["$type"] != null ? ComponentType((string)values["$type"]) : fieldType == typeof(GameObject) ? typeof(Transform) : fieldType, values, path);
            if (values["$onClick"] != null)
                ((UI.Button)AddComponent(go, typeof(UI.Button), false)).onClick.m_Persistent.Add(new KeyValuePair<Object, string>(owner, (string)values["$onClick"]));
            return fieldType == typeof(GameObject) ? (object)go : typeof(Transform).IsAssignableFrom(fieldType) ? go.m_Transform : comp;
        }

        static Component Author(GameObject go, Type type, JObject values, HashSet<Type> path)
        {
            Component comp = AddComponent(go, type, false);
            BlankArt(comp);
            if (values["$children"] is JArray children) AuthorChildren(comp, children, path);
            if (values["$position"] is JArray at) go.m_Transform.localPosition = new Vector3((float)at[0], (float)at[1], at.Count > 2 ? (float)at[2] : 0f);
            if (values["$rotation"] is JArray turn) go.m_Transform.localEulerAngles = new Vector3((float)turn[0], (float)turn[1], (float)turn[2]);
            if (values["$size"] is JArray size) go.m_Transform.m_SizeDelta = new Vector2((float)size[0], (float)size[1]);
            if (values["$active"] != null) go.m_ActiveSelf = (bool)values["$active"];
            if (values["$tag"] != null) go.tag = (string)values["$tag"];
            var own = (JObject)values.DeepClone();
            own.Remove("$type");
            own.Remove("$children");
            own.Remove("$name");
            own.Remove("$position");
            own.Remove("$size");
            own.Remove("$rotation");
            own.Remove("$parent");
            own.Remove("$active");
            own.Remove("$tag");
            own.Remove("$onClick");
            own.Remove("$with");
            Wire(comp, new HashSet<Type>(path) { type }, own);
            if (values["$with"] is JObject with) Author(go, ComponentType((string)with["$type"]), with, path);
            return comp;
        }

        static void AuthorChildren(Component owner, JArray children, HashSet<Type> path)
        {
            foreach (JObject child in children)
            {
                Type childType = ComponentType((string)child["$type"]);
                Author(NewChild(owner, (string)child["$name"] ?? childType.Name).m_GameObject, childType, child, path);
            }
        }

        static object SceneObjectAt(Component owner, string at, Type fieldType)
        {
            string[] parts = at.Split(new[] { '/' }, 2);
            GameObject root = s_Roots.LastOrDefault(r => !r.m_Destroyed && r.name == parts[0]);
            Transform t = root == null ? owner.transform.Find(at) : parts.Length == 1 ? root.m_Transform : root.m_Transform.Find(parts[1]);
            object found = t == null ? null : fieldType == typeof(GameObject) ? (object)t.m_GameObject : t.m_GameObject.Find(fieldType);
            if (found == null) throw new ArgumentException("scene data points at no " + fieldType.Name + " at " + at);
            return found;
        }

        static Type ComponentType(string name)
        {
            if (s_ComponentTypes.TryGetValue(name, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in a.GetTypes())
                    if ((t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t)) found = t;
            if (found == null) throw new ArgumentException("scene data names no component type " + name);
            s_ComponentTypes[name] = found;
            return found;
        }
    }
}
