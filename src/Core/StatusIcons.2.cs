using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Core
{
    /// Reads the vanilla stamina bar's own sprites without changing that bar;
    /// every accessor may return null.
    internal static class StatusIcons
    {
        private static readonly Dictionary<CharacterAfflictions.STATUSTYPE, Sprite> Icons =
            new Dictionary<CharacterAfflictions.STATUSTYPE, Sprite>();
        private static StaminaBar source;
        private static Sprite extraStamina;

        public static Sprite For(CharacterAfflictions.STATUSTYPE type)
        {
            Refresh();
            // Refreshes lazily: sprites are re-read only when the game's bar instance changes, and
            // cleared when it is gone.
            return Icons.TryGetValue(type, out Sprite sprite) && sprite != null ? sprite : null;
        }

        public static Sprite ExtraStamina { get { Refresh(); return extraStamina != null ? extraStamina : null; } }

        /// Finds the affliction segments under the bar's parent, plus the
        /// separate petrify segment if it is not among them.
        public static List<BarAffliction> FindSegments(StaminaBar bar)
        {
            var segments = new List<BarAffliction>();
            // Searches from the parent because segments may sit beside the bar rather than under
            // it.
            Transform root = bar.transform.parent != null ? bar.transform.parent : bar.transform;
            foreach (BarAffliction segment in root.GetComponentsInChildren<BarAffliction>(true))
            {
                if (segment != null && !segments.Contains(segment)) segments.Add(segment);
            }
            // The petrify segment is added only when it lies outside that search, so it is never
            // listed twice.
            if (bar.petrifyAffliction != null && !segments.Contains(bar.petrifyAffliction))
                segments.Add(bar.petrifyAffliction);
            return segments;
        }

        public static CharacterAfflictions.STATUSTYPE TypeOf(BarAffliction segment)
        {
            // Petrify has no status type of its own and is reported as SIZE, so icons and colours
            // for SIZE refer to it.
            return segment.isPetrify ? CharacterAfflictions.STATUSTYPE.SIZE : segment.afflictionType;
        }

        private static void Refresh()
        {
            StaminaBar current = GUIManager.instance != null ? GUIManager.instance.bar : null;
            if (current == source) return;
            source = current;
            Icons.Clear();
            extraStamina = null;
            if (current == null) return;

            foreach (BarAffliction segment in FindSegments(current))
            {
                // A later segment with the same type overwrites an earlier sprite.
                if (segment.icon != null && segment.icon.sprite != null)
                    Icons[TypeOf(segment)] = segment.icon.sprite;
            }
            if (current.extraStaminaIcon != null) extraStamina = current.extraStaminaIcon.sprite;
        }
    }
}
