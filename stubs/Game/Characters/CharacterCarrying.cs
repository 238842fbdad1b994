// Stand-in for the game's CharacterCarrying (carrying another scout), written for PeakSuite's callers.
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;

/// <summary>
/// One scout carrying another. StartCarry drops a worn backpack (the carried scout takes the back)
/// and tells everyone through RPCA_StartCarry; Drop ends it. Each frame the carrier drops a carried
/// scout who got too far away, and a carried scout whose carrier is gone runs CarrierGone.
/// </summary>
public class CharacterCarrying : MonoBehaviour
{
    private const float MaxCarryDistance = 4f;

    public Character character;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartCarry(Character target)
    {
        if (!character.player.backpackSlot.IsEmpty()) DropBackpack();
        character.photonView.RPC(nameof(RPCA_StartCarry), RpcTarget.All, target.photonView);
    }

    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_StartCarry(PhotonView targetView)
    {
        Character target = targetView.GetComponent<Character>();
        if (target == null) return;
        character.data.carriedPlayer = target;
        target.data.carrier = character;
        target.data.isCarried = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Drop(Character target)
    {
        if (character.data.carriedPlayer == target) character.data.carriedPlayer = null;
        if (target == null) return;
        if (target.data.carrier == character) target.data.carrier = null;
        target.data.isCarried = false;
    }

    /// <summary>The carrier left: this scout has no carrier any more.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CarrierGone()
    {
        character.data.carrier = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        Character carried = character.data.carriedPlayer;
        if (carried != null && Vector3.Distance(character.Center, carried.Center) > MaxCarryDistance)
        {
            Drop(carried);
        }

        if (character.data.isCarried && character.data.carrier == null) CarrierGone();
    }

    /// <summary>The worn backpack goes to the ground where the scout stands.</summary>
    private void DropBackpack()
    {
        BackpackSlot slot = character.player.backpackSlot;
        Item dropped = Instantiate(slot.prefab);
        dropped.gameObject.SetActive(true);
        dropped.data = slot.data;
        dropped.itemState = ItemState.Ground;
        dropped.transform.position = character.Center;
        character.player.EmptySlot(Optionable<byte>.Some(Player.BackpackSlotID), true);
    }
}
