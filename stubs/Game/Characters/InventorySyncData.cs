// Stand-in for the game's InventorySyncData (an inventory as bytes for SyncInventoryRPC), written for PeakSuite's callers.
using System.Collections.Generic;
using Zorro.Core.Serizalization;

/// <summary>
/// A whole inventory, written as bytes: per slot its id, its prefab's name (empty for an empty
/// slot; the prefab is found again in ItemDatabase) and its instance data's number (the instance
/// data itself is kept per client by number, as the game keeps it by id).
/// </summary>
public class InventorySyncData : IBinarySerializable
{
    private static readonly List<ItemInstanceData> KnownData = new List<ItemInstanceData>();

    public ItemSlot[] itemSlots;
    public BackpackSlot backpackSlot;
    public ItemSlot tempFullSlot;

    public InventorySyncData()
    {
    }

    public InventorySyncData(ItemSlot[] itemSlots, BackpackSlot backpackSlot, ItemSlot tempFullSlot)
    {
        this.itemSlots = itemSlots;
        this.backpackSlot = backpackSlot;
        this.tempFullSlot = tempFullSlot;
    }

    public void Serialize(BinarySerializer serializer)
    {
        serializer.WriteInt(itemSlots.Length);
        foreach (ItemSlot slot in itemSlots) Write(serializer, slot);
        Write(serializer, backpackSlot);
        Write(serializer, tempFullSlot);
    }

    public void Deserialize(BinaryDeserializer deserializer)
    {
        itemSlots = new ItemSlot[deserializer.ReadInt()];
        for (int i = 0; i < itemSlots.Length; i++)
        {
            itemSlots[i] = Read(deserializer, new ItemSlot(deserializer.ReadByte()));
        }
        backpackSlot = (BackpackSlot)Read(deserializer, new BackpackSlot(deserializer.ReadByte()));
        tempFullSlot = Read(deserializer, new ItemSlot(deserializer.ReadByte()));
    }

    private static void Write(BinarySerializer serializer, ItemSlot slot)
    {
        serializer.WriteByte(slot.itemSlotID);
        if (slot.IsEmpty())
        {
            serializer.WriteString(string.Empty);
            serializer.WriteInt(-1);
            return;
        }

        ItemDatabase.Add(slot.prefab);
        serializer.WriteString(slot.prefab.name);
        serializer.WriteInt(DataNumber(slot.data));
    }

    private static ItemSlot Read(BinaryDeserializer deserializer, ItemSlot slot)
    {
        string prefabName = deserializer.ReadString();
        int dataNumber = deserializer.ReadInt();
        if (prefabName.Length > 0)
        {
            slot.prefab = ItemDatabase.GetOrCreate(prefabName);
            slot.data = dataNumber >= 0 ? KnownData[dataNumber] : null;
        }
        return slot;
    }

    private static int DataNumber(ItemInstanceData data)
    {
        if (data == null) return -1;
        int number = KnownData.IndexOf(data);
        if (number >= 0) return number;
        KnownData.Add(data);
        return KnownData.Count - 1;
    }
}
