/*
 * Declares the player locator's settings and attaches its on-screen view to the HUD. BindOptions
 * stores each setting in a static property, so other code can read the values without a feature
 * instance. Until BindOptions has run, these properties are null. Apply subscribes to
 * HudRoot.Created. Each time that event is raised, a PlayerLocatorView component is added to the
 * new root and initialized with that root and this feature.
 */
using BepInEx.Configuration;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PeakSuite.Features.PlayerLocator;

/// <summary>
/// Press one key to see where every teammate is, with their name and how far
/// away they are, through walls. Zombies inside a set range are shown too,
/// with their distance and whether they are asleep.
/// </summary>
internal sealed class PlayerLocatorFeature : Feature
{
    public static ConfigEntry<Key> ShowKey { get; private set; }

    public static ConfigEntry<float> Duration { get; private set; }

    public static ConfigEntry<bool> HoldMode { get; private set; }

    public static ConfigEntry<float> TextScale { get; private set; }

    public static ConfigEntry<bool> ShowZombies { get; private set; }

    public static ConfigEntry<float> ZombieRangeMeters { get; private set; }

    public override string Id => "PlayerLocator";

    public override string ChineseName => "找隊友";

    protected override string Description =>
        "Press a key to show where every teammate is, and the zombies nearby, with distance, through walls.";

    protected override void BindOptions(ConfigFile config)
    {
        ShowKey = Bind(config, "Key", Key.H, "按鍵", "Key that reveals teammates.");
        // BepInEx keeps values inside an AcceptableValueRange and clamps any value outside it, so
        // text scale stays between 0.5 and 2.
        TextScale = Bind(config, "TextScale", 1f, "文字大小", "Size of the names and distances, on top of [Hud] TextScale.",
            new AcceptableValueRange<float>(0.5f, 2f));
        Duration = Bind(config, "DurationSeconds", 8f, "顯示秒數", "How long labels stay after a tap.",
            new AcceptableValueRange<float>(1f, 30f));
        // With the default of false, a tap shows the labels for Duration seconds instead of only
        // while the key is held.
        HoldMode = Bind(config, "HoldMode", false, "按住才顯示",
            "If true, labels show only while the key is held instead of for DurationSeconds after a tap.");
        ShowZombies = Bind(config, "ShowZombies", true, "顯示殭屍",
            "Also show zombies within ZombieRangeMeters, with distance and whether they are asleep.");
        ZombieRangeMeters = Bind(config, "ZombieRangeMeters", 100f, "殭屍顯示距離",
            "Show zombies up to this far away, in the game's meters.",
            new AcceptableValueRange<float>(10f, 200f));
    }

    protected override void Apply(HarmonyLib.Harmony harmony)
    {
        // Each raise of Created adds another view, one per root. The event's second argument is
        // ignored.
        HudRoot.Created += (root, _) =>
        {
            PlayerLocatorView view = root.gameObject.AddComponent<PlayerLocatorView>();
            view.Initialize(root, this);
        };
    }
}
