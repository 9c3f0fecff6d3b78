/*
 * Models one cut line on a mesh as a list of part lines, each a run of mesh vertices that is cut
 * from its front or back end, and mirrors each part with a tiled canvas line. The caller sets
 * Vertices, Normals, CutData, LineParent, LinePrefab, LineTileLength and TargetCamera, then calls
 * Init. On touch down, PrepareCutParts collects the uncut part endpoints nearest the finger.
 * DecideCutPart locks onto the candidate the drag heads toward, and Cut advances that part,
 * chaining to a neighbouring part that shares the finished end vertex. CutEnd reports the finished
 * info, and CutPartDelta replays cuts by part index with no target position.
 */
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game.DIY
{
    /// <summary>
    /// 锁定时每一段线的裁切信息
    /// </summary>
    public class DIYMeshCutInfo
    {
        /// <summary>
        /// State of one locked cut: the part, the endpoint where it was picked up, the screen
        /// direction toward the other end, and which end is being cut.
        /// </summary>
        public DIYMeshCutPartLine PartLine;
        public Vector3 LastScreenPos;
        public Vector3 ScreenDirection;
        public bool IsForward;
        public float StartTime;
        public float StartLength;
    }

    /// <summary>
    /// 一根裁切线分社了多段线，如此可以呈现线段的粗细
    /// </summary>
    public class DIYMeshCutLine
    {
        public int Id { get; set; }

        public Vector3[] Vertices { get; set; }
        public Vector3[] Normals { get; set; }

        public DIYMeshCutData CutData { get; set; }

        /// <summary>
        /// Order matters: indicating lines are built per part line, and InitCutSettings reads
        /// CutData.
        /// </summary>
        public void Init()
        {
            InitPartLines();
            InitIndicatingLines();
            InitCutSettings();
        }


        private List<DIYMeshCutPartLine> _partLines;

        private void InitPartLines()
        {
            // Each part's Id is its list index, which is what CutPartDelta later uses to find it.
            var datas = CutData.PartDatas;
            _partLines = new List<DIYMeshCutPartLine>(datas.Count);

            for(var i = 0; i < datas.Count; ++i)
            {
                var data = datas[i];
                var ids = data.VertexIndexes;
                var points = new List<DIYMeshPoint>(ids.Count);
                foreach(var idx in ids)
                {
                    points.Add(new DIYMeshPoint(idx, Vertices[idx]));
                }
                var partLine = new DIYMeshCutPartLine(i, points, this);
                partLine.CutOverRatio = CutData.CutOverRatio;
                _partLines.Add(partLine);
            }
        }

        /// <summary>
        /// Recomputes the part's offset vertices from the mesh normals and refreshes its canvas
        /// line.
        /// </summary>
        private void UpdatePartLine(DIYMeshCutPartLine partLine)
        {
            partLine.UpdateVertexOffsets(Vertices, Normals, CutData.CutOffsetDistance);

            if (_indicatingLines.ContainsKey(partLine))
            {
                UpdateIndicatingLine(_indicatingLines[partLine], partLine);
            }
        }



        private Dictionary<DIYMeshCutPartLine, DIYCanvasLine> _indicatingLines;

        public Transform LineParent { get; set; }
        public DIYCanvasLine LinePrefab { get; set; }
        public float LineTileLength { get; set; }

        private void InitIndicatingLines()
        {
            _indicatingLines = new Dictionary<DIYMeshCutPartLine, DIYCanvasLine>(_partLines.Count);

            foreach(var p in _partLines)
            {
                DIYCanvasLine line = TallenorLoad.Instantiate<DIYCanvasLine>(LinePrefab.gameObject, LineParent, TallenorLoad.TransStayOption.Non);
                line.name = string.Format("line_{0}_part_{1}_{2}_to_{3}", Id, p.Id, p.FrontVertexIndex, p.BackVertexIndex);
                _indicatingLines.Add(p, line);
                UpdateIndicatingLine(line, p);
            }

        }

        /// <summary>
        /// Tiling keeps the texture pattern fixed to the mesh while the ends are cut away. Example:
        /// front cut 2.5 with tile length 1 gives offset 0.5; part length 10 with back cut 1.5
        /// leaves 6, so 6 tiles.
        /// </summary>
        private void UpdateIndicatingLine(DIYCanvasLine line, DIYMeshCutPartLine partLine)
        {
            line.SetPoints(partLine.GetDrawingPoints());

            var front = partLine.FrontCutPoint;
            var back = partLine.BackCutPoint;

            var offsetRatio = front.TotalLength / LineTileLength;
            offsetRatio -= Mathf.FloorToInt(offsetRatio);
            var lengthNotCutAfterTile = partLine.Length - front.TotalLength - back.TotalLength;
            var lengthRatio = lengthNotCutAfterTile / LineTileLength;
            line.SetTiles(new Vector2(offsetRatio, 0), new Vector2(lengthRatio, 1));
        }

        private Camera _targetCamera;
        public Camera TargetCamera
        {
            get => _targetCamera;
            set => _targetCamera = value;
        }


        private DIYMeshCutInfo _currCutInfo;
        /// <summary>
        /// Maximum angle in degrees between the drag and a part's screen direction for both
        /// DecideCutPart and Cut.
        /// </summary>
        private float _cutAngleMax = 45;
        private float _cutMatExtend;
        public System.Action<DIYMeshCutInfo> OnCutEnd;

        private void InitCutSettings()
        {
            // MatchExtend is a fraction of screen height. Example: 0.05 on a 1080-pixel screen
            // gives a 54-pixel matching half-width.
            _cutMatExtend = CutData.MatchExtend * Screen.height;
        }

        /// <summary>
        /// True when every part is fully cut, which also holds for a line with no parts.
        /// </summary>
        public bool IsCutOver
        {
            get
            {
                foreach(var p in _partLines)
                {
                    if (!p.IsCutOver)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Gathers the nearest uncut part endpoints inside the square matching window and returns
        /// whether any were found. Distances within 0.1 pixel of the best count as ties and are all
        /// kept; a clearly closer one clears the list. Example: 20 and 20.05 are both kept, then 15
        /// replaces them.
        /// </summary>
        public bool PrepareCutParts(Vector3 screenPos)
        {
            CancelCut();

            var distanceMin = float.PositiveInfinity;
            foreach(var p in _partLines)
            {
                if (p.IsCutOver)
                    continue;

                var frontCutPointScreenPos = GetScreenPos(p.FrontCutPoint.Position);
                var backCutPointScreenPos = GetScreenPos(p.BackCutPoint.Position);

                if (IsClosePoint(frontCutPointScreenPos, screenPos))
                {
                    var distance = Vector3.Distance(frontCutPointScreenPos, screenPos);
                    if (distance < distanceMin + 0.1f)
                    {
                        var info = new DIYMeshCutInfo()
                        {
                            PartLine = p,
                            LastScreenPos = frontCutPointScreenPos,
                            ScreenDirection = (backCutPointScreenPos - frontCutPointScreenPos),
                            IsForward = true,
                            StartTime = Time.time,
                            StartLength = p.FrontCutPoint.TotalLength
                        };
                        
                        if(distance < distanceMin - 0.1f)
                        {
                            distanceMin = distance;
                            _preparedCutPartInfos.Clear();
                        }
                        _preparedCutPartInfos.Add(info);
                    }
                }
                if (IsClosePoint(backCutPointScreenPos, screenPos))
                {
                    var distance = Vector3.Distance(backCutPointScreenPos, screenPos);
                    if (distance < distanceMin + 0.1f)
                    {
                        var info = new DIYMeshCutInfo()
                        {
                            PartLine = p,
                            LastScreenPos = backCutPointScreenPos,
                            ScreenDirection = (frontCutPointScreenPos - backCutPointScreenPos),
                            IsForward = false,
                            StartTime = Time.time,
                            StartLength = p.BackCutPoint.TotalLength
                        };

                        if (distance < distanceMin - 0.1f)
                        {
                            distanceMin = distance;
                            _preparedCutPartInfos.Clear();
                        }
                        _preparedCutPartInfos.Add(info);
                    }
                }
            }

            return _preparedCutPartInfos.Count > 0;
        }

        private readonly List<DIYMeshCutInfo> _preparedCutPartInfos = new List<DIYMeshCutInfo>();
        /// <summary>
        /// Locks the first prepared candidate whose endpoint-to-finger direction lies within the
        /// angle limit, then drops the rest. Returns the finger's distance from the locked
        /// endpoint, or infinity when nothing is locked yet.
        /// </summary>
        public float DecideCutPart(Vector3 screenPos)
        {
            if(_currCutInfo == null && _preparedCutPartInfos.Count > 0)
            {
                foreach(var info in _preparedCutPartInfos)
                {
                    if(IsSameDirection(screenPos - info.LastScreenPos, info.ScreenDirection))
                    {
                        _currCutInfo = info;
                        break;
                    }
                }

                if (_currCutInfo != null)
                    _preparedCutPartInfos.Clear();
            }

            return _currCutInfo == null ? float.PositiveInfinity : Vector3.Distance(screenPos, _currCutInfo.LastScreenPos);
        }
        /// <summary>
        /// Rejects drags more than 45 degrees off the part's direction. LastScreenPos is not
        /// updated here, so the direction is always measured from the endpoint where the part was
        /// picked up.
        /// </summary>
        public bool Cut(float delta, Vector3 targetScreenPos)
        {
            if (_currCutInfo == null)
                return false;

            if (!IsSameDirection(targetScreenPos - _currCutInfo.LastScreenPos, _currCutInfo.ScreenDirection))
                return false;

            // One shared instance is reused, and its Used and Value are overwritten on every call.
            _trimTargetPos.Used = true;
            _trimTargetPos.Value = targetScreenPos;
            if (_currCutInfo.IsForward)
            {
                _currCutInfo.PartLine.CutFront(delta, _trimTargetPos);
            }
            else
            {
                _currCutInfo.PartLine.CutBack(delta, _trimTargetPos);
            }
            UpdatePartLine(_currCutInfo.PartLine);
            // Once the part is fully cut, the cut continues onto a connected part in the same
            // gesture.
            if (_currCutInfo.PartLine.IsCutOver)
            {
                SwitchNextPartLine();
            }
            return true;
        }

        private TallenorOptionalVector3Property _trimTargetPos = new TallenorOptionalVector3Property();

        public void CutEnd()
        {
            OnCutEnd?.Invoke(_currCutInfo);

            CancelCut();
        }

        /// <summary>
        /// 切换到下一条线
        /// </summary>
        private void SwitchNextPartLine()
        {
            // Cutting from the front ends at the back vertex and vice versa; that vertex is the
            // link to the next part.
            var currPartLine = _currCutInfo.PartLine;

            var currVertexIndex = _currCutInfo.IsForward ? currPartLine.BackVertexIndex : currPartLine.FrontVertexIndex;

            // Reports the finished part and clears the current and prepared state before the
            // search. If no part links up, `_currCutInfo` stays null and later Cut calls return
            // false.
            CutEnd();

            foreach (var p in _partLines)
            {
                if (p == currPartLine || p.IsCutOver)
                    continue;

                var frontCutPointScreenPos = GetScreenPos(p.FrontCutPoint.Position);
                var backCutPointScreenPos = GetScreenPos(p.BackCutPoint.Position);

                // The first uncut part whose matching end sits on the shared vertex wins, cut from
                // that end toward its other end.
                if (!p.IsFrontCutted && p.FrontVertexIndex == currVertexIndex)
                {
                    _currCutInfo = new DIYMeshCutInfo()
                    {
                        PartLine = p,
                        LastScreenPos = frontCutPointScreenPos,
                        ScreenDirection = (backCutPointScreenPos - frontCutPointScreenPos),
                        IsForward = true,
                        StartTime = Time.time,
                        StartLength = p.FrontCutPoint.TotalLength
                    };
                    break;
                }

                if (!p.IsBackCutted && p.BackVertexIndex == currVertexIndex)
                {
                    _currCutInfo = new DIYMeshCutInfo()
                    {
                        PartLine = p,
                        LastScreenPos = backCutPointScreenPos,
                        ScreenDirection = (frontCutPointScreenPos - backCutPointScreenPos),
                        IsForward = false,
                        StartTime = Time.time,
                        StartLength = p.BackCutPoint.TotalLength
                    };

                    break;
                }
            }
        }

        public void CancelCut()
        {
            _preparedCutPartInfos.Clear();
            _currCutInfo = null;
        }

        public Vector3 GetScreenPos(Vector3 pointPos)
        {
            // Part positions are treated as local to LineParent. z is zeroed so that the Distance
            // and Angle checks are two-dimensional.
            pointPos = LineParent.TransformPoint(pointPos);
            Vector3 pos = _targetCamera.WorldToScreenPoint(pointPos);
            pos.z = 0;  //z坐标设为0，在屏幕坐标系中，z表示距离摄像机的距离
            return pos;
        }

        private bool IsClosePoint(Vector3 pos1, Vector3 pos2)
        {
            return Mathf.Abs(pos1.x - pos2.x) <= _cutMatExtend && Mathf.Abs(pos1.y - pos2.y) <= _cutMatExtend;
        }

        private bool IsSameDirection(Vector3 direction1, Vector3 direction2)
        {
            return Vector3.Angle(direction1, direction2) <= _cutAngleMax;
        }

        /// <summary>
        /// The cut point at the end currently being cut, or null when no part is locked.
        /// </summary>
        public DIYMeshCutPoint CurrCutPoint => _currCutInfo == null ? null : (_currCutInfo.IsForward ? _currCutInfo.PartLine.FrontCutPoint : _currCutInfo.PartLine.BackCutPoint);
        /// <summary>
        /// Applies a cut by part index without locking or direction checks; indexes past the end
        /// are ignored. Unlike Cut, the target position is passed with Used false.
        /// </summary>
        public void CutPartDelta(int partId, float delta, bool forward)
        {
            if (partId >= _partLines.Count)
                return;

            var partLine = _partLines[partId];
            _trimTargetPos.Used = false;
            if (forward)
                partLine.CutFront(delta, _trimTargetPos);
            else
                partLine.CutBack(delta, _trimTargetPos);
            UpdatePartLine(partLine);
        }
    }

}
