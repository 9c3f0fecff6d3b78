/*
 * Bindings are added after the base module's and removed before the base cleanup runs; the data
 * hooks only call the base.
 */
using ZenmeNia;

namespace Game
{

    /// <summary>
    /// Face variant of the makeup module: identical bindings to the eyes module, but
    /// ITallenorMakeupData is GameMakeupFaceData.
    /// </summary>
    public class GameMakeupSceneFaceModule : TallenorMakeupSceneModule
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<MakeupCategoryClickSignal>();
            Bind<MakeupItemDragStartSignal>();
            // Cross-context binding lets views outside this module receive the face data through
            // ITallenorMakeupData.
            BindType<ITallenorMakeupData, GameMakeupFaceData>().CrossContext();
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
