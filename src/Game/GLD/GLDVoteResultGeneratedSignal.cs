using strange.extensions.signal.impl;

namespace Game.GLD
{
    /// <summary>
    /// Fired with the generated vote result data.
    /// </summary>
    public class GLDVoteResultGeneratedSignal : Signal<GLDVoteResultData>
    {
    }
}
