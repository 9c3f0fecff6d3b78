/*
 * Binds a module's types into TallenorRoot's injection and command binders through four init
 * steps, and removes them through the reverse clean. m_State only ever moves from New to Inited to
 * Cleaned, so a cleaned module is never inited again. Sub-modules are added as components on the
 * same game object and bound as values. The scene module subclass keeps a static reference to the
 * latest scene module to init, so the main controller can clean it before a scene switch.
 */
using strange.extensions.injector.api;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A module binds its types into the root injection binder: InitSignals, InitDatas, InitObjects, InitSubModules
    /// when it wakes (or earlier, when the scene manager asks), and the Clean steps in reverse when it is destroyed
    /// (or earlier, when the scene is left). Each Init and each Clean runs once.
    /// </summary>
    public class TallenorModuleBase : MonoBehaviour
    {
        private enum ModuleState
        {
            New,
            Inited,
            Cleaned,
        }

        /// <summary>
        /// Starts as New, the enum's default.
        /// </summary>
        private ModuleState m_State;

        protected virtual void Awake()
        {
            InitModule();
        }

        protected virtual void OnDestroy()
        {
            CleanModule();
        }

        internal void InitModule()
        {
            if (m_State != ModuleState.New)
            {
                return;
            }
            // The state is set before the steps, so a step that leads back into InitModule returns
            // at once.
            m_State = ModuleState.Inited;
            // Initialises the root first so the binders exist before any step binds.
            TallenorRoot.Init();
            InitSignals();
            InitDatas();
            InitObjects();
            InitSubModules();
        }

        internal void CleanModule()
        {
            if (m_State != ModuleState.Inited)
            {
                return;
            }
            m_State = ModuleState.Cleaned;
            // Cleans in the exact reverse of the init order.
            CleanSubModules();
            CleanObjects();
            CleanDatas();
            CleanSignals();
        }

        protected virtual void InitSignals()
        {
        }

        protected virtual void InitDatas()
        {
        }

        protected virtual void InitObjects()
        {
        }

        protected virtual void InitSubModules()
        {
        }

        protected virtual void CleanSubModules()
        {
        }

        protected virtual void CleanObjects()
        {
        }

        protected virtual void CleanDatas()
        {
        }

        protected virtual void CleanSignals()
        {
        }

        protected IInjectionBinding Bind<T>()
        {
            IInjectionBinding binding = TallenorRoot.InjectionBinder.Bind<T>();
            // Component types are bound to the instance FindObjectOfType finds at bind time; other
            // types are bound as a singleton.
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return binding.ToValue(FindObjectOfType(typeof(T)));
            }
            return binding.ToSingleton();
        }

        protected void BindValue<T>(T value)
        {
            TallenorRoot.InjectionBinder.Bind<T>().ToValue(value);
        }

        protected IInjectionBinding BindType<TKey, TValue>()
        {
            return TallenorRoot.InjectionBinder.Bind<TKey>().To<TValue>().ToSingleton();
        }

        protected void BindCommand<TSignal, TCommand>()
        {
            TallenorRoot.CommandBinder.Bind<TSignal>().To<TCommand>();
        }

        protected void Unbind<T>()
        {
            // Clears both binders, since a type may be bound in either.
            TallenorRoot.CommandBinder.Unbind<T>();
            TallenorRoot.InjectionBinder.Unbind<T>();
        }

        protected void BindSubModule<T>() where T : TallenorModuleBase
        {
            // AddComponent runs the new module's Awake, which inits it; the explicit InitModule
            // call then does nothing.
            T module = gameObject.AddComponent<T>();
            module.InitModule();
            BindValue(module);
        }

        protected void UnbindSubModule<T>() where T : TallenorModuleBase
        {
            T module = GetComponent<T>();
            if (module != null)
            {
                module.CleanModule();
                // Destroy is deferred, and the module's OnDestroy later finds it already cleaned.
                Destroy(module);
            }
            Unbind<T>();
        }
    }

    /// <summary>
    /// The module of one scene: binds itself as TallenorSceneModuleBase and finds the scene's manager.
    /// </summary>
    public class TallenorSceneModuleBase : TallenorModuleBase
    {
        /// <summary>
        /// The scene module whose InitSignals ran last.
        /// </summary>
        private static TallenorSceneModuleBase s_Current;
        private TallenorGenericSceneBase m_SceneManager;

        public TallenorGenericSceneBase SceneManager
        {
            get
            {
                // Looked up lazily, and found again if the cached manager has been destroyed.
                if (m_SceneManager == null)
                {
                    m_SceneManager = FindObjectOfType<TallenorGenericSceneBase>();
                }
                return m_SceneManager;
            }
        }

        internal static void CleanCurrent()
        {
            if (s_Current != null)
            {
                s_Current.CleanModule();
            }
        }

        protected override void InitSignals()
        {
            s_Current = this;
            BindValue<TallenorSceneModuleBase>(this);
            base.InitSignals();
        }

        protected override void CleanSignals()
        {
            base.CleanSignals();
            // Only the current module unbinds, so an older module cleaned after a newer one inited
            // leaves the newer binding in place.
            if (s_Current == this)
            {
                s_Current = null;
                Unbind<TallenorSceneModuleBase>();
            }
        }
    }
}
