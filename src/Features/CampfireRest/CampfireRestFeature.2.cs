using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.CampfireRest {
internal sealed class CampfireRestFeature : Feature {
	public override string Id => "CampfireRest";
	public override string ChineseName => "營火旁衝刺不耗體力";
	static CampfireRestFeature instance;

	[HarmonyPatch]
	static class Patches {
		[HarmonyPatch(typeof(Character), nameof(Character.UseStamina))]
		[HarmonyPrefix]
		static bool SkipSprintCostNearCampfire(Character __instance, ref bool __result) {
			if (instance == null || !instance.Enabled.Value)
				return true;
			// Bots, dead characters, walking and any climbing keep the normal cost. Only a sprint
			// counts here.
			if (__instance.isBot || __instance.data.dead || !__instance.data.isSprinting || __instance.data.isClimbingAnything)
				return true;
			if (!IsNearLitCampfire(__instance.Center))
				return true;

			__result = true;
			return false;
		}
	}

	static bool IsNearLitCampfire(Vector3 position) {
		foreach (var campfire in Campfire.ALL_CAMPFIRES) {
			// Each campfire uses its own moraleBoostRadius. Null entries and unlit fires are
			// skipped.
			if (campfire != null && campfire.Lit && Vector3.Distance(position, campfire.transform.position) <= campfire.moraleBoostRadius)
				return true;
		}
		return false;
	}

	protected override string Description => "Sprinting near a lit campfire does not use stamina.";

	protected override void Apply(Harmony harmony) {
		instance = this;
		harmony.PatchAll(typeof(Patches));
	}
}
}
