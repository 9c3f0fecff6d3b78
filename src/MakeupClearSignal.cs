using strange.extensions.signal.impl;
using ZenmeNia;

/// <summary>
/// Erase the makeup of this category where the eraser touches.
/// </summary>
public class MakeupClearSignal : Signal<TallenorMakeupCategory>
{
}
