/*
 * Binding order mirrors cleanup: signals are bound after the base module's and unbound before base
 * cleanup, and the data overrides only defer to the base.
 */
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// Eyes variant of the makeup module: binds the makeup signals and serves GameMakeupEyesData as
    /// ITallenorMakeupData across contexts.
    /// </summary>
    public class GameMakeupSceneEyesModule : TallenorMakeupSceneModule
    {

        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<MakeupCategoryClickSignal>();
            Bind<MakeupItemDragStartSignal>();
            // CrossContext exposes the eyes data to other contexts, such as the injection in
            // GameMakeupUIControl.
            BindType<ITallenorMakeupData, GameMakeupEyesData>().CrossContext();
            Bind<MakeupItemClickSignal>();
        }

        protected override void CleanSignals()
        {
            Unbind<MakeupCategoryClickSignal>();
            Unbind<MakeupItemDragStartSignal>();
            Unbind<ITallenorMakeupData>();
            Unbind<MakeupItemClickSignal>();
            base.CleanSignals();
        }

        protected override void InitDatas()
        {
            base.InitDatas();

        }

        protected override void CleanDatas()
        {
            base.CleanDatas();
        }

    }
}
