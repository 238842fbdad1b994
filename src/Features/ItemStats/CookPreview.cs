/*
 * Predicts what one more round of cooking does to an item, for display. For works out the next
 * cooked level and gathers the extra behaviors that level triggers. It then records the default
 * hunger and extra-stamina changes and any poison increase as before/after CookChange values in
 * points. Finally it adds behavior notes and the item's name at that level. A null result means no
 * preview applies.
 */
using System.Collections.Generic;
using System.Linq;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

/// <summary>
/// Holds one stat before and after cooking, scaled to points. Qualifier is set only for changes
/// that apply when the item is used up.
/// </summary>
internal readonly struct CookChange
{
    public CookChange(StatKind kind, CharacterAfflictions.STATUSTYPE status, float before, float after, string qualifier)
    {
        Kind = kind;
        Status = status;
        Before = before;
        After = after;
        Qualifier = qualifier;
    }

    public StatKind Kind { get; }
    public CharacterAfflictions.STATUSTYPE Status { get; }
    public float Before { get; }
    public float After { get; }
    public string Qualifier { get; }
    /// <summary>
    /// More extra stamina is better, but for statuses a lower value is better. Hunger restoration
    /// is stored negated, so raw 0.1 gives -10 and cooked 0.2 gives -20, which counts as better.
    /// </summary>
    public bool IsBetter => Kind == StatKind.ExtraStamina ? After > Before : After < Before;
}

internal sealed class CookPreview
{
    private const int CookingMax = 12;
    private const float CookedHungerLoss = 0.05f;
    private const float MinimumCookedStamina = 0.1f;
    private const float BurntPoisonPerLevel = 0.1f;
    private const int FirstPoisonLevel = 4;
    private const int WreckedLevel = 5;

    private CookPreview(string nextName, List<CookChange> changes, List<string> notes)
    {
        NextName = nextName;
        Changes = changes;
        Notes = notes;
    }

    public string NextName { get; }
    public IReadOnlyList<CookChange> Changes { get; }
    public IReadOnlyList<string> Notes { get; }
    public bool IsEmpty => Changes.Count == 0 && Notes.Count == 0;

    public static CookPreview For(Item item)
    {
        var cooking = item.cooking;
        if (cooking == null || !cooking.canBeCooked) return null;

        var current = ItemStatsReader.CookedAmount(item);
        // At level 12 or above there is no further level to preview, unless the item wrecks
        // instead of cooking further.
        if (current >= CookingMax && !cooking.wreckWhenCooked) return null;
        // Wrecking items jump straight to level 5 whatever their current level, so every behavior
        // with a threshold up to 5 counts as triggered.
        var next = cooking.wreckWhenCooked ? WreckedLevel : current + 1;

        var changes = new List<CookChange>();
        var notes = new List<string>();
        var behaviors = CookBehaviorNotes.Triggered(cooking, next);
        var usesDefault = !cooking.ignoreDefaultCookBehavior;

        // With default behavior, a wrecking item shows only the wreck note and no stat changes. If
        // default behavior is ignored, poison behaviors still go through AddPoison.
        if (usesDefault && cooking.wreckWhenCooked)
        {
            notes.Add(ItemStatsText.CookWrecks);
        }
        else
        {
            if (usesDefault) AddDefaultChanges(item, next, changes);
            AddPoison(item, cooking, next, usesDefault, behaviors, changes);
        }

        CookBehaviorNotes.Add(item, behaviors, notes);
        return new CookPreview(NameAtLevel(item, next), changes, notes);
    }

    private static void AddDefaultChanges(Item item, int next, List<CookChange> changes)
    {
        var route = ItemEffects.ConsumeRouteOf(item);

        var hunger = item.GetComponent<Action_RestoreHunger>();
        if (hunger != null)
        {
            var rawAmount = hunger.restorationAmount;
            // Level 1 doubles restoration (0.1 becomes 0.2). Level 2 keeps the raw value. Level 3
            // and above lose 0.05, floored at 0 (0.1 becomes 0.05). Both values are negated
            // because restoring hunger lowers the hunger status.
            var cookedAmount = next < 2
                ? rawAmount * 2f
                : next > 2
                    ? Mathf.Max(rawAmount - CookedHungerLoss, 0f)
                    : rawAmount;
            Add(changes, StatKind.Status, CharacterAfflictions.STATUSTYPE.Hunger,
                -rawAmount, -cookedAmount, ItemEffects.TimingOf(hunger, route));
        }

        var stamina = item.GetComponent<Action_GiveExtraStamina>();
        var rawStamina = stamina != null ? stamina.amount : 0f;
        // Level 1 gives 1.5 times the raw stamina, but at least 0.1, so an item with no stamina
        // action gains 10 points. Level 2 is unchanged, and level 3 and above lose it all.
        var cookedStamina = next < 2
            ? Mathf.Max(MinimumCookedStamina, rawStamina * 1.5f)
            : next > 2 ? 0f : rawStamina;
        var timing = stamina != null ? ItemEffects.TimingOf(stamina, route) : ConsumedTiming(route);
        // The status argument is not used for stamina rows; Kind identifies them.
        Add(changes, StatKind.ExtraStamina, CharacterAfflictions.STATUSTYPE.Injury,
            rawStamina, cookedStamina, timing);
    }

