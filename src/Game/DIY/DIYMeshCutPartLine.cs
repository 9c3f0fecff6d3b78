/*
 * Tracks how far a cut has progressed along one polyline of mesh vertices, with a front cut point
 * that advances from the first point and a back cut point that advances from the last. The
 * constructor measures the segments and then places both cut points at the ends of the line.
 * CutFront and CutBack advance a cut point by a length, and that length can be shortened so the
 * cut stops at a screen-space target. The line counts as cut over once the two cut lengths
 * together reach CutOverRatio of the total length. GetDrawingPoints returns the stretch still
 * uncut between the two cut points, and UpdateVertexOffsets pushes the vertices already passed
 * sideways in caller-supplied arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game.DIY
{
    public class DIYMeshCutPartLine
    {
        /// <summary>
        /// Supplies GetScreenPos, which TrimCutDelta uses to measure cut steps in screen space.
        /// </summary>
        private readonly DIYMeshCutLine _owner;
        private readonly List<DIYMeshPoint> _points;
        /// <summary>
        /// Entry i is the distance from point i to point i+1, so this list has one entry fewer than
        /// _points; the Index of either cut point refers to an entry here.
        /// </summary>
        private List<float> _pointSpacings;
        private DIYMeshCutPoint _frontCutPoint;
        private DIYMeshCutPoint _backCutPoint;
        /// <summary>
        /// Needs at least two points, because setting up the cut points reads the second point and
        /// the last spacing.
        /// </summary>
        public DIYMeshCutPartLine(int id, List<DIYMeshPoint> points, DIYMeshCutLine owner)
        {
            Id = id;
            _points = points;
            _owner = owner;
            InitPointSpacings();
            InitCutPoints();
        }

        public int Id { get; private set; }

        public float Length { get; private set; }

        /// <summary>
        /// Fraction of Length, from 0 to 1, that both cut points together must cover before
        /// IsCutOver is true; at the default 0 the line is cut over from the start and CutFront and
        /// CutBack do nothing.
        /// </summary>
        public float CutOverRatio { get; set; }
        #region PointSpacings

        private void InitPointSpacings()
        {
            int count = _points.Count - 1;
            _pointSpacings = new List<float>(count);
            Length = 0;
            for (int i = 0; i < count; i++)
            {
                float spacing = Vector3.Distance(_points[i].Position, _points[i + 1].Position);
                _pointSpacings.Add(spacing);
                Length += spacing;
            }
        }

        private Vector3 GetInterpolationPoint(int index, float t)
        {
            // At or past the last point there is no following point to blend toward, so that point
            // is returned and t is ignored.
            if (index >= _points.Count - 1)
                return _points[index].Position;
            else
                return Vector3.Lerp(_points[index].Position, _points[index + 1].Position, t);
        }
        #endregion

        #region 顶点修改
        public int FrontVertexIndex
        {
            get { return _points[0].VertexIndex; }
        }

        public int BackVertexIndex
        {
            get { return _points[_points.Count - 1].VertexIndex; }
        }

        /// <summary>
        /// Points before the front segment and after the back segment are fully passed and always
        /// moved. The point that borders each active segment moves only once the cut is at least
        /// halfway through that segment. Example: with spacings [2, 2, 2] and the front cut at
        /// Index 1 and Length 1.2, point 0 moves, and point 1 also moves because 1.2 &gt;= 1.
        /// </summary>
        public void UpdateVertexOffsets(Vector3[] vertices, Vector3[] normals, float offsetDistance)
        {
            // front -> front_cut_point.Index
            for (int i = 0; i < _frontCutPoint.Index; i++)
                UpdateVertexOffset(vertices, normals, offsetDistance, i);

            if (_frontCutPoint.Length >= _pointSpacings[_frontCutPoint.Index] / 2)
                UpdateVertexOffset(vertices, normals, offsetDistance, _frontCutPoint.Index);

            // back_cut_point.Index -> back
            for (int i = _backCutPoint.Index + 2; i < _points.Count; i++)
                UpdateVertexOffset(vertices, normals, offsetDistance, i);

            if (_backCutPoint.Length >= _pointSpacings[_backCutPoint.Index] / 2)
                UpdateVertexOffset(vertices, normals, offsetDistance, _backCutPoint.Index + 1);
        }

        /// <summary>
        /// Offsets from the stored Position, not from the current vertex value, so repeated calls
        /// set the same displacement instead of adding to it. The cross product of the vertex
        /// normal and the line direction points across the line. The last point borrows the
        /// direction of the segment before it.
        /// </summary>
        private void UpdateVertexOffset(Vector3[] vertices, Vector3[] normals, float offsetDistance, int pointIndex)
        {
            DIYMeshPoint meshPoint = _points[pointIndex];
            Vector3 dir;
            if (pointIndex < _points.Count - 1)
                dir = _points[pointIndex + 1].Position - meshPoint.Position;
            else
                dir = meshPoint.Position - _points[pointIndex - 1].Position;

            Vector3 offset = Vector3.Cross(normals[meshPoint.VertexIndex], dir.normalized) * offsetDistance;
            vertices[meshPoint.VertexIndex] = meshPoint.Position + offset;
        }
        #endregion

        #region Cutting
        /// <summary>
        /// The front cut point starts at point 0 heading into segment 0, and the back cut point
        /// starts at the last point heading into the last segment; neither has cut anything yet.
        /// </summary>
        private void InitCutPoints()
        {
            _frontCutPoint = GenerateCutPoint(0, true, 0);
            _backCutPoint = GenerateCutPoint(_pointSpacings.Count - 1, false, 0);
        }

        /// <summary>
        /// A back cut point walks its segment from point index+1 toward point index, so source and
        /// destination swap. lastLength is the length of the segments already fully cut on that
        /// side.
        /// </summary>
        private DIYMeshCutPoint GenerateCutPoint(int index, bool front, float lastLength)
        {
            Vector3 srcPoint = front ? _points[index].Position : _points[index + 1].Position;
            Vector3 dstPoint = front ? _points[index + 1].Position : _points[index].Position;
            Vector3 direction = Vector3.Normalize(dstPoint - srcPoint);
            DIYMeshCutPoint newCutPoint = new DIYMeshCutPoint
            {
                Index = index,
                Position = srcPoint,
                Direction = direction,
                Length = 0,
                LastLength = lastLength
            };

            return newCutPoint;
        }

        /// <summary>
        /// Example: with a spacing of 4 and Length 1, the front cut point sits a quarter of the way
        /// along from point Index, and the back cut point is blended at t = 0.75, a quarter back
        /// from point Index+1.
        /// </summary>
        private void UpdateCutPointPos(DIYMeshCutPoint cutPoint, bool front)
        {
            float ratio = cutPoint.Length / _pointSpacings[cutPoint.Index];
            cutPoint.Position = GetInterpolationPoint(cutPoint.Index, front ? ratio : 1 - ratio);
        }

        public DIYMeshCutPoint FrontCutPoint { get { return _frontCutPoint; } }

        public DIYMeshCutPoint BackCutPoint { get { return _backCutPoint; } }

        public bool IsCutOver
        {
            get
            {
                float len = _frontCutPoint.TotalLength + _backCutPoint.TotalLength;
                return len / Length >= CutOverRatio;
            }
        }

        public bool IsFrontCutted
        {
            get { return _frontCutPoint.Index > 0 || _frontCutPoint.Length > 0; }
        }

        public bool IsBackCutted
        {
            get { return _backCutPoint.Index < _pointSpacings.Count - 1 || _backCutPoint.Length > 0; }
        }

        /// <summary>
        /// Returns how much of delta may be applied so the cut point stops near trimTargetPos on
        /// screen. The screen offset to the target is projected onto the screen move that the full
        /// delta would make. A target behind the cut point gives 0, a target partway along scales
        /// delta by that fraction, and a target at or past the end keeps delta whole. Example: the
        /// full step moves 10 pixels and the target lies 4 pixels ahead along it, so the result is
        /// 0.4 times delta.
        /// </summary>
        private float TrimCutDelta(DIYMeshCutPoint cutPoint, float delta, TallenorOptionalVector3Property trimTargetPos, bool toFront)
        {
            if (!trimTargetPos.Used) return delta;

            Vector3 oldScreenPos = _owner.GetScreenPos(cutPoint.Position);
            float newRatio = (cutPoint.Length + delta) / _pointSpacings[cutPoint.Index];
            Vector3 newPos = GetInterpolationPoint(cutPoint.Index, toFront ? newRatio : 1 - newRatio);
            Vector3 newScreenPos = _owner.GetScreenPos(newPos);
            Vector3 deltaScreenPos = newScreenPos - oldScreenPos;
            Vector3 triggerDeltaPos = trimTargetPos.Value - oldScreenPos;

            var deltaProject = Vector3.Project(triggerDeltaPos, deltaScreenPos);
            if (Vector3.Dot(deltaProject, deltaScreenPos) < 0)
                return 0;

            float deltaRatio = deltaProject.magnitude / deltaScreenPos.magnitude;
            return deltaRatio < 1 ? delta * deltaRatio : delta;
        }

        public void CutFront(float delta, TallenorOptionalVector3Property trimTargetPos)
        {
            if (IsCutOver)
                return;

            float fleft = _pointSpacings[_frontCutPoint.Index] - _frontCutPoint.Length;
            // While the two cut points are on different segments, the front one may run to the end
            // of its segment and carry on into the next.
            if (_frontCutPoint.Index < _backCutPoint.Index)
            {
                float fdelta;
                if (fleft <= delta)
                {
                    // 增加下一段切割
                    fdelta = TrimCutDelta(_frontCutPoint, fleft, trimTargetPos, true);
                    // The target is behind the cut point, so the cut stays where it is, and its
                    // position is not updated either.
                    if (fdelta <= 0) return;

                    // Only a full, untrimmed finish moves the cut point onto the next segment. The
                    // recursive call spends the rest of delta there and checks IsCutOver again. A
                    // trimmed amount falls through and is added within this segment.
                    if (fdelta >= fleft)
                    {
                        _frontCutPoint = GenerateCutPoint(_frontCutPoint.Index + 1, true, _frontCutPoint.LastLength + _pointSpacings[_frontCutPoint.Index]);
                        CutFront(delta - fleft, trimTargetPos);
                        return;
                    }
                }
                else
                    fdelta = TrimCutDelta(_frontCutPoint, delta, trimTargetPos, true);

                _frontCutPoint.Length += fdelta;
            }
            else
            {
                // When both cut points share a segment, the front may only advance as far as the
                // back cut has reached. Example: spacing 5, front Length 1 and back Length 2 leave
                // 2, so a delta of 3 adds only 2 and the two cut points meet.
                fleft -= _backCutPoint.Length;
                float fdelta0 = TrimCutDelta(_frontCutPoint, fleft, trimTargetPos, true);
                _frontCutPoint.Length += fdelta0 < delta ? fdelta0 : delta;
            }
            UpdateCutPointPos(_frontCutPoint, true);
        }

        public void CutBack(float delta, TallenorOptionalVector3Property trimTargetPos)
        {
            if (IsCutOver)
                return;

            // Mirror of CutFront: the back cut point walks toward lower segment indices, and its
            // LastLength collects the spacings it leaves behind.
            float bleft = _pointSpacings[_backCutPoint.Index] - _backCutPoint.Length;
            if (_backCutPoint.Index > _frontCutPoint.Index)
            {
                float bdelta;
                if (bleft <= delta)
                {
                    // 增加下一段切割
                    bdelta = TrimCutDelta(_backCutPoint, bleft, trimTargetPos, false);
                    if (bdelta <= 0) return;

                    if (bdelta >= bleft)
                    {
                        _backCutPoint = GenerateCutPoint(_backCutPoint.Index - 1, false, _backCutPoint.LastLength + _pointSpacings[_backCutPoint.Index]);
                        CutBack(delta - bleft, trimTargetPos);
                        return;
                    }
                }
                else
                    bdelta = TrimCutDelta(_backCutPoint, delta, trimTargetPos, false);

                _backCutPoint.Length += bdelta;
            }
            else
            {
                bleft -= _frontCutPoint.Length;
                float bdelta0 = TrimCutDelta(_backCutPoint, bleft, trimTargetPos, false);
                _backCutPoint.Length += bdelta0 < delta ? bdelta0 : delta;
            }
            UpdateCutPointPos(_backCutPoint, false);
        }

        /// <summary>
        /// 获取需要绘制的2D点
        /// </summary>
        public List<Vector3> GetDrawingPoints()
        {
            List<Vector3> drawingPoints = new List<Vector3>();
            if (!IsCutOver)
            {
                float ratio = _frontCutPoint.Length / _pointSpacings[_frontCutPoint.Index];
                // At a ratio of 1 the cut point coincides with point Index+1, which the loop below
                // adds, so the cut point itself is skipped.
                if (ratio < 1)
                {
                    // front_cut_point.Index res length
                    Vector3 point0 = GetInterpolationPoint(_frontCutPoint.Index, ratio);
                    drawingPoints.Add(point0);
                }
                // Example: with four points, the front cut halfway through segment 0 and the back
                // cut untouched on segment 2, the result is the midpoint of segment 0, then points
                // 1, 2 and 3.
                for (int i = _frontCutPoint.Index + 1; i <= _backCutPoint.Index; i++)
                {
                    // front_cut_point.Index + 1 ~ back_cut_point.Index
                    drawingPoints.Add(_points[i].Position);
                }
                ratio = _backCutPoint.Length / _pointSpacings[_backCutPoint.Index];
                if (ratio < 1)
                {
                    // back_cut_point.Index res length
                    Vector3 point1 = GetInterpolationPoint(_backCutPoint.Index, 1 - ratio);
                    drawingPoints.Add(point1);
                }
            }
            return drawingPoints;
        }
        #endregion
    }
}
