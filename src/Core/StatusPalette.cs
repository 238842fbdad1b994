/*
 * Maps status types to colour strings of six hex digits and turns them into Unity colours. Types
 * with no entry fall back to NeutralHex. The strings are stored without a leading '#', and Parse
 * adds one before parsing. The stamina and extra-stamina strings are separate constants because
 * those bars have no status type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PeakSuite.Core;

/// <summary>
/// The colour each status uses on the bar, looked up by status type. A status without a known colour gets a
/// neutral grey.
/// </summary>
internal static class StatusPalette
{
    public const string StaminaHex = "7CD64B";      // lime green
    public const string ExtraStaminaHex = "F2D04D"; // gold

    public const string NeutralHex = "D0D6DC";      // anything without a known colour

    private static readonly Dictionary<CharacterAfflictions.STATUSTYPE, string> Hex = new()
    {
        { CharacterAfflictions.STATUSTYPE.Injury, "E4463B" },
        { CharacterAfflictions.STATUSTYPE.Hunger, "F2C43D" },
        { CharacterAfflictions.STATUSTYPE.Cold, "4FA3FF" },
        { CharacterAfflictions.STATUSTYPE.Poison, "A65AD8" },
        { CharacterAfflictions.STATUSTYPE.Crab, "FF7043" },
        { CharacterAfflictions.STATUSTYPE.Curse, "B5179E" },
        { CharacterAfflictions.STATUSTYPE.Drowsy, "5AD1C4" },
        { CharacterAfflictions.STATUSTYPE.Weight, "B0A08A" },
        { CharacterAfflictions.STATUSTYPE.Hot, "FF8C1A" },
        { CharacterAfflictions.STATUSTYPE.Thorns, "6FBF4B" },
        { CharacterAfflictions.STATUSTYPE.Spores, "9CCC65" },
        { CharacterAfflictions.STATUSTYPE.Web, "D0D0D0" },
        { CharacterAfflictions.STATUSTYPE.Mandragora, "C9A66B" },
        { CharacterAfflictions.STATUSTYPE.Petrify, "9E9E9E" },
        { CharacterAfflictions.STATUSTYPE.Fart, "4CAF50" }
    };

    public static string HexFor(CharacterAfflictions.STATUSTYPE type)
    {
        // Any type missing from the table gets NeutralHex, so callers always receive a string.
        return Hex.TryGetValue(type, out string? value) ? value : NeutralHex;
    }

    public static Color ColorFor(CharacterAfflictions.STATUSTYPE type)
    {
        return Parse(HexFor(type));
    }

    public static Color Parse(string hex)
    {
        // With six digits the colour is opaque. A string that fails to parse gives white instead
        // of an error.
        return ColorUtility.TryParseHtmlString("#" + hex, out Color color) ? color : Color.white;
    }
}
