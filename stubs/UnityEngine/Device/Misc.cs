// Stand-in for Unity's ParticleSystem, Android Java bridge, immediate-mode GUI and WWW: inert, with plain state (engine stand-in, stubs/UnityEngine/Device).
using System;
using System.IO;

namespace UnityEngine
{
    // A placeholder system has no particles: it plays during the frame it starts and then ends.
    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;
        private bool m_Paused;
        private int m_PlayFrame;

        private void Awake()
        {
            // The system plays on Awake unconditionally here, whereas Unity only starts it when
            // its play-on-awake setting is on.
            Play(false);
        }

        public bool isPlaying { get { return m_Playing && !m_Paused && Time.frameCount <= m_PlayFrame; } }

        private void Each(bool withChildren, Action<ParticleSystem> action)
        {
            if (!withChildren) { action(this); return; }
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) action(ps);
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            Each(withChildren, ps => { ps.m_Playing = true; ps.m_Paused = false; ps.m_PlayFrame = Time.frameCount; });
        }

        public void Stop() { Each(true, ps => { ps.m_Playing = false; ps.m_Paused = false; }); }

        /// <summary>
        /// The time argument is ignored, and the stub only marks systems as playing and paused,
        /// whereas Unity advances the simulation by that many seconds.
        /// </summary>
        public void Simulate(float t) { Each(true, ps => { ps.m_Playing = true; ps.m_Paused = true; }); }

        public bool IsAlive()
        {
            bool alive = false;
            Each(true, ps => alive |= ps.isPlaying || ps.m_Paused);
            return alive;
        }
    }

    /// <summary>
    /// Each call here does nothing and returns the type's default value, whereas Unity calls into
    /// Java through JNI.
    /// </summary>
    public class AndroidJavaObject
    {
        protected AndroidJavaObject() { }
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }

    public class GUIContent
    {
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            alignment = other.alignment;
            fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        // Size estimate: half the font size per narrow character, the full size per wide (CJK) one.
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : 14f;
            float w = 0f;
            foreach (char ch in content != null && content.text != null ? content.text : string.Empty) w += ch > 0x2E7F ? size : size * 0.5f;
            return new Vector2(w, size * 1.2f);
        }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle();
    }

    public class GUI
    {
        private static GUISkin s_Skin;

        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null) s_Skin = new GUISkin();
                return s_Skin;
            }
            set { s_Skin = value; }
        }

        /// <summary>
        /// Nothing is drawn here, unlike Unity, which draws the box with the given content and
        /// style.
        /// </summary>
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
    }

    // Loads nothing from the network; a file:// url reads the local file.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] m_Bytes;
        private Texture2D m_Texture;

        public WWW(string url)
        {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
            }
            else
            {
                error = "no network in stand-in";
            }
        }

        public string error { get; private set; }
        /// <summary>
        /// This never waits, unlike Unity, where yielding a WWW holds the coroutine until the
        /// download is done.
        /// </summary>
        public override bool keepWaiting { get { return false; } }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                if (m_Bytes != null) tex.LoadImage(m_Bytes);
                return tex;
            }
        }

        public Texture2D textureNonReadable
        {
            get
            {
                if (m_Texture == null) m_Texture = texture;
                return m_Texture;
            }
        }

        public void Dispose() { }
    }
}
