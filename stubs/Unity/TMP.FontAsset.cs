// Stand-in for TextMeshPro's TMP_FontAsset (TMPro), written for PeakSuite's callers.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// A font: the set of characters it holds, its material and its fallback fonts. The host
    /// makes one with the characters it should hold.
    /// </summary>
    public class TMP_FontAsset : UnityEngine.Object
    {
        private readonly HashSet<char> characters;

        /// <summary>Host side: a font holding exactly these characters.</summary>
        public TMP_FontAsset(IEnumerable<char> characters)
        {
            this.characters = new HashSet<char>(characters);
        }

        /// <summary>The font's own material (may be null).</summary>
        public Material material;

        /// <summary>Fonts searched, in order, for characters this one lacks.</summary>
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();

        /// <summary>
        /// Whether the font (and, with searchFallbacks, its fallbacks) holds the character. The
        /// stand-in has no source font to add glyphs from, so tryAddCharacter finds nothing more.
        /// </summary>
        public bool HasCharacter(char character, bool searchFallbacks = false, bool tryAddCharacter = false)
        {
            if (characters.Contains(character))
            {
                return true;
            }

            if (searchFallbacks && fallbackFontAssetTable != null)
            {
                foreach (TMP_FontAsset fallback in fallbackFontAssetTable)
                {
                    if (fallback != null && fallback.HasCharacter(character, true, tryAddCharacter))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
