/*
 * Supplies the card's visible strings, choosing Chinese or English through GameLanguage on each
 * access, so a language change shows on the next read. Status names come from one switch per
 * language, falling back to the enum name. Petrify qualifiers split a camel-case suffix into
 * lower-case words, and known phrases are then translated for Chinese.
 */
using System;
using System.Text;
using PeakSuite.Core;

namespace PeakSuite.Features.ItemStats;

internal static class ItemStatsText
{
    public static string ExtraStamina => GameLanguage.Pick("額外體力", "Extra stamina");
    public static string ClearsAllStatus => GameLanguage.Pick("清除所有狀態", "Clears all statuses");
    public static string ExceptCurse => GameLanguage.Pick("不含詛咒", "except curse");
    public static string WithPetrify => GameLanguage.Pick("含石化", "petrify too");
    public static string Uses => GameLanguage.Pick("次數", "Uses");
    public static string Fuel => GameLanguage.Pick("燃料", "Fuel");
    public static string WhenUsedUp => GameLanguage.Pick("用完時", "when used up");
    /// <summary>
    /// Takes seconds that are already formatted and only places them into the phrase.
    /// </summary>
    public static string Within(string seconds) => GameLanguage.Pick($"{seconds} 秒內", $"over {seconds} s");
    public static string CookWrecks => GameLanguage.Pick("烤了會壞掉，之後不能再用", "Cooking wrecks it: it can no longer be used");
    public static string CookTitle(string nextName) =>
        $"{GameLanguage.Pick("烹飪後", "Cooked")} {HudStyle.Glyph('→', "->")} {nextName}";

    /// <summary>
    /// Reuses the Status lookup, so the meta line's weight label matches the status name.
    /// </summary>
    public static string Weight => Status(CharacterAfflictions.STATUSTYPE.Weight);

    public static string Status(CharacterAfflictions.STATUSTYPE type)
    {
        // English shows enum names as they are, except Hot and Fungal, which are renamed.
        if (!GameLanguage.IsChinese)
            return type switch
            {
                CharacterAfflictions.STATUSTYPE.Hot => "Heat",
                CharacterAfflictions.STATUSTYPE.Fungal => "Flytrap",
                _ => type.ToString(),
            };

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
            CharacterAfflictions.STATUSTYPE.Fungal => "捕蠅草",
            _ => type.ToString(),
        };
    }

    /// <summary>
    /// A petrify source's suffix (PerSecond, OnLand...) as lower-case words: "per second",
    /// "on land". Null when the suffix is empty.
    /// </summary>
    public static string? PetrifyQualifier(string camelCaseSuffix)
    {
        if (camelCaseSuffix.Length == 0) return null;

        var words = new StringBuilder();
        foreach (var character in camelCaseSuffix)
        {
            // A space goes before every capital except the first character, and every character is
            // lower-cased. "PerBounce" becomes "per bounce", and consecutive capitals split apart,
            // so "OnHP" gives "on h p".
            if (char.IsUpper(character) && words.Length > 0) words.Append(' ');
            words.Append(char.ToLowerInvariant(character));
        }

        var phrase = words.ToString();

        // Chinese replaces only the listed phrases. Any other phrase stays as the English words.
        return GameLanguage.IsChinese
            ? phrase switch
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
                _ => phrase,
            }
            : phrase;
    }
}
