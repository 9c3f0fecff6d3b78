/*
 * Shared recorder for the Pattern, Custom and Sticker step types. All three listen to the same
 * pattern tick signal and gather DIYVideoPatternTickData into one DIYVideoPatternData, which
 * StartRecord creates and EndRecord returns.
 */
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoPatternBaseRecorder : DIYVideoStepRecorder
    {
        DIYVideoPatternData _data;

        /// <summary>
        /// The constructor is protected, so only subclasses create this recorder, and each subclass
        /// fixes its own step type.
        /// </summary>
        protected DIYVideoPatternBaseRecorder(DIYStepType stepType) : base(stepType){}

        protected override void AddListeners()
        {
            base.AddListeners();

            RecordPatternTickSignal.AddListener(OnRecordPatternTick);
        }

        protected override void RemoveListeners()
        {
            RecordPatternTickSignal.RemoveListener(OnRecordPatternTick);

            base.RemoveListeners();
        }

        [Inject]
        public DIYVideoRecordPatternTickSignal RecordPatternTickSignal { get; set; }

        public override void StartRecord()
        {
            _data = new DIYVideoPatternData();
        }

        public override DIYVideoStepData EndRecord()
        {
            return _data;
        }

        private void OnRecordPatternTick(DIYVideoPatternTickData tickData)
        {
            _data.AddTickData(tickData);
        }
    }
}
