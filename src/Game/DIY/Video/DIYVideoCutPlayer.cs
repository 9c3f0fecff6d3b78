/*
 * Plays the cut step of a recorded DIY video by replaying line-cut ticks on the dressed item's
 * meshes. Prepare loads the cut data at the given index. It then attaches or reuses one
 * DIYVideoMeshCutter per renderer whose name has an entry in ItemData.CutDatas. Play walks the
 * tick list in order, handing each tick to the cutter at its LineId. That cutter calls CutNextTick
 * back when it is done, so ticks run one after another until the list is spent and OnPlayEnd
 * fires. The renderers found on the way also decide what AlignTargetRenderers returns.
 */
using System.Collections.Generic;
using CameraCutscene;
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoCutPlayer : DIYVideoStepPlayer
    {
        public DIYVideoCutPlayer() : base(DIYStepType.Cut, CameraPoint.Cut, DIYTargetItemType.Rough)
        {
        }

        #region AlignTargetRenderers Override

        /// <summary>
        /// Set by InitCutters; a null value makes the property fall back to the base class targets.
        /// </summary>
        private Renderer[] _alignTargetRenderers;
        public override Renderer[] AlignTargetRenderers
        {
            get { return _alignTargetRenderers ?? base.AlignTargetRenderers; }
        }

        #endregion

        #region Data

        private DIYVideoCutData _videoCutData;

        private void InitData(int dataIndex)
        {
            _videoCutData = Owner.ContentData.CutDatas[dataIndex];
        }

        #endregion

        /// <summary>
        /// InitData must run before InitCutters, because InitCutters returns early while
        /// _videoCutData is null.
        /// </summary>
        public override void Prepare(int dataIndex)
        {
            base.Prepare(dataIndex);

            InitData(dataIndex);
            InitCutters();
        }

        public override void Play()
        {
            CutProcess();
        }

        #region Play

        [SerializeField] private DIYCanvasLine _linePrefab;

        private List<DIYVideoMeshCutter> _cutters;
        private int _nextTickIndex;

        private void InitCutters()
        {
            // A fresh list for each prepare; it stays empty when there is no dressed object or no
            // cut data for this index.
            _cutters = new List<DIYVideoMeshCutter>();
            if (DressGo == null || _videoCutData == null)
            {
                return;
            }

            var cutDataDic = ItemData.CutDatas;

            _alignTargetRenderers = null;

            var camera = Owner.SceneCamera;

            var alignTargetRenderers = new List<Renderer>();
            var alignTargetRendererNameHS = new HashSet<string>(ItemData.CutAlignTargetNames);
            Renderer fallbackTargetRenderer = null;
            
            // Only MeshRenderer and SkinnedMeshRenderer take part; any other renderer type is
            // skipped for both align targets and cutters.
            var mRends = DressGo.GetComponentsInChildren<Renderer>();
            foreach (var mRend in mRends)
            {
                if (!(mRend is MeshRenderer || mRend is SkinnedMeshRenderer))
                {
                    continue;
                }

                #region Find alignTargetRenderers
                
                if (alignTargetRendererNameHS.Contains(mRend.name))
                {
                    alignTargetRenderers.Add(mRend);
                }
                
                // The first renderer without cut data, in child search order, becomes the single
                // fallback align target.
                if (!cutDataDic.ContainsKey(mRend.name))
                {
                    if (fallbackTargetRenderer == null)
                    {
                        fallbackTargetRenderer = mRend;
                    }
                }
                
                #endregion

                #region Find cutters
                
                if (!cutDataDic.ContainsKey(mRend.name))
                {
                    continue;
                }

                // An existing cutter is reused as it is. Only a newly added one is initialised,
                // with the index it is about to take in _cutters, which is the index a tick's
                // LineId selects.
                var cutter = mRend.GetComponent<DIYVideoMeshCutter>();
                if (cutter == null)
                {
                    cutter = mRend.gameObject.AddComponent<DIYVideoMeshCutter>();
                    cutter.Init(cutDataDic[mRend.name], _cutters.Count, _linePrefab, camera);
                }

                _cutters.Add(cutter);
                
                #endregion
            }
            
            // Named targets are preferred. Otherwise the single fallback is used, and if every
            // renderer has cut data the base targets are.
            _alignTargetRenderers = alignTargetRenderers.Count > 0
                ? alignTargetRenderers.ToArray()
                : fallbackTargetRenderer != null ? new[]{ fallbackTargetRenderer } : null;
        }

        /// <summary>
        /// Returns the next tick whose LineId is below the cutter count and advances past it,
        /// skipping ticks that point past the cutters. For example, with 2 cutters and LineIds [0,
        /// 5, 1] it yields 0, then 1, then null.
        /// </summary>
        private DIYVideoCutTickData NextTickData
        {
            get
            {
                var tickDatas = _videoCutData.TickDatas;
                if (_nextTickIndex >= tickDatas.Count)
                {
                    return null;
                }

                while (_nextTickIndex < tickDatas.Count)
                {
                    var tickData = tickDatas[_nextTickIndex];
                    if (tickData.LineId < _cutters.Count)
                    {
                        _nextTickIndex ++;
                        return tickData;
                    }

                    _nextTickIndex ++;
                }

                return null;
            }
        }

        /// <summary>
        /// Resetting the index lets the same prepared data play again from its first tick.
        /// </summary>
        private void CutProcess()
        {
            _nextTickIndex = 0;
            CutNextTick();
        }

        private void CutNextTick()
        {
            var tickData = NextTickData;
            if (tickData == null)
            {
                OnPlayEnd();
                return;
            }

            var line = _cutters[tickData.LineId];
            // CutNextTick is passed as the completion callback, which chains the ticks; the speed
            // multiple is passed through unchanged.
            line.CutTick(tickData, PlaySpeedMultiple, CutNextTick);
        }

        #endregion
    }
}
