using System.Collections.Generic;
using System.Globalization;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Features.StaminaNumbers
{
    // Numbers stamina + bonus stamina, and the value hidden in every affliction segment.
    internal sealed class StaminaNumbersView : MonoBehaviour
    {
        private const float StaminaFontSize = 24f;
        private const float AfflictionFontSize = 20f;
        // Anything that would round to 0 stays empty so finished afflictions do not cling to "0".
        private const float MinimumVisibleValue = 0.005f;
        /// <summary>
        /// Shorter countdowns are dropped so a final flicker is not shown.
        /// </summary>
        private const float MinimumDecaySeconds = 0.5f;
        // TMP rich text: the countdown is printed smaller and in a muted colour.
        private const string DecayOpen = " <size=75%><color=#{0}>";
        private const string DecayClose = "</color></size>";

        private StaminaNumbersFeature feature = null!;
        private TextMeshProUGUI staminaLabel = null!;
        private TextMeshProUGUI extraLabel = null!;
        private readonly List<SegmentLabels> segments = new List<SegmentLabels>();
        private float nextRefreshTime;

        public void Initialize(StaminaBar bar, StaminaNumbersFeature owner)
        {
            feature = owner;

            float scale = StaminaNumbersFeature.TextScale.Value;
            staminaLabel = HudStyle.CreateLabel("PeakSuite_Stamina", bar.staminaBar, StaminaFontSize * scale, shadow: true);
            Stretch(staminaLabel.rectTransform);

            extraLabel = HudStyle.CreateLabel("PeakSuite_ExtraStamina", bar.extraBarStamina, StaminaFontSize * scale, shadow: true);
            Stretch(extraLabel.rectTransform);
            extraLabel.color = HudStyle.WithOpacity(HudStyle.BonusText);

            foreach (var segment in StatusIcons.FindSegments(bar))
            {
                // Segments without a RectTransform get no label and are left out of the list.
                if (segment.rtf != null)
                {
                    segments.Add(CreateSegmentLabels(segment, AfflictionFontSize * scale));
                }
            }
        }

        private void OnDestroy()
        {
            DestroyLabel(staminaLabel);
            DestroyLabel(extraLabel);
            foreach (var entry in segments)
            {
                DestroyLabel(entry.Label);
            }
            segments.Clear();
        }

        private static void DestroyLabel(TextMeshProUGUI? label)
        {
            if (label != null)
            {
                Object.Destroy(label.gameObject);
            }
        }

        private static SegmentLabels CreateSegmentLabels(BarAffliction segment, float fontSize)
        {
            var type = StatusIcons.TypeOf(segment);
            var label = HudStyle.CreateLabel($"PeakSuite_{type}", segment.rtf, fontSize, shadow: true);
            Stretch(label.rectTransform);
            return new SegmentLabels(segment, type, label);
        }

        // Label sits exactly on its segment's RectTransform, full size, centred.
        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }

        private void Update()
        {
            // Uses unscaled time so refreshing continues while the game is paused or slowed.
            if (Time.unscaledTime < nextRefreshTime)
            {
                return;
            }
            nextRefreshTime = Time.unscaledTime + (1f / StaminaNumbersFeature.RefreshRate.Value);

            // The observed character is not always the local one, for example while spectating.
            var observed = Character.observedCharacter;
            if (!feature.Enabled.Value || observed == null)
            {
                // Clears every label rather than leaving stale numbers on screen.
                SetAllText(string.Empty);
                return;
            }

            HudStyle.SetText(staminaLabel, Format(observed.data.currentStamina));
            HudStyle.SetText(extraLabel, Format(observed.data.extraStamina));

            bool showAfflictions = StaminaNumbersFeature.ShowAfflictions.Value;
            bool showDecay = StaminaNumbersFeature.ShowDecayTime.Value;
            foreach (var entry in segments)
            {
                string text = showAfflictions ? Format(ReadAffliction(observed, entry)) : string.Empty;
                // A countdown is appended only when a value is printed, so an empty segment never
                // shows a lone timer.
                if (text.Length > 0 && showDecay)
                {
                    float seconds = StatusDecay.SecondsLeft(observed, entry.Type);
                    if (seconds >= MinimumDecaySeconds)
                    {
                        text += string.Format(CultureInfo.InvariantCulture, DecayOpen, HudStyle.Hex(HudStyle.MutedText))
                              + HudFormat.Countdown(seconds)
                              + DecayClose;
                    }
                }
                HudStyle.SetText(entry.Label, text);
            }
        }

        // Petrification is kept on the character data (0-100), everything else in the afflictions.
        private static float ReadAffliction(Character character, SegmentLabels entry)
        {
            if (entry.Segment.isPetrify)
            {
                // Divided by 100 to match the 0-1 scale of the other afflictions that Format
                // expects; 50 becomes 0.5 and prints "50".
                return character.data.petrifyAmount / 100f;
            }
            return character.refs.afflictions.GetCurrentStatus(entry.Type);
        }

        private static string Format(float fraction)
        {
            if (fraction < MinimumVisibleValue)
            {
                return string.Empty;
            }
            int places = StaminaNumbersFeature.DecimalPlaces.Value;
            // The invariant culture always uses '.' as the decimal separator, e.g. 0.4567 at 1
            // place gives "45.7".
            return (fraction * 100f).ToString("F" + places, CultureInfo.InvariantCulture);
        }

        private void SetAllText(string text)
        {
            HudStyle.SetText(staminaLabel, text);
            HudStyle.SetText(extraLabel, text);
            foreach (var entry in segments)
            {
                HudStyle.SetText(entry.Label, text);
            }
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
}
