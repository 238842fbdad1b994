using System.Collections.Generic;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

internal sealed partial class ItemStatsView : MonoBehaviour
{
    /// <summary>
    /// Re-read only when the item or how much of it has been cooked changes, not on every refresh.
    /// </summary>
    private List<StatLine> EffectsOf(Item item, Character self)
    {
        // Cooking changes what an item does, so the cooked amount is part of the cache key next to
        // the item.
        int cooked = ItemStatsReader.CookedAmount(item);
        if (item != cachedItem || cooked != cachedCookedAmount)
        {
            cachedItem = item;
            cachedCookedAmount = cooked;
            cachedEffects = ItemStatsReader.Effects(item, self);
        }
        return cachedEffects;
    }
}
