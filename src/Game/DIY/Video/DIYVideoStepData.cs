/*
 * Base for recorded step data. Subclasses keep their own typed tick list and define HasContent,
 * and the shared AddTickData appends a tick and adds its Duration to TotalDuration.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.DIY.Video {
    public abstract class DIYVideoStepData {
        public float TotalDuration;

        public abstract bool HasContent { get; }

        protected void AddTickData<T>(T tickData, List<T> tickDatas) where T : DIYVideoStepTickData {
            tickDatas.Add(tickData);
            // Adding ticks of 0.2 and 0.3 leaves TotalDuration at 0.5. Removing ticks does not
            // lower it.
            this.TotalDuration += tickData.Duration;
        }
    }

    public class DIYVideoStepTickData {
        public float Duration;
    }
}
