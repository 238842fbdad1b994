using System.Text;
using PeakSuite.Core;

namespace PeakSuite.Features.ItemStats;

/// <summary>The card's own words: the status names its rows colour-code.</summary>
internal static class ItemStatsText
{
    public static string ExtraStamina => GameLanguage.Pick("額外體力", "Extra stamina");
    public static string ClearsAllStatus => GameLanguage.Pick("清除所有狀態", "Clears all statuses");
    public static string Uses => GameLanguage.Pick("次數", "Uses");
    public static string Fuel => GameLanguage.Pick("燃料", "Fuel");
    /// <summary>
    /// Weight uses the same status name as its bar, in the language the game is set to.
    /// </summary>
    public static string Weight => Status(CharacterAfflictions.STATUSTYPE.Weight);

    public static string Status(CharacterAfflictions.STATUSTYPE type)
    {
        if (!GameLanguage.IsChinese)
        {
            return type switch
            {
                CharacterAfflictions.STATUSTYPE.Hot => "Heat",
                CharacterAfflictions.STATUSTYPE.Flytrap => "Flytrap",
                _ => type.ToString()
            };
        }

        return type switch
        {
            CharacterAfflictions.STATUSTYPE.Injury => "受傷",
            CharacterAfflictions.STATUSTYPE.Hunger => "飢餓",
            CharacterAfflictions.STATUSTYPE.Cold => "寒冷",
            CharacterAfflictions.STATUSTYPE.Poison => "中毒",
            CharacterAfflictions.STATUSTYPE.Crab => "螃蟹",
            CharacterAfflictions.STATUSTYPE.Curse => "詛咒",
            CharacterAfflictions.STATUSTYPE.Drowsy => "睏倦",
            CharacterAfflictions.STATUSTYPE.Weight => "負重",
            CharacterAfflictions.STATUSTYPE.Hot => "炎熱",
            CharacterAfflictions.STATUSTYPE.Thorns => "荊棘",
            CharacterAfflictions.STATUSTYPE.Spores => "孢子",
            CharacterAfflictions.STATUSTYPE.Web => "蛛網",
            CharacterAfflictions.STATUSTYPE.Arrow => "中箭",
            CharacterAfflictions.STATUSTYPE.Petrify => "石化",
            CharacterAfflictions.STATUSTYPE.Flytrap => "捕蠅草",
            _ => type.ToString()
        };
    }

    /// <summary>
    /// Turns the rest of a petrify field's name (PerJump) into words (per jump), in Chinese where the game
    /// is set to it.
    /// </summary>
    public static string PetrifyQualifier(string camelCaseSuffix)
    {
        // An empty suffix gives null, so no qualifier row detail is shown.
        if (camelCaseSuffix.Length == 0)
        {
            return null;
        }

        StringBuilder words = new StringBuilder();
        foreach (char c in camelCaseSuffix)
        {
            // Each capital after the first letter starts a new word: "OnLand" becomes "on land".
            if (char.IsUpper(c) && words.Length > 0)
            {
                words.Append(' ');
            }
            words.Append(char.ToLowerInvariant(c));
        }

        string english = words.ToString();
        if (!GameLanguage.IsChinese)
        {
            return english;
        }

        // Suffixes without a Chinese entry fall back to the English words.
        return english switch
        {
            "per jump" => "每次跳躍",
            "per use" => "每次使用",
            "per throw" => "每次投擲",
            "per second" => "每秒",
            "per bounce" => "每次彈跳",
            "on hit" => "命中時",
            "on land" => "落地時",
            "on heal" => "治療時",
            "on burn" => "燃燒時",
            _ => english
        };
    }
}
