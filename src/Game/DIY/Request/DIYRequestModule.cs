/*
 * Registers the DIY request feature with its module. There are twelve request signals, and the
 * config and data singletons are bound as values. The clean-up methods unbind the same types.
 * Bindings are added after the base setup and removed before the base clean-up, so this module's
 * entries sit inside the base lifecycle.
 */
using ZenmeNia;
using UnityEngine;

namespace Game.DIY.Request
{
    public class DIYRequestModule : TallenorModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();

            Bind<DIYRequestSystemStartupSignal>();
            Bind<DIYRequestSystemProcessFinishSignal>();
            Bind<DIYRequestContentAmountChangedSignal>();
            Bind<DIYRequestShowReminderSignal>();
            Bind<DIYRequestHideReminderSignal>();
            Bind<DIYRequestUseContentStepSignal>();
            Bind<DIYRequestUnUseContentStepSignal>();
            Bind<DIYRequestResetContentStepUsageSignal>();
            Bind<DIYRequestHoldContentStepUsageSignal>();
            Bind<DIYRequestResetContentUsageSignal>();
            Bind<DIYRequestCommitContentUsageSignal>();
            Bind<DIYRequestContentStepClickSignal>();
        }

        protected override void CleanSignals()
        {
            Unbind<DIYRequestSystemStartupSignal>();
            Unbind<DIYRequestSystemProcessFinishSignal>();
            Unbind<DIYRequestContentAmountChangedSignal>();
            Unbind<DIYRequestShowReminderSignal>();
            Unbind<DIYRequestHideReminderSignal>();
            Unbind<DIYRequestUseContentStepSignal>();
            Unbind<DIYRequestUnUseContentStepSignal>();
            Unbind<DIYRequestResetContentStepUsageSignal>();
            Unbind<DIYRequestHoldContentStepUsageSignal>();
            Unbind<DIYRequestResetContentUsageSignal>();
            Unbind<DIYRequestCommitContentUsageSignal>();
            Unbind<DIYRequestContentStepClickSignal>();

            base.CleanSignals();
        }

        protected override void InitDatas()
        {
            base.InitDatas();

            // Binds the existing singleton instances, so injected consumers share those objects.
            BindValue(DIYRequestConfigData.Instance);
            BindValue(DIYRequestData.Instance);
        }
        
        protected override void CleanDatas()
        {
            Unbind<DIYRequestConfigData>();
            Unbind<DIYRequestData>();

            base.CleanDatas();
        }
    }
}
