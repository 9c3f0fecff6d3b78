using strange.extensions.signal.impl;

namespace Game.GLD
{
    /// <summary>
    /// Fired with the ID of the timer that reached its target.
    /// </summary>
    public class GLDTimerTargetReachedSignal : Signal<GLDTimerID>
    {
    }
}
