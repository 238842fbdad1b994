using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.StaminaNumbers
{
    // Prints the numbers the game keeps hiding: your exact stamina, your bonus stamina, and
    // every number that is baked into an affliction segment (weight, hunger, cold, poison...).
    internal sealed class StaminaNumbersFeature : Feature
    {
        public override string Id => "StaminaNumbers";
        public override string ChineseName => "體力數字";
        protected override string Description => "Show numbers on your stamina bar, bonus stamina and affliction segments.";

        public static ConfigEntry<int> DecimalPlaces { get; private set; } = null!;
        public static ConfigEntry<bool> ShowAfflictions { get; private set; } = null!;
        public static ConfigEntry<int> RefreshRate { get; private set; } = null!;
        public static ConfigEntry<bool> ShowDecayTime { get; private set; } = null!;
        public static ConfigEntry<float> TextScale { get; private set; } = null!;

        protected override void BindOptions(ConfigFile config)
        {
            // Multiplies the font sizes once in Initialize, so a change needs a new HUD to take
            // effect.
            TextScale = Bind(config, "TextScale", 1.0f,
                "文字大小", "Size of the numbers on the stamina bar, on top of [Hud] TextScale.", new AcceptableValueRange<float>(0.5f, 2f));
            DecimalPlaces = Bind(config, "DecimalPlaces", 0, "小數位數", "Digits after the decimal point.", new AcceptableValueRange<int>(0, 2));
            ShowAfflictions = Bind(config, "ShowAfflictions", true,
                "顯示各狀態數值", "Also print the value on every affliction segment (weight, heat, hunger, injury, cold, poison...).");
            ShowDecayTime = Bind(config, "ShowDecayTime", true,
                "顯示狀態退完倒數", "After the value on poison, heat, spores and drowsiness, show how long until they wear off on their own (your own bar only).");
            // Refreshes per second; Update waits 1/RefreshRate seconds, e.g. 20 gives 0.05 s
            // between updates.
            RefreshRate = Bind(config, "RefreshRate", 20, "每秒更新次數", "Label updates per second.", new AcceptableValueRange<int>(5, 60));
        }

        protected override void Apply(Harmony harmony)
        {
            // Runs for every created HUD, so the same stamina bar can receive this handler more
            // than once.
            HudRoot.Created += (_, gui) =>
            {
                if (gui.bar == null)
                {
                    Plugin.Log.LogWarning($"[{Id}] GUIManager.bar missing; stamina numbers not attached.");
                    return;
                }

                // DestroyImmediate removes the old view, and its labels through OnDestroy, before
                // the new one is added, so labels never stack twice.
                if (gui.bar.TryGetComponent<StaminaNumbersView>(out var previous))
                {
                    Object.DestroyImmediate(previous);
                }

                var view = gui.bar.gameObject.AddComponent<StaminaNumbersView>();
                view.Initialize(gui.bar, this);
            };
        }
    }
}
