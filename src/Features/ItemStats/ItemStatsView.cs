using System;
using System.Collections.Generic;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

/// <summary>
/// Drives the item-info card: works out which item to describe and reads its effects once per item,
/// so hovering an item stays cheap.
/// </summary>
internal sealed partial class ItemStatsView : MonoBehaviour
{
    /// <summary>How often the view re-reads the hovered item, so the card is not rebuilt
    /// every frame.</summary>
    private const float RefreshSeconds = 0.15f;

    private ItemStatsFeature? feature;
    private ItemStatsCard? card;

    private float nextRefreshTime;
    private Item? cachedItem;
    private int cachedCookedAmount;
    private int cachedUsesLeft;
    private bool cachedRevealMushrooms;
    private List<StatLine> cachedEffects = new();
    private string cachedDescription = string.Empty;
    private CookPreview? cachedCook;
    private readonly HashSet<string> loggedFailures = new();

    public void Initialize(RectTransform root, ItemStatsFeature owner)
    {
        feature = owner;
        card = new ItemStatsCard(root);
        card.Card.SetVisible(false);
    }

    private void Update()
    {
        // Unscaled time keeps the card refreshing while Time.timeScale is 0, such as when the game
        // is paused.
        if (Time.unscaledTime < nextRefreshTime)
        {
            return;
        }

        // The next tick is timed from now, not from the last due time, so a long frame never
        // causes a burst of catch-up refreshes.
        nextRefreshTime = Time.unscaledTime + RefreshSeconds;

        Item? item = feature!.Enabled.Value ? PickItem() : null;
        card!.Card.SetVisible(item != null);

        if (item == null)
        {
            // Clearing the cache means an item that is hovered again is decoded fresh rather than
            // matched against stale data.
            cachedItem = null;
            return;
        }

        Character? self = Character.localCharacter;
        Refresh(item, self);

        // The description and cooking toggles are applied after the cache lookup, so flipping them
        // needs no re-decode. Only the mushroom-reveal setting changes what is decoded, so only it
        // is part of the key.
        string description = ItemStatsFeature.ShowDescription.Value ? cachedDescription : string.Empty;
        CookPreview? cook = ShouldPreviewCooking(self) ? cachedCook : null;

        card.Show(item, cachedEffects, description, cook, self, ItemStatsFeature.ShowOutcome.Value);
        card.Card.Place(ItemStatsFeature.Anchor.Value, ItemStatsFeature.Pivot.Value, ItemStatsFeature.Scale.Value);
    }

    /// <summary>
    /// Decodes one item: its card effects, its description and its cooking preview. Each part is
    /// guarded separately, so a failure in one part costs only that part — the others still show.
    /// Whatever does fail is logged once per (item, part), because Update ticks several times a
    /// second and a per-tick warning would bury the log.
    ///
    /// The item, its cooked amount, its uses left and the mushroom-reveal setting form the cache
    /// key; the item is decoded again only when one of them changes.</summary>
    private void Refresh(Item item, Character? self)
    {
        int cookedAmount = ItemStatsReader.CookedAmount(item);
        // -1 stands for an item with no uses count, so such items still give a comparable key.
        int usesLeft = ItemStatsReader.Uses(item)?.Item1 ?? -1;
        bool reveal = ItemStatsFeature.RevealMushrooms.Value;
        if (item == cachedItem && cookedAmount == cachedCookedAmount
            && usesLeft == cachedUsesLeft && reveal == cachedRevealMushrooms)
        {
            return;
        }

        cachedItem = item;
        cachedCookedAmount = cookedAmount;
        cachedUsesLeft = usesLeft;
        cachedRevealMushrooms = reveal;
        // On failure the effects fall back to an empty list and the description to an empty
        // string. The cooking preview stays null, so the card shows without it.
        cachedEffects = Safely(item, "effects", () => ItemEffects.Read(item, self)) ?? new List<StatLine>();
        cachedDescription = Safely(item, "description", () => ItemDescription.For(item)) ?? string.Empty;
        cachedCook = Safely(item, "cooking preview", () => CookPreview.For(item));
    }

    private T? Safely<T>(Item item, string part, Func<T> read) where T : class
    {
        try
        {
            return read();
        }
        catch (Exception exception)
        {
            // The key uses the item's name, so every instance of the same item shares one entry.
            // The set is never cleared, so each (name, part) pair is warned about at most once for
            // the life of this view.
            string key = item.GetName() + "|" + part;
            if (loggedFailures.Add(key))
            {
                Plugin.Log.LogWarning($"[ItemStats] {part} failed for {item.GetName()}: {exception}");
            }

            return null;
        }
    }

    /// <summary>
    /// Decides whether the hovered item gets a cooking preview, per the configured mode:
    /// always, only near a lit campfire, or never.
    /// </summary>
    private static bool ShouldPreviewCooking(Character? self)
    {
        return ItemStatsFeature.ShowCookPreview.Value switch
        {
            ItemStatsFeature.CookPreviewMode.Always => true,
            ItemStatsFeature.CookPreviewMode.NearFire => self != null && IsNearCookingFire(self),
            _ => false,
        };
    }

    /// <summary>
    /// A campfire is in reach when the player is looking at a lit one, or is within the
    /// morale-boost radius of a lit one. Campfires come from two sources:
    /// `Interaction.instance.currentHovered` for the one under the crosshair, and the
    /// `Campfire.ALL_CAMPFIRES` registry for distance checks.
    /// </summary>
    private static bool IsNearCookingFire(Character self)
    {
        // The extra != null after the type pattern uses Unity's overloaded null check, which also
        // catches a destroyed campfire that the pattern alone would still match.
        if (Interaction.instance != null &&
            Interaction.instance.currentHovered is Campfire underCrosshair &&
            underCrosshair != null &&
            underCrosshair.Lit)
        {
            return true;
        }

        // Distance is measured from the character's center, and each campfire is checked against
        // its own radius. The loop stops at the first lit one in reach.
        foreach (var campfire in Campfire.ALL_CAMPFIRES)
        {
            if (campfire != null && campfire.Lit &&
                Vector3.Distance(self.Center, campfire.transform.position) <= campfire.moraleBoostRadius)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>Hovered item first, then the held one, per the toggles.</summary>
    private static Item? PickItem()
    {
        // The hovered item wins over the held one when both toggles are on. The != null check also
        // catches a destroyed item.
        if (ItemStatsFeature.ShowLookedAtItem.Value &&
            Interaction.instance != null &&
            Interaction.instance.currentHovered is Item hovered &&
            hovered != null)
        {
            return hovered;
        }

        var local = Character.localCharacter;
        if (ItemStatsFeature.ShowHeldItem.Value &&
            local != null &&
            local.data.currentItem != null)
        {
            return local.data.currentItem;
        }

        return null;
    }
}
