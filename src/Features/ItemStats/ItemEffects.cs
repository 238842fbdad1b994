/*
 * Turns an item's action components into stat rows and returns them in a list that every helper
 * appends to. Read first works out the item's consume route, then visits each supported action
 * type in a fixed order, including inactive children, and gives each action a timing from that
 * route. Amounts pass through AddStatus or AddOverTime, which scale damage by the ascent setting,
 * and then into AddPoints. AddPoints drops rows with Never timing, merges rows that match, and
 * removes totals too small to show. ClearAll rows skip AddPoints and are appended directly.
 */
using System.Collections.Generic;
using System.Reflection;
using Peak.Afflictions;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

/// <summary>
/// Reads the effects an item applies off its <see cref="ItemAction"/> components: hunger restored,
/// poison inflicted, status changes, extra stamina, clearing all statuses, afflictions, mushroom
/// effects (while <see cref="ItemStatsFeature.RevealMushrooms"/> is on) and petrify relief.
/// </summary>
internal static class ItemEffects
{
    /// <summary>
    /// How the item's primary use reaches its consume-time effects.
    /// </summary>
    internal enum ConsumeRoute
    {
        /// <summary>No primary use consumes the item, so consume-time effects never fire.</summary>
        None,
        /// <summary>The use consumes the item: a consuming action, or the last remaining use.</summary>
        EveryUse,
        /// <summary>Only the final one of several uses consumes the item.</summary>
        LastUse,
    }

    /// <summary>
    /// Matched against public instance field names without regard to case; the rest of the name
    /// after this prefix is passed to PetrifyQualifier.
    /// </summary>
    private const string PetrifyFieldPrefix = "petrify";

    /// <summary>
    /// Rows smaller than this, after merging, are not shown.
    /// </summary>
    private const float MinimumPoints = 0.05f;

    /// <summary>
    /// The route is worked out once and reused for every action, so the rows come out in the order
    /// of the blocks below, with mushroom and petrify rows last.
    /// </summary>
    public static List<StatLine> Read(Item item, Character self)
    {
        List<StatLine> lines = new List<StatLine>();

        ConsumeRoute route = ConsumeRouteOf(item);

        // A positive restorationAmount lowers Hunger, so it is negated: 0.3 becomes -0.3 and ends
        // up as a -30 Hunger row.
        foreach (Action_RestoreHunger restore in item.GetComponentsInChildren<Action_RestoreHunger>(true))
            AddStatus(lines, CharacterAfflictions.STATUSTYPE.Hunger, -restore.restorationAmount, TimingOf(restore, route));

        // The poison total is the rate times the duration: 0.05 per second for 4 seconds gives
        // 0.2, which is 20 points before the damage setting is applied.
        foreach (Action_InflictPoison poison in item.GetComponentsInChildren<Action_InflictPoison>(true))
            AddStatus(lines, CharacterAfflictions.STATUSTYPE.Poison,
                poison.poisonPerSecond * poison.inflictionTime, TimingOf(poison, route));

        // With no character, isSkeleton is false, so modifiers marked ifSkeleton are skipped.
        bool isSkeleton = self != null && self.data.isSkeleton;
        foreach (Action_ModifyStatus modify in item.GetComponentsInChildren<Action_ModifyStatus>(true))
        {
            if (modify.ifSkeleton && !isSkeleton) continue;
            AddStatus(lines, modify.statusType, modify.changeAmount, TimingOf(modify, route));
        }

        // Extra stamina is a fraction scaled by 100, so 0.25 gives 25 points. The Injury status
        // only fills the slot, because IsSameRow compares Status only for Status rows.
        foreach (Action_GiveExtraStamina extra in item.GetComponentsInChildren<Action_GiveExtraStamina>(true))
            AddPoints(lines, new StatLine(StatKind.ExtraStamina, CharacterAfflictions.STATUSTYPE.Injury,
                    extra.amount * 100f, qualifier: Qualifier(TimingOf(extra, route))),
                TimingOf(extra, route));

        foreach (Action_ClearAllStatus clear in item.GetComponentsInChildren<Action_ClearAllStatus>(true))
        {
            EffectTiming timing = TimingOf(clear, route);
            // ClearAll rows do not go through AddPoints, so the Never check that AddPoints would
            // make has to be done here.
            if (timing == EffectTiming.Never) continue;
            lines.Add(new StatLine(StatKind.ClearAll, CharacterAfflictions.STATUSTYPE.Injury, 0f,
                qualifier: Join(Qualifier(timing), clear.excludeCurse ? ItemStatsText.ExceptCurse : null)));
        }

        foreach (Action_ApplyAffliction apply in item.GetComponentsInChildren<Action_ApplyAffliction>(true))
        {
            // Mass afflictions are excluded, even though they pass as Action_ApplyAffliction.
            if (apply is Action_ApplyMassAffliction) continue;
            EffectTiming timing = TimingOf(apply, route);
            foreach (Affliction affliction in AfflictionsOf(apply))
                AddAffliction(lines, affliction, timing);
        }

        AddMushrooms(lines, item, route);
        AddPetrify(lines, item, route);
        return lines;
    }

