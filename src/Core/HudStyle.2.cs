using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;
using TMPro;

namespace PeakSuite.Core {
static class HudStyle {
	static readonly int OutlineWidthId = Shader.PropertyToID("_OutlineWidth");
	static readonly int OutlineColorId = Shader.PropertyToID("_OutlineColor");
	/// <summary>
	/// The key is the font instance plus the width in thousandths, so 0.2 and 0.2004 share one
	/// material.
	/// </summary>
	static readonly Dictionary<(int font, int width), Material> OutlineMaterials = new Dictionary<(int, int), Material>();

	static ConfigEntry<float> textScale;
	static ConfigEntry<float> opacity;
	static ConfigEntry<float> outlineWidth;

	public static readonly Color PrimaryText = new Color(1f, 1f, 1f);
	public static readonly Color MutedText = new Color(.72f, .76f, .80f);
	public static readonly Color BonusText = new Color(1f, .86f, .35f);
	public static readonly Color WarningText = new Color(1f, .45f, .40f);
	public static readonly Color GoodText = new Color(.55f, .88f, .36f);
	public static readonly Color BadText = new Color(1f, .42f, .36f);
	public static readonly Color HighlightText = new Color(1f, .83f, .30f);

	public static void Bind(ConfigFile config) {
		textScale = config.Bind("Hud", "TextScale", 1f,
			new ConfigDescription("Scale applied to every PeakSuite label.", new AcceptableValueRange<float>(0.5f, 2.5f), new SettingLabel("文字大小")));
		opacity = config.Bind("Hud", "Opacity", 1f,
			new ConfigDescription("Opacity of every PeakSuite label and card.", new AcceptableValueRange<float>(0.1f, 1f), new SettingLabel("不透明度")));
		outlineWidth = config.Bind("Hud", "OutlineWidth", 0.2f,
			new ConfigDescription("Text outline thickness (TextMeshPro units).", new AcceptableValueRange<float>(0f, 0.5f), new SettingLabel("文字外框粗細")));
	}

	public static float Opacity => opacity.Value;
	/// <summary>
	/// This is null before the game HUD exists. Labels then keep the TextMeshPro default font and
	/// get no outline material.
	/// </summary>
	static TMP_FontAsset GameFont => GUIManager.instance != null && GUIManager.instance.interactNameText != null ? GUIManager.instance.interactNameText.font : null;

	public static TextMeshProUGUI CreateLabel(string name, Transform parent, float baseFontSize, float outlineScale = 1f, bool isHud = true) {
		var go = new GameObject(name, typeof(RectTransform));
		var label = go.AddComponent<TextMeshProUGUI>();
		var font = GameFont;
		if (font != null) {
			label.font = font;
			var material = OutlineMaterial(font, outlineWidth.Value * outlineScale);
			if (material != null)
				label.fontSharedMaterial = material;
		}
		// Scale, outline and opacity are read at creation. Later config changes only affect new
		// labels. Labels with isHud false ignore TextScale and Opacity.
		label.fontSize = isHud ? baseFontSize * textScale.Value : baseFontSize;
		label.alignment = TextAlignmentOptions.Center;
		label.textWrappingMode = TextWrappingModes.NoWrap;
		label.overflowMode = TextOverflowModes.Overflow;
		label.raycastTarget = false;
		label.richText = true;
		label.color = isHud ? WithOpacity(PrimaryText) : PrimaryText;
		go.transform.SetParent(parent, false);
		return label;
	}

	/// <summary>
	/// Assignment is skipped for identical text, so calling this every frame does not make
	/// TextMeshPro redo the text.
	/// </summary>
	public static void SetText(TMP_Text label, string text) { if (!string.Equals(label.text, text, System.StringComparison.Ordinal)) label.text = text; }
	/// <summary>
	/// This multiplies the existing alpha: 0.86 at opacity 0.5 becomes 0.43.
	/// </summary>
	public static Color WithOpacity(Color color) => new Color(color.r, color.g, color.b, color.a * opacity.Value);
	public static string Hex(Color color) => ColorUtility.ToHtmlStringRGBA(WithOpacity(color));
	/// <summary>
	/// The fallback is used when the game font lacks the glyph or is not available yet.
	/// </summary>
	public static string Glyph(char preferred, string fallback) => GameFont != null && GameFont.HasCharacter(preferred, true, true) ? preferred.ToString() : fallback;

	static Material OutlineMaterial(TMP_FontAsset font, float width) {
		if (font.material == null)
			return null;
		var key = (font.GetInstanceID(), Mathf.RoundToInt(width * 1000));
		// A cached material that has been destroyed compares equal to null and is replaced.
		if (OutlineMaterials.TryGetValue(key, out var material) && material != null)
			return material;

		// The copy keeps the font's atlas and shader. Only the outline width and color change.
		material = new Material(font.material) { name = $"PeakSuite Outline {width:0.###}", hideFlags = HideFlags.HideAndDontSave };
		material.SetFloat(OutlineWidthId, width);
		material.SetColor(OutlineColorId, Color.black);
		OutlineMaterials[key] = material;
		return material;
	}
}
}
