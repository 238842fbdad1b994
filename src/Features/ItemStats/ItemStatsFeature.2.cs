using BepInEx.Configuration;
using PeakSuite.Core;
using UnityEngine;
using static PeakSuite.Core.Feature;

namespace PeakSuite.Features.ItemStats;

/// <summary>
/// A card showing what an item does, while you carry it or point at it.
/// </summary>
internal sealed class ItemStatsFeature : Feature
{
    public override string Id => "ItemStats";
    public override string ChineseName => "物品卡";
    protected override string Description =>
        "Show a card with an item's effects, uses, fuel and weight for the item you look at or hold.";

    public static ConfigEntry<bool> ShowHeldItem { get; private set; }
    public static ConfigEntry<bool> ShowLookedAtItem { get; private set; }
    public static ConfigEntry<bool> ShowOutcome { get; private set; }
    public static ConfigEntry<Vector2> Anchor { get; private set; }
    public static ConfigEntry<Vector2> Pivot { get; private set; }
    public static ConfigEntry<float> Scale { get; private set; }

    protected override void BindOptions(ConfigFile config)
    {
        ShowHeldItem = Bind(config, "ShowHeldItem", true,
            "顯示手上物品", "Show the card for the item in your hand.");
        ShowLookedAtItem = Bind(config, "ShowLookedAtItem", true,
            "顯示注視的物品", "Show the card for the item you are looking at (takes priority over the held item).");
        ShowOutcome = Bind(config, "ShowOutcome", true,
            "顯示使用後的數值",
            "Next to each status change, show your current value and what it would become if you used the item now (35 → 15).");
        Anchor = Bind(config, "Anchor", new Vector2(0.9f, 0.42f),
            "位置", "Where the card sits, in screen fractions (x: 0 = left, 1 = right; y: 0 = bottom, 1 = top).");
        // Moves the stored Anchor to the new default, presumably only where the player kept the
        // old default.
        FollowMovedDefault(Anchor, new Vector2(0.985f, 0.42f));
        Pivot = Bind(config, "Pivot", new Vector2(1f, 0f),
            "對齊角", "Which point of the card sits on Anchor (1,0 = its bottom-right corner, so it grows up and to the left).");
        Scale = Bind(config, "Scale", 1f,
            "大小", "Size of the whole card.", new AcceptableValueRange<float>(0.5f, 2f));
    }

    /// <summary>
    /// Builds the card on the HUD canvas each time that canvas is created.
    /// </summary>
    protected override void Apply(HarmonyLib.Harmony harmony)
    {
        // The HUD root is made again each time the HUD is created, so a new view and card are
        // attached to each new root.
        HudRoot.Created += (root, _) => { root.gameObject.AddComponent<ItemStatsView>().Initialize(root, this); };
    }
}
