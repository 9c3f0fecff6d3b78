/*
 * Pattern-tick recorder whose collected data is filed under the Sticker step type.
 */
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoStickerRecorder : DIYVideoPatternBaseRecorder
    {
        public DIYVideoStickerRecorder() : base(DIYStepType.Sticker){}
    }
}
