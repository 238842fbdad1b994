using UnityEngine;

namespace PeakSuite.Features.ItemStats;

/// <summary>
/// Pulls an item's numbers out of the game's own item data. Nothing is hard-coded, so new
/// items show their real values too.
/// </summary>
internal static partial class ItemStatsReader
{
    // 1 unit of weight = 0.025 progress toward a whole affliction hit.
    // Weight is always shown applied (×100 into "status points"), including a backpack's contents.
    private const float WeightStatusPerUnit = 0.025f;

    public static string Name(Item item) =>
        item.data is null ? item.GetName() : item.GetItemName(item.data);

    public static Texture? Icon(Item item) => item.UIData?.GetIcon();

    /// <summary>How many times this has already been cooked on a campfire.</summary>
    public static int CookedAmount(Item item) =>
        item.data != null && item.data.TryGetDataEntry(DataEntryKey.CookedAmount, out IntItemData? cooked)
            ? cooked!.Value
            : 0;

    /// <summary>Uses left / total; null when the item has no uses to show.</summary>
    public static (int Left, int Total)? Uses(Item item)
    {
        // A negative stored value counts as having no uses to show, the same as a missing entry.
        if (item.totalUses <= 0 || item.data == null ||
            !item.data.TryGetDataEntry(DataEntryKey.Uses, out OptionableIntItemData? uses) ||
            !uses!.HasData || uses.Value < 0)
            return null;

        return (uses.Value, item.totalUses);
    }

    /// <summary>0..1; null when the item has no fuel or hides it.</summary>
    public static float? Fuel(Item item)
    {
        // A missing UIData counts as hidden fuel, the same as hideFuel.
        if (item.UIData is not { hideFuel: false } || item.data == null ||
            !item.data.TryGetDataEntry(DataEntryKey.Fuel, out FloatItemData? fuel))
            return null;

        // Clamped so the card's percentage stays within 0-100%.
        return Mathf.Clamp01(fuel!.Value);
    }

    /// <summary>
    /// Weight in status points (carryWeight × 0.025 × 100): the item's own value, plus the
    /// contents of a backpack.
    /// </summary>
    public static float WeightPoints(Item item)
    {
        // Example: a carry weight of 2 → 2 × 0.025 × 100 = 5 points.
        var weight = item.CarryWeight;
        // For a backpack, each non-empty slot adds its prefab's carry weight.
        if (item is Backpack && item.data != null &&
            item.data.TryGetDataEntry(DataEntryKey.Backpack, out BackpackData? backpack))
            foreach (var slot in backpack!.itemSlots)
                if (slot != null && !slot.IsEmpty() && slot.prefab != null)
                    weight += slot.prefab.CarryWeight;

        return weight * WeightStatusPerUnit * 100f;
    }
}
