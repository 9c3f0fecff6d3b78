/*
 * Boots the game from its first scene. Awake keeps this object alive across scene loads,
 * initialises the framework root and registers the game's models, signals and services in its
 * injection binder. Only after that does it create the main controller and add the app-level
 * modules to this object. Start runs after every Awake of the scene: it starts the GLD control,
 * gives the customizing control the asset config and then loads the cover scene.
 */
using Game.DIY;
using Game.DIY.Customized;
using Game.DIY.Video;
using Game.GLD;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The object of scene 1: creates the root context with the app-wide bindings, the app-level
    /// modules and the main controller, makes the start-up calls and opens the cover scene.
    /// </summary>
    public class GameRoot : MonoBehaviour
    {
        public const string CoverSceneName = "Cover";

        private void Awake()
        {
            // Keeping this object across scene loads keeps the modules added below alive after
            // LoadScene replaces this scene.
            DontDestroyOnLoad(gameObject);
            // The root is initialised and its framework bindings are made before the game's own
            // bindings use its InjectionBinder.
            TallenorRoot.Init();
            TallenorRoot.BindFramework();

            var binder = TallenorRoot.InjectionBinder;
            // ToSingleton bindings share one instance per binder. The DIY entries below are bound
            // ToValue to their static instances, so injected access and static access reach the
            // same object.
            binder.Bind<GameRoleStateModel>().ToSingleton();
            binder.Bind<GameRecordStateModel>().ToSingleton();
            binder.Bind<GameGlobalData>().ToSingleton();
            binder.Bind<ShapingRoleData>().ToSingleton();
            binder.Bind<DIYConfigData>().ToValue(DIYConfigData.Instance);
            binder.Bind<DIYCustomizedControl>().ToValue(DIYCustomizedControl.Instance);
            binder.Bind<DIYVideoRecordData>().ToValue(DIYVideoRecordData.Instance);
            binder.Bind<FTUEGuideSignal>().ToSingleton();
            binder.Bind<MakeupClearSignal>().ToSingleton();
            binder.Bind<StoreClickSignal>().ToSingleton();
            // Requests for the framework's store config type resolve to the game's
            // StoreConfigData.
            binder.Bind<ZenmeNia.TallenorStoreConfigData>().To<StoreConfigData>().ToSingleton();
            binder.Bind<SaveImageSignal>().ToSingleton();
            // A picture the game saves goes to the device gallery through the plug-in, which answers whether it was saved.
            TallenorRoot.GetInstance<SaveImageSignal>().AddListener((path, done) => done(EtceteraAndroid.saveImageToGallery(path, System.IO.Path.GetFileNameWithoutExtension(path))));
            binder.Bind<PsdkSessionStartSignal>().ToSingleton();
            binder.Bind<LocationClosedSignal>().ToSingleton();
            binder.Bind<ITallenorAudioData>().To<GameAudioData>().ToSingleton();
            binder.Bind<IRateUsService>().To<RateUsService>().ToSingleton();
            binder.Bind<IBackButtonService>().To<BackButtonService>().ToSingleton();

            new GameObject("TallenorMainController").AddComponent<TallenorMainController>();
            gameObject.AddComponent<GLDModule>();
            gameObject.AddComponent<GameGoldModule>();
            gameObject.AddComponent<AsideMudule>();
            gameObject.AddComponent<RankPopupModule>();
            gameObject.AddComponent<FTUEModule>();
        }

        private void Start()
        {
            TallenorRoot.GetInstance<GLDControl>().Startup();
            var customizedControl = TallenorRoot.GetInstance<DIYCustomizedControl>();
            // The asset config holder is handed over before the dress data are added from the
            // asset config.
            customizedControl.AssetConfigHolder = TallenorRoot.GetInstance<TallenorAssetControl>().ConfigHolder;
            customizedControl.AddAllDressDatasInAssetConfig();
            // Loading the cover scene is the last start-up step. This object and its modules stay,
            // because Awake marked the object DontDestroyOnLoad.
            SceneManager.LoadScene(CoverSceneName);
        }
    }
}