    private static void AddPoison(Item item, ItemCooking cooking, int next, bool usesDefault,
        List<AdditionalCookingBehavior> triggered, List<CookChange> changes)
    {
        var extra = 0f;
        var showOnUse = false;
        var showOnConsume = false;

        // Default burning adds 0.1 poison from level 4 on, unless the item ignores default poison.
        // Each triggered add-poison behavior adds another 0.1, so level 4 with one such behavior
        // gives +20 points.
        if (usesDefault && next >= FirstPoisonLevel && !cooking.ignoreDefaultPoisonBehavior)
        {
            extra += BurntPoisonPerLevel;
            showOnConsume = true;
        }

        foreach (var behavior in triggered)
        {
            if (behavior is not CookingBehavior_AddPoisonOnUse poison) continue;
            extra += BurntPoisonPerLevel;
            // Once the default burn has chosen consume timing, the behavior's own use or consume
            // flags no longer change it.
            if (showOnConsume) continue;
            showOnUse |= poison.onUse;
            showOnConsume |= poison.onConsume;
        }
        if (extra <= 0f) return;

        var route = ItemEffects.ConsumeRouteOf(item);

        var poisonAction = item.GetComponents<Action_ModifyStatus>()
            .FirstOrDefault(action => action.statusType == CharacterAfflictions.STATUSTYPE.Poison);
        var rawPoison = poisonAction != null ? poisonAction.changeAmount : 0f;
        // An existing poison action's own timing wins. Otherwise an on-use flag gives OnUse, then
        // a consume flag follows the consume route, and the fallback is OnPickupAndUse.
        var timing = poisonAction != null ? ItemEffects.TimingOf(poisonAction, route)
            : showOnUse ? EffectTiming.OnUse
            : showOnConsume ? ConsumedTiming(route) : EffectTiming.OnPickupAndUse;
        Add(changes, StatKind.Status, CharacterAfflictions.STATUSTYPE.Poison,
            ItemEffects.WithDamageSetting(CharacterAfflictions.STATUSTYPE.Poison, rawPoison),
            ItemEffects.WithDamageSetting(CharacterAfflictions.STATUSTYPE.Poison, rawPoison + extra), timing);
    }

    /// <summary>
    /// Every-use consumption maps to OnUse and last-use consumption to OnUsedUp. Any other route
    /// gives Never, which makes Add drop the change.
    /// </summary>
    private static EffectTiming ConsumedTiming(ItemEffects.ConsumeRoute route) => route switch
    {
        ItemEffects.ConsumeRoute.EveryUse => EffectTiming.OnUse,
        ItemEffects.ConsumeRoute.LastUse => EffectTiming.OnUsedUp,
        _ => EffectTiming.Never,
    };

    private static void Add(List<CookChange> changes, StatKind kind, CharacterAfflictions.STATUSTYPE status,
        float beforeFraction, float afterFraction, EffectTiming timing)
    {
        if (timing == EffectTiming.Never) return;
        // Differences under 0.0005 as a fraction, which is 0.05 points, count as no change. For
        // example, zero stamina at level 2 stays zero and is skipped.
        if (Mathf.Abs(afterFraction - beforeFraction) < 0.0005f) return;
        var qualifier = timing == EffectTiming.OnUsedUp ? ItemStatsText.WhenUsedUp : null;
        changes.Add(new CookChange(kind, status,
            beforeFraction * 100f, afterFraction * 100f, qualifier));
    }

    private static string NameAtLevel(Item item, int level)
    {
        // Levels 1 to 3 have their own keys, and every level above 3 uses the incinerated name,
        // including the wreck level 5. Level 0 or below keeps the plain name.
        var translationKey = level switch
        {
            1 => "COOKED_COOKED",
            2 => "COOKED_WELLDONE",
            3 => "COOKED_BURNT",
            > 3 => "COOKED_INCINERATED",
            _ => null,
        };
        var original = item.GetName();
        return translationKey != null
            ? LocalizedText.GetText(translationKey, false).Replace("#", original)
            : original;
    }
}
