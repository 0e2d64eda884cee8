// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): the load runs in a later frame of
// Engine.cs, which destroys the roots not kept by DontDestroyOnLoad and builds the registered scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Engine.LoadScene(sceneBuildIndex);
        }
    }
}
