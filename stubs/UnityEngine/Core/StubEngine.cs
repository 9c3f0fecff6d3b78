// Driver of the engine stand-in: frame loop, messages, lifecycle, coroutines, destroy, scenes (engine stand-in, stubs/UnityEngine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class StubEngine
    {
        const BindingFlags kAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int W_Frame = 1, W_Time = 2, W_EndOfFrame = 3, W_Coroutine = 4, W_Op = 5;

        sealed class SceneOp
        {
            public int Index;
            public LoadSceneMode Mode;
            public bool Unload;
            public AsyncOperation Op;
        }

        static string s_PersistentDataPath;
        static string s_ResourcesPath;
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<KeyValuePair<string, object[]>> s_Scenes = new List<KeyValuePair<string, object[]>>();
        static readonly List<SceneOp> s_SceneOps = new List<SceneOp>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();
        static bool s_InEndOfFrame, s_QuitSent;
        internal static Scene s_ActiveScene;

        public static string PersistentDataPath
        {
            get
            {
                // With no path set, this defaults to a folder under the system temp directory and
                // creates it on every read, whereas Unity's persistent data path is a
                // per-application folder.
                if (s_PersistentDataPath == null) s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set => s_PersistentDataPath = value;
        }

        public static string ResourcesPath
        {
            get => s_ResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set => s_ResourcesPath = value;
        }

        public static List<string> Errors { get; } = new List<string>();
        public static Action<string> LogSink { get; set; } = Console.WriteLine;
        public static bool QuitRequested { get; set; }

        // Each root is a component type, or an array: the root's component followed by its child objects, each a component type or such an array.
        public static void AddScene(string name, params object[] roots)
        {
            s_Scenes.Add(new KeyValuePair<string, object[]>(name, roots));
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance();
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in LiveComponents())
                {
                    if (c.m_Started || !c.m_Awoken || !IsLive(c)) continue;
                    c.m_Started = true;
                    any = true;
                    Send(c, "Start");
                }
            }
            // No FixedUpdate or physics step runs in this frame, while Unity calls FixedUpdate
            // before Update.
            SendAll("Update");
            RunCoroutines(false);
            SendAll("LateUpdate");
            s_InEndOfFrame = true;
            RunCoroutines(true);
            s_InEndOfFrame = false;
            // Quitting here only sends OnApplicationQuit, and only once. Objects are neither
            // disabled nor destroyed, and later calls to Frame keep running, whereas Unity then
            // tears the scene down and stops.
            if (QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                SendAll("OnApplicationQuit");
            }
            // Objects destroyed during the frame are removed only after the end-of-frame
            // coroutines and OnApplicationQuit have run. Unity removes them after the Update loop,
            // before rendering.
            RunDestroys();
            RunSceneOps();
        }

        public static void Reset()
        {
            foreach (GameObject root in s_Roots.ToArray()) MarkDestroyed(root);
            s_Roots.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_SceneOps.Clear();
            s_Scenes.Clear();
            s_SceneData.Clear();
            s_PrefabData.Clear();
            s_ActiveScene = default(Scene);
            s_QuitSent = false;
            QuitRequested = false;
            Errors.Clear();
            Time.ResetClock();
            Resources.ClearCache();
            PlayerPrefs.Unload();
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform c in go.m_Transform.m_Children) MarkDestroyed(c.m_GameObject);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        // ---- hierarchy ----

        internal static void AddRoot(GameObject go)
        {
            go.m_Scene = s_ActiveScene;
            s_Roots.Add(go);
        }

        internal static List<GameObject> Roots() => s_Roots;

        internal static IEnumerable<GameObject> AllSceneObjects(bool includeInactive)
        {
            var stack = new Stack<GameObject>();
            for (int i = s_Roots.Count - 1; i >= 0; i--) stack.Push(s_Roots[i]);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) continue;
                yield return go;
                List<Transform> children = go.m_Transform.m_Children;
                for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i].m_GameObject);
            }
        }

        static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        internal static void Reparent(Transform t, Transform parent, int index)
        {
            GameObject go = t.m_GameObject;
            bool was = go.activeInHierarchy;
            bool wasRoot = t.m_Parent is null;
            // An object taken out of its hierarchy stays in the scene its root belongs to.
            Scene scene = t.root.m_GameObject.m_Scene;
            if (wasRoot) RemoveRef(s_Roots, go);
            else RemoveRef(t.m_Parent.m_Children, t);
            t.m_Parent = parent;
            if (parent is null)
            {
                if (!go.m_IsAsset)
                {
                    if (!wasRoot) go.m_Scene = scene;
                    s_Roots.Insert(index < 0 || index > s_Roots.Count ? s_Roots.Count : index, go);
                }
            }
            else
            {
                List<Transform> siblings = parent.m_Children;
                siblings.Insert(index < 0 || index > siblings.Count ? siblings.Count : index, t);
            }
            ActivityChanged(go, was);
        }

        // ---- lifecycle ----

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_Enabled;

        static bool IsLive(Component c) => !c.m_Destroyed && !(c.m_GameObject is null) && c.m_GameObject.activeInHierarchy && IsEnabled(c);

        static List<Component> LiveComponents()
        {
            var list = new List<Component>();
            foreach (GameObject go in AllSceneObjects(false))
                foreach (Component c in go.m_Components)
                    if (IsEnabled(c)) list.Add(c);
            return list;
        }

        static void SendAll(string message)
        {
            foreach (Component c in LiveComponents())
                if ((c.m_Started || message == "OnApplicationQuit") && IsLive(c) && FindMessage(c.GetType(), message) != null) Send(c, message);
        }

        internal static void ActivityChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c.m_Destroyed || !ReferenceEquals(c.m_GameObject, go)) continue;
                if (!c.m_Awoken)
                {
                    c.m_Awoken = true;
                    Send(c, "Awake");
                }
                if (!c.m_EnableSent && !c.m_Destroyed && IsEnabled(c) && go.activeInHierarchy)
                {
                    c.m_EnableSent = true;
                    Send(c, "OnEnable");
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (child.m_GameObject.m_ActiveSelf && ReferenceEquals(child.m_Parent, go.m_Transform)) Activate(child.m_GameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) StopCoroutine(mb, null, null, true);
                if (!c.m_EnableSent) continue;
                c.m_EnableSent = false;
                Send(c, "OnDisable");
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Deactivate(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject is null || !b.m_Awoken || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled && !b.m_EnableSent)
            {
                b.m_EnableSent = true;
                Send(b, "OnEnable");
            }
            else if (!b.m_Enabled && b.m_EnableSent)
            {
                b.m_EnableSent = false;
                Send(b, "OnDisable");
            }
        }

        internal static Component AddComponent(GameObject go, Type type, bool messages)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            // A canvas's rect is driven to the size of the screen it draws on.
            if (c is Canvas) go.m_Transform.m_SizeDelta = new Vector2(Screen.width, Screen.height);
            // A mesh collider takes the mesh its object renders.
            if (c is MeshCollider collider) collider.sharedMesh = go.Find<MeshFilter>()?.sharedMesh ?? go.Find<SkinnedMeshRenderer>()?.sharedMesh;
            if (messages && go.activeInHierarchy)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
                if (!c.m_Destroyed && !c.m_EnableSent && IsEnabled(c) && go.activeInHierarchy)
                {
                    c.m_EnableSent = true;
                    Send(c, "OnEnable");
                }
            }
            return c;
        }

        // ---- messages ----

        internal static MethodInfo FindMessage(Type type, string name) => FindMessage(type, name, name == "OnApplicationPause" ? 1 : 0);

        static MethodInfo FindMessage(Type type, string name, int argc)
        {
            if (s_Messages.TryGetValue((type, name, argc), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(kAll))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract && m.GetParameters().Length == argc) { found = m; break; }
                if (found != null) break;
            }
            s_Messages[(type, name, argc)] = found;
            return found;
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                    MethodInfo m = (hasValue ? FindMessage(c.GetType(), name, 1) : null) ?? FindMessage(c.GetType(), name, 0);
                    if (m == null) continue;
                    received = true;
                    try
                    {
                        m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Send(object target, string name, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, args.Length == 0 ? null : args);
                // Any message whose method returns an IEnumerator is started as a coroutine,
                // Update and LateUpdate included. Unity allows this for Start and certain event
                // messages, but not for Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("routine is null");
                return null;
            }
            if (owner.m_GameObject is null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine, bool all)
        {
            foreach (Coroutine c in s_Coroutines)
                if (ReferenceEquals(c.m_Owner, owner) && (all || (!(co is null) && ReferenceEquals(c, co)) || (routine != null && ReferenceEquals(c.m_Routine, routine))))
                    c.m_Done = true;
        }

        static void Step(Coroutine co)
        {
            co.m_Wait = 0;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.m_Done = true;
                    Debug.LogException(e);
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count > 0) continue;
                    Finish(co);
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds ws)
                {
                    co.m_Wait = W_Time;
                    co.m_ResumeTime = Time.time + ws.m_Seconds;
                    co.m_ResumeFrame = Time.frameCount + 1;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = W_EndOfFrame;
                    co.m_ResumeFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                }
                else if (y is Coroutine other && !other.m_Done)
                {
                    co.m_Wait = W_Coroutine;
                    co.m_WaitFor = other;
                }
                else if (y is AsyncOperation op && !op.isDone)
                {
                    co.m_Wait = W_Op;
                    co.m_Op = op;
                }
                else
                {
                    co.m_Wait = W_Frame;
                    co.m_ResumeFrame = Time.frameCount + 1;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            foreach (Coroutine waiter in s_Coroutines.ToArray())
            {
                if (waiter.m_Done || waiter.m_Wait != W_Coroutine || !ReferenceEquals(waiter.m_WaitFor, co)) continue;
                waiter.m_WaitFor = null;
                if (OwnerRunning(waiter)) Step(waiter);
            }
        }

        static bool OwnerRunning(Coroutine co)
        {
            MonoBehaviour mb = co.m_Owner;
            return !mb.m_Destroyed && !(mb.m_GameObject is null) && mb.m_GameObject.activeInHierarchy;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int frame = Time.frameCount;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!OwnerRunning(co))
                {
                    co.m_Done = true;
                    continue;
                }
                bool ready;
                if (endOfFrame) ready = co.m_Wait == W_EndOfFrame && frame >= co.m_ResumeFrame;
                else if (co.m_Wait == W_Frame) ready = frame >= co.m_ResumeFrame;
                else if (co.m_Wait == W_Time) ready = frame >= co.m_ResumeFrame && Time.time + 1e-4f >= co.m_ResumeTime;
                else if (co.m_Wait == W_Op) ready = co.m_Op.isDone;
                else ready = false;
                if (ready) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        static void RunDestroys()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (KeyValuePair<Object, double> p in s_PendingDestroy.ToArray())
                {
                    if (!p.Key.m_Destroyed && Time.s_Time + 1e-4 < p.Value) continue;
                    s_PendingDestroy.Remove(p);
                    if (p.Key.m_Destroyed) continue;
                    any = true;
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                SendDestroy(go);
                Transform t = go.m_Transform;
                if (t.m_Parent is null) RemoveRef(s_Roots, go);
                else RemoveRef(t.m_Parent.m_Children, t);
                MarkDestroyed(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) StopCoroutine(mb, null, null, true);
                if (c.m_EnableSent)
                {
                    c.m_EnableSent = false;
                    Send(c, "OnDisable");
                }
                if (c.m_Awoken) Send(c, "OnDestroy");
                if (!(c.m_GameObject is null)) RemoveRef(c.m_GameObject.m_Components, c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) StopCoroutine(mb, null, null, true);
                if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnDestroy");
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) SendDestroy(child.m_GameObject);
        }

        // ---- scenes ----

        internal static int SceneIndex(string name) => s_Scenes.FindIndex(s => s.Key == name || Path.GetFileNameWithoutExtension(s.Key) == name);

        internal static AsyncOperation RequestScene(int index, LoadSceneMode mode, bool unload, string label)
        {
            var op = new AsyncOperation();
            if (index < 0 || index >= s_Scenes.Count)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return op;
            }
            op.m_IsDone = false;
            s_SceneOps.Add(new SceneOp { Index = index, Mode = mode, Unload = unload, Op = op });
            return op;
        }

        static void RunSceneOps()
        {
            SceneOp[] ops = s_SceneOps.ToArray();
            s_SceneOps.Clear();
            foreach (SceneOp op in ops)
            {
                if (op.Unload) UnloadScene(op.Index);
                else LoadScene(op.Index, op.Mode);
                op.Op.m_IsDone = true;
            }
        }

        static void UnloadScene(int index)
        {
            foreach (GameObject root in s_Roots.ToArray())
                if (!root.m_DontDestroy && root.m_Scene.IsValid() && root.m_Scene.buildIndex == index) DestroyNow(root);
        }

        static void LoadScene(int index, LoadSceneMode mode)
        {
            var scene = new Scene(s_Scenes[index].Key, index);
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in s_Roots.ToArray())
                    if (!root.m_DontDestroy) DestroyNow(root);
                s_ActiveScene = scene;
            }
            // The scene's objects all exist before any of them is wired, as a scene file's references may point at any of them.
            var created = new List<GameObject>();
            var components = new List<Component>();
            foreach (object root in s_Scenes[index].Value)
            {
                object[] spec = root as object[] ?? new[] { root };
                var go = new GameObject(((Type)spec[0]).Name, false) { m_Scene = scene, m_Placeholder = true };
                s_Roots.Add(go);
                AddSceneObject(go, spec, components);
                created.Add(go);
            }
            foreach (Component c in components)
                Wire(c, new HashSet<Type> { c.GetType() });
            foreach (GameObject go in created)
                if (!go.m_Destroyed && go.activeInHierarchy) Activate(go);
        }

        // spec: the object's component type, then its children, each a component type or a nested spec of its own.
        static void AddSceneObject(GameObject go, object[] spec, List<Component> components)
        {
            Component c = AddComponent(go, (Type)spec[0], false);
            components.Add(c);
            for (int i = 1; i < spec.Length; i++)
            {
                object[] child = spec[i] as object[] ?? new[] { spec[i] };
                AddSceneObject(NewChild(c, ((Type)child[0]).Name).m_GameObject, child, components);
            }
        }

        // ---- wiring ----

        static readonly Dictionary<Type, List<FieldInfo>> s_SerializedFields = new Dictionary<Type, List<FieldInfo>>();

        internal static bool IsCoreType(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ScriptableObject);

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (s_SerializedFields.TryGetValue(type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(kAll))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        list.Add(f);
            s_SerializedFields[type] = list;
            return list;
        }

        static readonly Dictionary<Type, string> s_SceneData = new Dictionary<Type, string>();

        // The values a scene file gives the components of this type (JSON of their serialized fields), set before wiring.
        public static void AddSceneData(Type componentType, string json)
        {
            s_SceneData[componentType] = json;
        }

        static readonly Dictionary<string, string> s_PrefabData = new Dictionary<string, string>();

        // What the prefab at this Resources path holds that no caller asks for, in scene data: its root's "$type" (if any) with
        // its values, and its "$children".
        public static void AddPrefab(string path, string json)
        {
            s_PrefabData[path] = json;
        }

        static readonly Dictionary<string, string[]> s_AssetNames = new Dictionary<string, string[]>();

        // The names of the assets the art at this Resources path holds (a model's animation clips, a folder's sprites), which
        // Resources.LoadAll gives as blanks.
        public static void AddAssets(string path, params string[] names)
        {
            s_AssetNames[path] = names;
        }

        internal static string[] AssetNames(string path) => s_AssetNames.TryGetValue(path, out string[] names) ? names : new string[0];

        internal static void FillPrefab(GameObject go, string path)
        {
            if (!s_PrefabData.TryGetValue(path, out string json)) return;
            var values = Newtonsoft.Json.Linq.JObject.Parse(json);
            if (values["$type"] != null) Author(go, ComponentType((string)values["$type"]), values, new HashSet<Type>());
            else foreach (Newtonsoft.Json.Linq.JObject child in values["$children"])
                Author(NewChild(go.m_Transform, (string)child["$name"] ?? (string)child["$type"]).m_GameObject, ComponentType((string)child["$type"]), child, new HashSet<Type>());
        }

        internal static void Wire(Component c, HashSet<Type> path, Newtonsoft.Json.Linq.JObject values = null)
        {
            HashSet<string> none = ApplySceneData(c, path, values);
            WireElements(c, c, path);
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                // In Unity, a reference field the scene never assigned stays null (None). Here,
                // each null serialized reference instead gets a blank child object, a placeholder
                // asset or a new component, unless scene data gave it null.
                if (!(f.GetValue(c) is null) || none.Contains(f.Name)) continue;
                if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                // A serialized plain class is never null in Unity: it holds its defaults.
                else if (ft.IsClass && ft.IsSerializable && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                         && !ft.IsGenericType && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    f.SetValue(c, Activator.CreateInstance(ft, true));
                // A field naming a prefab refers to an asset, not to an object of the scene.
                else if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && (ft == typeof(GameObject) || Creatable(ft)))
                {
                    var asset = new GameObject(f.Name, false) { m_IsAsset = true, m_Placeholder = true };
                    f.SetValue(c, ft == typeof(GameObject) ? (object)asset : PlaceholderComponent(asset, ft));
                }
                else if (ft == typeof(GameObject)) f.SetValue(c, (AuthoredChild(c, f.Name) ?? NewChild(c, f.Name)).m_GameObject);
                else if (typeof(Transform).IsAssignableFrom(ft)) f.SetValue(c, AuthoredChild(c, f.Name) ?? NewChild(c, f.Name));
                else if (typeof(Component).IsAssignableFrom(ft) && ft.Assembly != typeof(Component).Assembly && !(OwnWired(c, f) is null)) f.SetValue(c, OwnWired(c, f));
                else if (typeof(Component).IsAssignableFrom(ft) && path.Contains(ft) && !(Ancestor(c, ft) is null)) f.SetValue(c, Ancestor(c, ft));
                else if (Creatable(ft) && !path.Contains(ft))
                {
                    Component comp = AddComponent(NewChild(c, f.Name).m_GameObject, ft, false);
                    f.SetValue(c, comp);
                    path.Add(ft);
                    Wire(comp, path);
                    path.Remove(ft);
                }
            }
        }

        // The elements of serialized arrays of plain classes get a blank child of the owner for each null reference field.
        static void WireElements(Component owner, object target, HashSet<Type> path)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (v is Array refs && (ft.GetElementType() == typeof(GameObject) || typeof(Transform).IsAssignableFrom(ft.GetElementType())))
                {
                    // Scene data names the array's length; each empty slot is a blank child.
                    for (int i = 0; i < refs.Length; i++)
                        if (refs.GetValue(i) is null)
                            refs.SetValue(ft.GetElementType() == typeof(GameObject) ? (object)NewChild(owner, f.Name).m_GameObject : NewChild(owner, f.Name), i);
                }
                else if (v is System.Collections.IList slots && target is Component && SlotType(ft) is Type st)
                {
                    // A slot the scene data leaves empty points at the scene's object of that kind below the owner, else at a blank child.
                    for (int i = 0; i < slots.Count; i++)
                    {
                        if (!(slots[i] is null)) continue;
                        Component c = SceneObjectBelow(owner.m_GameObject, st, slots);
                        if (c is null && Creatable(st))
                        {
                            c = AddComponent(NewChild(owner, f.Name).m_GameObject, st, false);
                            Wire(c, path);
                        }
                        slots[i] = c;
                    }
                }
                else if (v is Array a && ft.GetElementType().IsClass && ft.GetElementType().IsSerializable && !typeof(Object).IsAssignableFrom(ft.GetElementType()))
                {
                    foreach (object e in a)
                        if (e != null) WireElements(owner, e, path);
                }
                else if (target is Component || !(v is null)) continue;
                else if (ft == typeof(GameObject)) f.SetValue(target, NewChild(owner, f.Name).m_GameObject);
                else if (typeof(Transform).IsAssignableFrom(ft)) f.SetValue(target, NewChild(owner, f.Name));
                else if (Creatable(ConcreteKind(ft)))
                {
                    Component comp = AddComponent(NewChild(owner, f.Name).m_GameObject, ConcreteKind(ft), false);
                    f.SetValue(target, comp);
                    Wire(comp, path);
                }
            }
        }

        // The component type held by a serialized array or list of components.
        static Type SlotType(Type ft)
        {
            Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
            return et != null && typeof(Component).IsAssignableFrom(et) && !typeof(Transform).IsAssignableFrom(et) ? et : null;
        }

        static Component SceneObjectBelow(GameObject go, Type type, System.Collections.IList taken)
        {
            foreach (Transform child in go.m_Transform.m_Children)
            {
                foreach (Component c in child.m_GameObject.m_Components)
                    if (type.IsInstanceOfType(c) && !taken.Contains(c)) return c;
                Component below = SceneObjectBelow(child.m_GameObject, type, taken);
                if (!(below is null)) return below;
            }
            return null;
        }

        // A field of a type already on the wiring path points back at that owner above, as a prefab's back-reference does.
        static Component Ancestor(Component c, Type type)
        {
            for (Transform t = c.m_GameObject.m_Transform.m_Parent; !(t is null); t = t.m_Parent)
                if (!(t.m_GameObject.Find(type) is null)) return t.m_GameObject.Find(type);
            return null;
        }

        // A game component the object already carries, or already wired under the same field name, is the one the scene's author points at.
        static Component OwnWired(Component c, FieldInfo f)
        {
            Component own = c.m_GameObject.Find(f.FieldType);
            if (!(own is null) && own != c) return own;
            foreach (Transform child in c.transform.m_Children)
                if (child.m_GameObject.name == f.Name && !(child.m_GameObject.Find(f.FieldType) is null)) return child.m_GameObject.Find(f.FieldType);
            return null;
        }

        // A child the scene data already authored under the field's name (as the parent of another) is the one the field points at.
        static Transform AuthoredChild(Component c, string name) => c.m_GameObject.m_Transform.m_Children.Find(t => t.m_GameObject.name == name);

        static bool Creatable(Type type) => typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
            && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        // An abstract engine component is carried by its first concrete kind (a LayoutGroup by a layout group, a Graphic by a picture).
        static Type ConcreteKind(Type type)
        {
            if (type.IsAbstract && type.Assembly == typeof(Component).Assembly)
                return Array.Find(type.Assembly.GetTypes(), t => type.IsAssignableFrom(t) && Creatable(t)) ?? type;
            return type;
        }

        internal static Component PlaceholderChild(GameObject owner, Type type)
        {
            type = ConcreteKind(type);
            if (!Creatable(type)) return null;
            return PlaceholderComponent(NewChild(owner.m_Transform, type.Name).m_GameObject, type);
        }

        internal static Component PlaceholderComponent(GameObject go, Type type)
        {
            if (!Creatable(type) || go.m_Destroyed) return null;
            Component c = AddComponent(go, type, false);
            BlankArt(c);
            // The object's own components point at each other: a field wired to a blank child of this type now points here.
            foreach (Component o in go.m_Components.ToArray())
                foreach (FieldInfo f in SerializedFields(o.GetType()))
                    if (f.FieldType.IsAssignableFrom(type) && f.GetValue(o) is Component w && w != c && w.m_GameObject.name == f.Name && w.m_GameObject.m_Transform.m_Parent == go.m_Transform)
                    {
                        f.SetValue(o, c);
                        Object.Destroy(w.m_GameObject);
                    }
            Wire(c, new HashSet<Type> { type });
            // As in a loaded prefab, the component and the objects wired below it wake once wired.
            if (!go.m_IsAsset && go.activeInHierarchy) Activate(go);
            return c;
        }

        // A model's mesh is art: a blank one, a skinned one bound to one bone, the model's own root.
        internal static void BlankArt(Component c)
        {
            if (c is MeshFilter filter) filter.sharedMesh = Resources.BlankMesh(c.m_GameObject.name);
            if (c is SkinnedMeshRenderer skin)
            {
                skin.sharedMesh = Resources.BlankMesh(c.m_GameObject.name);
                skin.bones = new[] { c.m_GameObject.m_Transform };
            }
        }

        internal static Transform NewChild(Component owner, string name)
        {
            var go = new GameObject(name, false) { m_Placeholder = true };
            go.m_Transform.m_Parent = owner.transform;
            owner.transform.m_Children.Add(go.m_Transform);
            return go.m_Transform;
        }
    }
}
