// Stand-in for Unity's Resources, TextAsset, ScriptableObject and StateMachineBehaviour: data from StubEngine.ResourcesPath, placeholders for the rest (engine stand-in, stubs/UnityEngine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public static class Resources
    {
        static readonly string[] s_DataExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> s_Assets = new Dictionary<(string, Type), Object>();

        internal static void ClearCache()
        {
            s_Prefabs.Clear();
            s_Assets.Clear();
        }

        static string LastSegment(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        static TextAsset LoadText(string path)
        {
            foreach (string ext in s_DataExtensions)
            {
                string file = Path.Combine(StubEngine.ResourcesPath, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = LastSegment(path) };
            }
            return null;
        }

        static GameObject Prefab(string path)
        {
            if (s_Prefabs.TryGetValue(path, out GameObject go) && !go.m_Destroyed) return go;
            // Any path yields a made-up, cached prefab here, while Unity's Load returns null when
            // nothing lies at the path.
            go = new GameObject(LastSegment(path), false) { m_IsAsset = true, m_Placeholder = true };
            s_Prefabs[path] = go;
            StubEngine.FillPrefab(go, path);
            return go;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (type == typeof(GameObject)) return Prefab(path);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Prefab(path);
                Component c = go.Find(type);
                if (c is null && !type.IsAbstract)
                {
                    // A component the prefab lacks is added here, while Unity returns null for it.
                    c = StubEngine.AddComponent(go, type, false);
                    StubEngine.Wire(c, new HashSet<Type> { type });
                    // A model's renderer carries its material slot, blank here.
                    if (c is Renderer r) r.sharedMaterial = new Material((Shader)null) { name = LastSegment(path) };
                    // A model is an imported mesh: it carries its renderer and nothing the code adds, and a blank mesh.
                    if (c is SkinnedMeshRenderer)
                    {
                        StubEngine.BlankArt(c);
                        go.m_Placeholder = false;
                    }
                }
                return c;
            }
            if (s_Assets.TryGetValue((path, type), out Object cached) && !cached.m_Destroyed) return cached;
            Object asset;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                asset = LoadText(path);
                if (asset is null && type == typeof(Object)) asset = Prefab(path);
            }
            else if (type.IsAbstract) asset = null;
            else
            {
                // Any concrete type yields a fresh instance here, while Unity returns null when no
                // asset of that type lies at the path.
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = LastSegment(path);
                // A blank texture reads white, as a shader reads a texture it lacks.
                if (asset is Texture2D blank) blank.Fill(new Color32(255, 255, 255, 255));
            }
            if (!(asset is null)) s_Assets[(path, type)] = asset;
            return asset;
        }

        // A flat unit square facing the camera (+z), 4 x 4 vertices numbered row by row from the lower left.
        internal static Mesh BlankMesh(string name)
        {
            const int n = 4;
            var vertices = new Vector3[n * n];
            var normals = new Vector3[n * n];
            var uv = new Vector2[n * n];
            var triangles = new List<int>();
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                {
                    int i = y * n + x;
                    uv[i] = new Vector2(x / (n - 1f), y / (n - 1f));
                    vertices[i] = new Vector3(uv[i].x - 0.5f, uv[i].y - 0.5f, 0f);
                    normals[i] = Vector3.forward;
                    if (x < n - 1 && y < n - 1) triangles.AddRange(new[] { i, i + 1, i + n, i + 1, i + n + 1, i + n });
                }
            var mesh = new Mesh { name = name, vertices = vertices, normals = normals, uv = uv, boneWeights = new BoneWeight[n * n], bindposes = new[] { Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one) } };
            mesh.triangles = triangles.ToArray();
            return mesh;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(StubEngine.ResourcesPath, path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            {
                var files = new List<string>(Directory.GetFiles(dir));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                    if (Array.IndexOf(s_DataExtensions, Path.GetExtension(file)) >= 0)
                        list.Add((T)Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file), typeof(TextAsset)));
            }
            else if (!typeof(T).IsAbstract)
                foreach (string name in StubEngine.AssetNames(path.TrimEnd('/')))
                    list.Add((T)Load(path.TrimEnd('/') + "/" + name, typeof(T)));
            return list.ToArray();
        }

        /// <summary>
        /// Nothing happens here, so the cached asset stays, whereas Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// The operation is done at once and nothing is freed, whereas Unity unloads assets that
        /// are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
