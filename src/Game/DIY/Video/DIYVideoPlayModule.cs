/*
 * Declares the start, exit and end signals of the DIY video player. It also declares a module that
 * binds these signals and the cutscene sub-module on init and unbinds them on cleanup. Cleanup
 * unbinds its own entries first and then calls the base cleanup, the reverse of the init order.
 */
using CameraCutscene;
using ZenmeNia;
using strange.extensions.signal.impl;

namespace Game.DIY.Video
{
    public class DIYVideoStartPlayerSignal : Signal{}

    public class DIYVideoExitPlayerSignal : Signal{}

    public class DIYVideoPlayerEndSignal : Signal{}

    public class DIYVideoPlayModule : TallenorModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();

            Bind<DIYVideoStartPlayerSignal>();
            Bind<DIYVideoExitPlayerSignal>();
            Bind<DIYVideoPlayerEndSignal>();
        }

        protected override void CleanSignals()
        {
            Unbind<DIYVideoStartPlayerSignal>();
            Unbind<DIYVideoExitPlayerSignal>();
            Unbind<DIYVideoPlayerEndSignal>();

            base.CleanSignals();
        }

        protected override void InitSubModules()
        {
            base.InitSubModules();

            BindSubModule<CutsceneModule>();
        }

        protected override void CleanSubModules()
        {
            UnbindSubModule<CutsceneModule>();

            base.CleanSubModules();
        }
    }
}
