/*
 * Registers the party readouts and their settings. BindOptions creates the static config entries,
 * which the views read every frame. Apply stores the feature as the static instance, installs the
 * stat-tracking patches, and gives each HUD root created after it an altitude bar and a scoreboard
 * view. ScoreboardText provides the labels the views print, in Chinese or English.
 */
using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PeakSuite.Features.Scoreboard
{
    /// <summary>
    /// Two readouts of the whole party at once: a scoreboard shown on a key, and
    /// an altitude bar down the right edge.
    /// </summary>
    internal sealed class ScoreboardFeature : Feature
    {
        public override string Id => "Scoreboard";
        public override string ChineseName => "計分板與高度尺";

        protected override string Description => "Altitude bar of every scout on the right edge; hold a key for a scoreboard with stamina bars, heights and counts.";

        internal static ScoreboardFeature Instance { get; private set; }
        /// <summary>
        /// False until Apply has set Instance, and whenever the Enabled entry is off;
        /// AltitudeBarView checks it in every LateUpdate and hides the bar while it is false.
        /// </summary>
        internal static bool IsActive => Instance != null && Instance.Enabled.Value;

        public static ConfigEntry<Key> Key { get; private set; }
        public static ConfigEntry<bool> HoldMode { get; private set; }
        public static ConfigEntry<float> BoardScale { get; private set; }
        public static ConfigEntry<float> BarTextScale { get; private set; }

        public static ConfigEntry<bool> ShowAltitudeBar { get; private set; }
        public static ConfigEntry<float> AltitudeBarScale { get; private set; }
        public static ConfigEntry<float> AltitudeTextScale { get; private set; }

        protected override void BindOptions(ConfigFile config)
        {
            // Defaults to L.
            Key = Bind(config, "Key", UnityEngine.InputSystem.Key.L,
                "計分板按鍵", "Key for the scoreboard (Tab is taken by vanilla).");
            HoldMode = Bind(config, "HoldMode", true,
                "按住才顯示", "If true, the scoreboard shows while the key is held; if false, a tap toggles it.");
            BoardScale = Bind(config, "BoardScale", 1f,
                "計分板大小", "Size of the scoreboard.", new AcceptableValueRange<float>(0.5f, 2f));
            BarTextScale = Bind(config, "BarTextScale", 1.4f,
                "計分板體力數字大小", "Size of the numbers inside the scoreboard's stamina bars, relative to the bar.",
                new AcceptableValueRange<float>(0.5f, 3f));

            ShowAltitudeBar = Bind(config, "ShowAltitudeBar", true,
                "顯示右側高度尺", "Show the altitude bar with every scout on the right edge.");
            // AltitudeBarView applies this as the bar root's localScale, so 2 turns the 14 by 560
            // bar into 28 by 1120 and 0.5 into 7 by 280.
            AltitudeBarScale = Bind(config, "AltitudeBarScale", 1f,
                "高度尺大小", "Size of the altitude bar.", new AcceptableValueRange<float>(0.5f, 2f));
            // Multiplies the pin label font sizes, which are 17 for other scouts and 21 for the
            // local one; at 1.5 they become 25.5 and 31.5.
            AltitudeTextScale = Bind(config, "AltitudeTextScale", 1f,
                "高度尺文字大小", "Size of the names and heights beside the altitude bar.", new AcceptableValueRange<float>(0.5f, 2f));
        }

        protected override void Apply(Harmony harmony)
        {
            Instance = this;
            // Only the Harmony patches declared inside ScoutStats.Patches are applied here.
            harmony.PatchAll(typeof(ScoutStats.Patches));
            // The handler only runs for roots raised after this subscription, and it adds two new
            // components each time it runs.
            HudRoot.Created += (root, _) =>
            {
                root.gameObject.AddComponent<AltitudeBarView>().Initialize(root);
                root.gameObject.AddComponent<ScoreboardView>().Initialize(root);
            };
        }
    }

    /// <summary>
    /// All the words both views print. They live in one static class so that no
    /// view has to reach into another view for its own column name.
    /// </summary>
    internal static class ScoreboardText
    {
        /// <summary>
        /// Each property calls GameLanguage.Pick on every read instead of caching a string, so a
        /// view that reads it again gets the result of a fresh call.
        /// </summary>
        public static string Title => GameLanguage.Pick("計分板", "Scoreboard");
        public static string Scout => GameLanguage.Pick("玩家", "Scout");
        public static string Stamina => GameLanguage.Pick("體力", "Stamina");
        public static string Height => GameLanguage.Pick("高度", "Height");
        public static string Best => GameLanguage.Pick("最高", "Best");
        public static string Consumed => GameLanguage.Pick("吃／用", "Used");
        public static string Fed => GameLanguage.Pick("餵人", "Fed");
        public static string Downs => GameLanguage.Pick("昏倒", "Downs");
        public static string Deaths => GameLanguage.Pick("死亡", "Deaths");
        public static string Host => GameLanguage.Pick("房主", "host");
        public static string Down => GameLanguage.Pick("倒下", "down");
        public static string Dead => GameLanguage.Pick("死亡", "dead");

        public static string Footnote => GameLanguage.Pick(
            "吃／用、餵人、昏倒、死亡從你進入這張地圖起計算",
            "Used, fed, downs and deaths count from when you entered this map");
    }
}
