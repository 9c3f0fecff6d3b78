using Game.GLD;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The map's daily bonus sub-module. Its timer (GLDTimerID.DailyGift) lives in the GLD
    /// module, and no daily bonus view exists; it starts that timer when the map opens (a running
    /// timer is kept as it is) and binds the notification request to the GLD notification
    /// command, which schedules the running GLD timers.
    /// </summary>
    public class DailyBonusModule : TallenorModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            BindCommand<RequestGeneralLocalNotificationSignal, GLDNotificationCommand>();
        }

        protected override void InitObjects()
        {
            base.InitObjects();
            TallenorRoot.GetInstance<GLDControl>().TimerUnit.StartTimer(GLDTimerID.DailyGift);
        }

        protected override void CleanSignals()
        {
            Unbind<RequestGeneralLocalNotificationSignal>();
            base.CleanSignals();
        }
    }
}
