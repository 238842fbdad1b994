using System;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;

namespace PeakSuite.Core
{
    /// Optional Chinese caption for generated settings pages.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class SettingLabel : Attribute
    {
        public SettingLabel(string chinese) => Chinese = chinese;
        public string Chinese { get; }

        public static string For(ConfigEntryBase entry)
        {
            // The label is found among the description tags; an entry without a description or
            // tags falls back to the English words.
            SettingLabel label = entry.Description?.Tags?.OfType<SettingLabel>().FirstOrDefault();
            // Example: key "ShowStaminaNumber" becomes "Show stamina number".
            string english = Words(entry.Definition.Key);
            return label == null ? english : GameLanguage.Pick(label.Chinese, english);
        }

        public static string For(Enum value)
        {
            // A combined flags value has no field of that name, so field is null and only the
            // English words are used.
            FieldInfo field = value.GetType().GetField(value.ToString());
            SettingLabel label = field?.GetCustomAttributes(typeof(SettingLabel), false).OfType<SettingLabel>().FirstOrDefault();
            string english = Words(value.ToString());
            return label == null ? english : GameLanguage.Pick(label.Chinese, english);
        }

        public static string Words(string key)
        {
            StringBuilder words = new StringBuilder(key.Length + 8);
            for (int i = 0; i < key.Length; i++)
            {
                char character = key[i];
                // A capital after a non-capital starts a new lower-case word, so runs of capitals
                // stay together: "HUDScale" becomes "HUDScale", "BarHUD" becomes "Bar h u d" is
                // avoided because only the first capital of a run splits.
                if (i > 0 && char.IsUpper(character) && !char.IsUpper(key[i - 1]))
                    words.Append(' ').Append(char.ToLowerInvariant(character));
                else
                    words.Append(character);
            }
            return words.ToString();
        }
    }
}
