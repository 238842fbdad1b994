/*
 * Drives the item stats card from start to finish. Each test builds items from bare GameObjects
 * with game action components, makes one of them the scout's held or looked-at item, advances the
 * game and reads the card back from the HUD by child name. Label and Rows strip rich-text tags and
 * return null or an empty list when the card or a part of it is hidden, so a missing section is
 * asserted as null or empty. Each finally block restores the feature settings, the scout's current
 * item and the hovered object, then runs 0.2 s so the card refreshes before the next test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PeakSuite.Core;
using PeakSuite.Features.ItemStats;
using TMPro;
using UnityEngine;
using Xunit;

namespace PeakSuite.Tests;

/// <summary>
/// Tests in the Game collection share one fixture and run one after another against the same scout
/// and HUD, which is why each test undoes its own changes.
/// </summary>
[Collection("Game")]
public sealed class ItemStatsTests(Game game)
{
    [Fact]
    public void HeldBerryShowsNameWeightAndRowsWithOutcome()
    {
        // Hunger is saved here and set to 0.35, so the berry's 0.3 restore gives the expected "35
        // -> 5" detail and "-30" change (0.35 - 0.3 = 0.05).
        var afflictions = game.Scout.refs.afflictions;
        float hunger = afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Hunger);
        afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hunger, 0.35f);
        Item berry = Berry();
        game.Scout.data.currentItem = berry;
        try
        {
            // 0.2 s of game time lets the feature pick up the new item and rebuild the card.
            Game.Run(0.2f);

            Assert.Equal("Berry", Label("Name"));
            // A carry weight of 1 is expected to read as +2.5 on the meta line.
            Assert.Contains("Weight +2.5", Label("Meta"));
            var rows = Rows();
            // The berry's extra stamina of 0.1 shows as +10, with an empty detail.
            Assert.Equal(new[] { ("Hunger", "35 -> 5", "-30"), ("Extra stamina", "", "+10") },
                rows.Select(r => (r.Label, r.Detail, r.Value)));
            // Lowering hunger counts as good, so the first row's value uses the good text colour
            // at the HUD's opacity.
            Assert.Equal(HudStyle.WithOpacity(HudStyle.GoodText), rows[0].Colour);
            // The shared log is scanned under its own lock, and no ItemStats line may report a
            // failure during the update.
            lock (Game.Log) Assert.DoesNotContain(Game.Log, line => line.Contains("[ItemStats]") && line.Contains("failed"));
        }
        finally
        {
            // Clearing the item comes before destroying it, so the card never points at a
            // destroyed object.
            game.Scout.data.currentItem = null;
            afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hunger, hunger);
            Object.DestroyImmediate(berry.gameObject);
            Game.Run(0.2f);
        }
    }

    [Fact]
    public void LookedAtItemComesBeforeTheHeldOneAndNothingHidesTheCard()
    {
        // Both a held berry and a hovered apple are set, so the first check shows that the hovered
        // item wins.
        Item berry = Berry();
        Item apple = NewItem("Apple");
        // ownInteraction tells the finally block whether this test made the Interaction and must
        // destroy it.
        var (interaction, ownInteraction) = UseInteraction();
        game.Scout.data.currentItem = berry;
        interaction.currentHovered = apple;
        try
        {
            Game.Run(0.2f);
            Assert.Equal("Apple", Label("Name"));

            // With looking-at turned off, the card falls back to the held item.
            ItemStatsFeature.ShowLookedAtItem.Value = false;
            Game.Run(0.2f);
            Assert.Equal("Berry", Label("Name"));

            ItemStatsFeature.ShowLookedAtItem.Value = true;
            interaction.currentHovered = null;
            game.Scout.data.currentItem = null;
            Game.Run(0.2f);
            // With nothing held or hovered, the card object is deactivated rather than left
            // showing stale text.
            Assert.False(Card()!.gameObject.activeSelf);
        }
        finally
        {
            ItemStatsFeature.ShowLookedAtItem.Value = true;
            game.Scout.data.currentItem = null;
            interaction.currentHovered = null;
            if (ownInteraction) Object.DestroyImmediate(interaction.gameObject);
            Object.DestroyImmediate(apple.gameObject);
            Object.DestroyImmediate(berry.gameObject);
            Game.Run(0.2f);
        }
    }

    [Fact]
    public void MetaLineShowsUsesAndFuelUnlessFuelIsHidden()
    {
        // The lantern has 3 of 3 uses and fuel 0.426, which the card rounds to 43%.
        Item lantern = NewItem("Lantern");
        lantern.totalUses = 3;
        var uses = lantern.data.RegisterNewEntry<OptionableIntItemData>(DataEntryKey.Uses);
        uses.HasData = true;
        uses.Value = 3;
        lantern.data.RegisterNewEntry<FloatItemData>(DataEntryKey.Fuel).Value = 0.426f;
        game.Scout.data.currentItem = lantern;
        try
        {
            Game.Run(0.2f);
            // Both parts share one line, separated by two spaces, a bar and two spaces.
            Assert.Equal("Uses 3/3  |  Fuel 43%", Label("Meta"));

            // hideFuel on the item's UI data drops only the fuel part.
            lantern.UIData.hideFuel = true;
            Game.Run(0.2f);
            Assert.Equal("Uses 3/3", Label("Meta"));
        }
        finally
        {
            game.Scout.data.currentItem = null;
            Object.DestroyImmediate(lantern.gameObject);
            Game.Run(0.2f);
        }
    }

    [Fact]
    public void DescribedActionAddsItsLineUnlessDescriptionsAreOff()
    {
        Item fruit = NewItem("Fruit");
        // Poison of 0.02 per second for 5 s after a 2 s delay: the card shows +2/s and 0.02 × 5 =
        // 0.1 in all, which reads +10, and the row shows poison rising from 0 to 10.
        var poison = fruit.gameObject.AddComponent<Action_InflictPoison>();
        poison.delay = 2f;
        poison.poisonPerSecond = 0.02f;
        poison.inflictionTime = 5f;
        poison.OnCastFinished = true;
        game.Scout.data.currentItem = fruit;
        try
        {
            Game.Run(0.2f);
            Assert.Equal("Poison starts after 2 s: +2/s for 5 s, +10 in all", Label("Description"));
            Assert.Contains(("Poison", "0 -> 10", "+10"), Rows().Select(r => (r.Label, r.Detail, r.Value)));

            // Turning descriptions off hides the Description label, which Label then reports as
            // null.
            ItemStatsFeature.ShowDescription.Value = false;
            Game.Run(0.2f);
            Assert.Null(Label("Description"));
        }
        finally
        {
            ItemStatsFeature.ShowDescription.Value = true;
            game.Scout.data.currentItem = null;
            Object.DestroyImmediate(fruit.gameObject);
            Game.Run(0.2f);
        }
    }

    [Fact]
    public void MushroomShowsThisRunsEffectOnlyWhenRevealed()
    {
        // The current manager instance is kept and restored in finally, because the test installs
        // its own.
        var previous = MushroomManager.instance;
        var manager = new GameObject("MushroomManager").AddComponent<MushroomManager>();
        // mushroomTypeIndex 1 selects the second entry of each array, so the card must describe
        // this run's effect for type 1.
        manager.mushroomEffects = new[] { 6, 3 };
        manager.mushroomStamAmt = new[] { 0, 2 };
        Item shroom = NewItem("Shroom");
        var effect = shroom.gameObject.AddComponent<Action_RandomMushroomEffect>();
        effect.mushroomTypeIndex = 1;
        effect.OnCastFinished = true;
        shroom.gameObject.AddComponent<Action_Consume>().OnCastFinished = true;
        game.Scout.data.currentItem = shroom;
        try
        {
            Game.Run(0.2f);
            Assert.Equal("Good this run - Invincible for 10 s: no status rises except curse and petrify", Label("Description"));
            Assert.Contains(("Extra stamina", "", "+10"), Rows().Select(r => (r.Label, r.Detail, r.Value)));

            // With revealing off, the card gives only a generic warning and no rows at all.
            ItemStatsFeature.RevealMushrooms.Value = false;
            Game.Run(0.2f);
            Assert.Equal("Its effect is reshuffled every run: it may help or hurt", Label("Description"));
            Assert.Empty(Rows());
        }
        finally
        {
            ItemStatsFeature.RevealMushrooms.Value = true;
            game.Scout.data.currentItem = null;
            Object.DestroyImmediate(shroom.gameObject);
            Object.DestroyImmediate(manager.gameObject);
            MushroomManager.instance = previous;
            Game.Run(0.2f);
        }
    }

    [Fact]
    public void CookPreviewShowsNearALitFireOrLookingAtOneAndFollowsTheMode()
    {
        // Actions go on the root object, next to the ItemCooking component added below.
        Item berry = Berry(onRoot: true);
        berry.gameObject.AddComponent<ItemCooking>();
        // A lit fire with a radius of 5, placed 3 units away, so the scout starts inside its
        // range.
        var fire = new GameObject("Campfire").AddComponent<Campfire>();
        fire.Lit = true;
        fire.moraleBoostRadius = 5f;
        fire.transform.position = game.Scout.Center + new Vector3(3f, 0f, 0f);
        var (interaction, ownInteraction) = UseInteraction();
        game.Scout.data.currentItem = berry;
        try
        {
            Game.Run(0.2f);
            Assert.Equal("Cooked -> Cooked Berry", Label("CookTitle"));
            var cook = Rows("CookLines").Select(r => (r.Label, r.Detail, r.Value)).ToList();
            // Each cook row shows the raw change and then the cooked one: hunger -30 becomes -60,
            // and extra stamina +10 becomes +15.
            Assert.Equal(new[] { ("Hunger", "-30 ->", "-60"), ("Extra stamina", "+10 ->", "+15") }, cook);

            ItemStatsFeature.ShowCookPreview.Value = ItemStatsFeature.CookPreviewMode.Off;
            Game.Run(0.2f);
            Assert.Null(Label("CookTitle"));

            ItemStatsFeature.ShowCookPreview.Value = ItemStatsFeature.CookPreviewMode.NearFire;
            // Under NearFire, a fire 50 units away is beyond its radius of 5, so the cook section
            // hides.
            fire.transform.position = game.Scout.Center + new Vector3(50f, 0f, 0f);
            Game.Run(0.2f);
            Assert.Null(Label("CookTitle"));

            // Looking at the far fire brings the preview back even though it is out of range.
            interaction.currentHovered = fire;
            Game.Run(0.2f);
            Assert.Equal("Cooked -> Cooked Berry", Label("CookTitle"));

            interaction.currentHovered = null;
            // Always shows the preview without regard to any fire.
            ItemStatsFeature.ShowCookPreview.Value = ItemStatsFeature.CookPreviewMode.Always;
            Game.Run(0.2f);
            Assert.Equal("Cooked -> Cooked Berry", Label("CookTitle"));
        }
        finally
        {
            // The mode is reset to NearFire for the tests that follow.
            ItemStatsFeature.ShowCookPreview.Value = ItemStatsFeature.CookPreviewMode.NearFire;
            game.Scout.data.currentItem = null;
            interaction.currentHovered = null;
            if (ownInteraction) Object.DestroyImmediate(interaction.gameObject);
            Object.DestroyImmediate(fire.gameObject);
            Object.DestroyImmediate(berry.gameObject);
            Game.Run(0.2f);
        }
    }

    /// <summary>The game's Interaction (made here when there is none yet, and then ours to destroy).</summary>
    private static (Interaction, bool) UseInteraction() =>
        Interaction.instance != null
            ? (Interaction.instance, false)
            : (new GameObject("Interaction").AddComponent<Interaction>(), true);

    /// <summary>
    /// Gives the item its display name and fresh instance data, so entries such as Uses and Fuel
    /// can be registered on it.
    /// </summary>
    private static Item NewItem(string name)
    {
        var item = new GameObject(name).AddComponent<Item>();
        item.UIData.itemName = name;
        item.data = new ItemInstanceData();
        return item;
    }

    /// <summary>
    /// A berry-like item: hunger 0.3 on cast, extra stamina 0.1 on consume, eaten on cast; its actions sit
    /// on a child object unless onRoot.
    /// </summary>
    private static Item Berry(bool onRoot = false)
    {
        var item = NewItem("Berry");
        item.CarryWeight = 1;
        var actions = onRoot ? item.gameObject : new GameObject("Actions");
        // The child keeps its local transform (worldPositionStays false), so it sits at the item's
        // origin.
        if (!onRoot) actions.transform.SetParent(item.transform, false);
        var hunger = actions.AddComponent<Action_RestoreHunger>();
        hunger.restorationAmount = 0.3f;
        hunger.OnCastFinished = true;
        var stamina = actions.AddComponent<Action_GiveExtraStamina>();
        stamina.amount = 0.1f;
        stamina.OnConsumed = true;
        actions.AddComponent<Action_Consume>().OnCastFinished = true;
        return item;
    }

    /// <summary>
    /// Searched under the current HUD root; null when there is no HUD yet.
    /// </summary>
    private static Transform? Card()
    {
        var root = HudRoot.Current;
        return root == null ? null : Find(root, "PeakSuite_ItemCard");
    }

    /// <summary>
    /// Depth-first search by name through all descendants; returns the first match in sibling
    /// order, or null.
    /// </summary>
    private static Transform? Find(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name) return child;
            var found = Find(child, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Strips tags such as &lt;size&gt; or &lt;color&gt; so assertions compare only the visible
    /// words; a null text becomes an empty string.
    /// </summary>
    private static string Plain(string text) => Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty);

    /// <summary>The text of the card's named label while it is shown, else null.</summary>
    private static string? Label(string name)
    {
        var card = Card();
        // activeInHierarchy is checked rather than activeSelf, so a label under a hidden parent
        // also counts as not shown.
        if (card == null || !card.gameObject.activeInHierarchy) return null;
        var label = Find(card, name);
        return label != null && label.gameObject.activeInHierarchy ? Plain(label.GetComponent<TextMeshProUGUI>().text) : null;
    }

    private sealed record Row(string Label, string Detail, string Value, Color Colour);

    /// <summary>The shown rows under the card's column (Lines or CookLines).</summary>
    private static List<Row> Rows(string column = "Lines")
    {
        var rows = new List<Row>();
        var card = Card();
        var lines = card == null ? null : Find(card, column);
        if (lines == null || !lines.gameObject.activeInHierarchy) return rows;
        foreach (Transform row in lines)
        {
            // Inactive rows are skipped, so only rows that are shown are returned.
            if (!row.gameObject.activeInHierarchy) continue;
            // A missing or inactive part reads as an empty string, which is how a row with no
            // detail compares to "".
            string Text(string part)
            {
                var t = row.Find(part);
                return t != null && t.gameObject.activeSelf ? Plain(t.GetComponent<TextMeshProUGUI>().text) : string.Empty;
            }
            // The colour is read from the Value label, the part the good and bad colours are
            // asserted on.
            rows.Add(new Row(Text("Label"), Text("Detail"), Text("Value"), row.Find("Value").GetComponent<TextMeshProUGUI>().color));
        }
        return rows;
    }
}
