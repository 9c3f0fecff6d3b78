/*
 * Declares the strange signals of the request feature. Each class is an empty Signal subclass
 * whose type arguments give the payload passed to listeners, such as a step type, or a step type
 * with a string. The startup, process-finish and content-amount signals connect DIYRequestSystem
 * with listeners such as the request badge.
 */
using strange.extensions.signal.impl;

namespace Game.DIY.Request
{
    public class DIYRequestSystemStartupSignal : Signal
    {
    }

    public class DIYRequestSystemProcessFinishSignal : Signal
    {
    }

    public class DIYRequestContentAmountChangedSignal : Signal
    {
    }

    public class DIYRequestShowReminderSignal : Signal<DIYStepType>
    {
    }

    public class DIYRequestHideReminderSignal : Signal
    {
    }

    public class DIYRequestUseContentStepSignal : Signal<DIYStepType, string>
    {
    }

    public class DIYRequestUnUseContentStepSignal : Signal<DIYStepType, string>
    {
    }

    public class DIYRequestResetContentStepUsageSignal : Signal<DIYStepType>
    {
    }

    public class DIYRequestHoldContentStepUsageSignal : Signal<DIYStepType>
    {
    }

    public class DIYRequestResetContentUsageSignal : Signal
    {
    }

    public class DIYRequestCommitContentUsageSignal : Signal
    {
    }

    public class DIYRequestContentStepClickSignal : Signal<DIYRequestContentStepData>
    {
    }
}