    private static void AddMushrooms(List<StatLine> lines, Item item, ConsumeRoute route)
    {
        // Mushroom rows appear only while the RevealMushrooms setting is on.
        if (!ItemStatsFeature.RevealMushrooms.Value) return;

        foreach (Action_RandomMushroomEffect shroom in item.GetComponentsInChildren<Action_RandomMushroomEffect>(true))
        {
            EffectTiming timing = TimingOf(shroom, route);
            // Because of short-circuiting, TryRead is called only for actions that can fire.
            if (timing == EffectTiming.Never || !MushroomEffect.TryRead(shroom, out MushroomEffect effect)) continue;

            AddPoints(lines, new StatLine(StatKind.ExtraStamina, CharacterAfflictions.STATUSTYPE.Injury,
                effect.ExtraStamina * 100f, qualifier: Qualifier(timing)), timing);
            foreach ((CharacterAfflictions.STATUSTYPE type, float amount) in effect.StatusChanges)
                AddStatus(lines, type, amount, timing);
        }
    }

    /// <summary>
    /// The afflictions an Action_ApplyAffliction carries: its lead affliction first, then the rest of
    /// extraAfflictions in order. Null slots are skipped.
    /// </summary>
    internal static IEnumerable<Peak.Afflictions.Affliction> AfflictionsOf(Action_ApplyAffliction action)
    {
        // Lazy iteration: the lead affliction comes first when present, and a null
        // extraAfflictions ends the sequence after it.
        if (action.affliction != null) yield return action.affliction;
        if (action.extraAfflictions == null) yield break;

        foreach (Peak.Afflictions.Affliction extra in action.extraAfflictions)
            if (extra != null) yield return extra;
    }

