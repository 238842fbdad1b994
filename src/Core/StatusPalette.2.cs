using System.Collections.Generic;
using UnityEngine;

namespace PeakSuite.Core
{
    /// Calm status colours for injuries, illnesses, curses and neutral marks.
    internal static class StatusPalette
    {
        /// <summary>
        /// Hex strings have no leading '#'; Parse adds it.
        /// </summary>
        public const string StaminaHex = "7CD64B";
        public const string ExtraStaminaHex = "F2D04D";
        public const string NeutralHex = "D0D6DC";

        public static string HexFor(CharacterAfflictions.STATUSTYPE type)
        {
            // Any status type not in the table, including new ones, is drawn in the neutral grey.
            return Hex.TryGetValue(type, out string color) ? color : NeutralHex;
        }

        public static Color ColorFor(CharacterAfflictions.STATUSTYPE type)
        {
            return Parse(HexFor(type));
        }

        public static Color Parse(string hex)
        {
            // A malformed hex string yields white instead of failing.
            return ColorUtility.TryParseHtmlString("#" + hex, out Color color) ? color : Color.white;
        }

        /// <summary>
        /// Keys are unique; adding a duplicate type here throws when the class is first used.
        /// </summary>
        private static readonly Dictionary<CharacterAfflictions.STATUSTYPE, string> Hex =
            new Dictionary<CharacterAfflictions.STATUSTYPE, string>
        {
            { CharacterAfflictions.STATUSTYPE.Injury,    "E4463B" },
            { CharacterAfflictions.STATUSTYPE.Hunger,    "F2C43D" },
            { CharacterAfflictions.STATUSTYPE.Cold,      "4FA3FF" },
            { CharacterAfflictions.STATUSTYPE.Poison,    "A65AD8" },
            { CharacterAfflictions.STATUSTYPE.Crab,      "FF7043" },
            { CharacterAfflictions.STATUSTYPE.Curse,     "B5179E" },
            { CharacterAfflictions.STATUSTYPE.Drowsy,    "5AD1C4" },
            { CharacterAfflictions.STATUSTYPE.Weight,    "B0A08A" },
            { CharacterAfflictions.STATUSTYPE.Hot,       "FF8C1A" },
            { CharacterAfflictions.STATUSTYPE.Thorns,    "6FBF4B" },
            { CharacterAfflictions.STATUSTYPE.Spores,    "9CCC65" },
            { CharacterAfflictions.STATUSTYPE.Web,       "D0D0D0" },
            { CharacterAfflictions.STATUSTYPE.CrabOnTop, "C9A66B" },
            { CharacterAfflictions.STATUSTYPE.SIZE,      "9E9E9E" },
            { CharacterAfflictions.STATUSTYPE.Fungal,    "4CAF50" },
        };
    }
}
