// Stand-in for BepInEx's BaseUnityPlugin (BepInEx), written for PeakSuite's callers.
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    /// <summary>
    /// Base of a plug-in component. As in BepInEx, the constructor reads the type's [BepInPlugin]
    /// and sets up Logger (source = Name) and Config (Paths.ConfigPath/GUID.cfg, read back when
    /// present), so both are ready before Awake runs.
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var metadata = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            if (metadata == null)
            {
                throw new InvalidOperationException(
                    "Can't create an instance of " + GetType().FullName + " because it inherits from BaseUnityPlugin and the BepInPlugin attribute is missing.");
            }

            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"), false, metadata);
        }

        public ConfigFile Config { get; }

        protected ManualLogSource Logger { get; }
    }
}
