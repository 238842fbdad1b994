// Stand-in for the game's ItemSlot and BackpackSlot (inventory slots), written for PeakSuite's callers.

/// <summary>One inventory slot: the prefab of the item in it and that item's instance data; empty without a prefab.</summary>
public class ItemSlot
{
    public byte itemSlotID;
    public Item prefab;
    public ItemInstanceData data;

    public ItemSlot(byte slotID)
    {
        itemSlotID = slotID;
    }

    public bool IsEmpty() => prefab == null;

    public void EmptyOut()
    {
        prefab = null;
        data = null;
    }
}

/// <summary>The slot of the worn backpack; its type is the worn Backpack's.</summary>
public class BackpackSlot : ItemSlot
{
    public enum BackpackType
    {
        None,
        BackpackWithFlap,
        Fannypack,
        FlareScout,
    }

    public BackpackSlot(byte slotID) : base(slotID)
    {
    }

    public BackpackType backpackType => prefab is Backpack backpack ? backpack.backpackType : BackpackType.None;
}
