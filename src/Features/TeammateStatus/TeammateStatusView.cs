using System.Collections.Generic;
using PeakSuite.Core;
using PeakSuite.Features.StaminaNumbers;
using UnityEngine;

namespace PeakSuite.Features.TeammateStatus;

/// <summary>
/// Draws one StaminaBarReplica above each nearby teammate's head, repositioned every frame so it
/// tracks them as they move. Replicas are created on demand and kept around.
/// </summary>
internal sealed partial class TeammateStatusView : MonoBehaviour
{
    /// <summary>
    /// Multiplied by BarScale. The default 1 gives 0.42, and the maximum 2.5 gives 1.05.
    /// </summary>
    private const float OverheadScale = 0.42f;
    private const float HeadOffsetUnits = 1.35f; // fallback height when there is no name to anchor
    /// <summary>
    /// Screen pixels, added before the point is converted to HUD-local space.
    /// </summary>
    private const float GapPixels = 4f; // between the name's top edge and the bar's bottom edge
    /// <summary>
    /// Example: a font size of 24 on a canvas with scaleFactor 1.25 estimates 24 * 1.25 * 1.1 = 33
    /// pixels.
    /// </summary>
    private const float EstimatedNameHeightPerFontSize = 1.1f;
    private const float MeasureIntervalSeconds = 1f;

    /// <summary>
    /// Keyed by Character. A destroyed Character compares equal to null, and RemoveStale drops its
    /// entry.
    /// </summary>
    private readonly Dictionary<Character, StaminaBarReplica> bars = new();
    private readonly Dictionary<Character, Transform> nameAnchors = new();
    /// <summary>
    /// Reused every frame, because entries cannot be removed from bars while it is being
    /// enumerated.
    /// </summary>
    private readonly List<Character> stale = new();

    private TeammateStatusFeature feature = null!;
    private RectTransform root = null!;
    /// <summary>
    /// How far above IsLookedAt.playerNamePos's origin the visible name (its text or its icons,
    /// whichever reaches higher) renders, in HUD pixels. Null until a name has been measured.
    /// </summary>
    private float? nameTopPixels;
    private float nextMeasureTime;
    private float nextContentTime;

    public void Initialize(RectTransform hudRoot, TeammateStatusFeature owner)
    {
        root = hudRoot;
        feature = owner;
    }

    private void LateUpdate()
    {
        // Runs first, so bars of destroyed characters are gone before this frame places any bar.
        RemoveStale();

        var camera = Camera.main;
        var local = Character.localCharacter;
        var active = feature.Enabled.Value && camera != null && local != null;

        // Name height is re-measured at most once per second, since measuring walks every name and
        // its icons.
        if (active && Time.unscaledTime >= nextMeasureTime)
        {
            nextMeasureTime = Time.unscaledTime + MeasureIntervalSeconds;
            MeasureNameHeight();
        }

        // The content timer runs even while inactive. At RefreshRate 20 it fires every 0.05 s.
        var refreshContent = Time.unscaledTime >= nextContentTime;
        if (refreshContent)
            nextContentTime = Time.unscaledTime + 1f / StaminaNumbersFeature.RefreshRate.Value;

        // At most one replica is built per frame. Other new teammates get theirs on the following
        // frames.
        var createdThisFrame = false;
        foreach (var character in Character.AllCharacters)
        {
            if (character == null || character.IsLocal || !character.IsPlayerControlled)
                continue;

            // local is non-null whenever active is true, and && stops before Distance otherwise.
            var wantsBar = active && !character.data.dead
                && HudFormat.WorldToMeters(Vector3.Distance(local!.Center, character.Center))
                    <= TeammateStatusFeature.MaxDistanceMeters.Value;

            var isNew = false;
            if (!bars.TryGetValue(character, out var bar))
            {
                // Teammates out of range or dead never get a replica built. Existing replicas are
                // kept and only hidden.
                if (!wantsBar || createdThisFrame)
                    continue;
                createdThisFrame = true;
                bar = StaminaBarReplica.Create("PeakSuite_TeammateStatus", root, TeammateStatusFeature.TextScale.Value);
                // A failed Create still uses up this frame's one creation.
                if (bar == null)
                    continue;
                bars[character] = bar;
                isNew = true;
            }

            if (!wantsBar)
                bar.SetVisible(false);
            else
                Place(bar, character, camera!, refreshContent || isNew);
        }
    }

    private void Place(StaminaBarReplica bar, Character character, Camera camera, bool isContentDue)
    {
        var scale = OverheadScale * TeammateStatusFeature.BarScale.Value;

        // Anchoring to the name's top edge keeps the bar that gap above it whatever its size.
        var anchor = NameAnchor(character);
        var screenPoint = anchor != null
            ? camera.WorldToScreenPoint(anchor.position)
            : camera.WorldToScreenPoint(character.Center + Vector3.up * HeadOffsetUnits);
        // Only the name-anchored point is lifted by the name height. The fallback point is already
        // offset above the character.
        if (anchor != null)
            screenPoint.y += (nameTopPixels ?? EstimatedNameTop()) + GapPixels;
        if (!HudRoot.TryScreenToLocal(root, screenPoint, out var localPoint))
        {
            bar.SetVisible(false);
            return;
        }

        // A bar coming back from hidden is refilled at once, so it never shows old numbers until
        // the next tick.
        var wasVisible = bar.IsVisible;
        bar.SetVisible(true);
        // Only when anchored to a name is the bar shifted by its BottomOffset, so its bottom edge
        // sits on the gap. The shift is scaled because localScale scales the whole bar.
        var offsetPixels = anchor != null ? -bar.BottomOffset * scale : 0f;
        bar.Root.anchoredPosition = localPoint + new Vector2(0f, offsetPixels);
        bar.Root.localScale = new Vector3(scale, scale, 1f);

        // Number display is a cost, so refresh it on the configured rate instead of every frame.
        if (isContentDue || !wasVisible)
        {
            bar.Show(character, TeammateStatusFeature.ShowNumber.Value,
                TeammateStatusFeature.ShowAfflictionNumbers.Value, StaminaNumbersFeature.DecimalPlaces.Value);
        }
    }

