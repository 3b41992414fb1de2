// Plain stand-in for Unity's UnityEngine.SceneManagement: scenes are built by the host's scene builder (EngineLoop.SceneBuilder).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineLoop.RequestSceneLoadAsync(sceneBuildIndex);
    }
}
