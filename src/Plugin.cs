/*
 * This is the BepInEx entry point. Awake keeps the logger and the Harmony instance, binds the HUD
 * style and the settings key, then binds each feature in a fixed list and applies those enabled in
 * config. A failing feature is caught and logged on its own. Later, the settings window can apply
 * a skipped feature through EnsureApplied, which patches it on the same Harmony instance.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using PeakSuite.Core;
using PeakSuite.Core.Settings;
using PeakSuite.Features.BalloonMerge;
using PeakSuite.Features.CampfireRest;
using PeakSuite.Features.CarryTeammate;
using PeakSuite.Features.InfoPanel;
using PeakSuite.Features.ItemStats;
using PeakSuite.Features.OwnBackpack;
using PeakSuite.Features.PlayerLocator;
using PeakSuite.Features.Scoreboard;
using PeakSuite.Features.StaminaNumbers;
using PeakSuite.Features.TeammateStatus;
using PeakSuite.Features.ThrowPreview;
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace PeakSuite;

/// <summary>
/// Loads the PeakSuite features and owns the settings window. Features host their patches
/// on a shared <see cref="Harmony"/> instance, so that window can switch one on later
/// through <see cref="EnsureApplied"/>.
/// </summary>
[BepInPlugin(Id, "PeakSuite", "1.0.0")]
public class Plugin : BaseUnityPlugin
{
    public const string Id = "EvdeLix.PeakSuite";

    internal static ManualLogSource Log { get; private set; } = null!;

    internal static IReadOnlyList<Feature> Features { get; private set; } = Array.Empty<Feature>();

    internal static ConfigEntry<Key> SettingsKey { get; private set; } = null!;

    private readonly Harmony harmony = new(Id);

    /// <summary>
    /// This is a static copy of the instance's Harmony, so static EnsureApplied can patch with it.
    /// It stays null until Awake sets it, and until then EnsureApplied does nothing.
    /// </summary>
    private static Harmony? sharedHarmony;

    /// <summary>
    /// Applies a feature whose patches were skipped because it was disabled at startup.
    /// A feature already applied — including one disabled for the session — is left alone:
    /// Harmony patches can be removed but never restored.
    /// </summary>
    internal static void EnsureApplied(Feature feature)
    {
        // IsApplied keeps a feature from being patched twice, whether it was applied at startup or
        // by an earlier call.
        if (feature.IsApplied || sharedHarmony == null)
        {
            return;
        }

        // A feature that throws while applying is only logged, so the settings window keeps
        // working.
        try
        {
            feature.ApplyOnce(sharedHarmony);
            Log.LogInfo($"[{feature.Id}] enabled from the settings window.");
        }
        catch (Exception ex)
        {
            Log.LogError($"[{feature.Id}] failed to apply: {ex}");
        }
    }

    private void Awake()
    {
        Log = Logger;
        sharedHarmony = harmony;

        HudStyle.Bind(Config);
        SettingsKey = Config.Bind("Settings", "Key", Key.F4,
            new ConfigDescription("Key that opens the PeakSuite settings window, with a mouse cursor.",
                tags: [new SettingLabel("設定視窗按鍵")]));

        // Features are bound and applied in this order.
        var features = new List<Feature>
        {
            new StaminaNumbersFeature(),
            new PlayerLocatorFeature(),
            new CampfireRestFeature(),
            new OwnBackpackFeature(),
            new BalloonMergeFeature(),
            new ItemStatsFeature(),
            new TeammateStatusFeature(),
            new CarryTeammateFeature(),
            new InfoPanelFeature(),
            new ScoreboardFeature(),
            new ThrowPreviewFeature()
        };

        foreach (var feature in features)
        {
            InitializeFeature(feature);
        }

        // This is the whole list, including features that were disabled or failed to initialize,
        // so the settings window can list them all.
        Features = features;

        // This runs after every feature's Apply, so handlers subscribed there, such as
        // HudRoot.Created, are in place first.
        HudRoot.Install(harmony);
        SettingsHost.Create(Config, harmony);

        Log.LogInfo($"{Name} {Version} loaded with {features.Count} features.");
    }

    private void InitializeFeature(Feature feature)
    {
        try
        {
            // Bind runs before the Enabled check, so a disabled feature still gets its config
            // entries and its Enabled value.
            feature.Bind(Config);

            if (!feature.Enabled.Value)
            {
                Log.LogInfo($"[{feature.Id}] disabled in config, patches skipped.");
                return;
            }

            feature.ApplyOnce(harmony);
            Log.LogInfo($"[{feature.Id}] enabled.");
        }
        catch (Exception ex)
        {
            Log.LogError($"[{feature.Id}] failed to initialize and is skipped: {ex}");
        }
    }

    /// <summary>
    /// These repeat the name and version given in the BepInPlugin attribute, and feed the load
    /// message.
    /// </summary>
    public static string Name => "PeakSuite";
    public static string Version => "1.0.0";
}
