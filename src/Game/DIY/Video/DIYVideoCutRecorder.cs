/*
 * Collects one cut step's tick data. StartRecord creates a fresh DIYVideoCutData, each tick raised
 * on the injected cut tick signal is appended to it, and EndRecord hands back that same container.
 */
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoCutRecorder : DIYVideoStepRecorder
    {
        DIYVideoCutData _data;

        public DIYVideoCutRecorder() : base(DIYStepType.Cut){}

        protected override void AddListeners()
        {
            base.AddListeners();

            RecordCutTickSignal.AddListener(OnRecordCutTick);
        }

        protected override void RemoveListeners()
        {
            RecordCutTickSignal.RemoveListener(OnRecordCutTick);

            base.RemoveListeners();
        }

        [Inject]
        public DIYVideoRecordCutTickSignal RecordCutTickSignal { get; set; }

        public override void StartRecord()
        {
            _data = new DIYVideoCutData();
        }

        public override DIYVideoStepData EndRecord()
        {
            return _data;
        }

        /// <summary>
        /// StartRecord must run before the first tick, because _data stays null until then.
        /// </summary>
        private void OnRecordCutTick(DIYVideoCutTickData tickData)
        {
            _data.AddTickData(tickData);
        }
    }
}
