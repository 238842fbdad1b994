// Stand-in for BepInEx's ConfigDescription (BepInEx.Configuration), written for PeakSuite's callers.
namespace BepInEx.Configuration
{
    /// <summary>A setting's description text, its acceptable values (or null) and free-form tags.</summary>
    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? string.Empty;
            AcceptableValues = acceptableValues;
            Tags = tags ?? new object[0];
        }

        public static ConfigDescription Empty { get; } = new ConfigDescription(string.Empty);

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }
    }
}
