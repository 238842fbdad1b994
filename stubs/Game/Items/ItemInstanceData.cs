// Stand-in for the game's per-item instance data (ItemInstanceData, DataEntryKey and the entry types), written for PeakSuite's callers.
using System.Collections.Generic;

public enum DataEntryKey
{
    Uses,
    Fuel,
    CookedAmount,
    Backpack,
}

/// <summary>One value stored in an item's instance data.</summary>
public abstract class DataEntryValue
{
}

public class IntItemData : DataEntryValue
{
    public int Value;
}

public class FloatItemData : DataEntryValue
{
    public float Value;
}

/// <summary>An int that may be unset (HasData false).</summary>
public class OptionableIntItemData : DataEntryValue
{
    public bool HasData;
    public int Value;
}

/// <summary>The slots of a backpack item.</summary>
public class BackpackData : DataEntryValue
{
    public ItemSlot[] itemSlots = new ItemSlot[0];
}

/// <summary>The data an item instance carries: one entry per key.</summary>
public class ItemInstanceData
{
    public readonly Dictionary<DataEntryKey, DataEntryValue> data = new Dictionary<DataEntryKey, DataEntryValue>();

    public bool TryGetDataEntry<T>(DataEntryKey key, out T value) where T : DataEntryValue
    {
        if (data.TryGetValue(key, out DataEntryValue stored) && stored is T typed)
        {
            value = typed;
            return true;
        }
        value = null;
        return false;
    }

    /// <summary>Adds a fresh entry under key (replacing any) and returns it to be filled.</summary>
    public T RegisterNewEntry<T>(DataEntryKey key) where T : DataEntryValue, new()
    {
        T entry = new T();
        data[key] = entry;
        return entry;
    }
}
