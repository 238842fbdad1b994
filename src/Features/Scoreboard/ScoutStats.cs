/*
 * Keeps running counts per Character in a static table that the scoreboard reads through For.
 * Harmony postfixes on GlobalEvents trigger methods increment the counts as events happen. Track
 * removes entries for destroyed characters and raises MaxMeters for living players. For creates
 * entries on first access, so both reading and counting add characters to the table.
 */
using System.Collections.Generic;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.Scoreboard;

/// <summary>
/// Per-player counts of items consumed, items fed to others, pass-outs, deaths
/// and the best height reached.
/// </summary>
internal static class ScoutStats
{
    /// <summary>
    /// Keyed by Character reference. A character's counts are lost once it is destroyed and Track
    /// runs.
    /// </summary>
    private static readonly Dictionary<Character, Counts> Table = new();
    private static readonly List<Character> Gone = new();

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
        // Creates a zeroed entry on first access, so a lookup by the display also registers the
        // character.
        if (!Table.TryGetValue(character, out Counts counts))
        {
            counts = new Counts();
            Table[character] = counts;
        }

        return counts;
    }

    /// <summary>Drop players who left and keep the climb maximum per player.</summary>
    public static void Track()
    {
        Gone.Clear();
        foreach (KeyValuePair<Character, Counts> pair in Table)
        {
            // A destroyed Unity object compares equal to null but still works as a key for Remove.
            if (pair.Key == null)
            {
                Gone.Add(pair.Key);
            }
        }

        foreach (Character character in Gone)
        {
            Table.Remove(character);
        }

        foreach (Character candidate in Character.AllCharacters)
        {
            // Dead players are skipped, so MaxMeters only updates while a player is alive.
            if (candidate == null || !candidate.IsPlayerControlled || candidate.data.dead)
            {
                continue;
            }

            Counts counts = For(candidate);
            // Max never lowers the record. Climbing to 120 m and then falling to 80 m keeps 120.
            counts.MaxMeters = Mathf.Max(counts.MaxMeters, HeightMeters(candidate));
        }
    }

    /// <summary>Height of the character's hips, in the game's meters.</summary>
    public static float HeightMeters(Character character)
    {
        // Uses the world Y of the hips, converted by HudFormat.
        return HudFormat.WorldToMeters(character.HipPos().y);
    }

    [HarmonyPatch]
    internal static class Patches
    {
        /// <summary>
        /// The postfix runs after the original trigger method. Harmony injects the original's
        /// arguments by matching parameter names.
        /// </summary>
        [HarmonyPatch(typeof(GlobalEvents), nameof(GlobalEvents.TriggerItemConsumed))]
        [HarmonyPostfix]
        private static void Consumed(Item item, Character character)
        {
            if (character == null)
            {
                return;
            }

            For(character).Consumed++;
            // When the item's holder is someone else, the holder is credited with feeding. If A
            // holds an item that B consumes, B's Consumed and A's Fed each go up by one.
            Character holder = item != null ? item.holderCharacter : null;
            if (holder != null && holder != character)
            {
                For(holder).Fed++;
            }
        }

        [HarmonyPatch(typeof(GlobalEvents), nameof(GlobalEvents.TriggerCharacterPassedOut))]
        [HarmonyPostfix]
        private static void PassedOut(Character character)
        {
            // Events without a character are ignored.
            if (character != null)
            {
                For(character).PassedOut++;
            }
        }

        [HarmonyPatch(typeof(GlobalEvents), nameof(GlobalEvents.TriggerCharacterDied))]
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
