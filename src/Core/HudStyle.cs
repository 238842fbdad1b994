using System.Collections.Generic;
using BepInEx.Configuration;
using TMPro;
using UnityEngine;

namespace PeakSuite.Core;

/// <summary>
/// Builds the HUD's TextMeshPro labels in the game's own font.
///
/// Every label follows the configured text scale and opacity and carries a black outline of the
/// configured width, which keeps the text readable over busy backgrounds.
/// </summary>
internal static class HudStyle
{
    public const float BarValueFontSize = 30f;
    public const float BarSegmentFontSize = 24f;

    private static readonly int OutlineWidthId = Shader.PropertyToID("_OutlineWidth");

    private static readonly int OutlineColorId = Shader.PropertyToID("_OutlineColor");

    // One outline material per font and outline width.
    private static readonly Dictionary<(int Font, int Width), Material> OutlineMaterials = new();

    public static readonly Color PrimaryText = new(1f, 1f, 1f);
    public static readonly Color MutedText = new(0.72f, 0.76f, 0.8f);
    public static readonly Color BonusText = new(1f, 0.86f, 0.35f);
    public static readonly Color WarningText = new(1f, 0.45f, 0.4f);

    public static readonly Color GoodText = new(0.55f, 0.88f, 0.36f);
    public static readonly Color BadText = new(1f, 0.42f, 0.36f);
    public static readonly Color HighlightText = new(1f, 0.83f, 0.3f);

    private static ConfigEntry<float> textScale;

    private static ConfigEntry<float> opacity;

    private static ConfigEntry<float> outlineWidth;

    /// <summary>
    /// Bind must run before any label is created or any opacity is read, because the entries stay
    /// null until then.
    /// </summary>
    public static void Bind(ConfigFile config)
    {
        // AcceptableValueRange keeps each entry inside its range: text runs from half to two and a
        // half times its base size, and opacity never drops below 0.1.
        textScale = config.Bind(
            "Hud",
            "TextScale",
            1.0f,
            new ConfigDescription(
                "Scale applied to every PeakSuite label.",
                new AcceptableValueRange<float>(0.5f, 2.5f),
                new SettingLabel("文字大小")
            )
        );

        opacity = config.Bind(
            "Hud",
            "Opacity",
            1.0f,
            new ConfigDescription(
                "Opacity of every PeakSuite label and card.",
                new AcceptableValueRange<float>(0.1f, 1f),
                new SettingLabel("不透明度")
            )
        );

        outlineWidth = config.Bind(
            "Hud",
            "OutlineWidth",
            0.2f,
            new ConfigDescription(
                "Text outline thickness (TextMeshPro units).",
                new AcceptableValueRange<float>(0f, 0.5f),
                new SettingLabel("文字外框粗細")
            )
        );
    }

    public static float Opacity => opacity.Value;

    /// <summary>
    /// The game's own font, so rows of PeakSuite text read as part of the game.
    /// </summary>
    private static TMP_FontAsset GameFont =>
        GUIManager.instance != null && GUIManager.instance.interactNameText != null
            ? GUIManager.instance.interactNameText.font
            : null;

    public static TextMeshProUGUI CreateLabel(
        string name,
        Transform parent,
        float baseFontSize,
        float outlineScale = 1f,
        bool isHud = true
    )
    {
        var go = new GameObject(name, typeof(RectTransform));
        var tmp = go.AddComponent<TextMeshProUGUI>();

        // The font is null until GUIManager and its interact label exist. In that case the label
        // keeps TextMeshPro's default font and material, with no outline.
        TMP_FontAsset font = GameFont;
        if (font != null)
        {
            tmp.font = font;

            // A copy of the font's material carrying the configured outline.
            Material material = OutlineMaterial(font, outlineWidth.Value * outlineScale);
            if (material != null)
            {
                tmp.fontSharedMaterial = material;
            }
        }

        // HUD labels follow the configured text scale.
        tmp.fontSize = isHud ? baseFontSize * textScale.Value : baseFontSize;
        tmp.alignment = TextAlignmentOptions.Center;
        tmp.textWrappingMode = TextWrappingModes.NoWrap;
        tmp.overflowMode = TextOverflowModes.Overflow;
        tmp.raycastTarget = false;
        tmp.richText = true;

        // Labels outside the HUD stay fully opaque.
        tmp.color = isHud ? WithOpacity(PrimaryText) : PrimaryText;

        // The label is parented last with worldPositionStays false, so it takes the parent's local
        // space.
        go.transform.SetParent(parent, false);
        return tmp;
    }

