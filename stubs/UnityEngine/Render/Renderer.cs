// Stand-in for Unity's renderers and mesh filter: inert, keeping their state (engine stand-in, stubs/UnityEngine).
using System;

namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple = 0,
        Tiled = 2,
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                Material[] mats = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                mats[0] = value;
                m_Materials = mats;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) sharedMaterial = null;
                MakeInstances(1);
                return m_Materials[0];
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                MakeInstances(m_Materials.Length);
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        private void MakeInstances(int count)
        {
            Material[] mats = (Material[])m_Materials.Clone();
            for (int i = 0; i < count; i++)
            {
                Material src = mats[i];
                if (src != null && ReferenceEquals(src.m_Owner, this)) continue;
                mats[i] = src == null ? new Material((Shader)null) { name = "Default-Material (Instance)" } : new Material(src) { name = src.name + " (Instance)" };
                mats[i].m_Owner = this;
            }
            m_Materials = mats;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal Bounds WorldBounds(Bounds local) => Bounds.ToWorld(local, transform.localToWorldMatrix);
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter mf = gameObject.Find<MeshFilter>();
                return mf != null && mf.sharedMesh != null ? WorldBounds(mf.sharedMesh.bounds) : base.bounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] m_Bones = new Transform[0];

        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get => (Transform[])m_Bones.Clone(); set => m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }

        public override Bounds bounds => sharedMesh != null ? WorldBounds(sharedMesh.bounds) : base.bounds;

        /// <summary>
        /// Copies the shared mesh as it stands, or clears the target when there is none. Unity
        /// instead bakes the current skinned pose, with bones and blend shapes applied.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null) mesh.CopyFrom(sharedMesh);
            else mesh.Clear();
        }

        /// <summary>
        /// Empty body: the weight is neither stored nor applied, whereas Unity sets that blend
        /// shape's weight on this renderer.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value) { }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Vector2? m_Size;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }

        public Vector2 size
        {
            get => m_Size ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero);
            set => m_Size = value;
        }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds b = sprite.bounds;
                if (drawMode != SpriteDrawMode.Simple) b = new Bounds(Vector3.zero, size);
                return WorldBounds(b);
            }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get => m_Positions.Length;
            set
            {
                Vector3[] p = new Vector3[Math.Max(0, value)];
                Array.Copy(m_Positions, p, Math.Min(p.Length, m_Positions.Length));
                m_Positions = p;
            }
        }

        public void SetVertexCount(int count) { positionCount = count; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            Vector3[] p = (Vector3[])m_Positions.Clone();
            p[index] = position;
            m_Positions = p;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
