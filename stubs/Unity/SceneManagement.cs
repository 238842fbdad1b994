// Stand-in for Unity's SceneManager and Scene (UnityEngine.SceneManagement), written for PeakSuite's callers.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name) { m_Name = name; }

        public string name => m_Name ?? "";

        public override string ToString() => name;
    }

    public static class SceneManager
    {
        private static string s_ActiveSceneName = "SampleScene";

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(s_ActiveSceneName);

        /// <summary>
        /// For the host (there is no scene loading here): makes sceneName the active scene and raises
        /// activeSceneChanged(previous, next).
        /// </summary>
        public static void SetActiveSceneName(string sceneName)
        {
            Scene previous = GetActiveScene();
            s_ActiveSceneName = sceneName;
            activeSceneChanged?.Invoke(previous, GetActiveScene());
        }
    }
}