    /// <summary>Creates one segment of a stamina bar: centred, sized to fill its rect, coloured.</summary>
    public static TextMeshProUGUI CreateBarLabel(string name, RectTransform parent, float baseFontSize, Color color)
    {
        // An outlineScale of 0 gives a material with outline width 0, so bar segments carry no
        // outline.
        TextMeshProUGUI label = CreateLabel(name, parent != null ? parent : null, baseFontSize, outlineScale: 0f);
        label.alignment = TextAlignmentOptions.Capline;
        label.color = color;

        RectTransform rect = label.rectTransform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;

        return label;
    }

    /// <summary>
    /// Writes the text only when it actually changed.
    ///
    /// TextMeshPro rebuilds a label's mesh on every write, so a constant string is not written
    /// again.
    /// </summary>
    public static void SetText(TMP_Text label, string text)
    {
        // The comparison is ordinal, so any character difference counts as a change.
        if (!string.Equals(label.text, text, System.StringComparison.Ordinal))
        {
            label.text = text;
        }
    }

    public static Color WithOpacity(Color color)
    {
        // This multiplies any alpha already present: a 0.86 background at opacity 0.5 ends at
        // 0.43.
        return new Color(color.r, color.g, color.b, color.a * opacity.Value);
    }

    /// <summary>Hex colour with the configured opacity, for rich-text tags.</summary>
    public static string Hex(Color color)
    {
        // The result is eight hex digits, RRGGBBAA, with no leading "#".
        return ColorUtility.ToHtmlStringRGBA(WithOpacity(color));
    }

    /// <summary>
    /// A glyph with a fallback for fonts that lack it.
    ///
    /// Glyph availability is decided by the game's font, so it is checked against that font.
    /// </summary>
    public static string Glyph(char preferred, string fallback)
    {
        TMP_FontAsset font = GameFont;
        // searchFallbacks also checks the font's fallback list, and tryAddCharacter can add the
        // glyph to a dynamic atlas rather than report it missing.
        return font != null && font.HasCharacter(preferred, searchFallbacks: true, tryAddCharacter: true)
            ? preferred.ToString()
            : fallback;
    }

    /// <summary>One outline-adjusted material per font and width.</summary>
    private static Material OutlineMaterial(TMP_FontAsset font, float width)
    {
        if (font.material == null)
        {
            // No material to copy an outline from: the caller keeps the font's own material.
            return null;
        }

        (int Font, int Width) key = (font.GetInstanceID(), Mathf.RoundToInt(width * 1000f));
        // The key holds the width in thousandths, so 0.2 maps to 200 and widths closer than half a
        // thousandth share one material. A cached material that has been destroyed fails the null
        // check and is rebuilt.
        if (OutlineMaterials.TryGetValue(key, out Material cached) && cached != null)
        {
            return cached;
        }

        var material = new Material(font.material)
        {
            name = $"PeakSuite Outline {width:0.###}",
            hideFlags = HideFlags.HideAndDontSave
        };
        // Only the outline width and colour differ from the font's own material.
        material.SetFloat(OutlineWidthId, width);
        material.SetColor(OutlineColorId, Color.black);

        OutlineMaterials[key] = material;
        return material;
    }
}
