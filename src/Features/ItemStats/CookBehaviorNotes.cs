/*
 * Turns the extra cooking behaviors an item carries into short notes for a cook preview, in
 * Chinese or English depending on the game language. Triggered narrows the item's behavior list to
 * those that would fire at a given cooked level. Add then describes each one and appends the
 * sentence to a notes list shared with the caller. Describe returns null for behavior kinds or
 * settings that change nothing worth telling, and Add drops those.
 */
using System.Collections.Generic;
using System.Globalization;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

internal static class CookBehaviorNotes
{
    /// <summary>
    /// A behavior qualifies once next reaches its cookedAmountToTrigger: with threshold 3, next 3
    /// includes it and next 2 does not. A behavior marked onlyOnce that has already triggered is
    /// skipped. A null behavior list gives an empty result.
    /// </summary>
    public static List<AdditionalCookingBehavior> Triggered(ItemCooking cooking, int next)
    {
        var triggered = new List<AdditionalCookingBehavior>();
        if (cooking.additionalCookingBehaviors == null) return triggered;
        foreach (var behavior in cooking.additionalCookingBehaviors)
        {
            if (behavior == null) continue;
            if (behavior.onlyOnce && behavior.triggered) continue;
            if (next >= behavior.cookedAmountToTrigger) triggered.Add(behavior);
        }
        return triggered;
    }

    public static void Add(Item item, IEnumerable<AdditionalCookingBehavior> triggered, List<string> notes)
    {
        foreach (var behavior in triggered)
        {
            var note = Describe(item, behavior);
            // The Contains check keeps the list free of repeats. Enable and disable behaviors
            // produce the same sentence, and CookPreview may already have put the wreck note in
            // the list before this runs.
            if (note != null && !notes.Contains(note)) notes.Add(note);
        }
    }

    /// <summary>
    /// The explosion note is left out only when the behavior skips firing without fuel and the fuel
    /// reading is at or below zero. Status amounts are fractions shown as points, so 0.25 becomes
    /// 25. An affliction time change of 0.05 s or less, or one with no action, produces no note.
    /// </summary>
    private static string Describe(Item item, AdditionalCookingBehavior behavior) => behavior switch
    {
        CookingBehavior_Explode explode when !explode.dontRunIfOutOfFuel
            || ItemStatsReader.Fuel(item) is not <= 0f =>
            Pick("烤了會爆炸，道具也會消失", "Cooking it makes it explode, and it is gone"),
        CookingBehavior_Wreck => ItemStatsText.CookWrecks,
        CookingBehavior_ReplaceItem replace when replace.replaceWithItem != null => Replaced(replace),
        CookingBehavior_SummonScoutmaster summon => Pick(
            "烤了會引來童軍大師追你 " + Duration(summon.chaseTime),
            "Cooking it sends the Scoutmaster after you for " + Duration(summon.chaseTime)),
        CookingBehavior_AdjustStatusInstantly status => Pick(
            "烤好的當下，拿著的人" + ItemStatsText.Status(status.statusType)
                + " " + HudFormat.SignedPoints(status.amount * 100f),
            "When it finishes cooking, whoever holds it gets "
                + ItemStatsText.Status(status.statusType) + " " + HudFormat.SignedPoints(status.amount * 100f)),
        CookingBehavior_RunActions { actionsToRun: { Length: > 0 } } => Pick(
            "烤好的當下，會對拿著的人觸發道具效果", "When it finishes cooking, its effect goes off on whoever holds it"),
        CookingBehavior_ChangeAfflictionTime time when time.action != null && Mathf.Abs(time.change) > 0.05f => Pick(
            "效果持續時間 " + Signed(time.change) + " 秒", "Effect lasts " + Signed(time.change) + " s longer"),
        CookingBehavior_ModifyEtcStats stats => Storage(item, stats),
        CookingBehavior_EnableScripts { scriptsToEnable: { } scripts } when HasItemAction(scripts) => Pick(
            "烤了之後使用效果會改變", "Cooking it changes what using it does"),
        CookingBehavior_DisableScripts { scriptsToDisable: { } scripts } when HasItemAction(scripts) => Pick(
            "烤了之後使用效果會改變", "Cooking it changes what using it does"),
        _ => null,
    };

    /// <summary>Cooking swaps one thing out for another, which a stat table would get wrong.</summary>
    private static string Replaced(CookingBehavior_ReplaceItem replace)
    {
        var name = replace.replaceWithItem!.GetName();
        // When cookNewItem is set, the replacement's name is put into the COOKED_COOKED pattern in
        // place of "#", so the note names its cooked form.
        if (replace.cookNewItem) name = LocalizedText.GetText("COOKED_COOKED", false).Replace("#", name);
        return Pick("烤了會變成" + name + "，掉在原地",
            "Cooking it turns it into " + name + ", dropped where it was");
    }

    /// <summary>
    /// Compares the cooked pocket and backpack flags with the item's current UIData flags and
    /// reports only those that differ. It returns null when UIData is missing or nothing changes.
    /// </summary>
    private static string Storage(Item item, CookingBehavior_ModifyEtcStats stats)
    {
        var storage = item.UIData;
        if (storage == null) return null;
        var parts = new List<string>();
        if (stats.canPocket != storage.canPocket)
            parts.Add(stats.canPocket ? Pick("可以放進口袋", "fits in a pocket") : Pick("不能放進口袋", "no longer fits in a pocket"));
        if (stats.canBackpack != storage.canBackpack)
            parts.Add(stats.canBackpack ? Pick("可以放進背包", "fits in a backpack") : Pick("不能放進背包", "no longer fits in a backpack"));
        return parts.Count == 0 ? null : Pick("烤了之後" + string.Join("、", parts),
            "Once cooked it " + string.Join(" and ", parts));
    }

    /// <summary>Enabling a decoy has no effect on how an item is used; enabling an item's real action does.</summary>
    private static bool HasItemAction(MonoBehaviour[] scripts)
    {
        if (scripts == null) return false;
        foreach (var script in scripts)
            if (script is ItemAction) return true;
        return false;
    }

    /// <summary>
    /// At 120 s or more the time is shown as rounded whole minutes, so 180 s shows as 3 min.
    /// Shorter times are given in seconds through AfflictionText.
    /// </summary>
    private static string Duration(float seconds) =>
        seconds >= 120 ? Pick(Mathf.RoundToInt(seconds / 60).ToString(CultureInfo.InvariantCulture) + " 分鐘",
            Mathf.RoundToInt(seconds / 60).ToString(CultureInfo.InvariantCulture) + " min")
        : Pick(AfflictionText.Seconds(seconds) + " 秒", AfflictionText.Seconds(seconds) + " s");

    /// <summary>
    /// The negative sign is the Unicode minus character, not a hyphen, and the magnitude is
    /// formatted separately.
    /// </summary>
    private static string Signed(float seconds) =>
        (seconds >= 0 ? "+" : "−") + AfflictionText.Seconds(Mathf.Abs(seconds));

    private static string Pick(string chinese, string english) => GameLanguage.Pick(chinese, english);
}
