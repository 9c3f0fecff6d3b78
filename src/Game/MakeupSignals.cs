/*
 * Strange signals that carry the clicked or dragged makeup button between the UI and scene code.
 */
using ZenmeNia;

namespace Game
{
    public class MakeupCategoryClickSignal: strange.extensions.signal.impl.Signal<MakeupCategoryButton>{}

    public class MakeupItemDragStartSignal : strange.extensions.signal.impl.Signal<MakeupItemButton> { }

    public class MakeupItemClickSignal : strange.extensions.signal.impl.Signal<MakeupItemButton> { }

}