    /// <summary>
    /// Affliction types not listed in the switch add no row.
    /// </summary>
    private static void AddAffliction(List<StatLine> lines, Affliction affliction, EffectTiming timing)
    {
        switch (affliction)
        {
            case Affliction_AdjustStatus adjust:
                AddStatus(lines, adjust.statusType, adjust.statusAmount, timing);
                return;

            case Affliction_AddBonusStamina stamina:
                AddPoints(lines, new StatLine(StatKind.ExtraStamina, CharacterAfflictions.STATUSTYPE.Injury,
                        stamina.staminaAmount * 100f, qualifier: Qualifier(timing)), timing);
                return;

            case Affliction_ClearAllStatus clear:
            {
                // As in Read, ClearAll is added directly and so checks Never itself. Its qualifier
                // can combine the timing, the curse exception and petrify.
                if (timing == EffectTiming.Never) return;
                string qualifier = Join(clear.excludeCurse ? ItemStatsText.ExceptCurse : null,
                    clear.includePetrify ? ItemStatsText.WithPetrify : null);
                lines.Add(new StatLine(StatKind.ClearAll, CharacterAfflictions.STATUSTYPE.Injury, 0f,
                    qualifier: Join(Qualifier(timing), qualifier)));
                return;
            }

            case Affliction_PoisonOverTime poison:
                // The delay is taken off the total and clamped at zero. With a total of 10
                // seconds, a delay of 2 and 0.02 per second, this gives 0.16, or 16 points, while
                // the qualifier still shows the full 10 seconds.
                float activeTime = Mathf.Max(0f, poison.totalTime - poison.delayBeforeEffect);
                AddOverTime(lines, CharacterAfflictions.STATUSTYPE.Poison,
                    poison.statusPerSecond * activeTime, poison.totalTime, timing);
                return;

            case Affliction_AdjustColdOverTime cold:
                AddOverTime(lines, CharacterAfflictions.STATUSTYPE.Cold,
                    cold.statusPerSecond * cold.totalTime, cold.totalTime, timing);
                return;

            case Affliction_AdjustDrowsyOverTime drowsy:
                AddOverTime(lines, CharacterAfflictions.STATUSTYPE.Drowsy,
                    drowsy.statusPerSecond * drowsy.totalTime, drowsy.totalTime, timing);
                return;
        }
    }

    /// <summary>
    /// The qualifier is never null here, so an over-time row merges only with a row whose duration
    /// text and used-up prefix are identical.
    /// </summary>
    private static void AddOverTime(List<StatLine> lines, CharacterAfflictions.STATUSTYPE type, float totalFraction, float seconds, EffectTiming timing)
    {
        float signedPercent = WithDamageSetting(type, totalFraction) * 100f;
        string qualifier = ItemStatsText.Within(AfflictionText.Seconds(seconds));
        if (timing == EffectTiming.OnUsedUp)
            qualifier = ItemStatsText.WhenUsedUp + " " + qualifier;
        AddPoints(lines, new StatLine(StatKind.Status, type, signedPercent, qualifier: qualifier), timing);
    }

    // ------------------------------------------------------------------
    // Timing.
    // ------------------------------------------------------------------

    internal static EffectTiming TimingOf(ItemAction action, ConsumeRoute route)
    {
        // An action that fires on primary use applies at once whatever the route; a
        // consume-triggered action depends on the route; anything else never applies.
        if (FiresOnPrimaryUse(action)) return EffectTiming.OnUse;

        if (action.OnConsumed)
            return route switch
            {
                ConsumeRoute.EveryUse => EffectTiming.OnUse,
                ConsumeRoute.LastUse => EffectTiming.OnUsedUp,
                _ => EffectTiming.Never,
            };

        return EffectTiming.Never;
    }

    /// <summary>
    /// The item's consume route, read off its primary-use actions: a consuming action consumes on
    /// every use, while an <c>Action_ReduceUses</c> with <c>consumeOnFullyUsed</c> consumes only on
    /// the last remaining use.
    /// </summary>
    internal static ConsumeRoute ConsumeRouteOf(Item item)
    {
        // None is the result when no primary-use action consumes the item.
        ConsumeRoute route = ConsumeRoute.None;
        foreach (ItemAction action in item.GetComponentsInChildren<ItemAction>(true))
        {
            // Only actions that fire on primary use can consume, which matches the check used in
            // TimingOf.
            if (!FiresOnPrimaryUse(action)) continue;

            // The first consuming action returns at once, so it wins over any Action_ReduceUses
            // that came earlier or later.
            if (action is Action_Consume || action is Action_ConsumeAndSpawn || action is Action_SpawnGuidebookPage)
                return ConsumeRoute.EveryUse;

            if (action is Action_ReduceUses reduce && reduce.consumeOnFullyUsed)
            {
                (int current, int maximum)? uses = ItemStatsReader.Uses(item);
                // A later ReduceUses overwrites an earlier one. Unknown uses give LastUse; 1 use
                // left gives EveryUse; 3 left give LastUse.
                route = uses.HasValue && uses.Value.current <= 1 ? ConsumeRoute.EveryUse : ConsumeRoute.LastUse;
            }
        }
        return route;
    }
    private static bool FiresOnPrimaryUse(ItemAction action) => action.OnCastFinished || action.OnPressed || action.OnHeld;

