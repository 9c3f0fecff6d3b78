/*
 * Names one transition effect entry by its Id for config lookups.
 */
namespace Game.DIY.Video
{
    public class DIYVideoEffectData
    {
        public string Id = string.Empty;
    }
}
