using HarmonyLib;
using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

internal sealed partial class ThrowPreviewFeature
{
    [HarmonyPatch]
    private static class Patches
    {
        /// <summary>Remembers a planted bean, and marks a spawned throw for checking.</summary>
        [HarmonyPatch(typeof(Item), nameof(Item.RPC_SetThrownData))]
        [HarmonyPostfix]
        private static void AfterThrown(Item __instance)
        {
            // Tracked before the accuracy check, for every thrown item; non-beans are filtered
            // inside Track.
            PlantedBeans.Track(__instance);
            ThrowAccuracyLog.Spawned(__instance);
        }

        /// <summary>Reports where a thrown item comes to rest, so the preview can be checked.</summary>
        [HarmonyPatch(typeof(ItemImpactSFX), nameof(ItemImpactSFX.OnCollisionEnter))]
        [HarmonyPostfix]
        private static void AfterImpact(ItemImpactSFX __instance, Collision collision) =>
            ThrowAccuracyLog.Collided(__instance.item, collision);
    }
}
