// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine, not rebuilt): a scene is the builder
// that the example registered under its name (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}
