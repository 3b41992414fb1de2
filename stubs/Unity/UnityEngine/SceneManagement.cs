// Plain stand-in for Unity's UnityEngine.SceneManagement: scenes are built by the host's scene builder (EngineLoop.SceneBuilder).
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name => buildIndex >= 0 && buildIndex < EngineLoop.SceneNames.Length ? EngineLoop.SceneNames[buildIndex] : (buildIndex >= 0 ? "Scene" + buildIndex : "");
        public bool isLoaded => buildIndex >= 0 && buildIndex == EngineLoop.s_activeScene;
        public bool IsValid() => buildIndex >= 0;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => EngineLoop.SceneNames.Length;
        public static Scene GetActiveScene() => new Scene { buildIndex = EngineLoop.s_activeScene };

        static int IndexOf(string sceneName)
        {
            int i = Array.IndexOf(EngineLoop.SceneNames, sceneName);
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        public static void LoadScene(int sceneBuildIndex) => EngineLoop.RequestSceneLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) { int i = IndexOf(sceneName); if (i >= 0) LoadScene(i); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineLoop.RequestSceneLoadAsync(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) { int i = IndexOf(sceneName); return i >= 0 ? LoadSceneAsync(i) : null; }
    }
}
