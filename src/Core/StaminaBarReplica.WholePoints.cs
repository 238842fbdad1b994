using System.Globalization;
using TMPro;
using UnityEngine;

namespace PeakSuite.Core
{
    internal sealed partial class StaminaBarReplica
    {
        private const float StaminaFontSize = 24f;
        private const float AfflictionFontSize = 20f;
        private const float MinimumVisibleValue = 0.005f;
        private const float SegmentThreshold = 0.01f;
        private const float ExtraBoxSize = 45f;
        private const float ExtraOutlinePadding = 12f;
        private const float ExtraOutlineMinWidth = 20f;
        private const float ExtraFillMinWidth = 6f;
        private const float OutlinePadding = 14f;

        public void Show(Character character, bool showStaminaNumber, bool showSegmentNumbers)
        {
            // Widths come from the copied bar's own full width, so stamina 0.5 on a 600-wide bar
            // gives 300 plus the offset.
            float full = parts.fullBar.sizeDelta.x;
            CharacterData data = character.data;

            float stamina = Width(parts.staminaBar, Mathf.Max(0f, data.currentStamina * full + parts.staminaBarOffset));
            SetActive(parts.staminaBar, stamina > parts.minStaminaBarWidth);

            float ghost = Width(parts.maxStaminaBar, Mathf.Max(0f, character.GetMaxStamina() * full + parts.staminaBarOffset));
            SetActive(parts.maxStaminaBar, ghost > parts.minStaminaBarWidth);
            float totalAffliction = character.refs.afflictions.statusSum;
            // The outline never shrinks below one full bar; a status sum of 1.2 on 600 gives 14 +
            // 720.
            Width(parts.staminaBarOutline, OutlinePadding + Mathf.Max(1f, totalAffliction) * full);
            // The overflow marker shows only past 100.5% so rounding near a full bar does not
            // flicker it.
            SetActive(parts.staminaBarOutlineOverflowBar, totalAffliction > 1.005f);

            bool petrified = false;
            foreach (Segment entry in segments)
            {
                float value = ReadSegment(character, entry);
                bool visible = value > SegmentThreshold;
                SetActive(entry.Bar.rtf, visible);
                // Petrify forces the extra box on even without extra stamina, as ShowExtra draws
                // its outline at full width.
                petrified |= visible && entry.Bar.isPetrify;
                // Small but visible segments keep the game's minimum width so their icon still
                // fits.
                if (visible) entry.Bar.width = Width(entry.Bar.rtf, Mathf.Max(full * value, parts.minAfflictionWidth));
                HudStyle.SetText(entry.Label, showSegmentNumbers && visible ? Points(value) : string.Empty);
            }
            // Runs after the segment loop because it needs the petrify result.
            ShowExtra(data.extraStamina, petrified, full);

            SetActive(parts.shield, data.isInvincible);
            SetActive(parts.campfire, !character.refs.afflictions.canGetHungry);
            HudStyle.SetText(staminaLabel, showStaminaNumber ? Points(data.currentStamina) : string.Empty);
            HudStyle.SetText(extraLabel, showStaminaNumber ? Points(data.extraStamina) : string.Empty);
        }

        private static string Points(float fraction)
        {
            // Values under 0.5% print nothing rather than "0"; 0.456 prints "46".
            return fraction < MinimumVisibleValue
                ? string.Empty
                : Mathf.RoundToInt(fraction * 100f).ToString(CultureInfo.InvariantCulture);
        }

        private static TextMeshProUGUI Label(string name, RectTransform parent, float fontSize)
        {
            TextMeshProUGUI label = HudStyle.CreateLabel(name, parent != null ? parent : null, fontSize, 1f, true);
            RectTransform rect = label.rectTransform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            return label;
        }
    }
}
