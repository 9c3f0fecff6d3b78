/*
 * Drives the cutting of one mesh. It takes the mesh from a serialized reference or from a renderer
 * on the object, keeps an untouched copy of the vertices, and hands a working vertex array and the
 * normals to a DIYMeshCutLine. Callers go through PrepareCut and DecideCut, then call Cut each
 * frame; Cut advances the line and pushes the edited vertices back into the mesh, and CutEnd
 * closes the stroke. Each finished stroke is reported as a tick carrying its length and duration.
 * Once the line is cut over, the object slides away and raises OnMoveOut, and destroying the
 * object restores the original vertices.
 */
using UnityEngine;
using ZenmeNia;
using System;
using TabTale;
using strange.extensions.signal.impl;
using Game.DIY.Video;

namespace Game.DIY
{
    public class DIYMeshCutter : GameView
    {
        /// <summary>
        /// When left empty, this is taken from a SkinnedMeshRenderer or MeshFilter on the same
        /// object. That is the shared mesh, so edits reach every user of it until ResumeTarget puts
        /// the original vertices back.
        /// </summary>
        [SerializeField] private Mesh _targetMesh;
        private Vector3[] _originalVertices;
        private Vector3[] _targetVertices;
        private Vector3[] _targetNormals;
        [SerializeField] private float _cutLineTileLength = 0.025f;
        [SerializeField] private float _cutVelocity = 1f;
        [SerializeField] private DIYMeshCutData _cutData;
        private Camera _targetCamera;
        private DIYMeshCutLine _cutLine;
        #region MonoBehaviour
        protected override void OnDestroy()
        {
            Clean();
            base.OnDestroy();
        }
        #endregion

        #region Target
        /// <summary>
        /// 初始化Target
        /// </summary>
        private void InitTarget()
        {
            if (_targetMesh == null)
            {
                var skinned = GetComponent<SkinnedMeshRenderer>();
                if (skinned != null)
                {
                    _targetMesh = skinned.sharedMesh;
                }
                if (_targetMesh == null)
                {
                    var mf = GetComponent<MeshFilter>();
                    if (mf != null) _targetMesh = mf.sharedMesh;
                }
            }

            if (_targetMesh != null)
            {
                // Mesh.vertices returns a new array on each read, so the restore copy and the
                // working copy are separate arrays.
                _originalVertices = _targetMesh.vertices;
                _targetVertices = _targetMesh.vertices;
                _targetNormals = _targetMesh.normals;
            }
        }

        /// <summary>
        /// 还原Target
        /// </summary>
        private void ResumeTarget()
        {
            if (_targetMesh == null)
            {
                return;
            }

            _targetMesh.vertices = _originalVertices;
            _targetMesh.RecalculateNormals();
            // Clearing the reference makes later Clean calls do nothing, and makes the next Init
            // look the mesh up again.
            _targetMesh = null;
        }

        public Camera TargetCamera { get { return _targetCamera; } }
        #endregion

        public void Init(DIYMeshCutData cutData, int lineId, DIYCanvasLine linePrefab, Camera targetCamera)
        {
            // Must run before the cut line is built, because it fills the vertex and normal arrays
            // the line receives.
            InitTarget();
            _cutData = cutData;
            _targetCamera = targetCamera;

            // init cut line
            _cutLine = new DIYMeshCutLine
            {
                Id = lineId,
                Vertices = _targetVertices,
                Normals = _targetNormals,
                CutData = _cutData,
                LineParent = transform,
                LinePrefab = linePrefab,
                LineTileLength = _cutLineTileLength,
                TargetCamera = _targetCamera,
            };
            _cutLine.OnCutEnd += OnLineCutEnd;
            _cutLine.Init();
            _isOver = false;
        }

        public void Clean()
        {
            ResumeTarget();
        }

        private void UpdateLineVertices()
        {
            _targetMesh.vertices = _targetVertices;
            _targetMesh.RecalculateNormals();
            _targetMesh.RecalculateBounds();
        }

        [Inject] public FTUEGuideSignal ftueGuideSignal { get; set; }

        #region Cut
        public bool PrepareCut(Vector3 screenPos)
        {
            if (_isOver) return false;

            return _cutLine.PrepareCutParts(screenPos);
        }

        public float DecideCut(Vector3 screenPos)
        {
            ftueGuideSignal.Dispatch((int)eFIGUE.DIY_First_Cut, false);
            return _cutLine.DecideCutPart(screenPos);
        }

        public bool Cut(Vector3 screenPos)
        {
            if (_isOver)
                return false;
            // The step length is _cutVelocity times the frame time; at 1 and 60 frames per second
            // that is about 0.0167. If the line reports no change, the mesh is left untouched.
            if (!_cutLine.Cut(_cutVelocity * Time.deltaTime, screenPos))
                return false;

            UpdateLineVertices();
            // Once this is true, PrepareCut and Cut refuse any further input.
            _isOver = _cutLine.IsCutOver;
            return true;
        }

        public void CutEnd()
        {
            _cutLine.CutEnd();
            if (_isOver)
                MoveOut();
        }

        public void CancelCut()
        {
            _cutLine.CancelCut();
        }

        public bool IsCutOver { get { return _isOver; } }

        public DIYMeshCutPoint CurrCutPoint { get { return _cutLine.CurrCutPoint; } }
        #endregion

        private bool _isOver;
        private bool _isOut;

        public event Action<DIYMeshCutter> OnMoveOut;

        private void MoveOut()
        {
            // Guard so the move-out sequence starts only once.
            if (_isOut)
                return;

            _isOut = true;
            // After half a second a sound plays, then the object tweens to the cut data's
            // MoveOutOffset over one second, and OnMoveOut fires when the tween ends.
            StartCoroutine(TallenorWait.WaitForTime(0.5f, () =>
            {
                TallenorAudio.PlaySound(GameAudioData.DIY_Cut_MoveingOut, false);
                LeanTween.moveLocal(gameObject, _cutData.MoveOutOffset, 1.0f).setOnComplete(() =>
                {
                    if (OnMoveOut != null)
                        OnMoveOut(this);
                });
            }));
        }

        [Inject] public DIYVideoRecordCutTickSignal RecordCutTickSignal { get; set; }

        private void OnLineCutEnd(DIYMeshCutInfo cutInfo)
        {
            RecordCutPoint(cutInfo);
        }

        private void RecordCutPoint(DIYMeshCutInfo cutInfo)
        {
            if (cutInfo == null)
                return;
            DIYMeshCutPartLine partLine = cutInfo.PartLine;
            // IsForward selects the front cut point; otherwise the back one is used.
            DIYMeshCutPoint cutPoint = cutInfo.IsForward ? partLine.FrontCutPoint : partLine.BackCutPoint;
            // Length is what this stroke cut: the cut point's total length now, minus the total
            // recorded when the stroke began.
            DIYVideoCutTickData tickData = new DIYVideoCutTickData
            {
                LineId = _cutLine.Id,
                PartId = partLine.Id,
                IsForward = cutInfo.IsForward,
                Length = cutPoint.TotalLength - cutInfo.StartLength,
                Duration = Time.time - cutInfo.StartTime,
            };
            RecordCutTickSignal.Dispatch(tickData);
        }
    }
}
