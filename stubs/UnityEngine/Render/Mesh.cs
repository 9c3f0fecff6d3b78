// Stand-in for Unity's Mesh, CombineInstance and BoneWeight: the mesh keeps its arrays as data (engine stand-in, stubs/UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// BoneWeight here holds only four bone indices and no weights, unlike Unity's, which also
    /// carries weight0 to weight3.
    /// </summary>
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private BoneWeight[] m_BoneWeights = new BoneWeight[0];
        private Matrix4x4[] m_Bindposes = new Matrix4x4[0];
        private int[][] m_SubMeshes = { new int[0] };
        private Bounds m_Bounds;

        public Mesh() { }

        private static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices
        {
            get => Copy(m_Vertices);
            set
            {
                m_Vertices = Copy(value);
                if (m_Normals.Length != 0 && m_Normals.Length != m_Vertices.Length) m_Normals = new Vector3[0];
            }
        }

        public int vertexCount => m_Vertices.Length;
        public Vector3[] normals { get => Copy(m_Normals); set => m_Normals = Copy(value); }
        public Vector2[] uv { get => Copy(m_UV); set => m_UV = Copy(value); }
        public BoneWeight[] boneWeights { get => Copy(m_BoneWeights); set => m_BoneWeights = Copy(value); }
        public Matrix4x4[] bindposes { get => Copy(m_Bindposes); set => m_Bindposes = Copy(value); }
        public Bounds bounds => m_Bounds;

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (int[] s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                // No index check here, unlike Unity, which logs an error and keeps the old
                // triangles when an index points past the vertex array.
                m_SubMeshes = new[] { Copy(value) };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Length;
            set
            {
                int[][] s = new int[Math.Max(1, value)][];
                for (int i = 0; i < s.Length; i++) s[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
                m_SubMeshes = s;
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Length)
            {
                Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
                return new int[0];
            }
            return Copy(m_SubMeshes[submesh]);
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_BoneWeights = new BoneWeight[0];
            m_SubMeshes = new[] { new int[0] };
            m_Bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default(Bounds); return; }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            m_Bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            foreach (int[] tris in m_SubMeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += face; n[b] += face; n[c] += face;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var weights = new List<BoneWeight>();
            var poses = new List<Matrix4x4>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            bool allNormals = true, allUV = true, allWeights = true;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = verts.Count;
                foreach (Vector3 v in m.m_Vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                if (m.m_Normals.Length == m.m_Vertices.Length)
                    foreach (Vector3 v in m.m_Normals) norms.Add(useMatrices ? ci.transform.MultiplyVector(v).normalized : v);
                else allNormals = false;
                if (m.m_UV.Length == m.m_Vertices.Length) uvs.AddRange(m.m_UV); else allUV = false;
                if (m.m_BoneWeights.Length == m.m_Vertices.Length)
                {
                    int boneOffset = poses.Count;
                    foreach (BoneWeight w in m.m_BoneWeights)
                    {
                        BoneWeight bw = w;
                        bw.boneIndex0 += boneOffset; bw.boneIndex1 += boneOffset; bw.boneIndex2 += boneOffset; bw.boneIndex3 += boneOffset;
                        weights.Add(bw);
                    }
                }
                else allWeights = false;
                poses.AddRange(m.m_Bindposes);
                int[] tris = ci.subMeshIndex >= 0 && ci.subMeshIndex < m.m_SubMeshes.Length ? m.m_SubMeshes[ci.subMeshIndex] : new int[0];
                int[] shifted = new int[tris.Length];
                for (int i = 0; i < tris.Length; i++) shifted[i] = tris[i] + offset;
                if (mergeSubMeshes) merged.AddRange(shifted); else subs.Add(shifted);
            }
            m_Vertices = verts.ToArray();
            m_Normals = allNormals ? norms.ToArray() : new Vector3[0];
            m_UV = allUV ? uvs.ToArray() : new Vector2[0];
            m_BoneWeights = allWeights ? weights.ToArray() : new BoneWeight[0];
            m_Bindposes = poses.ToArray();
            m_SubMeshes = mergeSubMeshes || subs.Count == 0 ? new[] { merged.ToArray() } : subs.ToArray();
            RecalculateBounds();
        }

        internal void CopyFrom(Mesh source)
        {
            m_Vertices = source.m_Vertices;
            m_Normals = source.m_Normals;
            m_UV = source.m_UV;
            m_BoneWeights = source.m_BoneWeights;
            m_Bindposes = source.m_Bindposes;
            m_SubMeshes = source.m_SubMeshes;
            m_Bounds = source.m_Bounds;
        }
    }
}