    private Transform? NameAnchor(Character character)
    {
        // A cached Transform that has since been destroyed fails the null check and is looked up
        // again.
        if (nameAnchors.TryGetValue(character, out var cached) && cached != null)
            return cached;

        // includeInactive finds the component even on inactive children. A miss is not cached, so
        // the search repeats each frame.
        var lookedAt = character.GetComponentInChildren<IsLookedAt>(true);
        if (lookedAt == null || lookedAt.playerNamePos == null)
            return null;

        nameAnchors[character] = lookedAt.playerNamePos;
        return lookedAt.playerNamePos;
    }

    /// <summary>
    /// How far above its origin a visible player name renders, measured on the first name that is
    /// currently shown. The text and its icons are measured together, taking whichever is higher.
    /// </summary>
    private void MeasureNameHeight()
    {
        var names = GUIManager.instance != null && GUIManager.instance.playerNames != null
            ? GUIManager.instance.playerNames.playerNameText
            : null;
        if (names == null) return;

        foreach (var name in names)
        {
            // Only a fully faded-in name with text is measured. Fading or empty names would give a
            // wrong height.
            if (name == null || !name.gameObject.activeInHierarchy || name.group == null
                || name.group.alpha < 0.95f || name.text == null
                || string.IsNullOrEmpty(name.text.text)) continue;

            var canvas = name.text.canvas;
            // RectTransformUtility needs a null camera for overlay canvases and the canvas camera
            // otherwise.
            var eye = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay
                ? null
                : canvas.worldCamera;
            var originY = RectTransformUtility.WorldToScreenPoint(eye, name.transform.position).y;
            var top = TextTop(name.text, eye);
            // Only active icons count toward the name's top.
            foreach (var icon in name.GetComponentsInChildren<UnityEngine.UI.Image>(false))
                top = Mathf.Max(top, RectTop(icon.rectTransform, eye));

            // A top at or below the origin would give a zero or negative height, so such a name is
            // skipped.
            if (top <= originY) continue;
            nameTopPixels = top - originY;
            return;
        }
    }

    /// <summary>
    /// Fallback until a name has been measured: the name's font size times a fixed height factor,
    /// in pixels of this screen.
    /// </summary>
    private float EstimatedNameTop()
    {
        var sample = GUIManager.instance != null && GUIManager.instance.playerNames != null
            ? GUIManager.instance.playerNames.playerNameText
            : null;
        var text = sample != null && sample.Length > 0 && sample[0] != null ? sample[0].text : null;
        // With no name text to sample, 30 pixels is used.
        if (text == null) return 30f;
        var scaleFactor = text.canvas != null ? text.canvas.scaleFactor : 1f;
        return text.fontSize * scaleFactor * EstimatedNameHeightPerFontSize;
    }

    /// <summary>
    /// Shared buffer for GetWorldCorners, which fills exactly four entries.
    /// </summary>
    private static readonly Vector3[] Corners = new Vector3[4];

    /// <summary>
    /// The screen top of the rendered characters rather than of the text's rect; falls back to the
    /// rect when no text is laid out.
    /// </summary>
    private static float TextTop(TMPro.TMP_Text text, Camera? eye)
    {
        var bounds = text.textBounds;
        if (bounds.size.y <= 0f) return RectTop(text.rectTransform, eye);
        // textBounds are in the text's local space, so its top-centre is transformed to world
        // space first.
        var topLocal = new Vector3(bounds.center.x, bounds.max.y, 0f);
        var topWorld = text.rectTransform.TransformPoint(topLocal);
        return RectTransformUtility.WorldToScreenPoint(eye, topWorld).y;
    }

    private static float RectTop(RectTransform rect, Camera? eye)
    {
        rect.GetWorldCorners(Corners);
        // The highest of the four corners is taken, so a rotated rect still yields its visual top.
        var top = float.MinValue;
        foreach (var corner in Corners)
            top = Mathf.Max(top, RectTransformUtility.WorldToScreenPoint(eye, corner).y);
        return top;
    }

    private void OnDestroy()
    {
        foreach (var bar in bars.Values)
            bar.Destroy();
        bars.Clear();
        nameAnchors.Clear();
    }

    private void RemoveStale()
    {
        stale.Clear();
        foreach (var pair in bars)
        {
            // Unity's null check is true for destroyed characters. They are collected here and
            // removed in a second pass.
            if (pair.Key == null)
            {
                pair.Value.Destroy();
                stale.Add(pair.Key);
            }
        }
        foreach (var character in stale)
        {
            bars.Remove(character);
            nameAnchors.Remove(character);
        }
    }
}
