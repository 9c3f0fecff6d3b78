using strange.extensions.signal.impl;
using Game;

namespace ZenmeNia
{
    /// <summary>
    /// false: the scene is still initialising, keep the loading; true: the scene is ready.
    /// </summary>
    public class TallenorSceneInitFinishSignal : Signal<bool>
    {
    }

    /// <summary>
    /// Dispatched with the popup's key when a popup closes.
    /// </summary>
    public class TallenorPopupClosedSignal : Signal<string>
    {
    }

    /// <summary>
    /// Dispatched by every button click; scenes, popups and views filter by id or key.
    /// </summary>
    public class TallenorUIButtonClickSignal : Signal<TallenorUINormalButton>
    {
    }

    /// <summary>
    /// Asks the matching active button to perform a click.
    /// </summary>
    public class TallenorUIButtonTriggerClickSignal : Signal<TallenorUIButtonIDProperty>
    {
    }
}
