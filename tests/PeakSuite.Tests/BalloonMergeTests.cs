/*
 * Tests that a tap of J turns balloons in item slots 0, 1 and 2 into one balloon bunch in slot 1,
 * and that J leaves the slots alone when the third item is not a balloon, a MenuWindow is open, or
 * the backpack wheel is open. Every test fills the slots through FillHands, which also equips slot
 * 1. Each test then empties them again in a finally block through EmptyHands. The "Game"
 * collection gives every class in it the same Game instance through the primary constructor, so
 * any state a test leaves behind reaches the tests that run after it.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Zorro.Core;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class BalloonMergeTests(Game game)
{
    [Fact]
    public void JMergesThreeBalloonsIntoABunchInHand()
    {
        // Three balloons in slots 0 to 2 with the middle slot equipped; the bunch is expected to
        // end up in that middle slot.
        FillHands("Balloon", "Balloon", "Balloon");
        try
        {
            Game.Tap(Key.J);

            Player player = game.Scout.player;
            Assert.True(player.GetItemSlot(0).IsEmpty());
            Assert.True(player.GetItemSlot(2).IsEmpty());
            Assert.Equal("BalloonBunch", player.GetItemSlot(1).prefab.name);
            // The selection stays on slot 1 after the merge, so the bunch is held at once; the
            // held item's name is matched with StartsWith, so any suffix on the instance name
            // still passes.
            Assert.Equal(Optionable<byte>.Some(1), game.Scout.refs.items.currentSelectedSlot);
            Assert.StartsWith("BalloonBunch", game.Scout.data.currentItem.name);
            // Game.Log is searched while a lock on it is held, so anything else that locks it
            // cannot add an entry during the search.
            lock (Game.Log) Assert.Contains(Game.Log, l => l.Contains("[BalloonMerge] merged 3 balloons into a bunch."));
        }
        finally
        {
            // Runs even when an assert fails, so the next test starts with no slot selected and
            // all slots empty.
            EmptyHands();
        }
    }

    [Fact]
    public void JChangesNothingWithAnotherItemOrABlockingWindowOrTheWheelOpen()
    {
        // The third slot holds a rope, which is the first case that must block the merge.
        FillHands("Balloon", "Balloon", "Rope");
        var window = new GameObject("Window").AddComponent<MenuWindow>();
        try
        {
            Game.Tap(Key.J);
            AssertUnmerged("Rope");

            // Only the prefab of slot 2 is swapped to a balloon and its data is kept, so in the
            // next case the open window is the only thing that blocks.
            game.Scout.player.GetItemSlot(2).prefab = ItemDatabase.GetOrCreate("Balloon");
            window.Open();
            Game.Tap(Key.J);
            AssertUnmerged("Balloon");
            // The window is closed before the wheel case, so that case tests the wheel alone.
            window.Close();

            // E is held down and a frame is run before the wheel opens, and E stays held until the
            // finally block; the check that wheelActive is still true after the J tap proves the
            // no-merge result was taken with the wheel open.
            Keyboard.current.SetKey(Key.E, true);
            Game.Frame();
            game.Gui.OpenBackpackWheel(BackpackReference.GetFromEquippedBackpack(game.Scout), 4, BackpackSlot.BackpackType.BackpackWithFlap);
            Game.Tap(Key.J);
            Assert.True(game.Gui.wheelActive);
            AssertUnmerged("Balloon");
        }
        finally
        {
            // E is released and a frame is run first; the window is then closed and destroyed,
            // because an assert may have failed while it was still open.
            Keyboard.current.SetKey(Key.E, false);
            Game.Frame();
            window.Close();
            Object.DestroyImmediate(window.gameObject);
            EmptyHands();
        }
    }

    /// <summary>
    /// Slots 0 and 1 must still hold plain balloons, and slot 2 must hold the given item, which
    /// shows the merge did not happen.
    /// </summary>
    private void AssertUnmerged(string third)
    {
        Player player = game.Scout.player;
        Assert.Equal("Balloon", player.GetItemSlot(0).prefab.name);
        Assert.Equal("Balloon", player.GetItemSlot(1).prefab.name);
        Assert.Equal(third, player.GetItemSlot(2).prefab.name);
    }

    /// <summary>
    /// Each slot i gets the prefab for names[i] and a fresh ItemInstanceData, so no data left by an
    /// earlier test carries over; slot 1 is equipped only after every slot is filled.
    /// </summary>
    private void FillHands(params string[] names)
    {
        for (byte i = 0; i < names.Length; i++)
        {
            ItemSlot slot = game.Scout.player.GetItemSlot(i);
            slot.prefab = ItemDatabase.GetOrCreate(names[i]);
            slot.data = new ItemInstanceData();
        }
        game.Scout.refs.items.EquipSlot(Optionable<byte>.Some(1));
    }

    private void EmptyHands()
    {
        // The selection is cleared before the slots are emptied, so no slot is still selected when
        // its contents are removed.
        game.Scout.refs.items.EquipSlot(Optionable<byte>.None);
        foreach (ItemSlot slot in game.Scout.player.itemSlots) slot.EmptyOut();
    }
}
