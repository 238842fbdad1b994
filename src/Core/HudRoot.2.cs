using HarmonyLib;
using UnityEngine;

namespace PeakSuite.Core {
/// <summary>One fresh HUD root per GUIManager; every handler gets it when it is built.</summary>
internal static class HudRoot {
	const float RebuildDelaySeconds = 0.25f;
	static float rebuildAt = -1f;

	public static event System.Action<RectTransform, GUIManager> Created;
	public static RectTransform Current { get; private set; }

	public static void Install(Harmony harmony) => harmony.PatchAll(typeof(Patches));

	/// <summary>
	/// Each request pushes the deadline 0.25 s later, so a burst of requests causes one rebuild. A
	/// value of -1 means nothing is pending.
	/// </summary>
	public static void RequestRebuild() => rebuildAt = Time.unscaledTime + RebuildDelaySeconds;

	public static void RebuildIfDue() {
		if (rebuildAt < 0f || Time.unscaledTime < rebuildAt)
			return;
		// The pending flag is cleared first, so one request produces one rebuild even if Build
		// returns early.
		rebuildAt = -1f;
		var gui = GUIManager.instance;
		if (gui == null)
			return;
		if (Current != null)
			Object.DestroyImmediate(Current.gameObject);
		Build(gui);
	}

	public static bool TryScreenToLocal(RectTransform root, Vector3 screenPoint, out Vector2 localPoint) {
		localPoint = default;
		// A z of zero or less means the point is behind the camera and has no valid screen
		// position.
		if (screenPoint.z <= 0f)
			return false;
		var canvas = root.GetComponentInParent<Canvas>();
		// Screen Space Overlay canvases need a null camera for the conversion.
		var camera = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
		return RectTransformUtility.ScreenPointToLocalPointInRectangle(root, screenPoint, camera, out localPoint);
	}

	static void Build(GUIManager gui) {
		if (gui.hudCanvas == null) {
			Plugin.Log.LogWarning("GUIManager.hudCanvas is null; PeakSuite HUD not created.");
			return;
		}
		var go = new GameObject("PeakSuiteHud", typeof(RectTransform));
		var root = (RectTransform) go.transform;
		root.SetParent(gui.hudCanvas.transform, false);
		root.anchorMin = Vector2.zero;
		root.anchorMax = Vector2.one;
		root.offsetMin = Vector2.zero;
		root.offsetMax = Vector2.zero;
		Current = root;

		// Handlers are invoked one by one, so a throwing handler is logged and the rest still run.
		foreach (System.Action<RectTransform, GUIManager> handler in Created?.GetInvocationList() ?? System.Array.Empty<System.Delegate>()) {
			try {
				handler(root, gui);
			} catch (System.Exception exception) {
				Plugin.Log.LogError($"HUD handler {handler.Method.DeclaringType?.Name} failed: {exception}");
			}
		}
	}

	[HarmonyPatch]
	static class Patches {
		[HarmonyPatch(typeof(GUIManager), "Start")]
		[HarmonyPostfix]
		static void AfterGuiStart(GUIManager __instance) => Build(__instance);
	}
}
}
