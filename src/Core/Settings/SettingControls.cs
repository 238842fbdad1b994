/*
 * Builds the Unity UI pieces of the settings windows (text labels, rounded buttons and horizontal
 * sliders) on top of the HudStyle, HudCard and HudShapes helpers, sharing one set of sizes and
 * colours. Button and Slider size their root through Size, which gives either a fixed size or a
 * flexible layout width. Button colours come from Colors, which derives the hover and press tints
 * from a single idle colour, and Tint reapplies that derivation later. KeyName and Number turn
 * values into display strings.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace PeakSuite.Core.Settings;

/// <summary>
/// The building blocks the mod's settings windows are made of.
/// </summary>
internal static class SettingControls
{
    public const float FontSize = 20f;
    public const float SmallFontSize = 16f;
    public const float ControlHeight = 34f;
    /// <summary>
    /// Minimum and preferred width of a control created with a width of zero or less; flexibleWidth
    /// 1 then lets a layout group widen it.
    /// </summary>
    public const float MinFlexibleWidth = 140f;

    public static readonly Color PanelColor = new Color(0.06f, 0.07f, 0.09f, 0.97f);
    public static readonly Color RimColor = new Color(1f, 1f, 1f, 0.45f);

    public static readonly Color Idle = new Color(0.18f, 0.2f, 0.24f, 1f);
    public static readonly Color Hover = new Color(0.27f, 0.3f, 0.35f, 1f);
    public static readonly Color Pressed = new Color(0.36f, 0.4f, 0.46f, 1f);
    public static readonly Color OnColor = new Color(0.30f, 0.58f, 0.24f, 1f);
    public static readonly Color SelectedColor = new Color(0.55f, 0.43f, 0.12f, 1f);
    public static readonly Color TrackColor = new Color(0.26f, 0.28f, 0.32f, 1f);

    /// <summary>
    /// Wraps HudStyle.CreateLabel and then overrides its alignment, colour and text.
    /// </summary>
    public static TextMeshProUGUI Text(Transform parent, string text, float size, TextAlignmentOptions alignment, Color color)
    {
        TextMeshProUGUI label = HudStyle.CreateLabel("Text", parent, size, 0.6f, false);
        label.alignment = alignment;
        label.color = color;
        label.text = text;
        return label;
    }

    /// <summary>
    /// A width of zero or less makes the button flexible in a layout group. The label is handed
    /// back so callers can change the button's text later.
    /// </summary>
    public static Button Button(Transform parent, string text, float width, float height, UnityAction onClick,
        out TextMeshProUGUI label)
    {
        RectTransform rect = HudCard.NewRect("Button", parent);
        Size(rect, width, height);

        // The image is white so that the button's colour tint alone decides what is drawn.
        Image image = HudShapes.AddRounded(rect.gameObject, HudShapes.Fill, Color.white, 8f);
        image.raycastTarget = true;

        Button button = rect.gameObject.AddComponent<Button>();
        button.targetGraphic = image;
        button.colors = Colors(Idle);
        button.onClick.AddListener(onClick);

        label = Text(rect, text, FontSize, TextAlignmentOptions.Center, HudStyle.PrimaryText);
        // The label fills the whole button, so centre alignment centres the text on the button.
        Stretch(label.rectTransform);
        return button;
    }

    /// <summary>Sets the colour a button shows when idle.</summary>
    public static void Tint(Button button, Color normal)
    {
        // The whole ColorBlock is rebuilt, so the hover and press tints follow the new idle
        // colour.
        button.colors = Colors(normal);
    }

    public static Slider Slider(Transform parent, float width, float min, float max, bool isWhole, float value,
        UnityAction<float> onChange)
    {
        RectTransform rect = HudCard.NewRect("Slider", parent);
        // The height is always ControlHeight. Only the width follows the same fixed-or-flexible
        // rule as Button.
        Size(rect, width, ControlHeight);

        RectTransform track = HudCard.NewRect("Track", rect);
        track.anchorMin = new Vector2(0f, 0.5f);
        track.anchorMax = new Vector2(1f, 0.5f);
        track.sizeDelta = new Vector2(0f, 8f);
        HudShapes.AddRounded(track.gameObject, HudShapes.Fill, TrackColor, 4f);

        RectTransform fillArea = HudCard.NewRect("FillArea", rect);
        fillArea.anchorMin = new Vector2(0f, 0.5f);
        fillArea.anchorMax = new Vector2(1f, 0.5f);
        fillArea.sizeDelta = new Vector2(0f, 8f);

        // The fill's size offset is zero, so the Slider component alone sets its extent through
        // the anchors it moves.
        RectTransform fill = HudCard.NewRect("Fill", fillArea);
        fill.sizeDelta = Vector2.zero;
        HudShapes.AddRounded(fill.gameObject, HudShapes.Fill, HudStyle.HighlightText, 4f);

        RectTransform handleArea = HudCard.NewRect("HandleArea", rect);
        Stretch(handleArea);
        // The inset of 9 on each side is half of the 18-wide handle. At the minimum value the
        // handle's centre sits 9 in from the edge, so its left edge lines up with the slider's
        // edge.
        handleArea.offsetMin = new Vector2(9f, 0f);
        handleArea.offsetMax = new Vector2(-9f, 0f);

        RectTransform handle = HudCard.NewRect("Handle", handleArea);
        handle.sizeDelta = new Vector2(18f, 0f);

        Image grip = HudShapes.AddRounded(handle.gameObject, HudShapes.Fill, Color.white, 6f);
        grip.raycastTarget = true;

        Slider slider = rect.gameObject.AddComponent<Slider>();
        slider.fillRect = fill;
        slider.handleRect = handle;
        slider.targetGraphic = grip;
        slider.direction = UnityEngine.UI.Slider.Direction.LeftToRight;
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = isWhole;
        // The range and wholeNumbers are set first, so the starting value is clamped and rounded
        // against them. Setting it without notify, before the listener is added, keeps onChange
        // from firing during creation.
        slider.SetValueWithoutNotify(value);
        slider.onValueChanged.AddListener(onChange);

        return slider;
    }

    /// <summary>
    /// A positive width gives a fixed size. Otherwise a LayoutElement asks for at least
    /// MinFlexibleWidth and takes any spare width, while the height stays fixed.
    /// </summary>
    private static void Size(RectTransform rect, float width, float height)
    {
        if (width > 0f)
        {
            HudCard.FixSize(rect, width, height);
            return;
        }

        LayoutElement layout = rect.gameObject.AddComponent<LayoutElement>();
        layout.minWidth = layout.preferredWidth = MinFlexibleWidth;
        layout.flexibleWidth = 1f;
        layout.minHeight = layout.preferredHeight = height;
    }

    public static string KeyName(Key key)
    {
        // Key.None shows a language-dependent placeholder. Every other key shows its enum name.
        return key == Key.None ? GameLanguage.Pick("（無）", "(none)") : key.ToString();
    }

    public static string Number(float value)
    {
        // Prints up to two decimals and drops trailing zeros, so 3 gives "3", 2.5 gives "2.5" and
        // 1.256 gives "1.26". The invariant culture always uses a dot.
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Anchors and offsets are zeroed so the rect exactly fills its parent.
    /// </summary>
    public static void Stretch(RectTransform rect)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
    }

    private static ColorBlock Colors(Color normal)
    {
        ColorBlock colors = ColorBlock.defaultColorBlock;
        colors.normalColor = normal;
        // Each channel moves 18% of the way towards white. For Idle's red of 0.18 this gives 0.18
        // + 0.82 × 0.18 ≈ 0.33, and alpha 1 stays 1.
        colors.highlightedColor = Color.Lerp(normal, Color.white, 0.18f);
        colors.pressedColor = Color.Lerp(normal, Color.white, 0.32f);
        // The selected colour is the idle colour, so a clicked button that keeps focus doesn't
        // stay tinted.
        colors.selectedColor = normal;
        colors.colorMultiplier = 1f;
        colors.fadeDuration = 0.08f;
        return colors;
    }
}
