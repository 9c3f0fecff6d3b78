/*
 * Registers the aside signals: AsideShowSignal is bound and mapped to AsideShowCommand,
 * AsideHideSignal is bound with no command, and both are unbound on cleanup.
 */
using ZenmeNia;
using TabTale;

namespace Game
{
    public class AsideMudule : TallenorModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<AsideShowSignal>();
            BindCommand<AsideShowSignal, AsideShowCommand>();
            Bind<AsideHideSignal>();
        }

        protected override void CleanSignals()
        {
            base.CleanSignals();
            Unbind<AsideShowSignal>();
            Unbind<AsideHideSignal>();
        }
    }
}
