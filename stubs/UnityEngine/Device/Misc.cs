// Stand-in for Unity's ParticleSystem, Android Java bridge, immediate-mode GUI and WWW: inert, with plain state (engine stand-in, stubs/UnityEngine/Device).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // A placeholder system has no particles: it plays during the frame it starts and then ends, unless main.loop is set.
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_Owner;
            internal MainModule(ParticleSystem owner) { m_Owner = owner; }
            public float duration { get { return m_Owner.m_Duration; } set { m_Owner.m_Duration = value; } }
            public bool loop { get { return m_Owner.m_Loop; } set { m_Owner.m_Loop = value; } }
            public bool playOnAwake { get { return m_Owner.m_PlayOnAwake; } set { m_Owner.m_PlayOnAwake = value; } }
            public float simulationSpeed { get { return m_Owner.m_SimulationSpeed; } set { m_Owner.m_SimulationSpeed = value; } }
            public MinMaxGradient startColor { get { return m_Owner.m_StartColor; } set { m_Owner.m_StartColor = value; } }
            public MinMaxCurve startSize { get { return m_Owner.m_StartSize; } set { m_Owner.m_StartSize = value; } }
            public MinMaxCurve startLifetime { get { return m_Owner.m_StartLifetime; } set { m_Owner.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return m_Owner.m_StartSpeed; } set { m_Owner.m_StartSpeed = value; } }
            public int maxParticles { get { return m_Owner.m_MaxParticles; } set { m_Owner.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_Owner;
            internal EmissionModule(ParticleSystem owner) { m_Owner = owner; }
            public bool enabled { get { return m_Owner.m_EmissionEnabled; } set { m_Owner.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_Owner.m_RateOverTime; } set { m_Owner.m_RateOverTime = value; } }
        }

        private float m_Duration = 5f;
        private bool m_Loop;
        private bool m_PlayOnAwake = true;
        private float m_SimulationSpeed = 1f;
        private MinMaxGradient m_StartColor = Color.white;
        private MinMaxCurve m_StartSize = 1f;
        private MinMaxCurve m_StartLifetime = 5f;
        private MinMaxCurve m_StartSpeed = 5f;
        private int m_MaxParticles = 1000;
        private bool m_EmissionEnabled = true;
        private MinMaxCurve m_RateOverTime = 10f;
        private bool m_Playing;
        private bool m_Paused;
        private int m_PlayFrame;

        private void Awake()
        {
            if (m_PlayOnAwake) Play(false);
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public int particleCount { get { return 0; } }
        public float time { get; set; }
        public bool isPlaying { get { return m_Playing && !m_Paused && (m_Loop || Time.frameCount <= m_PlayFrame); } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !isPlaying && !m_Paused; } }
        public bool isEmitting { get { return isPlaying && m_EmissionEnabled; } }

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

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Each(withChildren, ps => { ps.m_Playing = false; ps.m_Paused = false; }); }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { Each(withChildren, ps => ps.m_Paused = ps.m_Playing); }

        public void Clear() { }
        public void Clear(bool withChildren) { }

        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            Each(withChildren, ps => { ps.m_Playing = true; ps.m_Paused = true; ps.time = restart ? t : ps.time + t; });
        }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            bool alive = false;
            Each(withChildren, ps => alive |= ps.isPlaying || ps.m_Paused);
            return alive;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject() { }
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
    }

    public class GUIContent
    {
        public GUIContent() { text = string.Empty; }
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            alignment = other.alignment;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }

        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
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
        public GUIStyle label { get; set; } = new GUIStyle();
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

        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { }
    }

    // Loads nothing from the network; a file:// url reads the local file.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] m_Bytes;
        private Texture2D m_Texture;

        private WWW() { }

        public WWW(string url)
        {
            this.url = url;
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

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public override bool keepWaiting { get { return false; } }
        public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }
        public string text { get { return m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; } }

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

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (m_Bytes != null) tex.LoadImage(m_Bytes);
        }

        public void Dispose() { }
    }
}
