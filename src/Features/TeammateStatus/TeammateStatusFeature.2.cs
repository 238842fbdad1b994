using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.TeammateStatus
{
    // Every teammate's stamina bar from their own point of view, drawn above them so you can
    // see whether they are fine or dying without walking over to them.
    internal sealed class TeammateStatusFeature : Feature
    {
        public override string Id => "TeammateStatus";
        public override string ChineseName => "隊友頭頂體力條";
        protected override string Description => "Show a copy of your stamina bar (with status icons) above nearby teammates.";

        /// <summary>
        /// Static so TeammateStatusView can read the live values; BindOptions must run before any
        /// view reads them.
        /// </summary>
        public static ConfigEntry<float> MaxDistanceMeters { get; private set; } = null!;
        public static ConfigEntry<float> BarScale { get; private set; } = null!;
        public static ConfigEntry<float> TextScale { get; private set; } = null!;
        public static ConfigEntry<bool> ShowNumber { get; private set; } = null!;
        public static ConfigEntry<bool> ShowAfflictionNumbers { get; private set; } = null!;

        protected override void BindOptions(ConfigFile config)
        {
            // Distance is compared after HudFormat.WorldToMeters, so this range is in the game's
            // meters, not Unity units.
            MaxDistanceMeters = Bind(config, "MaxDistanceMeters", 50f,
                "最遠距離（公尺）", "Only teammates within this many meters (the game's meters) get a bar.", new AcceptableValueRange<float>(10f, 500f));
            BarScale = Bind(config, "BarScale", 1.0f,
                "體力條大小", "Size of the overhead bar.", new AcceptableValueRange<float>(0.5f, 2.5f));
            // TextScale is read once, when a bar is created, so a change only reaches bars made
            // afterwards.
            TextScale = Bind(config, "TextScale", 1.5f,
                "數字大小", "Size of the numbers inside the overhead bar, relative to the bar.", new AcceptableValueRange<float>(0.5f, 3f));
            ShowNumber = Bind(config, "ShowNumber", true, "顯示體力數字", "Print the stamina number inside the bar.");
            ShowAfflictionNumbers = Bind(config, "ShowAfflictionNumbers", true, "顯示狀態數字", "Print each affliction's value inside its segment.");
        }

        protected override void Apply(Harmony harmony)
        {
            // Each HUD root gets its own view; the view also checks Enabled every frame, so the
            // component stays attached while the feature is off.
            HudRoot.Created += (root, _) => root.gameObject.AddComponent<TeammateStatusView>().Initialize(root, this);
        }
    }
}