    /// <summary>
    /// Immediate effects have no qualifier. This null matters when merging, because only rows with
    /// the same qualifier combine.
    /// </summary>
    private static string Qualifier(EffectTiming timing) => timing == EffectTiming.OnUsedUp ? ItemStatsText.WhenUsedUp : null;

    private static string Join(string first, string second)
    {
        if (first == null) return second;
        if (second == null) return first;
        // Returns null when both parts are null, so an unqualified row stays unqualified.
        return first + "  " + second;
    }

    // ------------------------------------------------------------------
    // Petrify.
    // ------------------------------------------------------------------

    /// <summary>
    /// Every petrify field a component carries, per use, and the petrify range of each
    /// Action_HealingGem (<c>minPetrify</c>/<c>maxPetrify</c>).
    /// </summary>
    private static void AddPetrify(List<StatLine> lines, Item item, ConsumeRoute route)
    {
        // Every MonoBehaviour is scanned through reflection, not only ItemAction components, and
        // each matching field becomes a row.
        foreach (MonoBehaviour component in item.GetComponentsInChildren<MonoBehaviour>(true))
        {
            // Null entries in the component array are skipped before GetType is called on them.
            if (component == null) continue;

            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.Name.StartsWith(PetrifyFieldPrefix, System.StringComparison.OrdinalIgnoreCase)) continue;

                // Int fields are taken as points as they are, float fields as fractions scaled by
                // 100, so 5 gives 5 and 0.3 gives 30. Any other type gives 0, which AddPoints
                // drops unless it merges. No damage setting is applied here.
                float signedPercent = field.FieldType == typeof(int) ? (int)field.GetValue(component)
                    : field.FieldType == typeof(float) ? (float)field.GetValue(component) * 100f
                    : 0f;
                // These rows always use OnUse timing, whatever the consume route is.
                AddPoints(lines, new StatLine(StatKind.Status, CharacterAfflictions.STATUSTYPE.Petrify, signedPercent,
                    qualifier: ItemStatsText.PetrifyQualifier(field.Name.Substring(PetrifyFieldPrefix.Length))), EffectTiming.OnUse);
            }
        }

        // A range when the two amounts differ, a single figure when they do not.
        foreach (Peak.Action_HealingGem gem in item.GetComponentsInChildren<Peak.Action_HealingGem>(true))
        {
            // Gem rows use the route-based timing, unlike the field rows above.
            EffectTiming timing = TimingOf(gem, route);
            float minSigned = gem.minPetrify * 100f;
            float maxSigned = gem.maxPetrify * 100f;
            // Max goes in Points and min in LowPoints, so a gem with 0.1 to 0.3 shows as a 10 to
            // 30 range. Ranged rows never merge.
            AddPoints(lines,
                new StatLine(
                    StatKind.Status,
                    CharacterAfflictions.STATUSTYPE.Petrify,
                    maxSigned,
                    lowPoints: Mathf.Approximately(minSigned, maxSigned) ? null : minSigned,
                    qualifier: Qualifier(timing)),
                timing);
        }
    }

    // ------------------------------------------------------------------
    // Damage taken.
    // ------------------------------------------------------------------

    /// <summary>Scales damage by the ascent's damage setting; restorations are left as they are.</summary>
    internal static float WithDamageSetting(CharacterAfflictions.STATUSTYPE type, float signedFraction)
    {
        // Zero and negative values are restorations and pass through unchanged, as do statuses
        // outside the scaled set. For example, 0.2 Poison with a multiplier of 1.5 becomes 0.3.
        if (signedFraction <= 0f || !AffectedByDamageSetting(type)) return signedFraction;

        return signedFraction * Ascents.etcDamageMultiplier;
    }

    private static void AddStatus(List<StatLine> lines, CharacterAfflictions.STATUSTYPE type, float signedFraction, EffectTiming timing)
    {
        // Scaling is applied to the fraction before the conversion to percent.
        float signedPercent = WithDamageSetting(type, signedFraction) * 100f;

        AddPoints(lines, new StatLine(StatKind.Status, type, signedPercent, qualifier: Qualifier(timing)), timing);

        // Curing poison cures spores by the same amount.
        if (type == CharacterAfflictions.STATUSTYPE.Poison && signedFraction < 0f)
        {
            // The spores row uses the unscaled fraction. Since it is negative, scaling would leave
            // it unchanged anyway, so -0.3 Poison also gives -30 Spores.
            AddPoints(lines, new StatLine(StatKind.Status, CharacterAfflictions.STATUSTYPE.Spores, signedFraction * 100f, qualifier: Qualifier(timing)), timing);
        }
    }

    /// <summary>
    /// The status kinds the damage setting scales.
    /// </summary>
    private static bool AffectedByDamageSetting(CharacterAfflictions.STATUSTYPE type) => type switch
    {
        CharacterAfflictions.STATUSTYPE.Injury
            or CharacterAfflictions.STATUSTYPE.Cold
            or CharacterAfflictions.STATUSTYPE.Poison
            or CharacterAfflictions.STATUSTYPE.Curse
            or CharacterAfflictions.STATUSTYPE.Drowsy
            or CharacterAfflictions.STATUSTYPE.Hot
            or CharacterAfflictions.STATUSTYPE.Spores => true,
        _ => false,
    };

    // ------------------------------------------------------------------
    // Dedupe.
    //
    // Where two rows describe the same thing, they are merged into one total; rows that differ stay
    // separate.
    // ------------------------------------------------------------------

    private static void AddPoints(List<StatLine> lines, StatLine line, EffectTiming timing)
    {
        // This is the single place where Never-timed rows are discarded for everything that
        // reaches it.
        if (timing == EffectTiming.Never) return;

        // Only the first matching row is merged, which is enough because merging keeps at most one
        // row for each key.
        int index = lines.FindIndex(existing => IsSameRow(existing, line));
        if (index < 0)
        {
            // A new row under MinimumPoints in size is dropped. It is not kept around for later
            // merging.
            if (Mathf.Abs(line.Points) >= MinimumPoints) lines.Add(line);
            return;
        }

        float combined = lines[index].Points + line.Points;
        // Opposite amounts that cancel remove the existing row. For example, +20 and -20 Poison
        // leave no row at all.
        if (Mathf.Abs(combined) < MinimumPoints) { lines.RemoveAt(index); return; }

        // The merged row is rebuilt without LowPoints. That is safe because IsSameRow never
        // matches ranged rows.
        lines[index] = new StatLine(line.Kind, line.Status, combined, qualifier: line.Qualifier);
    }

    private static bool IsSameRow(StatLine existing, StatLine line)
    {
        // ClearAll rows never merge, so each clearing action keeps its own row.
        if (existing.Kind != line.Kind || line.Kind == StatKind.ClearAll) return false;
        // For a Status row the unit is everything: 25% Hunger and 25% Poison are two rows that happen
        // to hold the same number.
        if (line.Kind == StatKind.Status && existing.Status != line.Status) return false;

        // A ranged row never merges.
        if (existing.LowPoints.HasValue || line.LowPoints.HasValue) return false;

        // Rows merge only when their qualifiers match exactly.
        return string.Equals(existing.Qualifier, line.Qualifier, System.StringComparison.Ordinal);
    }
}
