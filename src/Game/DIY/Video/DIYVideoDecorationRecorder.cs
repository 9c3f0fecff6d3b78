/*
 * Records a decoration step. StartRecord makes a new DIYVideoDecorationData, and every
 * DIYVideoDecorationTickData raised on the injected decoration tick signal is appended to it.
 * EndRecord returns that same object, which DIYVideoRecorder files under the Decoration step type.
 */
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoDecorationRecorder : DIYVideoStepRecorder
    {
        DIYVideoDecorationData _data;

        public DIYVideoDecorationRecorder() : base(DIYStepType.Decoration){}

        protected override void AddListeners()
        {
            base.AddListeners();

            RecordDecorationTickSignal.AddListener(OnRecordPatternTick);
        }

        protected override void RemoveListeners()
        {
            // Unsubscribes before the base cleanup, which reverses the order used in AddListeners.
            RecordDecorationTickSignal.RemoveListener(OnRecordPatternTick);

            base.RemoveListeners();
        }

        [Inject]
        public DIYVideoRecordDecorationTickSignal RecordDecorationTickSignal { get; set; }

        public override void StartRecord()
        {
            _data = new DIYVideoDecorationData();
        }

        public override DIYVideoStepData EndRecord()
        {
            return _data;
        }

        private void OnRecordPatternTick(DIYVideoDecorationTickData tickData)
        {
            _data.AddTickData(tickData);
        }
    }
}
