/*
 * Registers the dress-up scene's three signals and two data bindings with the scene module.
 * InitSignals and InitDatas bind their types after the base setup. CleanSignals unbinds the
 * signals before the base cleanup, while CleanDatas runs the base cleanup first.
 */
using ZenmeNia;
using Game;

/// <summary>
/// Carries the category button that was clicked. The UI control and the guide controller both
/// listen to it.
/// </summary>
public class TallenorDressupCategoryBtnClickSignal : strange.extensions.signal.impl.Signal<TallenorDressupCategoryButton> { }
/// <summary>
/// Carries the clicked item tile, so listeners can read its DressupItemData.
/// </summary>
public class TallenorDressupItemBtnClickSignal : strange.extensions.signal.impl.Signal<TallenorDressupItemButton> { }
/// <summary>
/// Raised by UpdateItemList once a category's items have been rebuilt and input has been restored.
/// </summary>
public class GameDressupCategoryBtnLoadFinishSignal : strange.extensions.signal.impl.Signal<TallenorDressupCategoryData> { }

public class GameDressUpSceneModule : TallenorSceneModuleBase
{
    protected override void InitSignals()
    {
        base.InitSignals();
        Bind<TallenorDressupCategoryBtnClickSignal>();
        Bind<TallenorDressupItemBtnClickSignal>();
        Bind<GameDressupCategoryBtnLoadFinishSignal>();
    }

    protected override void CleanSignals()
    {
        Unbind<TallenorDressupCategoryBtnClickSignal>();
        Unbind<TallenorDressupItemBtnClickSignal>();
        Unbind<GameDressupCategoryBtnLoadFinishSignal>();
        base.CleanSignals();
    }

    protected override void InitDatas()
    {
        base.InitDatas();
        Bind<TallenorDressupData>();
        Bind<GameDressupSceneManage>();
    }

    protected override void CleanDatas()
    {
        base.CleanDatas();
        Unbind<TallenorDressupData>();
        Unbind<GameDressupSceneManage>();
    }
}
