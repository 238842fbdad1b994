using System.Collections.Generic;
using PeakSuite.Core;
using TMPro;
using UnityEngine;

namespace PeakSuite.Features.PlayerLocator
{
    internal sealed partial class PlayerLocatorView : MonoBehaviour
    {
        private readonly Dictionary<Character, TextMeshProUGUI> labels = new Dictionary<Character, TextMeshProUGUI>();

        private void Place(TextMeshProUGUI label, Character character, Character self, Camera camera)
        {
            Vector3 anchor = character.Center + (Vector3.up * HeadOffsetUnits);
            Vector3 screen = camera.WorldToScreenPoint(anchor);
            // Centre to centre, not to the head anchor.
            float meters = HudFormat.WorldToMeters(Vector3.Distance(self.Center, character.Center));

            // A downed or dead teammate is shown in the warning colour.
            HudStyle.SetText(label, character.characterName + "\n<size=80%>" + HudFormat.Meters(meters) + "</size>");
            // Text and colour are set before the placement check, so a hidden label shows current
            // text when it reappears.
            label.color = HudStyle.WithOpacity(character.data.dead || character.data.fullyPassedOut ? HudStyle.WarningText : HudStyle.PrimaryText);

            // Labels that can't be mapped onto the HUD are hidden, not clamped to an edge.
            if (!HudRoot.TryScreenToLocal(root, screen, out Vector2 local))
            {
                label.gameObject.SetActive(false);
                return;
            }

            label.rectTransform.anchoredPosition = local;
            label.gameObject.SetActive(true);
        }

        private TextMeshProUGUI GetOrCreateLabel(Character character)
        {
            if (labels.TryGetValue(character, out TextMeshProUGUI label))
            {
                return label;
            }

            label = HudStyle.CreateLabel(
                "PeakSuite_Locator",
                root,
                FontSize * PlayerLocatorFeature.TextScale.Value,
                1f,
                true);

            RectTransform rect = label.rectTransform;
            // Centre anchors: anchoredPosition is an offset from the middle of the root.
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            labels[character] = label;
            return label;
        }

        private void RemoveStaleLabels()
        {
            staleCharacters.Clear();
            foreach (KeyValuePair<Character, TextMeshProUGUI> pair in labels)
            {
                // The label may already be destroyed with the HUD, so it is checked before
                // Destroy.
                if (pair.Key == null)
                {
                    staleCharacters.Add(pair.Key);
                    if (pair.Value != null)
                    {
                        Destroy(pair.Value.gameObject);
                    }
                }
            }
            foreach (Character character in staleCharacters)
            {
                labels.Remove(character);
            }
        }
    }
}
