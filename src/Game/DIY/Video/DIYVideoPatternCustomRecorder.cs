/*
 * Pattern-tick recorder whose collected data is filed under the Custom step type.
 */
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoPatternCustomRecorder : DIYVideoPatternBaseRecorder
    {
        public DIYVideoPatternCustomRecorder() : base(DIYStepType.Custom){}
    }
}
