/*
 * Tests carrying teammates: a held interact on an awake teammate starts a carry after a 1.5 s
 * hold; a teammate 2.5 m away cannot be interacted with; an awake carry survives a 6 m gap but a
 * passed-out one is dropped. It also checks what happens when the local scout is carried, the
 * kept-backpack rules while carrying, and the backpack copy shown on a remote carrier's chest.
 * Teammate makes each other scout and gives it to a separate Photon player. Each test ends the
 * carry, destroys what it made and runs a frame in its finally block.
 */
using PeakSuite.Features.CarryTeammate;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Zorro.Core;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class CarryTeammateTests(Game game)
{
    /// <summary>An awake, idle teammate the given meters beside the local scout, owned by another client.</summary>
    private Character Teammate(string name, float meters)
    {
        // The new scout is given a Photon.Realtime.Player built with its name and 2 as its
        // photonView owner, and is placed `meters` along x from the local scout's transform.
        Character teammate = Game.NewScout(name);
        teammate.photonView.Owner = new Photon.Realtime.Player(name, 2);
        teammate.transform.position = game.Scout.transform.position + new Vector3(meters, 0f, 0f);
        return teammate;
    }

    [Fact]
    public void HoldingInteractOnAnAwakeTeammateCarriesThemAfterTheHold()
    {
        // b stands 1.5 m away, and the new Interaction is pointed at b's interactible so the hold
        // targets b without any aiming.
        Character a = game.Scout, b = Teammate("CarryB", 1.5f);
        var interaction = new GameObject("Interaction").AddComponent<Interaction>();
        interaction.currentHovered = b.refs.interactible;
        try
        {
            Assert.True(b.refs.interactible.IsInteractible(a));
            // The hold time is 1.5 s, so after 1.2 s of holding E there must be no carry yet, and
            // after a further 0.5 s (1.7 s in all) the carry must have begun.
            Assert.Equal(1.5f, b.refs.interactible.GetInteractTime(a));

            Keyboard.current.SetKey(Key.E, true);
            Game.Run(1.2f);
            Assert.Null(a.data.carriedPlayer);
            Game.Run(0.5f);
            Assert.Same(b, a.data.carriedPlayer);
            // The carry is checked from both sides: a's carriedPlayer, b's carrier and b's
            // isCarried flag.
            Assert.Same(a, b.data.carrier);
            Assert.True(b.data.isCarried);
        }
        finally
        {
            Keyboard.current.SetKey(Key.E, false);
            // Drop is called even if the carry never started, so a failed assert cannot leave a
            // carry behind for later tests.
            a.refs.carriying.Drop(b);
            Object.DestroyImmediate(interaction.gameObject);
            Object.DestroyImmediate(b.gameObject);
            Game.Frame();
        }
    }

    [Fact]
    public void AnAwakeTeammateTooFarAwayIsNotInteractible()
    {
        // 2.5 m is refused while the 1.5 m in the test above is accepted, so the interact range
        // lies between those two distances.
        Character b = Teammate("CarryFar", 2.5f);
        try
        {
            Assert.False(b.refs.interactible.IsInteractible(game.Scout));
        }
        finally
        {
            Object.DestroyImmediate(b.gameObject);
        }
    }

    [Fact]
    public void AnAwakeCarryOutlastsTheGameDistanceDropButAPassedOutOneDoesNot()
    {
        Character a = game.Scout, b = Teammate("CarryDistB", 1f);
        try
        {
            // StartCarry is called directly, which skips the hold. b is then moved 6 m away and a
            // frame is run, and the carry must still hold while b is awake.
            a.refs.carriying.StartCarry(b);
            b.transform.position = a.transform.position + new Vector3(6f, 0f, 0f);
            Game.Frame();
            Assert.Same(b, a.data.carriedPlayer);

            // Once b has passed out, the next frame must end the carry at that same 6 m.
            b.PassOut();
            Game.Frame();
            Assert.Null(a.data.carriedPlayer);
        }
        finally
        {
            a.refs.carriying.Drop(b);
            Object.DestroyImmediate(b.gameObject);
            Game.Frame();
        }
    }

    [Fact]
    public void TheCarriedLocalScoutIsDroppedWhenForbiddenOrJumpingAndCannotMoveOrSelectASlot()
    {
        Character self = game.Scout, carrier = Teammate("CarryCarrier", 1f);
        // PickedUp sends what the carrier's client would send when it starts carrying the local
        // scout, targeted at all clients.
        void PickedUp() => carrier.photonView.RPC("RPCA_StartCarry", RpcTarget.All, self.photonView);
        try
        {
            // With AllowBeingCarried off, the pickup is refused on both sides: the local scout is
            // not carried and the carrier's carriedPlayer is cleared.
            CarryTeammateFeature.AllowBeingCarried.Value = false;
            PickedUp();
            Game.Frame();
            Assert.False(self.data.isCarried);
            Assert.Null(carrier.data.carriedPlayer);

            CarryTeammateFeature.AllowBeingCarried.Value = true;
            PickedUp();
            // W and Digit1 are held through the carried frame; movement input must stay zero and
            // no item slot may become selected.
            Keyboard.current.SetKey(Key.W, true);
            Keyboard.current.SetKey(Key.Digit1, true);
            Game.Frame();
            Assert.True(self.data.isCarried);
            Assert.Equal(Vector2.zero, self.input.movementInput);
            Assert.True(self.refs.items.currentSelectedSlot.IsNone);

            Keyboard.current.SetKey(Key.W, false);
            Keyboard.current.SetKey(Key.Digit1, false);
            // A tap of Space must end the carry on both sides, with the carried flag cleared and
            // the carrier holding no one.
            Game.Tap(Key.Space);
            Assert.False(self.data.isCarried);
            Assert.Null(carrier.data.carriedPlayer);
        }
        finally
        {
            // The toggle and keys are restored before the carrier is destroyed, so later tests
            // start with carrying allowed and no keys held.
            CarryTeammateFeature.AllowBeingCarried.Value = true;
            Keyboard.current.SetKey(Key.W, false);
            Keyboard.current.SetKey(Key.Digit1, false);
            carrier.refs.carriying.Drop(self);
            Object.DestroyImmediate(carrier.gameObject);
            Game.Frame();
        }
    }

    /// <summary>
    /// The Backpack is added to a GameObject that is already inactive, so it stays inactive in the
    /// scene; it has the flap backpack type and a carry weight of 4.
    /// </summary>
    private static Backpack NewBackpackPrefab(string name)
    {
        var holder = new GameObject(name);
        holder.SetActive(false);
        Backpack prefab = holder.AddComponent<Backpack>();
        prefab.backpackType = BackpackSlot.BackpackType.BackpackWithFlap;
        prefab.CarryWeight = 4;
        return prefab;
    }

    [Fact]
    public void KeepBackpackKeepsItWeightlessWithSlot3SelectedUntilTheCarryEnds()
    {
        Character a = game.Scout, b = Teammate("CarryKeepB", 1f);
        Backpack backpack = NewBackpackPrefab("CarryKeepBackpack");
        // A rope with carry weight 2 goes in slot 0 and is equipped, so there is a known weight
        // without the backpack to compare against.
        Item rope = ItemDatabase.GetOrCreate("CarryKeepRope");
        rope.CarryWeight = 2;
        a.player.itemSlots[0].prefab = rope;
        a.refs.items.EquipSlot(Optionable<byte>.Some(0));
        // The scene's Backpack objects are counted before the carry, so the test can check that
        // starting the carry spawns no new backpack.
        int backpacksBefore = Object.FindObjectsByType<Backpack>(FindObjectsSortMode.None).Length;
        try
        {
            Game.Frame();
            float ropeOnly = a.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Weight);
            a.player.backpackSlot.prefab = backpack;
            Game.Frame();
            float withBackpack = a.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Weight);
            // The backpack has to add weight, or the check below that the weight falls back to the
            // rope alone would prove nothing.
            Assert.True(withBackpack > ropeOnly);

            // During the carry the backpack stays in its slot and no Backpack object is added. The
            // weight falls back to the rope's value, slot 3 is selected and nothing is held.
            a.refs.carriying.StartCarry(b);
            Game.Frame();
            Assert.Same(b, a.data.carriedPlayer);
            Assert.Same(backpack, a.player.backpackSlot.prefab);
            Assert.Equal(backpacksBefore, Object.FindObjectsByType<Backpack>(FindObjectsSortMode.None).Length);
            Assert.Equal(ropeOnly, a.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Weight));
            Assert.Equal(Optionable<byte>.Some(3), a.refs.items.currentSelectedSlot);
            Assert.Null(a.data.currentItem);

            // After the drop no slot is selected and the backpack's weight counts again.
            a.refs.carriying.Drop(b);
            Game.Frame();
            Assert.True(a.refs.items.currentSelectedSlot.IsNone);
            Assert.Equal(withBackpack, a.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Weight));
        }
        finally
        {
            // The carry is dropped, the slots are cleared and every created object is destroyed,
            // even when an assert failed partway through.
            a.refs.carriying.Drop(b);
            a.refs.items.EquipSlot(Optionable<byte>.None);
            a.player.backpackSlot.EmptyOut();
            a.player.itemSlots[0].EmptyOut();
            Object.DestroyImmediate(b.gameObject);
            Object.DestroyImmediate(backpack.gameObject);
            Object.DestroyImmediate(rope.gameObject);
            Game.Frame();
        }
    }

    [Fact]
    public void ARemoteCarrierShowsACopyOfTheBackpackOnTheChestUntilTheCarryEnds()
    {
        // Both scouts belong to another Photon player, so the carrier is a remote character whose
        // state arrives only through the RPCs below.
        Character carrier = Teammate("CarryChestC", 3f), carried = Teammate("CarryChestD", 4f);
        Backpack backpack = NewBackpackPrefab("CarryChestBackpack");
        carrier.player.backpackSlot.prefab = backpack;
        try
        {
            // What the carrier's own client sends: the start, then slot 3 selected empty-handed.
            carrier.photonView.RPC("RPCA_StartCarry", RpcTarget.All, carried.photonView);
            carrier.photonView.RPC("EquipSlotRpc", RpcTarget.All, 3, -1);
            Game.Frame();
            // The copy must exist, be active, and sit in front of the chest: its offset from the
            // chest has a positive dot product with the carrier's flat look direction.
            Transform chest = carrier.GetBodypart(BodypartType.Chest).transform;
            GameObject copy = FindChestCopy(carrier);
            Assert.NotNull(copy);
            Assert.True(copy.activeInHierarchy);
            Assert.True(Vector3.Dot(copy.transform.position - chest.position, carrier.data.lookDirection_Flat) > 0f);

            // Once the carry ends, no object with the copy's name may remain under the carrier.
            carrier.refs.carriying.Drop(carried);
            Game.Frame();
            Assert.Null(FindChestCopy(carrier));
        }
        finally
        {
            Object.DestroyImmediate(carrier.gameObject);
            Object.DestroyImmediate(carried.gameObject);
            Object.DestroyImmediate(backpack.gameObject);
            Game.Frame();
        }
    }

    /// <summary>
    /// Searches every Transform under the carrier, including inactive ones, and returns the first
    /// GameObject named "PeakSuite_ChestBackpack", or null if there is none.
    /// </summary>
    private static GameObject FindChestCopy(Character carrier)
    {
        foreach (Transform t in carrier.GetComponentsInChildren<Transform>(true))
        {
            if (t.name == "PeakSuite_ChestBackpack") return t.gameObject;
        }
        return null;
    }
}
