/*
 * Plays the decoration step of a recorded DIY video by replaying decoration ticks at a fixed pace.
 * Prepare builds an id lookup of the configured decoration items and instantiates a
 * DIYVideoDecorationPutter under this object. The putter is given the dressed item's first skinned
 * mesh renderer, the rotation transform and that lookup. Play starts a coroutine that feeds each
 * tick to the putter, waiting between ticks. After the last tick, OnPlayEnd destroys the putter
 * before the base end handling runs.
 */
using System.Collections.Generic;
using System.Collections;
using CameraCutscene;
using ZenmeNia;
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoDecorationPlayer : DIYVideoStepPlayer
    {
        public DIYVideoDecorationPlayer() : base(DIYStepType.Decoration, CameraPoint.Paint, DIYTargetItemType.Final)
        {
        }

        #region Data

        private DIYVideoDecorationData _videoDecorationData;
        private Dictionary<string, DIYDecorationData> _decorationDataDic;

        private void InitDatas(int dataIndex)
        {
            _videoDecorationData = Owner.ContentData.DecorationDatas[dataIndex];

            var decorationDatas = Owner.DIYConfigData.DecorationConfigData.ItemDatas;
            _decorationDataDic = new Dictionary<string, DIYDecorationData>(decorationDatas.Count);
            CollectDecorationDatas(decorationDatas, _decorationDataDic);
        }

        /// <summary>
        /// Keeps the first entry for each Id; later duplicates are skipped instead of making
        /// Dictionary.Add throw.
        /// </summary>
        private void CollectDecorationDatas(List<DIYDecorationData> decorationDatas, Dictionary<string, DIYDecorationData> decorationDataDic)
        {
            foreach (var decoration in decorationDatas)
            {
                if (decorationDataDic.ContainsKey(decoration.Id))
                {
                    continue;
                }

                decorationDataDic.Add(decoration.Id, decoration);
            }
        }

        #endregion

        #region Play

        /// <summary>
        /// Seconds between ticks at normal speed; it is divided by PlaySpeedMultiple when play
        /// starts.
        /// </summary>
        [SerializeField] private float _playInterval = 0.2f;

        [SerializeField] private DIYVideoDecorationPutter _decorationPutterPrefab;

        private DIYVideoDecorationPutter _decorationPutter;

        private void InitPutter()
        {
            // Only the first SkinnedMeshRenderer under the dressed object serves as the attach
            // target for decorations.
            var targetRenderer = DressGo.GetComponentInChildren<SkinnedMeshRenderer>();

            _decorationPutter = TallenorLoad.Instantiate<DIYVideoDecorationPutter>(_decorationPutterPrefab.gameObject, transform, TallenorLoad.TransStayOption.Local);

            _decorationPutter.TargetRenderer = targetRenderer;
            _decorationPutter.RotateTargetTrans = RotateTargetTrans;
            _decorationPutter.DecorationDatas = _decorationDataDic;
        }

        /// <summary>
        /// Returns at once when there is no putter, and clears the field so a second call also
        /// returns.
        /// </summary>
        private void CleanPutter()
        {
            if (_decorationPutter == null)
            {
                return;
            }

            Destroy(_decorationPutter.gameObject);
            _decorationPutter = null;
        }

        private void ApplyDress()
        {
        }

        #endregion

        public override void Prepare(int dataIndex)
        {
            base.Prepare(dataIndex);

            InitDatas(dataIndex);
            InitPutter();
        }

        public override void Play()
        {
            StartCoroutine(DecorationProcess());
        }

        /// <summary>
        /// Order: apply the dress, destroy the putter object, then let the base class handle the
        /// end.
        /// </summary>
        protected override void OnPlayEnd()
        {
            ApplyDress();

            CleanPutter();

            base.OnPlayEnd();
        }

        private IEnumerator DecorationProcess()
        {
            // Computed once per run; for example, 0.2 s at a multiple of 2 gives 0.1 s per tick,
            // so the multiple must be positive for a finite wait.
            var interval = _playInterval / PlaySpeedMultiple;

            foreach (var tickData in _videoDecorationData.TickDatas)
            {
                _decorationPutter.DecorationTick(tickData);
                
                // A wait also follows the last tick, so the step ends one interval after it.
                yield return new WaitForSeconds(interval);
            }

            OnPlayEnd();
        }
    }
}
