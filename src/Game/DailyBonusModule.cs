using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The map's daily bonus sub-module. Its timer (GLDTimerID.DailyGift) lives in the GLD
    /// module, and no daily bonus view exists, so it binds nothing of its own.
    /// </summary>
    public class DailyBonusModule : TallenorModuleBase
    {
    }
}
