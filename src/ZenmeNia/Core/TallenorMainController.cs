/*
 * Keeps one controller alive across scene loads and routes scene switches, popups, the back key
 * and touch gestures through it. EnterScene sets sceneSwitchControl, leaves the current scene,
 * closes popups, cleans the scene module and loads the new scene. The new scene's base class then
 * calls OnSceneStart and later OnSceneReady, which clears sceneSwitchControl. While it is set,
 * TouchEnable reads false, the back key is ignored and a second EnterScene is dropped. Popups are
 * made from prefab paths and registered under keys from TallenorPopupTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZenmeNia
{
    /// <summary>
    /// The persistent controller: scene switching, popups, touch gate, back key and the device services.
    /// </summary>
    public class TallenorMainController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first controller's Awake; later controllers destroy themselves.
        /// </summary>
        private static TallenorMainController s_Instance;

        public static TallenorMainController Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    // AddComponent runs Awake immediately, which sets s_Instance, so the getter
                    // returns the new controller.
                    new GameObject("TallenorMainController").AddComponent<TallenorMainController>();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// CurSceneID changes in EnterScene before the load, and FrontSceneID keeps the scene left
        /// behind, which the scene lock popup goes back to.
        /// </summary>
        public static TallenorSceneID CurSceneID { get; private set; }
        public static TallenorSceneID FrontSceneID { get; private set; }
        /// <summary>
        /// Non-null from EnterScene until the new scene calls OnSceneReady.
        /// </summary>
        public static TallenorSceneSwitchControl sceneSwitchControl { get; private set; }

        public static Camera UICamera { get { return Instance.m_UICamera; } }
        public static TallenorFingerControl FingerControl { get { return Instance.m_FingerControl; } }
        public static TallenorPluginManager PluginManager { get { return Instance.m_PluginManager; } }
        public static TallenorAdsControl AdsControl { get { return Instance.m_AdsControl; } }

        public TallenorPopupManager popManager { get; private set; }

        public bool TouchEnable
        {
            // For example, with m_TouchEnable true, this still reads false while a scene switch
            // runs.
            get { return m_TouchEnable && sceneSwitchControl == null; }
            set { m_TouchEnable = value; }
        }

        private bool m_TouchEnable = true;
        private Camera m_UICamera;
        private Camera m_DialogCamera;
        private TallenorFingerControl m_FingerControl;
        private TallenorPluginManager m_PluginManager;
        private TallenorAdsControl m_AdsControl;
        private TallenorGenericSceneBase m_CurScene;

        private void Awake()
        {
            // A later controller, such as one placed in a loaded scene, destroys itself so the
            // first one keeps its state.
            if (s_Instance != null && s_Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            s_Instance = this;
            // Static state outlives a controller, so a new instance starts with no switch in
            // progress.
            sceneSwitchControl = null;
            DontDestroyOnLoad(gameObject);
            popManager = new TallenorPopupManager();
            m_PluginManager = new TallenorPluginManager();
            m_AdsControl = new TallenorAdsControl();

            GameObject cameraObject = new GameObject("UICamera");
            cameraObject.transform.SetParent(transform, false);
            m_UICamera = cameraObject.AddComponent<Camera>();
            // The scenes' UI camera, tagged as such: orthographic, a canvas unit a screen pixel.
            cameraObject.tag = "UICamera";
            m_UICamera.orthographic = true;
            // The orthographic size is half the view height, so a 1080 pixel screen gives 540; the
            // size is read once here and does not follow later resolution changes.
            m_UICamera.orthographicSize = Screen.height / 2f;

            // The popups' canvas camera: orthographic, a canvas unit a screen pixel.
            GameObject dialogCameraObject = new GameObject("DialogCanvas Camera");
            dialogCameraObject.transform.SetParent(transform, false);
            m_DialogCamera = dialogCameraObject.AddComponent<Camera>();
            m_DialogCamera.orthographic = true;
            // Same sizing as the UI camera, taken from the screen height at Awake.
            m_DialogCamera.orthographicSize = Screen.height / 2f;

            GameObject fingerObject = new GameObject("FingerControl");
            fingerObject.transform.SetParent(transform, false);
            m_FingerControl = fingerObject.AddComponent<TallenorFingerControl>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackKey();
            }
        }

        private void OnBackKey()
        {
            // Back is ignored while a scene switch is in progress.
            if (sceneSwitchControl != null)
            {
                return;
            }
            IBackButtonService backService = TallenorRoot.GetInstance<IBackButtonService>();
            // The bound back button service gets the first chance, and returning true consumes the
            // key.
            if (backService != null && backService.HandleBackButtonPress())
            {
                return;
            }
            // Otherwise the newest popup handles back, and the scene handles it only when no popup
            // is open.
            TallenorGenericPopupBase popup = popManager.Top;
            if (popup != null)
            {
                popup.PressBack();
            }
            else if (m_CurScene != null)
            {
                m_CurScene.PressBack();
            }
        }

        public static string GetSceneName(TallenorSceneID id)
        {
            // The prefix test is ordinal, so every id whose name begins with Dressup loads the one
            // Dressup scene, and MakeupEyes, for example, loads Makeup; any other id loads the
            // scene named after it.
            if (id.ToString().StartsWith("Dressup", StringComparison.Ordinal))
            {
                return "Dressup";
            }
            if (id == TallenorSceneID.Makeup || id == TallenorSceneID.MakeupFace || id == TallenorSceneID.MakeupEyes)
            {
                return "Makeup";
            }
            return id.ToString();
        }

        public static void EnterScene(TallenorSceneID sceneId)
        {
            // A request made during a switch is dropped, not queued.
            if (sceneSwitchControl != null)
            {
                return;
            }
            TallenorMainController controller = Instance;
            // Set before anything else, so calls made during Leave cannot start a second switch.
            sceneSwitchControl = new TallenorSceneSwitchControl();

            TallenorGenericSceneBase scene = controller.m_CurScene;
            if (scene != null)
            {
                try
                {
                    // Exceptions are logged so the switch still finishes and the lock is cleared
                    // by the next scene.
                    scene.Leave();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            // Cleared so the back key and OnSceneStart see no stale scene while loading.
            controller.m_CurScene = null;
            // Touch switched off by the old scene does not carry over.
            controller.m_TouchEnable = true;
            // Popups are dismissed directly, so none of them dispatches its closed key.
            controller.popManager.CloseAllModals();
            TallenorSceneModuleBase.CleanCurrent();

            // Going from Map to Makeup, for example, gives FrontSceneID Map and CurSceneID Makeup.
            FrontSceneID = CurSceneID;
            CurSceneID = sceneId;
            // A LoadScene call in single mode replaces the loaded scenes, and the load finishes on
            // a later frame.
            SceneManager.LoadScene(GetSceneName(sceneId));
        }

        internal static void OnSceneStart(TallenorGenericSceneBase scene)
        {
            Instance.m_CurScene = scene;
        }

        internal static void OnSceneReady()
        {
            sceneSwitchControl = null;
        }

        public void PauseGame()
        {
            // Popup tweens ignore time scale, so they still animate while paused.
            Time.timeScale = 0f;
        }

        public void ResumeGame()
        {
            Time.timeScale = 1f;
        }

        public static T ShowPopup<T>(string prefabPath) where T : TallenorGenericPopupBase
        {
            // Loaded with no parent; the prefab's own canvas is then pointed at the dialog camera.
            T popup = TallenorLoad.Instantiate<T>(prefabPath, null, TallenorLoad.TransStayOption.Local);
            // Popups show on the dialog canvas.
            popup.GetComponentInParent<Canvas>().worldCamera = Instance.m_DialogCamera;
            // The key from the table is used only when the prefab has none.
            Instance.popManager.Register(popup, TallenorPopupTable.GetKey(prefabPath));
            return popup;
        }

        public static void ShowPopup(string prefabPath, IModalMaskType mask, TallenorAudioID audio = TallenorAudioID.None)
        {
            if (audio != TallenorAudioID.None)
            {
                // The sound plays before the popup is created.
                TallenorAudio.PlaySound(audio);
            }
            // Builds ShowPopup<T> for the type listed in TallenorPopupTable, so the prefab's
            // component of that type is returned; an unlisted path uses the base type.
            Func<string, TallenorGenericPopupBase> show = ShowPopup<TallenorGenericPopupBase>;
            show.Method.GetGenericMethodDefinition().MakeGenericMethod(TallenorPopupTable.GetPopupType(prefabPath)).Invoke(null, new object[] { prefabPath });
        }

        public static void ShowSceneLockPopup(TallenorStoreID storeId, Action onClosed = null)
        {
            TallenorStorePopup popup = ShowPopup<TallenorStorePopup>("SceneLock");
            // Assigned right after instantiation, before the popup's Start runs Init, so Init
            // already sees the store id.
            popup.StoreID = storeId;
            // Closed unbought, the lock leaves the sold scene for the one the player came from, unless the caller says what to do.
            popup.OnClosed = onClosed ?? (() =>
            {
                // Purchase is checked when the popup closes, not when it opens.
                if (!TallenorRoot.GetInstance<TallenorStoreControl>().IsPurchased(storeId))
                {
                    EnterScene(FrontSceneID);
                }
            });
        }

        public void ShowMainStorePopup(Vector3 fromWorldPos, TallenorStoreID storeId = TallenorStoreID.None)
        {
            ShowPopup<TallenorMainStorePopup>("MainStore");
        }

        public void ShowMiniStorePopup(TallenorStoreID storeId, TallenorMiniStoreOpenType openType)
        {
            // StoreID is set before the popup's Start, as in ShowSceneLockPopup.
            ShowPopup<TallenorStorePopup>("MiniStore").StoreID = storeId;
        }
    }

    /// <summary>
    /// Present while a scene switch runs.
    /// </summary>
    public class TallenorSceneSwitchControl
    {
    }

    /// <summary>
    /// The open popups, newest last.
    /// </summary>
    public class TallenorPopupManager
    {
        /// <summary>
        /// Register appends, so the newest popup is last.
        /// </summary>
        private readonly List<TallenorGenericPopupBase> m_Popups = new List<TallenorGenericPopupBase>();

        internal TallenorGenericPopupBase Top
        {
            get
            {
                // Destroyed Unity objects compare equal to null, so entries for popups already
                // destroyed are pruned on each read.
                m_Popups.RemoveAll(p => p == null);
                return m_Popups.Count > 0 ? m_Popups[m_Popups.Count - 1] : null;
            }
        }

        internal bool HasPopup
        {
            // Goes through Top, so destroyed popups do not count as open.
            get { return Top != null; }
        }

        public void Add(AppModalHandle handle)
        {
            // The handle's Name is used as the prefab path.
            TallenorMainController.ShowPopup(handle.Name, handle.MaskType);
        }

        // Overriding: shown over the open popups at once (the rename popup opens over the leaderboard, whose rows then show the name).
        public void Add(AppModalHandle handle, bool isOverriding, bool force)
        {
            Add(handle);
        }

        public void CloseAllModals()
        {
            // Iterates over a copy because Dismiss calls Remove, which changes m_Popups.
            foreach (TallenorGenericPopupBase popup in m_Popups.ToArray())
            {
                if (popup != null)
                {
                    popup.Dismiss();
                }
            }
            // Also drops any null entries left in the list.
            m_Popups.Clear();
        }

        internal void Register(TallenorGenericPopupBase popup, string key)
        {
            // A key set on the prefab is kept; only an empty key takes the table key.
            if (string.IsNullOrEmpty(popup.PopupKey))
            {
                popup.PopupKey = key;
            }
            m_Popups.Add(popup);
        }

        internal void Remove(TallenorGenericPopupBase popup)
        {
            m_Popups.Remove(popup);
        }
    }

    /// <summary>
    /// What each popup prefab carries: its component and its close key. Paths not listed carry the plain popup base
    /// and use their last path part as key.
    /// </summary>
    internal static class TallenorPopupTable
    {
        /// <summary>
        /// Matching is case-insensitive; entry 0 is a type name and entry 1 is the close key.
        /// </summary>
        private static readonly Dictionary<string, string[]> s_Popups = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "UIPrefabs/Panel_Bonus", new[] { "Game.ContestBonusPanel", "ContestBonus" } },
            { "UIPrefabs/Panel_Preview", new[] { "Game.ContestPreviewPanel", "PanelPreview" } },
            { "UIPrefabs/Panel_Uploading", new[] { "Game.ContestUploadingPanel", "ContestUploading" } },
            { "Panel_RateUSPop", new[] { "GameRateUsPopup", "RateUSPanel" } },
            { "Store_Special", new[] { "SpecialOfferControl", "SpecialStore" } },
            { "RankPopup", new[] { "RankPopupControl", "RankPopup" } },
            { "ProfilePopup", new[] { "ProfilePopup", "ProfilePopup" } },
            { "SelectCountryPopup", new[] { "SelectCountryPopup", "SelectCountryPopup" } },
            { "RoleSelectPopup", new[] { "RoleSelectPopupControl", "RoleSelectPopup" } },
            { "ShapingNamePopup", new[] { "ShapingNamePopup", "ShapingNamePopup" } },
            { "RoleNameSetPopupView", new[] { "RoleNameSetPopupView", "RoleNameSetPopupView" } },
            { "diy/drawing_board_popup", new[] { "Game.DIY.DIYDrawingBoardPopup", "DrawingBoard" } },
        };

        internal static Type GetPopupType(string path)
        {
            string[] entry;
            // Assembly.GetType returns null for a name not found in this assembly, and that null
            // falls back to the base popup type.
            Type type = s_Popups.TryGetValue(path, out entry) ? typeof(TallenorPopupTable).Assembly.GetType(entry[0]) : null;
            return type ?? typeof(TallenorGenericPopupBase);
        }

        internal static string GetKey(string path)
        {
            string[] entry;
            if (s_Popups.TryGetValue(path, out entry))
            {
                return entry[1];
            }
            int slash = path.LastIndexOf('/');
            // For example, "a/b/C" gives "C", and "SceneLock" has no slash, so it is its own key.
            return slash < 0 ? path : path.Substring(slash + 1);
        }
    }

    /// <summary>
    /// The finger-gesture host: turns the recognizers' gestures into the gesture signals while touch is on.
    /// </summary>
    public class TallenorFingerControl : MonoBehaviour
    {
        /// <summary>
        /// When true, gestures pass even with touch off or a popup open.
        /// </summary>
        public bool ForceEnable { get; set; }

        private void Awake()
        {
            gameObject.AddComponent<DragRecognizer>().OnGesture += g => Dispatch<DragGestureSignal, DragGesture>(g);
            DragRecognizer twoFingerDrag = gameObject.AddComponent<DragRecognizer>();
            // A second drag recognizer that fires only for two-finger drags.
            twoFingerDrag.RequiredFingerCount = 2;
            twoFingerDrag.OnGesture += g => Dispatch<TwoFingerDragGestureSignal, DragGesture>(g);
            gameObject.AddComponent<PinchRecognizer>().OnGesture += g => Dispatch<PinchGestureSignal, PinchGesture>(g);
            gameObject.AddComponent<TapRecognizer>().OnGesture += g => Dispatch<TapGestureSignal, TapGesture>(g);
            gameObject.AddComponent<FingerDownDetector>().OnFingerDown += e => Dispatch<DownEventSignal, FingerDownEvent>(e);
            gameObject.AddComponent<FingerUpDetector>().OnFingerUp += e => Dispatch<UpEventSignal, FingerUpEvent>(e);
        }

        private void Dispatch<TSignal, T>(T gesture) where TSignal : strange.extensions.signal.impl.Signal<T>
        {
            TallenorMainController controller = TallenorMainController.Instance;
            // With ForceEnable false, a gesture made while a popup is open or a scene switch runs
            // is dropped.
            if (!ForceEnable && (!controller.TouchEnable || controller.popManager.HasPopup))
            {
                return;
            }
            // The signal is resolved on each dispatch; a null result skips it.
            TSignal signal = TallenorRoot.GetInstance<TSignal>();
            if (signal != null)
            {
                signal.Dispatch(gesture);
            }
        }
    }

    /// <summary>
    /// Device permissions and camera orientation; every permission is granted.
    /// </summary>
    public class TallenorPluginManager
    {
        /// <summary>
        /// All four scale factors are constant 1.
        /// </summary>
        public float BackCamScaleXReverse { get { return 1f; } }
        public float BackCamScaleYReverse { get { return 1f; } }
        public float FrontCamScaleXReverse { get { return 1f; } }
        public float FrontCamScaleYReverse { get { return 1f; } }

        public IEnumerator RequestPermission(string permission, string rationale, Action<bool> onResult)
        {
            if (onResult != null)
            {
                // The callback runs immediately with true, before the coroutine's first step ends.
                onResult(true);
            }
            yield break;
        }

        /// <summary>
        /// Registers with the device, then asks the bound notification commands to schedule.
        /// </summary>
        public void RegisterNotifications()
        {
            // Registers with the device first, then asks the bound commands to schedule
            // notifications.
            TallenorLocalNotification.Register();
            TallenorRoot.GetInstance<RequestGeneralLocalNotificationSignal>().Dispatch();
        }
    }

    /// <summary>
    /// Ads: no ad is ever ready, so an interstitial returns at once and no rewarded video is ever requested.
    /// </summary>
    public class TallenorAdsControl
    {
        public bool IsRVRequesting { get { return false; } }

        public IEnumerator showInterstitial(ApplicationLocation location, Action onFinished)
        {
            if (onFinished != null)
            {
                // The callback runs immediately, and the coroutine ends without waiting a frame.
                onFinished();
            }
            yield break;
        }
    }
}
