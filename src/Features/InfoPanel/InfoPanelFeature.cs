using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PeakSuite.Features.InfoPanel;

/// <summary>
/// A card in the corner of the screen with where you are and what is coming: how long the
/// run has taken, which map this is and what its areas are called, how high you are against
/// the height of the section's campfire, the day count and how long until nightfall, and
/// the fog or the rising hazard, when it starts and when it reaches you.
/// </summary>
internal sealed class InfoPanelFeature : Feature
{
    public enum PanelMode
    {
        [SettingLabel("完整")]
        Expanded,
        [SettingLabel("只留標題")]
        Collapsed,
        [SettingLabel("隱藏")]
        Hidden,
    }

    /// <summary>
    /// Key.None leaves the panel with no toggle key.
    /// </summary>
    public static ConfigEntry<Key> ToggleKey { get; private set; } = null!;

    /// <summary>Which rows the panel shows; the toggle key cycles it.</summary>
    public static ConfigEntry<PanelMode> Mode { get; private set; } = null!;

    /// <summary>
    /// Where the panel sits on the screen, as fractions of it (x: 0 = left edge, 1 = right
    /// edge; y: 0 = bottom, 1 = top) rather than pixels, so the value means the same thing
    /// at any screen size and resolution.
    /// </summary>
    public static ConfigEntry<Vector2> Anchor { get; private set; } = null!;

    /// <summary>Which point of the panel sits on <see cref="Anchor"/>: 0,1 is its top-left
    /// corner, so the panel grows down and to the right of the anchor.</summary>
    public static ConfigEntry<Vector2> Pivot { get; private set; } = null!;

    /// <summary>
    /// Scale 1 is the panel's natural size.
    /// </summary>
    public static ConfigEntry<float> Scale { get; private set; } = null!;

    /// <summary>Time since the run started.</summary>
    public static ConfigEntry<bool> ShowTimer { get; private set; } = null!;

    /// <summary>Which map this is — the game's own level number for it.</summary>
    public static ConfigEntry<bool> ShowMap { get; private set; } = null!;

    /// <summary>The areas of this map, with the one you are in highlighted.</summary>
    public static ConfigEntry<bool> ShowRoute { get; private set; } = null!;

    /// <summary>Your height and the height of this section's campfire.</summary>
    public static ConfigEntry<bool> ShowHeight { get; private set; } = null!;

    /// <summary>Day count, day or night, and how long until it changes.</summary>
    public static ConfigEntry<bool> ShowDayNight { get; private set; } = null!;

    /// <summary>Fog and the rising hazards: when each starts and when it reaches you.</summary>
    public static ConfigEntry<bool> ShowHazards { get; private set; } = null!;

    public override string Id => "InfoPanel";
    public override string ChineseName => "資訊卡";
    protected override string Description => "Show a card with the run timer, map, area route, height and next campfire, day/night countdown and fog/lava arrival time.";

    protected override void BindOptions(ConfigFile config)
    {
        ToggleKey = Bind(config, "ToggleKey", Key.K, "切換鍵",
            "Key that cycles the panel: full, header only (map and timer), hidden (None = no key).");

        Mode = Bind(config, "Mode", PanelMode.Expanded, "顯示模式",
            "Expanded = every row; Collapsed = only the header (map and timer); Hidden. The toggle key cycles these.");

        // The default puts the panel's top-left corner just inside the screen's top-left. On a
        // 1920×1080 screen that is about 0.012 × 1920 ≈ 23 px from the left and (1 − 0.985) × 1080
        // ≈ 16 px from the top.
        Anchor = Bind(config, "Anchor", new Vector2(0.012f, 0.985f), "位置",
            "Where the panel sits, in screen fractions (x: 0 = left, 1 = right; y: 0 = bottom, 1 = top).");

        Pivot = Bind(config, "Pivot", new Vector2(0f, 1f), "對齊角",
            "Which point of the panel sits on Anchor (0,1 = its top-left corner, so it grows down and to the right).");

        // BepInEx's AcceptableValueRange keeps Scale between 0.5 and 2, whatever is written in the
        // config file.
        Scale = Bind(config, "Scale", 1f, "大小", "Size of the whole panel.",
            new AcceptableValueRange<float>(0.5f, 2f));

        ShowTimer = Bind(config, "ShowTimer", true, "計時", "Time since the run started.");

        ShowMap = Bind(config, "ShowMap", true, "地圖編號", "Which map this is (the game's level number).");

        ShowRoute = Bind(config, "ShowRoute", true, "路線", "The areas of this map in order, with your current one highlighted.");

        ShowHeight = Bind(config, "ShowHeight", true, "高度與營火", "Your height and the height of this section's campfire.");

        ShowDayNight = Bind(config, "ShowDayNight", true, "日夜", "Day count, day or night, and the real time until nightfall or dawn (a game day lasts dayLengthInMinutes, 10 real minutes).");

        ShowHazards = Bind(config, "ShowHazards", true,
            "濃霧與岩漿", "Fog, and the rising lava, gloom or lost souls: when they start and when they reach you.");
    }

    protected override void Apply(Harmony harmony)
    {
        // Each new HUD root gets its own view as a component, so the panel is created and
        // destroyed with that root. Any number of roots each get one panel.
        HudRoot.Created += (root, _) =>
            root.gameObject.AddComponent<InfoPanelView>().Initialize(root, this);
    }
}
