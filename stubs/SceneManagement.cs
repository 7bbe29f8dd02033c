// Stand-in for UnityEngine.SceneManagement: scenes are the build list the host registers, each built by code;
// a load happens at the end of the frame. Not the engine.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        public static Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => EngineHost.activeScene;

        public static void LoadScene(string sceneName)
        {
            int index = EngineHost.SceneIndex(sceneName);
            if (index < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            else EngineHost.RequestLoad(index);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= EngineHost.SceneCount) Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded.");
            else EngineHost.RequestLoad(sceneBuildIndex);
        }
    }
}
