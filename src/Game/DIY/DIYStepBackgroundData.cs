/*
 * Maps a DIY step to the resource path of its background.
 */
namespace Game.DIY
{
    public class DIYStepBackgroundData
    {
        public DIYStepType StepType;
        public string BgAssetPath = string.Empty;
    }
}
