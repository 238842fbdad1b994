/*
 * Registers the throw preview as a feature. Binding creates its three options, and applying it
 * hooks the throw and impact postfixes and adds a ThrowPreviewView to each HUD root as that root
 * is created.
 */
using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

/// <summary>
/// Shows where a thrown item will fly, using the same trajectory the game simulates for the throw.
/// </summary>
internal sealed partial class ThrowPreviewFeature : Feature
{
    public override string Id => "ThrowPreview";

    public override string ChineseName => "投擲預測";

    protected override string Description =>
        "While charging a throw, show where the item flies and lands; for a magic bean, the vine it would grow.";

    /// <summary>
    /// Each of these options stays null until BindOptions runs, so nothing should read them before
    /// the feature is bound.
    /// </summary>
    public static ConfigEntry<bool> HideHeldItem { get; private set; } = null!;

    public static ConfigEntry<bool> ShowVine { get; private set; } = null!;

    public static ConfigEntry<bool> ShowPlantedVine { get; private set; } = null!;

    protected override void BindOptions(ConfigFile config)
    {
        HideHeldItem = Bind(config, "HideHeldItem", true, "蓄力時隱藏手上物品",
            "Hide the item in your hand while charging, so it does not cover the start of the path.");
        ShowVine = Bind(config, "ShowVine", true, "顯示魔豆藤蔓",
            "Magic bean: show the vine it would grow where it lands, its length, and whether you can walk up it.");
        ShowPlantedVine = Bind(config, "ShowPlantedVine", true, "顯示已落地魔豆的藤蔓",
            "Show the vine a magic bean that already landed is about to grow (anyone's bean).");
    }

    protected override void Apply(Harmony harmony)
    {
        // Only the nested Patches class is patched here. Those hooks feed PlantedBeans and
        // ThrowAccuracyLog after each throw and impact.
        harmony.PatchAll(typeof(Patches));

        // This is an event subscription, so only HUD roots created after Apply get a view from it.
        HudRoot.Created += (root, _) =>
        {
            root.gameObject.AddComponent<ThrowPreviewView>().Initialize(root, this);
        };
    }
}
