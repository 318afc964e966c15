// Stand-in for UnityEngine.SceneManagement: scenes come from the builders registered with the host.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Host.sceneName }; }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.LoadAsync(sceneName); }
    }
}
