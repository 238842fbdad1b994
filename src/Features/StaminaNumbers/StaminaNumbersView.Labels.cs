using System.Globalization;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.StaminaNumbers
{
    internal sealed partial class StaminaNumbersView : MonoBehaviour
    {
        private const float StaminaFontSize = 24f;
        private const float AfflictionFontSize = 20f;
        // Anything that would round to 0 stays empty so finished afflictions do not cling to "0".
        private const float MinimumVisibleValue = 0.005f;

        private static SegmentLabels CreateSegmentLabels(BarAffliction segment, float fontSize)
        {
            var type = StatusIcons.TypeOf(segment);
            var label = HudStyle.CreateLabel($"PeakSuite_{type}", segment.rtf, fontSize);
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
    }
}
