// Stand-in for the game's Backpack item, written for PeakSuite's callers.

/// <summary>A backpack item: slotCount more slots when worn; its contents live in data under DataEntryKey.Backpack.</summary>
public class Backpack : Item
{
    public int slotCount = 4;
    public BackpackSlot.BackpackType backpackType;
}
