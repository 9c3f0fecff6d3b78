/*
 * Show carries the aside type; the hide bool tells AsideControl whether to destroy itself.
 */
using strange.extensions.signal.impl;

namespace Game
{
    public class AsideShowSignal : Signal<AsideType>
    {
    }

    public class AsideHideSignal : Signal<bool>
    {
    }
}
