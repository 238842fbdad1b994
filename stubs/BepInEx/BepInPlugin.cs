// Stand-in for BepInEx's BepInPlugin attribute (BepInEx), written for PeakSuite's callers.
using System;

namespace BepInEx
{
    /// <summary>The plug-in's identity: its GUID names the .cfg file, its Name the log source.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }
}
