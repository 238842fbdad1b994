using System.Collections.Generic;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PeakSuite.Features.PlayerLocator
{
    /// <summary>
    /// One screen-space label per teammate, over their head. The camera's world
    /// to screen mapping does the 3D part; a label that cannot be placed on the
    /// HUD is hidden.
    /// </summary>
    internal sealed class PlayerLocatorView : MonoBehaviour
    {
        private const float FontSize = 26f;

        // About head height, in units above the capsule's centre.
        private const float HeadOffsetUnits = 1.1f;

        private readonly List<Character> staleCharacters = new List<Character>();
        private readonly Dictionary<Character, TextMeshProUGUI> labels = new Dictionary<Character, TextMeshProUGUI>();
        private PlayerLocatorFeature feature;
        private RectTransform root;
        /// <summary>
        /// Unscaled time. Starts at 0, so labels are hidden until the first tap.
        /// </summary>
        private float visibleUntil;

        public void Initialize(RectTransform hudRoot, PlayerLocatorFeature owner)
        {
            root = hudRoot;
            feature = owner;
        }

        private void Update()
        {
            // Labels are deactivated, not destroyed, and come back on the next reveal.
            if (!feature.Enabled.Value || !IsActive())
            {
                HideAll();
                return;
            }

            Camera camera = Camera.main;
            Character self = Character.localCharacter;
            if (camera == null || self == null)
            {
                HideAll();
                return;
            }

            // Stale labels go before placing, so no label is left for a character that no longer
            // exists.
            RemoveStaleLabels();

            foreach (Character character in Character.AllCharacters)
            {
                // Yourself and bots get no label. Dead and downed teammates still do.
                if (character == null || character.IsLocal || character.isBot)
                {
                    continue;
                }
                Place(GetOrCreateLabel(character), character, self, camera);
            }
        }

        /// <summary>
        /// Tap reveal: each press (re)starts a timer. Hold mode shows the labels
        /// while the key is down. The key is ignored while the player is typing.
        /// </summary>
        private bool IsActive()
        {
            Keyboard keyboard = Keyboard.current;
            if (keyboard == null || IsTyping())
            {
                // While typing, a running tap timer still counts down, but presses and holds are
                // ignored. In hold mode visibleUntil is never set, so labels stay hidden.
                return Time.unscaledTime < visibleUntil;
            }

            Key key = PlayerLocatorFeature.ShowKey.Value;
            if (PlayerLocatorFeature.HoldMode.Value)
            {
                // Hold mode ignores the timer.
                return keyboard[key].isPressed;
            }

            if (keyboard[key].wasPressedThisFrame)
            {
                // A new tap restarts the full Duration, not adding to what is left.
                visibleUntil = Time.unscaledTime + PlayerLocatorFeature.Duration.Value;
            }
            return Time.unscaledTime < visibleUntil;
        }

        private static bool IsTyping()
        {
            return GUIManager.instance != null && GUIManager.instance.windowBlockingInput;
        }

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

        private void HideAll()
        {
            foreach (TextMeshProUGUI label in labels.Values)
            {
                // activeSelf check skips a SetActive call every frame for labels already hidden.
                if (label != null && label.gameObject.activeSelf)
                {
                    label.gameObject.SetActive(false);
                }
            }
        }
    }
}
