// Stand-in for BepInEx's ConfigDefinition (BepInEx.Configuration), written for PeakSuite's callers.
using System;

namespace BepInEx.Configuration
{
    /// <summary>A setting's section and key; two definitions with the same pair are equal.</summary>
    public class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }

        public bool Equals(ConfigDefinition other) =>
            other != null && string.Equals(Section, other.Section) && string.Equals(Key, other.Key);

        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);

        public override int GetHashCode() => ((Section ?? string.Empty).GetHashCode() * 397) ^ (Key ?? string.Empty).GetHashCode();

        public static bool operator ==(ConfigDefinition left, ConfigDefinition right) => Equals(left, right);

        public static bool operator !=(ConfigDefinition left, ConfigDefinition right) => !Equals(left, right);

        public override string ToString() => Section + "." + Key;
    }
}
