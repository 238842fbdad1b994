// Stand-in for BepInEx's ConfigEntryBase and ConfigEntry<T> (BepInEx.Configuration), written for PeakSuite's callers.
using System;
using System.Collections.Generic;
using BepInEx.Logging;

namespace BepInEx.Configuration
{
    /// <summary>One bound setting of a ConfigFile, untyped.</summary>
    public abstract class ConfigEntryBase
    {
        private static readonly ManualLogSource Log = new ManualLogSource("BepInEx");

        protected internal ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType,
            object defaultValue, ConfigDescription configDescription)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = configDescription ?? ConfigDescription.Empty;
        }

        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }

        /// <summary>The value as an object; the setter clamps like Value does.</summary>
        public abstract object BoxedValue { get; set; }

        /// <summary>The value as written in the .cfg file.</summary>
        public string GetSerializedValue() => TomlTypeConverter.ConvertToString(BoxedValue, SettingType);

        /// <summary>Sets the value from its .cfg text; text that does not parse leaves the value as it is.</summary>
        public void SetSerializedValue(string value)
        {
            try
            {
                BoxedValue = TomlTypeConverter.ConvertToValue(value, SettingType);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
            {
                Log.LogWarning($"Config value of setting \"{Definition}\" could not be parsed and will be ignored. Reason: {ex.Message}; Value: {value}");
            }
        }

        protected T ClampValue<T>(T value)
        {
            if (Description.AcceptableValues != null)
            {
                return (T)Description.AcceptableValues.Clamp(value);
            }

            return value;
        }

        protected void OnSettingChanged()
        {
            ConfigFile.OnSettingChanged(this);
        }
    }

    /// <summary>One bound setting of type T.</summary>
    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T typedValue;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription configDescription)
            : base(configFile, definition, typeof(T), defaultValue, configDescription)
        {
            typedValue = ClampValue(defaultValue);
        }

        /// <summary>The setting's value; a new value is clamped, and a change is reported to the file.</summary>
        public T Value
        {
            get => typedValue;
            set
            {
                value = ClampValue(value);
                if (EqualityComparer<T>.Default.Equals(typedValue, value))
                {
                    return;
                }

                typedValue = value;
                OnSettingChanged();
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }
    }
}
