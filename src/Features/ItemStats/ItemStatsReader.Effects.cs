using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

internal static partial class ItemStatsReader
{
    private const string PetrifyFieldPrefix = "petrify";

    public static List<StatLine> Effects(Item item, Character self)
    {
        List<StatLine> lines = new List<StatLine>();

        // Inactive children are included with true, so actions on disabled parts still count.
        foreach (Action_RestoreHunger action in item.GetComponentsInChildren<Action_RestoreHunger>(true))
        {
            // Restoring hunger lowers the hunger bar, so the amount is negated.
            AddStatus(lines, CharacterAfflictions.STATUSTYPE.Hunger, -action.restorationAmount);
        }

        foreach (Action_InflictPoison action in item.GetComponentsInChildren<Action_InflictPoison>(true))
        {
            // Poison is its rate times its duration, the whole amount dealt over the action.
            AddStatus(lines, CharacterAfflictions.STATUSTYPE.Poison, action.poisonPerSecond * action.inflictionTime);
        }

        bool isSkeleton = self != null && self.data.isSkeleton;
        foreach (Action_ModifyStatus action in item.GetComponentsInChildren<Action_ModifyStatus>(true))
        {
            // Skeleton-only changes are left out unless the local character is a skeleton; without
            // a character they are always left out.
            if (action.ifSkeleton && !isSkeleton)
            {
                continue;
            }
            AddStatus(lines, action.statusType, action.changeAmount);
        }

        foreach (Action_GiveExtraStamina action in item.GetComponentsInChildren<Action_GiveExtraStamina>(true))
        {
            // Injury is only a placeholder status here; Row.Show and IsGood go by Kind for these
            // lines.
            AddPoints(lines, new StatLine(StatKind.ExtraStamina, CharacterAfflictions.STATUSTYPE.Injury, action.amount * 100f));
        }

        if (item.GetComponentsInChildren<Action_ClearAllStatus>(true).Length > 0)
        {
            lines.Add(new StatLine(StatKind.ClearAll, CharacterAfflictions.STATUSTYPE.Injury, 0f));
        }

        AddPetrify(lines, item);

        return lines;
    }

    /// <summary>
    /// Found by field-name prefix on every behaviour of the item, through reflection: an int field counts as
    /// points, a float field as a fraction, and the rest of the field's name says when it applies.
    /// </summary>
    private static void AddPetrify(List<StatLine> lines, Item item)
    {
        foreach (MonoBehaviour behaviour in item.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (behaviour == null)
            {
                continue;
            }
            foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.Name.StartsWith(PetrifyFieldPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // An int field is taken as points already; a float is a fraction, times 100; any
                // other type gives 0 and AddPoints drops it.
                float fraction = field.FieldType == typeof(int)
                    ? (int)field.GetValue(behaviour)
                    : field.FieldType == typeof(float)
                        ? (float)field.GetValue(behaviour) * 100f
                        : 0f;
                // A bare "petrify" field has an empty suffix and so gets no qualifier.
                string qualifier = ItemStatsText.PetrifyQualifier(field.Name.Substring(PetrifyFieldPrefix.Length));
                AddPoints(lines, new StatLine(StatKind.Status, CharacterAfflictions.STATUSTYPE.Petrify, fraction, qualifier: qualifier));
            }
        }

        // The healing gem's cost lies between two values, so quote the range.
        foreach (Peak.Action_HealingGem gem in item.GetComponentsInChildren<Peak.Action_HealingGem>(true))
        {
            float min = gem.minPetrify * 100f;
            float max = gem.maxPetrify * 100f;
            AddPoints(lines, new StatLine(
                StatKind.Status, CharacterAfflictions.STATUSTYPE.Petrify, max,
                lowPoints: Mathf.Approximately(min, max) ? null : min));
        }
    }

    /// <summary>
    /// Harmful amounts of the statuses the run's damage setting scales are multiplied by it; relief and the
    /// other statuses pass through unchanged.
    /// </summary>
    private static void AddStatus(List<StatLine> lines, CharacterAfflictions.STATUSTYPE type, float signedFraction)
    {
        // Only harmful, positive amounts are scaled; relief stays as it is whatever the setting.
        float multiplied = signedFraction > 0f && AffectedByDamageSetting(type)
            ? signedFraction * Ascents.etcDamageMultiplier
            : signedFraction;
        AddPoints(lines, new StatLine(StatKind.Status, type, multiplied * 100f));
    }

    private static bool AffectedByDamageSetting(CharacterAfflictions.STATUSTYPE type)
    {
        return type switch
        {
            CharacterAfflictions.STATUSTYPE.Injury
            or CharacterAfflictions.STATUSTYPE.Cold
            or CharacterAfflictions.STATUSTYPE.Poison
            or CharacterAfflictions.STATUSTYPE.Curse
            or CharacterAfflictions.STATUSTYPE.Drowsy
            or CharacterAfflictions.STATUSTYPE.Hot
            or CharacterAfflictions.STATUSTYPE.Spores => true,
            _ => false
        };
    }

    /// <summary>A change below a twentieth of a point rounds to a line of nothing, so neither its icon nor its name is shown.</summary>
    private static void AddPoints(List<StatLine> lines, StatLine line)
    {
        // Below 0.05 points the value would round to nothing, so the line is dropped.
        if (Mathf.Abs(line.Points) >= 0.05f)
        {
            lines.Add(line);
        }
    }
}
