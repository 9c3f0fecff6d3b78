/*
 * Position of one cut on a part line: Index is its segment, Length is the distance cut into that
 * segment, and LastLength is the summed length of segments already cut through, which TotalLength
 * adds on.
 */
using UnityEngine;

namespace Game.DIY
{
    public class DIYMeshCutPoint
    {
        public int Index;
        public Vector3 Position;
        public Vector3 Direction;
        public float Length;
        public float LastLength;

        public DIYMeshCutPoint()
        {
        }

        public float TotalLength { get { return Length + LastLength; } }

        public override string ToString()
        {
            return string.Format("Index: {0}, Position: {1}, Direction: {2}, Length: {3}, LastLength: {4}", Index, Position, Direction, Length, LastLength);
        }
    }
}
