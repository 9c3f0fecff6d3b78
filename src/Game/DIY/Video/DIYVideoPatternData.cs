/*
 * Records a pattern-style step as ticks. DIYVideoContentData uses this type for pattern, custom
 * and sticker steps. Each tick names a pattern, a tick type, an item, a canvas, a transform and an
 * angle; durations add up into TotalDuration, and HasContent needs at least one tick.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Video {
    public class DIYVideoPatternData : DIYVideoStepData {
        public List<DIYVideoPatternTickData> TickDatas = new List<DIYVideoPatternTickData>();

        public DIYVideoPatternData() {
        }

        /// <summary>
        /// Use this rather than TickDatas.Add so TotalDuration stays equal to the sum of tick
        /// durations.
        /// </summary>
        public void AddTickData(DIYVideoPatternTickData tickData) {
            this.AddTickData(tickData, this.TickDatas);
        }

        [JsonIgnore]
        public override bool HasContent {
            get {
                return TickDatas.Count > 0;
            }
        }
    }

    public class DIYVideoPatternTickData : DIYVideoStepTickData {

        public string PatternId = string.Empty;

        public DIYVideoTickType TickType;

        public int ItemId;

        public int CanvasId;

        public TallenorTransformInfo TransformInfo;

        public float TargetAngle;
    }
}
