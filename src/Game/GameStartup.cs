using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayPublishing.OBB;
using System.Collections;
using TabTale;
using ZenmeNia.Localization;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Game
{
    public class GameStartup : MonoBehaviour {
        private IGooglePlayObbDownloader m_ObbDownloader;
        [SerializeField] private Text m_ProcressText;
        [SerializeField] private Text m_SeverState;
        [SerializeField] private string publicKey;
#if UNITY_ANDROID
        [SerializeField] private GameObject progressPanel;
#endif
        [SerializeField] private StartupLoading m_Loading;
        #region Request Permission

        public const string PERMISSION_READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
        public const string PERMISSION_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
        public const string PERMISSION_CAMERA = "android.permission.CAMERA";

        Dictionary<string, int> mPermissionFlagsMapping = null;
        private bool clickOne = false;
        private readonly string GOOGLE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        string mPermissionRequestFlag = "PermissionRequestFlag";
        bool processing = true;

        #endregion
        void Start()
        {
            Debug.LogError("GameStartup with OBB");
#if UNITY_ANDROID
            InitPermissionFlagMapping();
#endif
            if (string.IsNullOrEmpty(publicKey))
            {
                publicKey = GOOGLE_PUBLIC_KEY;
            }
#if UNITY_ANDROID
            progressPanel.SetActive(true);
#endif
            StartCoroutine(DownLoadObb(()=> { StartCoroutine(Startup()); }));
            
            
        }

        IEnumerator Startup()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            TallenorLanguageSetting.LoadLanguage();
            SceneManager.LoadScene(1);
        }

        IEnumerator DownLoadObb(Action OnloadFinish)
        {
            Debug.LogError("start DownLoadObb");
            AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION");
            int ver = version.GetStatic<int>("SDK_INT");
            
            if (ver == 23 || ver == 24)
            {
                bool res = false;
                while (!res)
                {
                    yield return StartCoroutine(RequestPremission(PERMISSION_WRITE_EXTERNAL_STORAGE, "DiyFashion requires access to external storage in order to install and save game data, such as progress and preferences.",
                        (passed) =>
                        {
                            if(passed)
                            {
                                res = passed;
                            }
                        })
                    );
                }
            }

            
            m_ObbDownloader = GooglePlayObbDownloadManager.GetGooglePlayObbDownloader();
            if (m_ObbDownloader != null)
                m_SeverState.text = m_ObbDownloader.GetDownloadState().GetOBBDownloadStateStr();
            m_ProcressText.text = "Checking assets...";
            if (m_ObbDownloader != null)
            {
                m_ObbDownloader.PublicKey = publicKey;
                
                string mainPath = m_ObbDownloader.GetMainOBBPath();

                if (mainPath == null)
                {
                    m_ObbDownloader.FetchOBB();

                    while (true)
                    {
                        yield return new WaitForSeconds(0.2f);
                        DownloadProgressInfo info = m_ObbDownloader.GetDownloadProgressInfo();

                        OBBDownloadState curState = m_ObbDownloader.GetDownloadState();
                        m_SeverState.text = curState.GetOBBDownloadStateStr();

                        if (info.OverallTotal > 0 && info.OverallProgress > 0)
                        {
                            if (curState == OBBDownloadState.STATE_COMPLETED)
                            {
                                m_ProcressText.text = string.Format("Downloading assets : {0} / {1}", HumanReadableFilesize(info.OverallTotal), HumanReadableFilesize(info.OverallTotal));
                                m_Loading.SetPercent(1f);
                            }
                            else
                            {
                                m_ProcressText.text = string.Format("Downloading assets : {0} / {1}", HumanReadableFilesize(info.OverallProgress), HumanReadableFilesize(info.OverallTotal));
                                m_Loading.SetPercent((float)info.OverallProgress / (float)info.OverallTotal);
                            }

                            if ( m_ObbDownloader.GetMainOBBPath() != null && m_ObbDownloader.GetIsFinish())
                            {
                                m_ProcressText.text = "Extracting files...";
                                yield return new WaitForSeconds(1f);
                                if (OnloadFinish != null)
                                    OnloadFinish();
                                yield break;
                            }
                        }

                        if (curState == OBBDownloadState.STATE_PAUSED_BY_REQUEST ||
                            curState == OBBDownloadState.STATE_PAUSED_NEED_CELLULAR_PERMISSION ||
                            curState == OBBDownloadState.STATE_PAUSED_NEED_WIFI ||
                            curState == OBBDownloadState.STATE_PAUSED_WIFI_DISABLED)
                        {
                            //暫停狀態需要重新開啟下載
                            ResumeDownLoad();
                        }
                    }
                }
                yield return new WaitForSeconds(1f);
                if (OnloadFinish != null)
                    OnloadFinish();
            }
            else
            {
                m_ProcressText.text = "Connecting server failed...";
            }
        }
        private void ResumeDownLoad()
        {
            if (m_ObbDownloader != null)
            {
                m_ObbDownloader.OnResumeDownload(true);
            }
        }
        private string HumanReadableFilesize(float size)
        {
            string[] units = {"B", "KB", "MB", "GB", "TB", "PB"};
            float mod = 1000.0f;
            int i = 0;
            while (size >= mod)
            {
                size /= mod;
                ++i;
            }
            return Mathf.Round(size) + units[i];
        }
        #region public

        #endregion

        #region private

        #region PermissionRequest

        void InitPermissionFlagMapping()
        {
            Debug.LogWarning("SystemInfo.operatingSystem is:" + SystemInfo.operatingSystem);
            int osVersionNumber = 0;
            string osVersion = SystemInfo.operatingSystem.Replace("Android OS ", string.Empty);
            int.TryParse(osVersion.Substring(0, 1), out osVersionNumber);
            if (osVersionNumber >= 4)
            {
                EtceteraAndroid.initTTS();
                EtceteraAndroid.setAlertDialogTheme(2);
            }

            //init mPermissionFlagsMapping
            mPermissionFlagsMapping = new Dictionary<string, int>();
            mPermissionFlagsMapping.Add(PERMISSION_CAMERA, 1);
            mPermissionFlagsMapping.Add(PERMISSION_READ_EXTERNAL_STORAGE, 2);
            mPermissionFlagsMapping.Add(PERMISSION_WRITE_EXTERNAL_STORAGE, 2);
        }

        public IEnumerator RequestPremission(string pPermission, string pRequestRationale, Action<bool> pEndAction)
        {
            bool granted = false;

            Debug.LogWarning("RequestPremission: [" + pPermission + "] " + pRequestRationale);

            if (mPermissionFlagsMapping.ContainsKey(pPermission))
            {
                NoPSDKAndroidPermissionsWrapper wrapper = NoPSDKAndroidPermissionsWrapper.Instance;
                

                bool shouldShowRationale = false;
                bool shouldRequested = true;
                if (wrapper.CheckSelfPermission(pPermission))
                {
                    granted = true;
                    shouldRequested = false;
                }
                else if (wrapper.ShouldShowRequestPermissionRationale(pPermission))
                {
                    Debug.Log("RequestPremission: ShouldShowRequestPermissionRationale -> true");

                    shouldShowRationale = true;
                }
                else if ((PlayerPrefs.GetInt(mPermissionRequestFlag) & mPermissionFlagsMapping[pPermission]) != 0)
                {
                    shouldShowRationale = true;
                    shouldRequested = false;

                    Debug.Log("RequestPremission: already request");
                }

                if (shouldShowRationale)
                {
                    Debug.Log("RequestPremission: show request rationale");
                    string title = "Message";
                    string okButton = "OK";
                    string cancelButton = string.Empty;
                    if (!shouldRequested)
                    {
                        okButton = "Settings";
                        cancelButton = "Cancel";
                    }

                    bool clickOK = false;
                    yield return StartCoroutine(ShowAlert(title, pRequestRationale, okButton, cancelButton, (ok) => { clickOK = ok; }));

                    if (!shouldRequested && clickOK)
                    {
                        Debug.Log("RequestPremission: OpenAppSettings start");

                        OpenAppSettings();
                        yield return new WaitForEndOfFrame();
                        yield return new WaitForEndOfFrame();

                        shouldRequested = true;

                        Debug.Log("RequestPremission: OpenAppSettings end");
                    }
                    else if (!shouldRequested && !clickOK)
                    {
                        Application.Quit();
                    }
                }

                if (shouldRequested)
                {
                    Debug.Log("RequestPremission: request start");
                    bool processing = true;

                    Action<string[], bool[]> requestResultEvent = (permissions, grants) =>
                    {
                        for (int i = 0; i < permissions.Length; i++)
                        {
                            Debug.Log("RequestPremission: [" + permissions[i] + "]<->[" + pPermission + "]: " + grants[i]);
                            if (permissions[i] == pPermission)
                            {
                                granted = grants[i];
                                break;
                            }
                        }
                        processing = false;
                    };

                    wrapper.OnRequestPermissionsResultEvent += requestResultEvent;

                    wrapper.RequestPermissions(new string[] { pPermission });

                    if (Application.platform == RuntimePlatform.Android)
                    {
                        while (processing)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    else
                    {
                        yield return new WaitForSeconds(1f);
                        granted = UnityEngine.Random.value < 0.5f;
                        processing = false;
                    }

                    wrapper.OnRequestPermissionsResultEvent -= requestResultEvent;

                    if (!granted)
                    {
                        int already = PlayerPrefs.GetInt(mPermissionRequestFlag);
                        already |= mPermissionFlagsMapping[pPermission];
                        PlayerPrefs.SetInt(mPermissionRequestFlag, already);
                        PlayerPrefs.Save();
                    }

                    Debug.Log("RequestPremission: request end -> granted: " + granted);
                }
            }

            if (pEndAction != null) {pEndAction (granted);}
        }

        IEnumerator ShowAlert(string pTitle, string pMessage, string pButtonOne, string pButtonTwo, Action<bool> pEndAction = null)
        {
            clickOne = false;
            bool onlyOneButton = string.IsNullOrEmpty(pButtonTwo);
            processing = true;

            Action<string> clickEvent = (button) => { clickOne = (button == pButtonOne); processing = false; };
            Action cancelEvent = () => { clickOne = false; processing = false; };

            EtceteraAndroidManager.alertButtonClickedEvent += clickEvent;
            EtceteraAndroidManager.alertCancelledEvent += cancelEvent;

            if (onlyOneButton)
            {
                EtceteraAndroid.showAlert(pTitle, pMessage, pButtonOne);
            }else
            {
                EtceteraAndroid.showAlert(pTitle, pMessage, pButtonOne, pButtonTwo);
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                while (processing)
                {
                    yield return null;
                }
            }else
            {
                yield return new WaitForSeconds(1f);
                clickOne = UnityEngine.Random.value < 0.5f; ;
                processing = false;
            }


            EtceteraAndroidManager.alertButtonClickedEvent -= clickEvent;
            EtceteraAndroidManager.alertCancelledEvent -= cancelEvent;

            if (pEndAction != null) { pEndAction(clickOne); }
        }

        private void OpenAppSettings()
        {
            AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");


            string setProperty = new AndroidJavaClass("android.provider.Settings").GetStatic<string>("ACTION_APPLICATION_DETAILS_SETTINGS");

            string packageName = currentActivityObject.Call<string>("getPackageName");

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = 
                uriClass.CallStatic<AndroidJavaObject>("parse", "package:" + packageName);

            AndroidJavaObject intentObject =
                new AndroidJavaObject("android.content.Intent", setProperty, uriObject);

            currentActivityObject.Call("startActivity", intentObject);
        }

        #endregion


        #endregion


        void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Application.Quit();
            }

        }
    }
}
