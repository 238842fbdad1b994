// Stand-in for the game's CharacterItems (the item in a scout's hand), written for PeakSuite's callers.
using Photon.Pun;
using UnityEngine;
using Zorro.Core;

/// <summary>
/// The selected inventory slot and the item in hand. Equipping a slot puts the held item away
/// (its object is destroyed; the slot keeps prefab and data) and holds a new instance of the
/// slot's prefab. The local scout selects slots with the slot keys and throws the held item by
/// holding drop (the charge rises over a second) and releasing it.
/// </summary>
public class CharacterItems : MonoBehaviour
{
    private const float ThrowChargeSeconds = 1f;
    private const int SelectableSlots = 4;

    public Character character;

    public Optionable<byte> currentSelectedSlot;

    /// <summary>0..1 while a throw is being charged, else 0.</summary>
    public float throwChargeLevel;

    public float minThrowForce = 10f;
    public float maxThrowForce = 30f;

    public void EquipSlot(Optionable<byte> slotID)
    {
        PutAway();
        currentSelectedSlot = slotID;
        if (slotID.IsNone) return;

        ItemSlot slot = character.player.GetItemSlot(slotID.Value);
        if (slot == null || slot.IsEmpty()) return;
        Hold(slot.prefab, slot.data);
    }

    /// <summary>
    /// Everyone's copy of the selection: slot slotID (or none for -1) selected, with the item of
    /// view objectViewID in hand, or nothing for -1.
    /// </summary>
    [PunRPC]
    private void EquipSlotRpc(int slotID, int objectViewID)
    {
        PutAway();
        currentSelectedSlot = slotID >= 0 ? Optionable<byte>.Some((byte)slotID) : Optionable<byte>.None;
        if (objectViewID == -1) return;

        foreach (PhotonView view in FindObjectsByType<PhotonView>(FindObjectsSortMode.None))
        {
            Item item = view.ViewID == objectViewID ? view.GetComponent<Item>() : null;
            if (item != null) Take(item);
        }
    }

    /// <summary>
    /// A new item of that prefab name in hand, stored in the selected slot when it is empty, else
    /// in the first empty hand slot, else in the temporary full-inventory slot.
    /// </summary>
    public void SpawnItemInHand(string itemName)
    {
        Item prefab = ItemDatabase.GetOrCreate(itemName);
        Player player = character.player;

        ItemSlot slot = currentSelectedSlot.IsSome ? player.GetItemSlot(currentSelectedSlot.Value) : null;
        if (slot == null || !slot.IsEmpty() || slot is BackpackSlot)
        {
            slot = player.tempFullSlot;
            foreach (ItemSlot handSlot in player.itemSlots)
            {
                if (handSlot.IsEmpty())
                {
                    slot = handSlot;
                    break;
                }
            }
        }

        slot.prefab = prefab;
        slot.data = new ItemInstanceData();
        PutAway();
        currentSelectedSlot = Optionable<byte>.Some(slot.itemSlotID);
        Hold(prefab, slot.data);
    }

    private void Hold(Item prefab, ItemInstanceData data)
    {
        Item item = Instantiate(prefab);
        item.gameObject.SetActive(true);
        item.data = data;
        Take(item);
    }

    private void Take(Item item)
    {
        item.holderCharacter = character;
        item.itemState = ItemState.Held;
        item.transform.position = HandPosition();
        character.data.currentItem = item;
    }

    private void PutAway()
    {
        Item held = character.data.currentItem;
        character.data.currentItem = null;
        throwChargeLevel = 0f;
        if (held != null) Destroy(held.gameObject);
    }

    private Vector3 HandPosition() => character.Center + character.data.lookDirection_Flat * 0.5f;

    private void Update()
    {
        if (character.IsLocal)
        {
            for (int i = 0; i < SelectableSlots; i++)
            {
                if (character.input.SelectSlotWasPressed(i)) EquipSlot(Optionable<byte>.Some((byte)i));
            }
        }

        Item held = character.data.currentItem;
        if (held != null) held.transform.position = HandPosition();
        if (!character.IsLocal) return;

        CharacterInput input = character.input;

        if (held == null)
        {
            throwChargeLevel = 0f;
        }
        else if (input.dropIsPressed)
        {
            throwChargeLevel = Mathf.Min(1f, throwChargeLevel + Time.deltaTime / ThrowChargeSeconds);
        }
        else if (throwChargeLevel > 0f)
        {
            // Released: the item leaves its slot and the hand.
            float charge = throwChargeLevel;
            throwChargeLevel = 0f;
            if (currentSelectedSlot.IsSome) character.player.EmptySlot(currentSelectedSlot, true);
            held.Throw(character, charge);
        }
    }
}
