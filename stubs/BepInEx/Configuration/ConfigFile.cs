// Stand-in for BepInEx's ConfigFile (BepInEx.Configuration), written for PeakSuite's callers.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    /// <summary>
    /// A plug-in's .cfg file. Bind returns one entry per section/key, holding the default or the
    /// value read from the file; values of keys not yet bound are kept and applied at Bind. While
    /// SaveOnConfigSet is true, every Bind and every changed value rewrites the file. Enumerates
    /// its entries in bind order.
    /// </summary>
    public class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
    {
        private readonly BepInPlugin ownerMetadata;
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        private readonly List<ConfigDefinition> bindOrder = new List<ConfigDefinition>();
        private readonly Dictionary<ConfigDefinition, string> orphanedEntries = new Dictionary<ConfigDefinition, string>();
        private readonly List<ConfigDefinition> orphanOrder = new List<ConfigDefinition>();

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata = null)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            this.ownerMetadata = ownerMetadata;

            if (File.Exists(ConfigFilePath))
            {
                Reload();
            }
            else if (saveOnInit)
            {
                Save();
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>When true, binding a setting or changing a value saves the file at once.</summary>
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var definition = new ConfigDefinition(section, key);
            if (entries.TryGetValue(definition, out ConfigEntryBase existing))
            {
                return (ConfigEntry<T>)existing;
            }

            var entry = new ConfigEntry<T>(this, definition, defaultValue, configDescription);
            entries[definition] = entry;
            bindOrder.Add(definition);

            if (orphanedEntries.TryGetValue(definition, out string storedValue))
            {
                orphanedEntries.Remove(definition);
                orphanOrder.Remove(definition);
                entry.SetSerializedValue(storedValue);
            }

            if (SaveOnConfigSet)
            {
                Save();
            }

            return entry;
        }

        /// <summary>Reads the file again: bound entries take its values, the rest are kept for Bind.</summary>
        public void Reload()
        {
            string section = string.Empty;
            foreach (string rawLine in File.ReadAllLines(ConfigFilePath))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("#"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    continue;
                }

                string[] split = line.Split(new[] { '=' }, 2);
                if (split.Length != 2)
                {
                    continue;
                }

                var definition = new ConfigDefinition(section, split[0].Trim());
                string value = split[1].Trim();
                if (entries.TryGetValue(definition, out ConfigEntryBase entry))
                {
                    entry.SetSerializedValue(value);
                }
                else
                {
                    if (!orphanedEntries.ContainsKey(definition))
                    {
                        orphanOrder.Add(definition);
                    }

                    orphanedEntries[definition] = value;
                }
            }
        }

        /// <summary>Writes every entry (and every value not yet bound) in BepInEx's .cfg shape.</summary>
        public void Save()
        {
            string directory = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var text = new StringBuilder();
            if (ownerMetadata != null)
            {
                text.Append("## Settings file was created by plugin ").Append(ownerMetadata.Name).Append(" v").Append(ownerMetadata.Version).Append('\n');
                text.Append("## Plugin GUID: ").Append(ownerMetadata.GUID).Append('\n');
                text.Append('\n');
            }

            var lines = bindOrder.Select(definition => (definition, entry: entries[definition], value: entries[definition].GetSerializedValue()))
                .Concat(orphanOrder.Select(definition => (definition, entry: (ConfigEntryBase)null, value: orphanedEntries[definition])));

            // Sections are sorted here with ordinal comparison, while BepInEx orders them with the
            // default culture-aware string comparer, so section names that differ in case can come
            // out in another order.
            foreach (var section in lines.GroupBy(line => line.definition.Section).OrderBy(group => group.Key, System.StringComparer.Ordinal))
            {
                text.Append('[').Append(section.Key).Append("]\n");
                foreach (var line in section)
                {
                    text.Append('\n');
                    if (line.entry != null)
                    {
                        WriteDescription(text, line.entry);
                    }

                    text.Append(line.definition.Key).Append(" = ").Append(line.value).Append('\n');
                }

                text.Append('\n');
            }

            // Every line ends in a bare \n in this stub, unlike BepInEx, which writes through a
            // StreamWriter's WriteLine and so uses the platform newline (\r\n on Windows).
            File.WriteAllText(ConfigFilePath, text.ToString(), new UTF8Encoding(false));
        }

        public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator()
        {
            foreach (ConfigDefinition definition in bindOrder)
            {
                yield return new KeyValuePair<ConfigDefinition, ConfigEntryBase>(definition, entries[definition]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void OnSettingChanged(ConfigEntryBase entry)
        {
            // The entry argument is unused and only a save happens here, unlike BepInEx, which
            // also raises its SettingChanged event for the changed entry.
            if (SaveOnConfigSet)
            {
                Save();
            }
        }

        private static void WriteDescription(StringBuilder text, ConfigEntryBase entry)
        {
            if (!string.IsNullOrEmpty(entry.Description.Description))
            {
                text.Append("## ").Append(entry.Description.Description.Replace("\n", "\n## ")).Append('\n');
            }

            text.Append("# Setting type: ").Append(entry.SettingType.Name).Append('\n');
            text.Append("# Default value: ").Append(TomlTypeConverter.ConvertToString(entry.DefaultValue, entry.SettingType)).Append('\n');
            if (entry.Description.AcceptableValues != null)
            {
                text.Append(entry.Description.AcceptableValues.ToDescriptionString()).Append('\n');
            }
            else if (entry.SettingType.IsEnum)
            {
                // A [Flags] enum gets no extra line in this stub, unlike BepInEx, which adds a
                // note that several values can be set at once, separated by commas.
                text.Append("# Acceptable values: ").Append(string.Join(", ", System.Enum.GetNames(entry.SettingType))).Append('\n');
            }
        }
    }
}
