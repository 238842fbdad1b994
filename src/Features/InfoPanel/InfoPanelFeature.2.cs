using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using PeakSuite.Core;

namespace PeakSuite.Features.InfoPanel {
    /// <summary>A card, top-left by default, showing the run timer, map name, the route this map takes,
    /// the player's height now, the height of the next campfire, day and night, and the fog and rising hazards.</summary>
    internal sealed class InfoPanelFeature : Feature {
        public override string Id => "InfoPanel";
        public override string ChineseName => "資訊卡";

        protected override string Description =>
            "Show a card with the run timer, map, area route, height and next campfire, day/night countdown and fog/lava arrival time.";

        public static ConfigEntry<UnityEngine.InputSystem.Key> ToggleKey { get; private set; }
        public static ConfigEntry<PanelMode> Mode { get; private set; }
        public static ConfigEntry<Vector2> Anchor { get; private set; }
        public static ConfigEntry<Vector2> Pivot { get; private set; }
        public static ConfigEntry<float> Scale { get; private set; }
        public static ConfigEntry<bool> ShowTimer { get; private set; }
        public static ConfigEntry<bool> ShowMap { get; private set; }
        public static ConfigEntry<bool> ShowRoute { get; private set; }
        public static ConfigEntry<bool> ShowHeight { get; private set; }
        public static ConfigEntry<bool> ShowDayNight { get; private set; }
        public static ConfigEntry<bool> ShowHazards { get; private set; }

        /// <summary>How much of the card is on screen.</summary>
        public enum PanelMode {
            [SettingLabel("完整")] Expanded,
            [SettingLabel("只留標題")] Collapsed,
            [SettingLabel("隱藏")] Hidden
        }

        /// <summary>
        /// Labels and defaults are bound here once, and every other part reads them through these
        /// static entries, so the view sees a changed value on its next refresh without being told.
        /// </summary>
        protected override void BindOptions(ConfigFile config) {
            // None turns the cycling off entirely; the view checks for it before reading the
            // keyboard.
            ToggleKey = Bind(config, "ToggleKey", UnityEngine.InputSystem.Key.K, "切換鍵",
                "Key that cycles the panel: full, header only (map and timer), hidden (None = no key).");
            Mode = Bind(config, "Mode", PanelMode.Expanded, "顯示模式",
                "Expanded = every row; Collapsed = only the header (map and timer); Hidden. The toggle key cycles these.");
            // Anchor and Pivot are both fractions; the default pairs a top-left pivot with a point
            // just inside the top-left screen corner.
            Anchor = Bind(config, "Anchor", new Vector2(0.012f, 0.985f), "位置",
                "Where the panel sits, in screen fractions (x: 0 = left, 1 = right; y: 0 = bottom, 1 = top).");
            Pivot = Bind(config, "Pivot", new Vector2(0f, 1f), "對齊角",
                "Which point of the panel sits on Anchor (0,1 = its top-left corner, so it grows down and to the right).");
            // Values outside 0.5 to 2 are rejected by the acceptable-range check before the card
            // is ever scaled.
            Scale = Bind(config, "Scale", 1f, "大小", "Size of the whole panel.", new AcceptableValueRange<float>(0.5f, 2f));
            ShowTimer = Bind(config, "ShowTimer", true, "計時", "Time since the run started.");
            ShowMap = Bind(config, "ShowMap", true, "地圖編號", "Which map this is (the game's level number).");
            ShowRoute = Bind(config, "ShowRoute", true, "路線", "The areas of this map in order, with your current one highlighted.");
            ShowHeight = Bind(config, "ShowHeight", true, "高度與營火", "Your height and the height of this section's campfire.");
            ShowDayNight = Bind(config, "ShowDayNight", true, "日夜", "Day count, day or night, and the real time until nightfall or dawn (a game day lasts dayLengthInMinutes, 10 real minutes).");
            ShowHazards = Bind(config, "ShowHazards", true, "濃霧與岩漿", "Fog, and the rising lava, gloom or lost souls: when they start and when they reach you.");
        }

        /// <summary>
        /// A new card is added every time Created fires, so each HUD instance gets its own view
        /// that refreshes on its own.
        /// </summary>
        protected override void Apply(Harmony harmony) {
            // The HUD can be created more than once (scene reloads), so a card is added to each.
            HudRoot.Created += (root, _) => root.gameObject.AddComponent<InfoPanelView>().Initialize(root, this);
        }
    }
}
