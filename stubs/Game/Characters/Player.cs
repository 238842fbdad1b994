// Stand-in for the game's Player (a scout's inventory; not Photon's Player), written for PeakSuite's callers.
using Photon.Pun;
using Zorro.Core;
using Zorro.Core.Serizalization;

/// <summary>
/// A scout's inventory: three hand slots (0-2), the backpack slot (3) and the temporary slot an
/// item takes when the inventory is full (250). Sits on the scout's GameObject, sharing its
/// PhotonView; SyncInventoryRPC reads a whole inventory back from bytes.
/// </summary>
public class Player : MonoBehaviourPun
{
    public const byte BackpackSlotID = 3;
    public const byte TempFullSlotID = 250;

    public Character character;

    public ItemSlot[] itemSlots = { new ItemSlot(0), new ItemSlot(1), new ItemSlot(2) };
    public BackpackSlot backpackSlot = new BackpackSlot(BackpackSlotID);
    public ItemSlot tempFullSlot = new ItemSlot(TempFullSlotID);

    public ItemSlot GetItemSlot(byte slotID)
    {
        if (slotID < itemSlots.Length) return itemSlots[slotID];
        if (slotID == BackpackSlotID) return backpackSlot;
        if (slotID == TempFullSlotID) return tempFullSlot;
        return null;
    }

    /// <summary>Empties the slot (the item in hand, if any, stays until the hand changes); sync sends the inventory to the other clients.</summary>
    public void EmptySlot(Optionable<byte> slot, bool sync)
    {
        if (slot.IsNone) return;
        GetItemSlot(slot.Value)?.EmptyOut();
        if (sync)
        {
            byte[] bytes = IBinarySerializable.ToManagedArray(new InventorySyncData(itemSlots, backpackSlot, tempFullSlot));
            photonView.RPC(nameof(SyncInventoryRPC), RpcTarget.Others, bytes, false);
        }
    }

    /// <summary>Takes the inventory in the bytes; the owner itself only when forceSync.</summary>
    [PunRPC]
    public void SyncInventoryRPC(byte[] data, bool forceSync)
    {
        if (photonView.IsMine && !forceSync) return;
        InventorySyncData sync = IBinarySerializable.FromManagedArray<InventorySyncData>(data);
        itemSlots = sync.itemSlots;
        backpackSlot = sync.backpackSlot;
        tempFullSlot = sync.tempFullSlot;
    }
}
