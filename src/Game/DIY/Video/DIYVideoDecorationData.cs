/*
 * Records a decoration step as ticks. Each tick names a decoration, a tick type, a target item and
 * triangle index, a transform and a target angle. Tick durations add up into TotalDuration, and
 * HasContent needs at least one tick.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Video {
    public class DIYVideoDecorationData : DIYVideoStepData {
        public List<DIYVideoDecorationTickData> TickDatas = new List<DIYVideoDecorationTickData>();

        public DIYVideoDecorationData() {
        }

        /// <summary>
        /// Use this rather than TickDatas.Add so TotalDuration stays equal to the sum of tick
        /// durations.
        /// </summary>
        public void AddTickData(DIYVideoDecorationTickData tickData) {
            this.AddTickData(tickData, this.TickDatas);
        }

        [JsonIgnore]
        public override bool HasContent {
            get {
                return TickDatas.Count > 0;
            }
        }
    }

    public class DIYVideoDecorationTickData : DIYVideoStepTickData {
        public string DecorationId = string.Empty;

        public DIYVideoTickType TickType;

        public int ItemId;

        public int TriangeIndex;

        public TallenorTransformInfo TransformInfo;

        public float TargetAngle;
    }
}
