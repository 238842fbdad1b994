// Stand-in for BepInEx's ManualLogSource (BepInEx.Logging), written for PeakSuite's callers.
using System;

namespace BepInEx.Logging
{
    /// <summary>
    /// A named log source. Each call prints one line to the console as BepInEx's console does,
    /// e.g. "[Info   : PeakSuite] message", and hands the same line to LineWritten.
    /// </summary>
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        /// <summary>Every line written by any source, for hosts and tests to read.</summary>
        public static event Action<string> LineWritten;

        public string SourceName { get; }

        public void LogInfo(object data) => Write("Info", data);

        public void LogWarning(object data) => Write("Warning", data);

        public void LogError(object data) => Write("Error", data);

        private void Write(string level, object data)
        {
            string line = $"[{level,-7}:{SourceName,10}] {data}";
            Console.WriteLine(line);
            LineWritten?.Invoke(line);
        }
    }
}
