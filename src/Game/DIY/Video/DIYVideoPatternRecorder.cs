/*
 * Pattern-tick recorder whose collected data is filed under the Pattern step type.
 */
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoPatternRecorder : DIYVideoPatternBaseRecorder
    {
        public DIYVideoPatternRecorder() : base(DIYStepType.Pattern){}
    }
}
