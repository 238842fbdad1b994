// Stand-in for BepInEx's chainloader (BepInEx.Bootstrap), written for PeakSuite's callers.
using System.IO;
using UnityEngine;

namespace BepInEx.Bootstrap
{
    /// <summary>
    /// Does BepInEx's part of loading a plug-in: config files go under the given folder, the plug-in
    /// component is added to the manager object (its constructor opens GUID.cfg, then Awake runs),
    /// and the file is saved afterwards so a missing one is written with its defaults.
    /// </summary>
    public static class Chainloader
    {
        private static GameObject manager;

        public static T LoadPlugin<T>(string configDirectory) where T : BaseUnityPlugin
        {
            Paths.ConfigPath = Path.GetFullPath(configDirectory);

            if (manager == null)
            {
                manager = new GameObject("BepInEx_Manager");
                UnityEngine.Object.DontDestroyOnLoad(manager);
            }

            T plugin = manager.AddComponent<T>();
            plugin.Config.Save();
            return plugin;
        }
    }
}
