/*
 * Pairs a mesh vertex index with a fixed position. VertexIndex addresses the vertex and normal
 * arrays, and Position is the base for distances and offsets.
 */
using UnityEngine;

namespace Game.DIY
{
    public class DIYMeshPoint
    {
        public DIYMeshPoint(int index, UnityEngine.Vector3 pos)
        {
            VertexIndex = index;
            Position = pos;
        }

        public int VertexIndex { get; private set; }

        public Vector3 Position { get; private set; }

        public override string ToString()
        {
            return string.Format("[ScreenPoint]:VertexIndex: {0}, Position: {1}", VertexIndex, Position);
        }
    }
}
