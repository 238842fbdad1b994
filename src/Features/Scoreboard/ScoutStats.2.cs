using System.Collections.Generic;
using HarmonyLib;
using PeakSuite.Core;

namespace PeakSuite.Features.Scoreboard
{
    /// <summary>
    /// What the board adds to a scout's stamina bar: the meters they have
    /// climbed and what they ate, fed others, passed out and died. Counts are
    /// kept per character, never for the local player alone.
    /// </summary>
    internal static class ScoutStats
    {
        /// <summary>
        /// Static, so tallies outlive any one board view; entries go once their character is
        /// destroyed.
        /// </summary>
        private static readonly Dictionary<Character, Counts> Table = new Dictionary<Character, Counts>();
        private static readonly List<Character> Gone = new List<Character>();

        internal sealed class Counts
        {
            public int Consumed { get; set; }
            public int Fed { get; set; }
            public int PassedOut { get; set; }
            public int Deaths { get; set; }
            public float MaxMeters { get; set; }
        }

        public static Counts For(Character character)
        {
            if (!Table.TryGetValue(character, out Counts counts))
            {
                counts = new Counts();
                Table[character] = counts;
            }
            return counts;
        }

        /// <summary>Max meters are read every frame; the tallies come from the events below.</summary>
        public static void Track()
        {
            // Destroyed characters compare equal to null here; they are collected first, as the
            // table can't change while enumerated.
            Gone.Clear();
            foreach (KeyValuePair<Character, Counts> pair in Table)
            {
                if (pair.Key == null)
                {
                    Gone.Add(pair.Key);
                }
            }
            foreach (Character character in Gone)
            {
                Table.Remove(character);
            }

            foreach (Character character in Character.AllCharacters)
            {
                // Dead scouts keep the best they reached while alive.
                if (character == null || character.isBot || character.data.dead)
                {
                    continue;
                }
                Counts counts = For(character);
                // Best only grows and starts at 0, so a scout who has never been above 0 m shows a
                // best of 0.
                counts.MaxMeters = UnityEngine.Mathf.Max(counts.MaxMeters, HeightMeters(character));
            }
        }

        /// <summary>The height of the scout's hips, in meters.</summary>
        public static float HeightMeters(Character character)
        {
            return HudFormat.WorldToMeters(character.HipPos().y);
        }

        [HarmonyPatch]
        internal static class Patches
        {
            [HarmonyPatch(typeof(GlobalEvents), "TriggerItemConsumed")]
            [HarmonyPostfix]
            private static void Consumed(Item item, Character character)
            {
                if (character == null)
                {
                    return;
                }
                // Counted even when item is null; only the feeder check needs it.
                For(character).Consumed++;

                // Whoever held the item and is not the eater fed them.
                Character holder = item != null ? item.holderCharacter : null;
                // Eating your own held item counts as eaten, not fed.
                if (holder != null && holder != character)
                {
                    For(holder).Fed++;
                }
            }

            [HarmonyPatch(typeof(GlobalEvents), "TriggerCharacterPassedOut")]
            [HarmonyPostfix]
            private static void PassedOut(Character character)
            {
                if (character != null)
                {
                    For(character).PassedOut++;
                }
            }

            [HarmonyPatch(typeof(GlobalEvents), "TriggerCharacterDied")]
            [HarmonyPostfix]
            private static void Died(Character character)
            {
                if (character != null)
                {
                    For(character).Deaths++;
                }
            }
        }
    }
}
