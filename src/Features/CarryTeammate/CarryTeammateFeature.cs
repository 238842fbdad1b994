using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.CarryTeammate;

/// <summary>
/// Lets a living teammate be carried, not only a passed-out one.
/// </summary>
internal sealed class CarryTeammateFeature : Feature
{
    public override string Id => "CarryTeammate";
    public override string ChineseName => "背隊友";
    protected override string Description => "Carry teammates who are awake, not only passed-out ones.";

    internal static CarryTeammateFeature Instance { get; private set; }

    /// <summary>
    /// Off: you are dropped as soon as someone picks you up while you are awake.
    /// </summary>
    public static ConfigEntry<bool> AllowBeingCarried { get; private set; }

    /// <summary>
    /// Seconds to hold interact on an awake teammate before picking them up.
    /// 0 uses vanilla's interaction directly.
    /// </summary>
    public static ConfigEntry<float> HoldSeconds { get; private set; }

    /// <summary>
    /// Whether the carrier keeps wearing their backpack while carrying.
    /// </summary>
    public static ConfigEntry<bool> KeepBackpack { get; private set; }

    protected override void BindOptions(BepInEx.Configuration.ConfigFile config)
    {
        AllowBeingCarried = Bind(config, "AllowBeingCarried", true, "允許被背",
            "If false, you jump off immediately whenever someone picks you up while you are awake.");
        // Clamped to 0–5 seconds.
        HoldSeconds = Bind(config, "HoldSeconds", 1.5f, "長按秒數",
            "How long to hold interact on an awake teammate before you pick them up. 0 = instant.",
            new AcceptableValueRange<float>(0f, 5f));
        KeepBackpack = Bind(config, "KeepBackpack", true, "背人時照樣背著背包",
            "Vanilla drops your backpack on the ground when you start carrying. If true, you keep wearing it (everyone sees it) and it weighs nothing while you carry, so you carry only the teammate; they keep theirs.");
    }

    protected override void Apply(Harmony harmony)
    {
        // Set before patching, so IsActive can become true as soon as the patches run.
        Instance = this;
        harmony.PatchAll(typeof(CarryRules.Patches));
        harmony.PatchAll(typeof(BackpackKeep.Patches));
        // One watcher is added to each new HUD root.
        HudRoot.Created += (root, _) => root.gameObject.AddComponent<CarriedSelfWatcher>();
    }

    /// <summary>
    /// False until Apply has run, and whenever Enabled is off.
    /// </summary>
    internal static bool IsActive => Instance != null && Instance.Enabled.Value;
}

/// <summary>
/// Drops the local player from their carrier when being carried is turned off,
/// or when they do something that cannot be done while carried.
/// </summary>
internal sealed class CarriedSelfWatcher : MonoBehaviour
{
    private void Update()
    {
        Character local = Character.localCharacter;
        // A passed-out player being carried is never dropped here.
        if (!CarryTeammateFeature.IsActive || local == null || local.data.fullyPassedOut || !local.data.isCarried)
        {
            return;
        }

        // Checked every frame. Any sprint, jump, climb, crouch, reach or kick, or carrying
        // someone, drops the player.
        if (!CarryTeammateFeature.AllowBeingCarried.Value || CarryRules.IsDoingIllegalCarryAction(local))
        {
            CarryRules.DropFromCarrier(local);
        }
    }
}
