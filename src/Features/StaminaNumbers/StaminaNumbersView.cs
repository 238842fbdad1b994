/*
 * Puts number labels on the HUD stamina bar, the bonus stamina bar and each affliction segment,
 * and keeps them filled from the observed character. Initialize builds every label once and must
 * run before the first Update, because Update reads the owner feature and the labels it creates.
 * Update runs at most RefreshRate times per second: it writes formatted values, adds a decay
 * countdown where one applies, and blanks every label while the feature is off or no character is
 * observed. OnDestroy removes the labels.
 */
using System.Collections.Generic;
using PeakSuite.Core;
using TMPro;
using UnityEngine;

namespace PeakSuite.Features.StaminaNumbers;

/// <summary>
/// Labels added onto the game's own bars. Numbers anchor to whatever rect the game already
/// resizes and fades (staminaBar, and each affliction segment's rtf), so they follow layout and
/// the bar's own fade animation for free.
/// </summary>
internal sealed partial class StaminaNumbersView : MonoBehaviour
{
    /// <summary>
    /// Countdowns under half a second are dropped. For example, with 0.3 s left only the value is
    /// printed.
    /// </summary>
    private const float MinimumDecaySeconds = 0.5f;
    /// <summary>
    /// Rich-text tags that print the countdown, after a space, at 72% of the label's size.
    /// DecayClose ends the size tag.
    /// </summary>
    private const string DecayOpen = " <size=72%>";
    private const string DecayClose = "</size>";

    /// <summary>
    /// Filled only in Initialize, so the set of labelled segments stays fixed for this component's
    /// life.
    /// </summary>
    private readonly List<SegmentLabels> segments = new();

    private StaminaNumbersFeature feature = null!;
    private TextMeshProUGUI staminaLabel = null!;
    private TextMeshProUGUI extraLabel = null!;
    /// <summary>
    /// Unscaled time before which Update does nothing. It starts at zero, so the first Update
    /// refreshes.
    /// </summary>
    private float nextRefreshTime;

    public void Initialize(StaminaBar bar, StaminaNumbersFeature owner)
    {
        feature = owner;

        // Each bar keeps its own colour so the numbers stay readable on it.
        var size = HudStyle.BarValueFontSize * StaminaNumbersFeature.TextScale.Value;
        // Both stamina labels share one size: the HUD bar font size times this feature's
        // TextScale, which is limited to 0.5–2.
        staminaLabel = HudStyle.CreateBarLabel("PeakSuite_Stamina", bar.staminaBar, size,
            BarTextColor.For(BarTextColor.StaminaKey, bar.staminaBar));
        extraLabel = HudStyle.CreateBarLabel("PeakSuite_ExtraStamina", bar.extraBarStamina, size,
            BarTextColor.For(BarTextColor.ExtraKey, bar.extraBarStamina));

        foreach (var segment in StatusIcons.FindSegments(bar))
        {
            // A segment without a rect has nothing to anchor a label to, so it gets no label and
            // is never updated.
            if (segment.rtf == null)
                continue;

            // The status type names the label object, picks its colour key, and later selects
            // which status value is read.
            var type = StatusIcons.TypeOf(segment);
            var label = HudStyle.CreateBarLabel(
                $"PeakSuite_{type}",
                segment.rtf,
                HudStyle.BarSegmentFontSize * StaminaNumbersFeature.TextScale.Value,
                BarTextColor.For(type.ToString(), segment.rtf, segment.icon));
            segments.Add(new SegmentLabels(segment, type, label));
        }

        BarTextColor.LogOnce();
    }

    /// <summary>
    /// The labels sit on the game's rects rather than on this component, so their GameObjects are
    /// destroyed here explicitly.
    /// </summary>
    private void OnDestroy()
    {
        DestroyLabel(staminaLabel);
        DestroyLabel(extraLabel);
        foreach (var entry in segments)
            DestroyLabel(entry.Label);
        segments.Clear();
    }

    private static void DestroyLabel(TextMeshProUGUI label)
    {
        // Unity's null check also skips labels whose objects are already destroyed.
        if (label != null)
            Object.Destroy(label.gameObject);
    }

    private void Update()
    {
        if (Time.unscaledTime < nextRefreshTime)
            return;
        // The delay is measured in unscaled time, so time scale has no effect on the update rate.
        // For example, at RefreshRate 20 the next refresh comes 0.05 s later.
        nextRefreshTime = Time.unscaledTime + 1f / StaminaNumbersFeature.RefreshRate.Value;

        var character = Character.observedCharacter;
        if (!feature.Enabled.Value || character == null)
        {
            // Clearing the text keeps the last numbers from lingering while the feature is off or
            // no character is observed.
            SetAllText(string.Empty);
            return;
        }

        var decimals = StaminaNumbersFeature.DecimalPlaces.Value;
        HudStyle.SetText(staminaLabel, HudFormat.BarValue(character.data.currentStamina, decimals));
        HudStyle.SetText(extraLabel, HudFormat.BarValue(character.data.extraStamina, decimals));

        var showAfflictions = StaminaNumbersFeature.ShowAfflictions.Value;
        var showDecay = StaminaNumbersFeature.ShowDecayTime.Value;
        foreach (var entry in segments)
        {
            // When afflictions are hidden the value is empty, and that also skips the countdown
            // below.
            var value = showAfflictions ? HudFormat.BarValue(ReadAffliction(character, entry), decimals) : string.Empty;
            if (value.Length > 0 && showDecay)
            {
                // SecondsLeft is zero for non-local characters and for types that don't decay,
                // which falls below the minimum, so no countdown is added.
                var decay = StatusDecay.SecondsLeft(character, entry.Type);
                if (decay >= MinimumDecaySeconds)
                    value += DecayOpen + HudFormat.Countdown(decay) + DecayClose;
            }
            HudStyle.SetText(entry.Label, value);
        }
    }

    private static float ReadAffliction(Character character, SegmentLabels entry)
    {
        // Petrify is read from petrifyAmount scaled down by 100, so 50 shows as 0.5. Every other
        // type is read from the affliction status table.
        return entry.Segment.isPetrify
            ? character.data.petrifyAmount / 100f
            : character.refs.afflictions.GetCurrentStatus(entry.Type);
    }

    private void SetAllText(string text)
    {
        HudStyle.SetText(staminaLabel, text);
        HudStyle.SetText(extraLabel, text);
        foreach (var entry in segments)
            HudStyle.SetText(entry.Label, text);
    }

    private sealed class SegmentLabels
    {
        public SegmentLabels(BarAffliction segment, CharacterAfflictions.STATUSTYPE type, TextMeshProUGUI label)
        {
            Segment = segment;
            Type = type;
            Label = label;
        }

        public BarAffliction Segment { get; }
        public CharacterAfflictions.STATUSTYPE Type { get; }
        public TextMeshProUGUI Label { get; }
    }
}
