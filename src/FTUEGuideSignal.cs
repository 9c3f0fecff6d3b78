/*
 * Signal carrying a hint index and a show-or-hide flag for guide hints.
 */
using strange.extensions.signal.impl;

public class FTUEGuideSignal : Signal<int, bool>
{
}
