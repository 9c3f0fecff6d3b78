/*
 * Records a paint step by appending each DIYVideoPaintTickData from the injected paint tick signal
 * to a DIYVideoPaintData created in StartRecord. EndRecord returns that object without clearing
 * it, and a later StartRecord replaces it.
 */
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoPaintRecorder : DIYVideoStepRecorder
    {
        DIYVideoPaintData _data;

        public DIYVideoPaintRecorder() : base(DIYStepType.Paint){}

        protected override void AddListeners()
        {
            base.AddListeners();

            RecordPaintTickSignal.AddListener(OnRecordPatternTick);
        }

        protected override void RemoveListeners()
        {
            RecordPaintTickSignal.RemoveListener(OnRecordPatternTick);

            base.RemoveListeners();
        }

        [Inject]
        public DIYVideoRecordPaintTickSignal RecordPaintTickSignal { get; set; }

        public override void StartRecord()
        {
            _data = new DIYVideoPaintData();
        }

        public override DIYVideoStepData EndRecord()
        {
            return _data;
        }

        /// <summary>
        /// A tick that arrives before StartRecord finds _data null and throws.
        /// </summary>
        private void OnRecordPatternTick(DIYVideoPaintTickData tickData)
        {
            _data.AddTickData(tickData);
        }
    }
}
