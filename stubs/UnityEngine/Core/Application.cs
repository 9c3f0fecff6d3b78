// Stand-in for Unity's Application, RuntimePlatform and UserAuthorization (engine stand-in, stubs/UnityEngine).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum UserAuthorization
    {
        WebCam = 1
    }

    public static class Application
    {
        static string Slashed(string path) => path.Replace('\\', '/');

        public static string persistentDataPath => Slashed(StubEngine.PersistentDataPath);
        public static string dataPath => Slashed(Path.Combine(AppContext.BaseDirectory, "Data"));

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(StubEngine.PersistentDataPath, "cache");
                Directory.CreateDirectory(path);
                return Slashed(path);
            }
        }

        /// <summary>
        /// Fixed here, as are the next two flags; Unity reports the running platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;

        /// <summary>
        /// Only sets a flag; Unity closes the player.
        /// </summary>
        public static void Quit() => StubEngine.QuitRequested = true;

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) => new AsyncOperation();
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
    }
}
