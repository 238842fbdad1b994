/*
 * Registers the overhead teammate bar. It binds five options that TeammateStatusView reads as
 * static values, and every time a HUD root is created it attaches a new view to that root, passing
 * itself so the view can check Enabled. The refresh rate and decimal places come from
 * StaminaNumbersFeature's options instead.
 */
using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.TeammateStatus;

/// <summary>
/// A copy of the local player's stamina bar floats above every nearby teammate, so the player
/// reads each one's stamina and afflictions at a glance instead of guessing from their pose.
/// </summary>
internal sealed class TeammateStatusFeature : Feature
{
    public override string Id => "TeammateStatus";
    public override string ChineseName => "隊友頭頂體力條";

    protected override string Description =>
        "Show a copy of your stamina bar (with status icons) above nearby teammates.";

    /// <summary>
    /// Compared with the distance after HudFormat.WorldToMeters converts it; the range is 10–500.
    /// </summary>
    public static ConfigEntry<float> MaxDistanceMeters { get; private set; } = default!;
    public static ConfigEntry<float> BarScale { get; private set; } = default!;
    public static ConfigEntry<float> TextScale { get; private set; } = default!;
    public static ConfigEntry<bool> ShowNumber { get; private set; } = default!;
    public static ConfigEntry<bool> ShowAfflictionNumbers { get; private set; } = default!;

    protected override void BindOptions(ConfigFile config)
    {
        MaxDistanceMeters = Bind(config, nameof(MaxDistanceMeters), 50f,
            "最遠距離（公尺）", "Only teammates within this many meters (the game's meters) get a bar.",
            new AcceptableValueRange<float>(10f, 500f));
        BarScale = Bind(config, nameof(BarScale), 1f,
            "體力條大小", "Size of the overhead bar.", new AcceptableValueRange<float>(0.5f, 2.5f));
        // Passed to StaminaBarReplica.Create only when a replica is made, so a change affects only
        // replicas created afterwards.
        TextScale = Bind(config, nameof(TextScale), 1.5f,
            "數字大小", "Size of the numbers inside the overhead bar, relative to the bar.",
            new AcceptableValueRange<float>(0.5f, 3f));
        // Both number toggles are read again at each content refresh of a visible bar.
        ShowNumber = Bind(config, nameof(ShowNumber), true,
            "顯示體力數字", "Print the stamina number inside the bar.");
        ShowAfflictionNumbers = Bind(config, nameof(ShowAfflictionNumbers), true,
            "顯示狀態數字", "Print each affliction's value inside its segment.");
    }

    protected override void Apply(Harmony harmony)
    {
        // Each Created event adds a fresh view on the root it supplies. No existing view is looked
        // up or removed first.
        HudRoot.Created += (root, _) =>
        {
            var view = root.gameObject.AddComponent<TeammateStatusView>();
            view.Initialize(root, this);
        };
    }
}
