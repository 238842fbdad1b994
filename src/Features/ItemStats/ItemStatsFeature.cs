/*
 * Registers the item card feature. It binds the feature's options into the config file and, once
 * applied, adds an ItemStatsView to each HUD root that HudRoot.Created reports. The options are
 * static ConfigEntry properties so other classes can read them. They stay null until BindOptions
 * has run.
 */
using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

internal sealed class ItemStatsFeature : Feature
{
    public override string Id => "ItemStats";
    public override string ChineseName => "物品卡";
    protected override string Description =>
        "Show a card with an item's effects, uses, fuel and weight for the item you look at or hold.";

    public static ConfigEntry<bool> ShowHeldItem { get; private set; } = null!;
    public static ConfigEntry<bool> ShowLookedAtItem { get; private set; } = null!;
    public static ConfigEntry<bool> ShowOutcome { get; private set; } = null!;
    public static ConfigEntry<bool> ShowDescription { get; private set; } = null!;
    public static ConfigEntry<bool> RevealMushrooms { get; private set; } = null!;
    public static ConfigEntry<CookPreviewMode> ShowCookPreview { get; private set; } = null!;
    public static ConfigEntry<Vector2> Anchor { get; private set; } = null!;
    public static ConfigEntry<Vector2> Pivot { get; private set; } = null!;
    public static ConfigEntry<float> Scale { get; private set; } = null!;

    protected override void BindOptions(ConfigFile config)
    {
        ShowHeldItem = Bind(config, "ShowHeldItem", true,
            "顯示手上物品", "Show the card for the item in your hand.");

        ShowLookedAtItem = Bind(config, "ShowLookedAtItem", true,
            "顯示注視的物品",
            "Show the card for the item you are looking at (takes priority over the held item).");

        ShowOutcome = Bind(config, "ShowOutcome", true,
            "顯示使用後的數值",
            "Next to each status change, show your current value and what it would become if you used the item now (35 → 15).");

        ShowDescription = Bind(config, "ShowDescription", true,
            "顯示道具說明",
            "A sentence or two on what the item does: timed effects (speed, infinite stamina...) with their durations, and what tools are for.");

        RevealMushrooms = Bind(config, "RevealMushrooms", true,
            "顯示菇類效果",
            "Show what each mushroom does in this run (the game reshuffles mushroom effects every run). Off: the card only says the effect is random.");

        // The key stored in the config is "CookPreview", not the property name ShowCookPreview.
        ShowCookPreview = Bind(config, "CookPreview", CookPreviewMode.NearFire,
            "烹飪預覽",
            "Show what cooking the item once more would change: only near a lit campfire, always, or never.");

        Anchor = Bind(config, "Anchor", new Vector2(0.9f, 0.42f),
            "位置", "Where the card sits, in screen fractions (x: 0 = left, 1 = right; y: 0 = bottom, 1 = top).");

        FollowMovedDefault(Anchor, new Vector2(0.985f, 0.42f));

        // With the default anchor (0.9, 0.42) and pivot (1, 0), the card's bottom-right corner
        // sits 90% across and 42% up the screen.
        Pivot = Bind(config, "Pivot", new Vector2(1f, 0f),
            "對齊角",
            "Which point of the card sits on Anchor (1,0 = its bottom-right corner, so it grows up and to the left).");

        // AcceptableValueRange limits the scale to between 0.5 and 2.
        Scale = Bind(config, "Scale", 1f,
            "大小", "Size of the whole card.", new AcceptableValueRange<float>(0.5f, 2f));
    }

    protected override void Apply(Harmony harmony)
    {
        // Subscribes to HudRoot.Created instead of building a view now, so every HUD root created
        // later gets its own view. The harmony argument is not used here.
        HudRoot.Created += (root, _) => root.gameObject.AddComponent<ItemStatsView>().Initialize(root, this);
    }

    /// <summary>
    /// The enum values are matched with their SettingLabel texts, in the same order as the config
    /// description: near a fire, always, never.
    /// </summary>
    public enum CookPreviewMode
    {
        [SettingLabel("靠近營火時")] NearFire,
        [SettingLabel("一律顯示")] Always,
        [SettingLabel("不顯示")] Off,
    }
}
