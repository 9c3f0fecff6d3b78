// Stand-in for Unity's Material, ProceduralMaterial and Shader: a property bag (engine stand-in, stubs/UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find gives a new shader for any name, unlike Unity, which returns null for an unknown
    /// one.
    /// </summary>
    public class Shader : Object
    {
        private Shader() { }

        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private Dictionary<string, object> m_Props = new Dictionary<string, object>();
        private Material m_PropsOwner;
        internal Renderer m_Owner;

        private Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Props = new Dictionary<string, object>(source.m_Props);
        }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_Offset", Vector2.zero); set => Set("_MainTex_Offset", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_Scale", Vector2.one); set => Set("_MainTex_Scale", value); }

        private void Set(string name, object value)
        {
            if (!ReferenceEquals(m_PropsOwner, this)) { m_Props = new Dictionary<string, object>(m_Props); m_PropsOwner = this; }
            m_Props[name] = value;
        }

        private T Get<T>(string name, T fallback) => m_Props.TryGetValue(name, out object v) && v is T t ? t : fallback;

        public void SetColor(string name, Color value) { Set(name, value); }
        public Color GetColor(string name) => Get(name, name == "_Color" ? Color.white : default(Color));

        public void SetTexture(string name, Texture value) { Set(name, value); }
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }

    public sealed class ProceduralMaterial : Material
    {
        private ProceduralMaterial() : base((Shader)null) { }

        public void SetProceduralColor(string inputName, Color value) { SetColor(inputName, value); }
        /// <summary>
        /// An empty body: nothing is regenerated here, unlike Unity, which rebuilds the procedural
        /// textures.
        /// </summary>
        public void RebuildTextures() { }
    }
}
