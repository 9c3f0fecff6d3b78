/*
 * Records a cut step as a list of ticks. Adding ticks through AddTickData also adds each tick's
 * Duration to TotalDuration, and the step counts as having content once it holds one tick.
 */
using System.Collections.Generic;
using LitJson;
using ZenmeNia;

namespace Game.DIY.Video {
    public class DIYVideoCutData : DIYVideoStepData {
        public List<DIYVideoCutTickData> TickDatas = new List<DIYVideoCutTickData>();

        public DIYVideoCutData() {
        }

        /// <summary>
        /// Adding directly to TickDatas skips the TotalDuration update, so use this method instead.
        /// </summary>
        public void AddTickData(DIYVideoCutTickData tickData) {
            this.AddTickData(tickData, this.TickDatas);
        }

        [JsonIgnore]
        public override bool HasContent {
            get {
                return TickDatas.Count > 0;
            }
        }
    }

    public class DIYVideoCutTickData : DIYVideoStepTickData {
        public bool IsForward;

        public int LineId;

        public int PartId;

        public float Length;
    } 
}
