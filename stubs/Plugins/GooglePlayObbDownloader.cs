// Stand-in for the Google Play OBB downloader plug-in (outside library, stubs/Plugins): the store installed the game with its expansion file.
using System.IO;
using UnityEngine;

namespace GooglePlayPublishing.OBB
{
    public enum OBBDownloadState
    {
        STATE_COMPLETED = 5,
        STATE_PAUSED_BY_REQUEST = 7,
        STATE_PAUSED_NEED_CELLULAR_PERMISSION = 9,
        STATE_PAUSED_WIFI_DISABLED = 10,
        STATE_PAUSED_NEED_WIFI = 11
    }

    public static class OBBDownloadStateExtensions
    {
        public static string GetOBBDownloadStateStr(this OBBDownloadState state)
        {
            switch (state)
            {
                case OBBDownloadState.STATE_COMPLETED: return "Download finished";
                case OBBDownloadState.STATE_PAUSED_BY_REQUEST: return "Download paused";
                case OBBDownloadState.STATE_PAUSED_NEED_CELLULAR_PERMISSION: return "Download paused: cellular permission needed";
                case OBBDownloadState.STATE_PAUSED_WIFI_DISABLED: return "Download paused: Wi-Fi is disabled";
                default: return "Download paused: Wi-Fi is unavailable";
            }
        }
    }

    public class DownloadProgressInfo
    {
        public long OverallTotal { get; set; }
        public long OverallProgress { get; set; }
    }

    public interface IGooglePlayObbDownloader
    {
        string PublicKey { get; set; }
        string GetMainOBBPath();
        void FetchOBB();
        DownloadProgressInfo GetDownloadProgressInfo();
        OBBDownloadState GetDownloadState();
        bool GetIsFinish();
        void OnResumeDownload(bool resume);
    }

    public static class GooglePlayObbDownloadManager
    {
        static IGooglePlayObbDownloader downloader;

        public static IGooglePlayObbDownloader GetGooglePlayObbDownloader() => downloader ??= new InstalledObbDownloader();

        class InstalledObbDownloader : IGooglePlayObbDownloader
        {
            public string PublicKey { get; set; }
            /// <summary>
            /// The path is fixed under persistentDataPath and given whether or not a file is there,
            /// whereas the plug-in builds it in the device's expansion-file folder and returns null
            /// when the file is missing.
            /// </summary>
            public string GetMainOBBPath() => Path.Combine(Application.persistentDataPath, "main.obb");
            /// <summary>
            /// Starts no download.
            /// </summary>
            public void FetchOBB()
            {
            }
            public DownloadProgressInfo GetDownloadProgressInfo() => new DownloadProgressInfo();
            public OBBDownloadState GetDownloadState() => OBBDownloadState.STATE_COMPLETED;
            public bool GetIsFinish() => true;
            public void OnResumeDownload(bool resume)
            {
            }
        }
    }
}
