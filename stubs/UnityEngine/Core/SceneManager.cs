// Stand-in for Unity's SceneManager and Scene: scenes are the root component lists given to StubEngine.AddScene (engine stand-in, stubs/UnityEngine).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        readonly string m_Name;
        readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex)
        {
            m_Name = name;
            m_BuildIndex = buildIndex;
        }

        /// <summary>
        /// The name is the key given to AddScene as it stands, path and extension included, while
        /// Unity's Scene.name is the bare file name.
        /// </summary>
        public string name => m_Name;
        public int buildIndex => m_Name == null ? -1 : m_BuildIndex;
        public bool IsValid() => m_Name != null;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => StubEngine.s_ActiveScene;

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => StubEngine.RequestScene(sceneBuildIndex, mode, false, sceneBuildIndex.ToString());
        public static void LoadScene(string sceneName, LoadSceneMode mode) => StubEngine.RequestScene(StubEngine.SceneIndex(sceneName), mode, false, sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => StubEngine.RequestScene(StubEngine.SceneIndex(sceneName), mode, false, sceneName);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => StubEngine.RequestScene(StubEngine.SceneIndex(sceneName), LoadSceneMode.Additive, true, sceneName);
    }
}
