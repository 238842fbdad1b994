using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.StaminaNumbers;

/// <summary>
/// Prints the actual stamina and each affliction's value on top of the corresponding bar fill,
/// instead of making the player eyeball how full a bar is. The HUD already exposes every value
/// (GUIManager.bar, the icons' coupled BarAffliction segments), so this only reads state the game
/// already maintains - it never writes any of it back.
/// </summary>
internal sealed class StaminaNumbersFeature : Feature
{
    public override string Id => "StaminaNumbers";
    public override string ChineseName => "體力數字";

    protected override string Description =>
        "Show numbers on your stamina bar, bonus stamina and affliction segments.";

    /// <summary>
    /// Shared with teammates' overhead bars and the scoreboard, not only this view.
    /// </summary>
    public static ConfigEntry<int> DecimalPlaces { get; private set; } = default!;
    public static ConfigEntry<bool> ShowAfflictions { get; private set; } = default!;
    /// <summary>
    /// Also drives TeammateStatusView's content timer. The lower bound of 5 keeps 1 / RefreshRate
    /// finite: 20 gives a 0.05 s interval.
    /// </summary>
    public static ConfigEntry<int> RefreshRate { get; private set; } = default!;
    public static ConfigEntry<bool> ShowDecayTime { get; private set; } = default!;
    public static ConfigEntry<float> TextScale { get; private set; } = default!;

    protected override void BindOptions(ConfigFile config)
    {
        // Multiplies the base label sizes of 30 for stamina and 24 for affliction segments.
        TextScale = Bind(config, nameof(TextScale), 1f,
            "文字大小", "Size of the numbers on the stamina bar, on top of [Hud] TextScale.",
            new AcceptableValueRange<float>(0.5f, 2f));
        DecimalPlaces = Bind(config, nameof(DecimalPlaces), 1,
            "小數位數",
            "Digits after the decimal point on every stamina bar: yours, teammates' and the scoreboard's.",
            new AcceptableValueRange<int>(0, 2));
        FollowMovedDefault(DecimalPlaces, 0);
        ShowAfflictions = Bind(config, nameof(ShowAfflictions), true,
            "顯示各狀態數值", "Also print the value on every affliction segment (weight, heat, hunger, injury, cold, poison...).");
        ShowDecayTime = Bind(config, nameof(ShowDecayTime), true,
            "顯示狀態退完倒數", "After the value on poison, heat, spores and drowsiness, show how long until they wear off on their own (your own bar only).");
        RefreshRate = Bind(config, nameof(RefreshRate), 20,
            "每秒更新次數",
            "Updates per second of the numbers on your bar, and of teammates' overhead bars, the scoreboard rows and the altitude bar's pins (lower costs less with many players).",
            new AcceptableValueRange<int>(5, 60));
    }

    protected override void Apply(Harmony harmony)
    {
        HudRoot.Created += (_, gui) =>
        {
            // Without the stamina bar there is nothing to anchor labels to, so this HUD goes
            // without numbers.
            if (gui.bar == null)
            {
                Plugin.Log.LogWarning($"[{Id}] GUIManager.bar missing; stamina numbers not attached.");
                return;
            }

            // DestroyImmediate removes the old view right away, so only one view ever sits on the
            // bar when the HUD is recreated. The old view's OnDestroy takes its labels with it.
            if (gui.bar.TryGetComponent<StaminaNumbersView>(out var stale))
                Object.DestroyImmediate(stale);

            var view = gui.bar.gameObject.AddComponent<StaminaNumbersView>();
            view.Initialize(gui.bar, this);
        };
    }
}
