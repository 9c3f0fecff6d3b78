using System;
using strange.extensions.signal.impl;

namespace Game
{
    /// <summary>
    /// A star of the contest score was collected.
    /// </summary>
    public class GameCollectStarSignal : Signal
    {
    }

    /// <summary>
    /// Saves the image file at the path to the device gallery, then answers whether it worked.
    /// </summary>
    public class SaveImageSignal : Signal<string, Action<bool>>
    {
    }

    /// <summary>
    /// A store button was used; the payload names the action, e.g. "Close".
    /// </summary>
    public class StoreClickSignal : Signal<string>
    {
    }
}
