// Stand-in for the game's LocalizedText (current language and text lookup), written for PeakSuite's callers.
using System.Collections.Generic;

/// <summary>
/// The game's language setting and its text table. Only the keys PeakSuite asks for are in the
/// table, in English; '#' in a pattern stands for the item name.
/// </summary>
public class LocalizedText
{
    public enum Language
    {
        English,
        SCN,
        TCN,
    }

    public static Language CURRENT_LANGUAGE = Language.English;

    private static readonly Dictionary<string, string> English = new Dictionary<string, string>
    {
        { "AREA_VOID", "Nadir" },
        { "COOKED_COOKED", "Cooked #" },
        { "COOKED_WELLDONE", "Well-done #" },
        { "COOKED_BURNT", "Burnt #" },
        { "COOKED_INCINERATED", "Incinerated #" },
    };

    /// <summary>The text for a key; an unknown key comes back as itself.</summary>
    public static string GetText(string id, bool printDebug = true)
    {
        return id != null && English.TryGetValue(id, out string text) ? text : id;
    }
}
