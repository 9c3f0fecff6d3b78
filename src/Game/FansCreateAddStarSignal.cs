/*
 * Signal carrying star count, target score and a score callback.
 */
using strange.extensions.signal.impl;

namespace Game
{
    public class FansCreateAddStarSignal : Signal<int, int, System.Action<int>>
    {
    }
}
