using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using PeakSuite.Core;

namespace PeakSuite.Core.Settings
{
    /// <summary>
    /// Settings widgets built from Unity UI controls, so buttons and sliders
    /// use Unity's own focus, dragging and events.
    /// </summary>
    internal static class SettingControls
    {
        public const float FontSize = 20f;
        public const float SmallFontSize = 16f;
        public const float ControlHeight = 34f;
        public const float MinFlexibleWidth = 140f;

        public static readonly Color PanelColor = new Color(0.06f, 0.07f, 0.09f, 0.97f);
        public static readonly Color RimColor = new Color(1f, 1f, 1f, 0.45f);
        public static readonly Color Idle = new Color(0.18f, 0.20f, 0.24f, 1f);
        public static readonly Color Hover = new Color(0.27f, 0.30f, 0.35f, 1f);
        public static readonly Color Pressed = new Color(0.36f, 0.40f, 0.46f, 1f);
        public static readonly Color OnColor = new Color(0.30f, 0.58f, 0.24f, 1f);
        public static readonly Color SelectedColor = new Color(0.55f, 0.43f, 0.12f, 1f);
        public static readonly Color TrackColor = new Color(0.26f, 0.28f, 0.32f, 1f);

        public static TextMeshProUGUI Text(Transform parent, string text, float size,
                                           TextAlignmentOptions alignment, Color color)
        {
            TextMeshProUGUI label = HudStyle.CreateLabel("Text", parent, size, 0.6f, false);
            label.alignment = alignment;
            label.color = color;
            label.text = text;
            return label;
        }

        /// A real raycast button: idle fill, lighter on hover and lighter
        /// still while pressed.
        public static Button Button(Transform parent, string text, float width, float height,
                                    UnityAction onClick, out TextMeshProUGUI label)
        {
            RectTransform rect = HudCard.NewRect("Button", parent);
            Size(rect, width, height);
            Image fill = HudShapes.AddRounded(rect.gameObject, HudShapes.Fill, Color.white, 8f);
            // The fill must receive raycasts or the button gets no hover or clicks.
            fill.raycastTarget = true;
            // The fill is white so the ColorBlock tint alone sets its visible colour.
            Button button = rect.gameObject.AddComponent<Button>();
            button.targetGraphic = fill;
            button.colors = Colors(Idle);
            button.onClick.AddListener(onClick);
            label = Text(rect, text, FontSize, TextAlignmentOptions.Center, HudStyle.PrimaryText);
            Stretch(label.rectTransform);
            return button;
        }

        /// Tints an already-built button to its state.
        public static void Tint(Button button, Color normal)
        {
            button.colors = Colors(normal);
        }

        public static Slider Slider(Transform parent, float width, float min, float max, bool isWhole,
                                    float value, UnityAction<float> onChange)
        {
            RectTransform root = HudCard.NewRect("Slider", parent);
            Size(root, width, ControlHeight);

            RectTransform track = HudCard.NewRect("Track", root);
            track.anchorMin = new Vector2(0f, 0.5f); track.anchorMax = new Vector2(1f, 0.5f);
            track.sizeDelta = new Vector2(0f, 8f);
            HudShapes.AddRounded(track.gameObject, HudShapes.Fill, TrackColor, 4f);
            RectTransform area = HudCard.NewRect("FillArea", root);
            area.anchorMin = new Vector2(0f, 0.5f); area.anchorMax = new Vector2(1f, 0.5f);
            area.sizeDelta = new Vector2(0f, 8f);
            RectTransform fill = HudCard.NewRect("Fill", area);
            fill.sizeDelta = Vector2.zero;
            HudShapes.AddRounded(fill.gameObject, HudShapes.Fill, HudStyle.HighlightText, 4f);

            RectTransform handleArea = HudCard.NewRect("HandleArea", root);
            // The handle area is inset by half the 18-wide handle so the knob stays inside the
            // track at both ends.
            Stretch(handleArea); handleArea.offsetMin = new Vector2(9f, 0f); handleArea.offsetMax = new Vector2(-9f, 0f);
            RectTransform handle = HudCard.NewRect("Handle", handleArea);
            handle.sizeDelta = new Vector2(18f, 0f);
            Image knob = HudShapes.AddRounded(handle.gameObject, HudShapes.Fill, Color.white, 6f);
            knob.raycastTarget = true;

            Slider slider = root.gameObject.AddComponent<Slider>();
            slider.fillRect = fill; slider.handleRect = handle; slider.targetGraphic = knob;
            slider.direction = UnityEngine.UI.Slider.Direction.LeftToRight;
            slider.minValue = min; slider.maxValue = max; slider.wholeNumbers = isWhole;
            // Sets the start value without firing onChange, so building the control does not write
            // the setting back.
            slider.SetValueWithoutNotify(value);
            // The listener is added after the start value so it only sees user changes.
            slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        private static void Size(RectTransform rect, float width, float height)
        {
            // Passing 0 lets the control grow in its layout group.
            if (width > 0f) { HudCard.FixSize(rect, width, height); return; }
            LayoutElement layout = rect.gameObject.AddComponent<LayoutElement>();
            // Flexible controls are at least 140 wide and take a share of spare width in their
            // layout group.
            layout.minWidth = layout.preferredWidth = MinFlexibleWidth;
            layout.flexibleWidth = 1f;
            layout.minHeight = layout.preferredHeight = height;
        }

        public static string KeyName(Key key)
        {
            return key == Key.None ? GameLanguage.Pick("（無）", "(none)") : key.ToString();
        }

        public static string Number(float value)
        {
            // Up to two decimals with a dot in every locale: 1.5 gives "1.5", 2 gives "2", 0.125
            // gives "0.13".
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        public static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero; rect.offsetMax = Vector2.zero;
        }

        private static ColorBlock Colors(Color normal)
        {
            ColorBlock colors = ColorBlock.defaultColorBlock;
            colors.normalColor = normal;
            // Hover and press are the normal colour mixed 18% and 32% toward white, so any tint
            // keeps the same feedback.
            colors.highlightedColor = Color.Lerp(normal, Color.white, 0.18f);
            colors.pressedColor = Color.Lerp(normal, Color.white, 0.32f);
            // Selected equals normal so a button keeps no lasting highlight after a click.
            colors.selectedColor = normal;
            colors.colorMultiplier = 1f;
            colors.fadeDuration = 0.08f;
            return colors;
        }
    }
}
