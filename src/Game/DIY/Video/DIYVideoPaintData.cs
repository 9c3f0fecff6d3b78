/*
 * Records a paint step as ticks, one per stroke segment on a canvas, each with colour, width,
 * angle and points. Tick durations add up into TotalDuration, and HasContent needs at least one
 * tick.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Video {
    public class DIYVideoPaintData : DIYVideoStepData {
        public List<DIYVideoPaintTickData> TickDatas = new List<DIYVideoPaintTickData>();

        public DIYVideoPaintData() {
        }

        /// <summary>
        /// Use this rather than TickDatas.Add so TotalDuration stays equal to the sum of tick
        /// durations.
        /// </summary>
        public void AddTickData(DIYVideoPaintTickData tickData) {
            this.AddTickData(tickData, this.TickDatas);
        }

        [JsonIgnore]
        public override bool HasContent {
            get {
                return TickDatas.Count > 0;
            }
        }
    }

    public class DIYVideoPaintTickData : DIYVideoStepTickData {
        public int CanvasId;

        public float TargetAngle;

        public Color LineColor;

        public float LineWidth;

        public List<Vector3> Points;
    }
}
