/*
 * Checks the key that opens the game's backpack wheel for the backpack the scout wears. Holding B
 * opens the wheel, and releasing B picks the hovered slice and closes it. The wheel stays shut
 * with no backpack, with a flare backpack, or while a menu window is open. Wear and TakeOff put a
 * backpack into the player's slot and empty it again, each followed by a frame so the feature sees
 * the change.
 */
using PeakSuite.Features.OwnBackpack;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class OwnBackpackTests(Game game)
{
    [Fact]
    public void HoldingBOpensTheWornBackpacksWheelAndReleasingPicksTheSlice()
    {
        Backpack backpack = Wear();
        try
        {
            Keyboard.current.SetKey(Key.B, true);
            Game.Run(0.2f);

            BackpackWheel wheel = game.Gui.backpackWheel;
            Assert.True(game.Gui.wheelActive);
            Assert.True(game.Scout.data.usingBackpackWheel);
            // On the worn backpack's wheel, slice 0 is hidden and slice 4 is shown.
            Assert.False(wheel.slices[0].gameObject.activeSelf);
            Assert.True(wheel.slices[4].gameObject.activeSelf);

            // The slice is set directly instead of pointing at it.
            wheel.currentSlice = wheel.slices[2];
            Keyboard.current.SetKey(Key.B, false);
            Game.Frame();

            // Releasing B must not leave interact held, and the slice hovered at release becomes
            // the chosen one.
            Assert.False(game.Scout.input.interactIsPressed);
            Assert.Same(wheel.slices[2], wheel.chosenSlice);
            Assert.False(game.Gui.wheelActive);
            Assert.False(game.Scout.data.usingBackpackWheel);
            Assert.False(OwnBackpackFeature.IsOwnWheelOpen);
        }
        finally
        {
            Keyboard.current.SetKey(Key.B, false);
            TakeOff(backpack);
        }
    }

    [Fact]
    public void BDoesNothingWithoutABackpackForAFlareBackpackOrUnderABlockingWindow()
    {
        // First case: no backpack is worn.
        Keyboard.current.SetKey(Key.B, true);
        Game.Frame();
        Assert.False(game.Gui.wheelActive);
        Keyboard.current.SetKey(Key.B, false);

        Backpack flare = Wear(BackpackSlot.BackpackType.FlareScout);
        Keyboard.current.SetKey(Key.B, true);
        Game.Frame();
        Assert.False(game.Gui.wheelActive);
        Keyboard.current.SetKey(Key.B, false);
        TakeOff(flare);

        Backpack backpack = Wear();
        // An open MenuWindow blocks the key even with a normal backpack worn.
        var window = new GameObject("Window").AddComponent<MenuWindow>();
        window.Open();
        try
        {
            Keyboard.current.SetKey(Key.B, true);
            Game.Frame();
            Assert.False(game.Gui.wheelActive);
            Assert.False(OwnBackpackFeature.IsOwnWheelOpen);
        }
        finally
        {
            Keyboard.current.SetKey(Key.B, false);
            window.Close();
            Object.DestroyImmediate(window.gameObject);
            TakeOff(backpack);
        }
    }

    private Backpack Wear(BackpackSlot.BackpackType type = BackpackSlot.BackpackType.BackpackWithFlap)
    {
        var prefab = new GameObject("Backpack");
        // The prefab is kept inactive, so Unity does not run Awake on the added Backpack.
        prefab.SetActive(false);
        Backpack backpack = prefab.AddComponent<Backpack>();
        backpack.backpackType = type;
        game.Scout.player.backpackSlot.prefab = backpack;
        game.Scout.player.backpackSlot.data = new ItemInstanceData();
        Game.Frame();
        return backpack;
    }

    private void TakeOff(Backpack backpack)
    {
        // A wheel that is still open is closed first, so the next test starts with the wheel shut.
        if (game.Gui.wheelActive) game.Gui.CloseBackpackWheel();
        game.Scout.player.backpackSlot.EmptyOut();
        Game.Frame();
        Object.DestroyImmediate(backpack.gameObject);
    }
}
