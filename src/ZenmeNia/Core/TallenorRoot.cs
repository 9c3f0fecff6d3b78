/*
 * Holds the single StrangeIoC context as static state and hands out its injection and command
 * binders. Every binder access first calls Init, so the context is created on first use and then
 * reused. BindFramework registers shared signals, models and controls as singletons in that
 * context, and GetInstance resolves types through the same binder.
 */
using System;
using strange.extensions.command.api;
using strange.extensions.injector.api;

namespace ZenmeNia
{
    /// <summary>
    /// The one injection context of the game; modules bind into it and every view is injected from it.
    /// </summary>
    public static class TallenorRoot
    {
        public static strange.extensions.context.impl.Context Context { get; private set; }

        /// <summary>
        /// Init runs on each read, so callers need no separate setup step; once a context exists,
        /// Init only re-reads firstContext.
        /// </summary>
        public static IInjectionBinder InjectionBinder
        {
            get
            {
                Init();
                return Context.injectionBinder;
            }
        }

        public static ICommandBinder CommandBinder
        {
            get
            {
                Init();
                return Context.commandBinder;
            }
        }

        /// <summary>
        /// A context is constructed only when the framework has no first context yet; the static
        /// Context then takes whatever the framework reports as its first context.
        /// </summary>
        public static void Init()
        {
            if (strange.extensions.context.impl.Context.firstContext == null)
            {
                new strange.extensions.context.impl.Context();
            }
            Context = strange.extensions.context.impl.Context.firstContext;
        }

        public static T GetInstance<T>()
        {
            return InjectionBinder.GetInstance<T>();
        }

        /// <summary>
        /// Binds the framework's app-wide signals, models and controls that no game module binds.
        /// </summary>
        public static void BindFramework()
        {
            BindSingleton(typeof(TallenorSceneInitFinishSignal));
            BindSingleton(typeof(TallenorPopupClosedSignal));
            BindSingleton(typeof(TallenorUIButtonClickSignal));
            BindSingleton(typeof(TallenorUIButtonTriggerClickSignal));
            BindSingleton(typeof(DragGestureSignal));
            BindSingleton(typeof(PinchGestureSignal));
            BindSingleton(typeof(TapGestureSignal));
            BindSingleton(typeof(TwoFingerDragGestureSignal));
            BindSingleton(typeof(DownEventSignal));
            BindSingleton(typeof(UpEventSignal));
            BindSingleton(typeof(TallenorGlobalRecordModel));
            BindSingleton(typeof(TallenorRoleControl));
            BindSingleton(typeof(TallenorDressStateModel));
            BindSingleton(typeof(TallenorStoreControl));
            BindSingleton(typeof(TallenorStoreUpdateStateSignal));
            BindSingleton(typeof(TallenorAssetControl));
            BindSingleton(typeof(TallenorMakeupPaintSignal));
            BindSingleton(typeof(TallenorMakeupPaintEndSignal));
        }

        /// <summary>
        /// Binding the type to itself with ToSingleton means every injection of it receives one
        /// shared instance.
        /// </summary>
        private static void BindSingleton(Type type)
        {
            InjectionBinder.Bind(type).ToSingleton();
        }
    }
}
