using System.Collections.Generic;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

/// <summary>
/// Picks the item to show - the one you look at, else the one you hold - and refreshes the card from it.
/// </summary>
internal sealed class ItemStatsView : MonoBehaviour
{
    /// <summary>
    /// A refresh runs at most every 0.15 s of real time, so it keeps working while game time is
    /// paused or scaled.
    /// </summary>
    private const float RefreshSeconds = 0.15f;

    private ItemStatsFeature feature;
    private ItemStatsCard card;
    private float nextRefreshTime;
    private Item cachedItem;
    private int cachedCookedAmount;
    private List<StatLine> cachedEffects = new List<StatLine>();

    public void Initialize(RectTransform root, ItemStatsFeature owner)
    {
        feature = owner;
        card = new ItemStatsCard(root);
        // The card starts hidden until the first refresh finds an item.
        card.Card.SetVisible(false);
    }

    private void Update()
    {
        if (Time.unscaledTime < nextRefreshTime)
        {
            return;
        }
        nextRefreshTime = Time.unscaledTime + RefreshSeconds;

        Item item = feature.Enabled.Value ? PickItem() : null;
        card.Card.SetVisible(item != null);
        if (item == null)
        {
            // Dropping the cached item forces a fresh read when any item appears, even the same
            // one as before.
            cachedItem = null;
            return;
        }

        Character self = Character.localCharacter;
        // The effect lines are cached, but weight, uses, fuel and outcome are read fresh on each
        // refresh.
        card.Show(item, EffectsOf(item, self), self, ItemStatsFeature.ShowOutcome.Value);
        card.Card.Place(ItemStatsFeature.Anchor.Value, ItemStatsFeature.Pivot.Value, ItemStatsFeature.Scale.Value);
    }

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

    private static Item PickItem()
    {
        if (ItemStatsFeature.ShowLookedAtItem.Value && Interaction.instance != null
            && Interaction.instance.currentHovered is Item looked && looked != null)
        {
            return looked;
        }

        Character self = Character.localCharacter;
        if (ItemStatsFeature.ShowHeldItem.Value && self != null && self.data.currentItem != null)
        {
            return self.data.currentItem;
        }

        return null;
    }
}
