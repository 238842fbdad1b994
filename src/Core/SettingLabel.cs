using System;
using System.Linq;
using System.Text;
using BepInEx.Configuration;

namespace PeakSuite.Core;

/// <summary>
/// A hand-written Chinese name for a setting or an enum value, offered alongside the name
/// derived from its key; the game's language decides which one is shown.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal sealed class SettingLabel : Attribute
{
    public SettingLabel(string chinese)
    {
        Chinese = chinese;
    }

    public string Chinese { get; }

    /// <summary>Which name to show for this entry in the current language.</summary>
    public static string For(ConfigEntryBase entry)
    {
        // The description and its tags may be null. Either way, the name derived from the key is
        // used.
        SettingLabel hand = entry.Description?.Tags?.OfType<SettingLabel>().FirstOrDefault();
        string english = Words(entry.Definition.Key);
        return hand == null ? english : GameLanguage.Pick(hand.Chinese, english);
    }

    public static string For(Enum value)
    {
        // GetField finds nothing for a value with no declared name, such as a combined flag set or
        // an undeclared number, so the derived name is used.
        var hand = value.GetType().GetField(value.ToString())
            ?.GetCustomAttributes(typeof(SettingLabel), false)
            .OfType<SettingLabel>()
            .FirstOrDefault();
        string english = Words(value.ToString());
        return hand == null ? english : GameLanguage.Pick(hand.Chinese, english);
    }

    /// <summary>"TextScale" -> "Text scale", "OneTwoThree" -> "One two three".</summary>
    public static string Words(string key)
    {
        var builder = new StringBuilder(key.Length + 8);
        for (int i = 0; i < key.Length; i++)
        {
            char c = key[i];
            // A capital after another capital adds no space, so a run such as "UIScale" stays
            // "UIScale". An empty key gives an empty string.
            if (i > 0 && char.IsUpper(c) && !char.IsUpper(key[i - 1]))
            {
                builder.Append(' ').Append(char.ToLowerInvariant(c));
            }
            else
            {
                builder.Append(c);
            }
        }
        return builder.ToString();
    }
}
