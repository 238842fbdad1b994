// Stand-in for BepInEx's Paths (BepInEx), written for PeakSuite's callers.
using System.IO;

namespace BepInEx
{
    /// <summary>Where plug-in .cfg files live; the chainloader stand-in sets it before loading a plug-in.</summary>
    public static class Paths
    {
        public static string ConfigPath { get; set; } = Path.GetFullPath(Path.Combine("BepInEx", "config"));
    }
}
