using System;
using HarmonyLib;
using UnityEngine;

namespace PeakSuite.Core;

/// <summary>
/// Owns the single PeakSuite HUD root every feature lays out its panels under.
///
/// GUIManager builds its HUD only when its own Start() runs, so the root is built in a
/// GUIManager.Start postfix and rebuilt on request afterwards.
/// </summary>
internal static class HudRoot
{
    private const float RebuildDelaySeconds = 0.25f;

    public static RectTransform Current { get; private set; }

    /// <summary>
    /// Receives (root, gui) once the PeakSuite HUD root exists.
    /// </summary>
    public static event Action<RectTransform, GUIManager> Created;

    public static void Install(Harmony harmony)
    {
        harmony.PatchAll(typeof(Patches));
    }

    /// <summary>
    /// Schedules a rebuild a quarter second out.
    ///
    /// Debounced: each further request pushes the rebuild back, so a batch of requests
    /// results in a single rebuild. Nothing is destroyed until the rebuild lands.
    /// </summary>
    public static void RequestRebuild()
    {
        // Unscaled time is used, so the delay still runs out while the game is paused or slowed.
        rebuildAt = Time.unscaledTime + RebuildDelaySeconds;
    }

    /// <summary>
    /// Runs a rebuild requested earlier, once its delay has passed.
    /// </summary>
    public static void RebuildIfDue()
    {
        // A negative rebuildAt means no rebuild is pending.
        if (rebuildAt < 0f || Time.unscaledTime < rebuildAt)
        {
            return;
        }

        // The request is cleared before the GUIManager check, so a due rebuild with no GUIManager
        // is dropped rather than retried.
        rebuildAt = -1f;

        GUIManager gui = GUIManager.instance;
        if (gui == null)
        {
            return;
        }

        if (Current != null)
        {
            // The old root is destroyed at once rather than at the end of the frame, so its panels
            // are gone before the handlers build new ones.
            UnityEngine.Object.DestroyImmediate(Current.gameObject);
        }

        Build(gui);
    }

    /// <summary>
    /// Converts a screen point into the local space of a rect, using the camera of the canvas
    /// that rect is drawn by (none for an overlay canvas).
    /// </summary>
    /// <returns>
    /// False when the point is behind the camera or cannot be projected onto the rect. A point
    /// off the rect still converts, with the coordinate outside the rect.
    /// </returns>
    public static bool TryScreenToLocal(RectTransform root, Vector3 screenPoint, out Vector2 localPoint)
    {
        localPoint = default;

        // A z at or below zero marks a point behind the camera.
        if (screenPoint.z <= 0f)
        {
            return false;
        }

        Canvas canvas = root.GetComponentInParent<Canvas>();
        // A screen-space overlay canvas has to be converted with a null camera.
        Camera camera = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay
            ? null
            : canvas.worldCamera;

        return RectTransformUtility.ScreenPointToLocalPointInRectangle(root, screenPoint, camera, out localPoint);
    }

    private static void Build(GUIManager gui)
    {
        if (gui.hudCanvas == null)
        {
            Plugin.Log.LogWarning("GUIManager.hudCanvas is null; PeakSuite HUD not created.");
            return;
        }

        var go = new GameObject("PeakSuiteHud", typeof(RectTransform));
        var rect = (RectTransform)go.transform;
        rect.SetParent(gui.hudCanvas.transform, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;

        // Current is set before the handlers run, so they can already read it.
        Current = rect;

        // Each handler runs inside its own try/catch, so one failing feature still lets the others
        // build their panels.
        foreach (Action<RectTransform, GUIManager> handler in Created?.GetInvocationList() ?? Array.Empty<Delegate>())
        {
            try
            {
                handler(rect, gui);
            }
            catch (Exception e)
            {
                Plugin.Log.LogError($"HUD handler {handler.Method.DeclaringType?.Name} failed: {e}");
            }
        }
    }

    [HarmonyPatch]
    private static class Patches
    {
        [HarmonyPatch(typeof(GUIManager), "Start")]
        [HarmonyPostfix]
        private static void AfterGuiStart(GUIManager __instance)
        {
            Build(__instance);
        }
    }

    private static float rebuildAt = -1f;
}
