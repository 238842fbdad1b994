using BepInEx.Configuration;
using HarmonyLib;
using Peak.Afflictions;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.CampfireRest;

/// <summary>
/// What standing near a lit campfire does for you: sprinting there can cost no
/// stamina, and the campfire buff can be withheld so hunger keeps rising.
/// </summary>
internal sealed class CampfireRestFeature : Feature
{
    private static CampfireRestFeature instance;

    public override string Id => "CampfireRest";
    public override string ChineseName => "營火休息";
    protected override string Description => "What resting at a lit campfire does: free sprinting, and whether hunger stops.";

    public static ConfigEntry<bool> FreeSprint { get; private set; }

    /// <summary>
    /// On keeps the game's rule. Off declines the campfire buff, so hunger keeps
    /// rising near a lit campfire.
    /// </summary>
    public static ConfigEntry<bool> NoHunger { get; private set; }

    protected override void BindOptions(BepInEx.Configuration.ConfigFile config)
    {
        FreeSprint = Bind(config, "FreeSprint", true, "營火旁衝刺不耗體力",
            "Sprinting near a lit campfire does not use stamina.");
        NoHunger = Bind(config, "NoHunger", true, "營火旁不會餓",
            "On (the game's own rule): hunger stops rising near a lit campfire. Off: hunger keeps rising there too.");
    }

    protected override void Apply(Harmony harmony)
    {
        instance = this;
        harmony.PatchAll(typeof(Patches));
    }

    /// <summary>
    /// False until Apply has run, and whenever Enabled is off.
    /// </summary>
    private static bool IsOn => instance != null && instance.Enabled.Value;

    /// <summary>
    /// Within the morale boost radius of any lit campfire; destroyed entries in
    /// Campfire.ALL_CAMPFIRES are skipped.
    /// </summary>
    private static bool IsNearLitCampfire(Vector3 position)
    {
        foreach (Campfire campfire in Campfire.ALL_CAMPFIRES)
        {
            // Distance is measured to the campfire's transform. A campfire that is not lit never
            // counts, however close it is.
            if (campfire != null && campfire.Lit && Vector3.Distance(position, campfire.transform.position) <= campfire.moraleBoostRadius)
            {
                return true;
            }
        }
        return false;
    }

    [HarmonyPatch]
    private static class Patches
    {
        /// <summary>
        /// A living, sprinting, non-climbing character near a lit campfire spends
        /// no stamina.
        /// </summary>
        [HarmonyPatch(typeof(Character), nameof(Character.UseStamina))]
        [HarmonyPrefix]
        private static bool SkipSprintCostNearCampfire(Character __instance, ref bool __result)
        {
            if (!IsOn || !FreeSprint.Value)
            {
                return true;
            }
            // Bots, dead characters and non-sprinting use pay as usual. Climbing always costs
            // stamina, even while sprinting near a fire.
            if (__instance.isBot || __instance.data.dead || !__instance.data.isSprinting || __instance.data.isClimbingAnything)
            {
                return true;
            }
            // All campfires are scanned on every UseStamina call that gets this far.
            if (!IsNearLitCampfire(__instance.Center))
            {
                return true;
            }

            // The original never runs, so no stamina is spent.
            __result = true; // Report success without spending anything.
            return false;
        }

        /// <summary>
        /// With NoHunger off, the campfire buff is not added.
        /// </summary>
        [HarmonyPatch(typeof(CharacterAfflictions), nameof(CharacterAfflictions.AddAffliction))]
        [HarmonyPrefix]
        private static bool WithholdCampfireNoHunger(Affliction affliction)
        {
            // Only that one shared buff instance is blocked, compared by reference. Every other
            // affliction, and every affliction while the feature or NoHunger is on, passes.
            return !IsOn || NoHunger.Value || !ReferenceEquals(affliction, Campfire.s_CampfireBuff);
        }
    }
}
