using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PeakSuite.Features.PlayerLocator
{
    /// <summary>
    /// Find where your teammates are without waiting for a map ping: a key
    /// shows a label over each teammate's head, with their name and how far
    /// away they are.
    /// </summary>
    internal sealed class PlayerLocatorFeature : Feature
    {
        public static ConfigEntry<Key> ShowKey { get; private set; }
        public static ConfigEntry<float> Duration { get; private set; }
        public static ConfigEntry<bool> HoldMode { get; private set; }

        /// <summary>On top of the HUD's text size.</summary>
        public static ConfigEntry<float> TextScale { get; private set; }

        public override string Id => "PlayerLocator";

        public override string ChineseName => "找隊友";

        protected override string Description => "Press a key to show where every teammate is, with distance, through walls.";

        protected override void BindOptions(ConfigFile config)
        {
            // Defaults to H.
            ShowKey = Bind(config, "Key", Key.H, "按鍵", "Key that reveals teammates.");
            // Read only when a label is created, so changes reach only later labels. 26 * 0.5..2
            // gives 13 to 52.
            TextScale = Bind(config, "TextScale", 1f, "文字大小", "Size of the names and distances, on top of [Hud] TextScale.", new AcceptableValueRange<float>(0.5f, 2f));
            // Unscaled seconds, so pausing or slow motion doesn't stretch the time.
            Duration = Bind(config, "DurationSeconds", 8f, "顯示秒數", "How long labels stay after a tap.", new AcceptableValueRange<float>(1f, 30f));
            HoldMode = Bind(config, "HoldMode", false, "按住才顯示", "If true, labels show only while the key is held instead of for DurationSeconds after a tap.");
        }

        protected override void Apply(Harmony harmony)
        {
            // Every new HUD root gets its own view.
            HudRoot.Created += (root, _) =>
            {
                PlayerLocatorView view = root.gameObject.AddComponent<PlayerLocatorView>();
                view.Initialize(root, this);
            };
        }
    }
}
