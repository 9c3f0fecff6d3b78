/*
 * Registers the GLD feature with the module base. It binds two signals, the state model, and a
 * GLDControl component found or added on this GameObject. Each Init method calls base first and
 * binds afterwards. Each Clean method unbinds first and calls base last, reversing the setup
 * order.
 */
using ZenmeNia;

namespace Game.GLD
{
    public class GLDModule : TallenorModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            
            Bind<GLDTimerTargetReachedSignal>();
            
            Bind<GLDVoteResultGeneratedSignal>();
        }

        protected override void CleanSignals()
        {
            Unbind<GLDTimerTargetReachedSignal>();
            
            Unbind<GLDVoteResultGeneratedSignal>();
            
            base.CleanSignals();
        }

        protected override void InitDatas()
        {
            base.InitDatas();
            
            Bind<GLDStateModel>();
        }

        protected override void CleanDatas()
        {
            Unbind<GLDStateModel>();

            base.CleanDatas();
        }

        protected override void InitObjects()
        {
            base.InitObjects();
            
            // Reuses an existing GLDControl on this GameObject if there is one, otherwise adds
            // one.
            var control = TallenorLoad.GetOrAddComponent<GLDControl>(gameObject);
            BindValue(control);
        }

        protected override void CleanObjects()
        {
            Unbind<GLDControl>();

            base.CleanObjects();
        }
    }
}
