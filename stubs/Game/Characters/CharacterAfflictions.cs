// Stand-in for the game's CharacterAfflictions (a scout's statuses and afflictions), written for PeakSuite's callers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Peak.Afflictions;
using UnityEngine;

/// <summary>
/// A scout's statuses (each 0..its cap, summed in statusSum, which takes room from the stamina
/// bar) and its afflictions (timed effects, kept in afflictionList). The weight of what the
/// scout carries is put into the Weight status every frame by UpdateWeight.
/// </summary>
public class CharacterAfflictions : MonoBehaviour
{
    public enum STATUSTYPE
    {
        Injury,
        Hunger,
        Cold,
        Poison,
        Crab,
        Curse,
        Drowsy,
        Weight,
        Hot,
        Thorns,
        Spores,
        Web,
        Arrow,
        Mandragora,
        Fungal,
        Petrify,
        Fart,
    }

    /// <summary>Weight status per unit of an item's CarryWeight.</summary>
    private const float WeightPerCarryUnit = 0.025f;

    private static readonly int StatusCount = Enum.GetValues(typeof(STATUSTYPE)).Length;

    public Character character;

    public List<Affliction> afflictionList = new List<Affliction>();

    // The game's decay of four statuses: after the cooldown since the last rise, they fall at
    // this rate.
    public float poisonReductionPerSecond = 0.01f;
    public float poisonReductionCooldown = 2f;
    public float hotReductionPerSecond = 0.01f;
    public float hotReductionCooldown = 2f;
    public float sporesReductionPerSecond = 0.01f;
    public float sporesReductionCooldown = 2f;
    public float drowsyReductionPerSecond = 0.01f;
    public float drowsyReductionCooldown = 2f;

    private readonly float[] currentStatuses = new float[StatusCount];
    private readonly float[] lastAddedStatus = new float[StatusCount];

    public float statusSum
    {
        get
        {
            float sum = 0f;
            foreach (float value in currentStatuses) sum += value;
            return sum;
        }
    }

    /// <summary>False while a no-hunger affliction (such as the campfire buff) is on.</summary>
    public bool canGetHungry
    {
        get
        {
            foreach (Affliction affliction in afflictionList)
            {
                if (affliction is Affliction_NoHunger) return false;
            }
            return true;
        }
    }

    public float GetCurrentStatus(STATUSTYPE statusType) => currentStatuses[(int)statusType];

    public float GetStatusCap(STATUSTYPE statusType) => 1f;

    /// <summary>Time.time when the status last rose (0 if it never did).</summary>
    public float LastAddedStatus(STATUSTYPE statusType) => lastAddedStatus[(int)statusType];

    public void SetStatus(STATUSTYPE statusType, float amount)
    {
        currentStatuses[(int)statusType] = Mathf.Clamp(amount, 0f, GetStatusCap(statusType));
    }

    /// <summary>Raises a status up to its cap and notes the time; false when amount is not positive.</summary>
    public bool AddStatus(STATUSTYPE statusType, float amount)
    {
        if (amount <= 0f) return false;
        SetStatus(statusType, GetCurrentStatus(statusType) + amount);
        lastAddedStatus[(int)statusType] = Time.time;
        return true;
    }

    public void SubtractStatus(STATUSTYPE statusType, float amount)
    {
        SetStatus(statusType, GetCurrentStatus(statusType) - amount);
    }

    /// <summary>Every status back to zero, Curse kept when excludeCurse.</summary>
    public void ClearAllStatus(bool excludeCurse)
    {
        for (int i = 0; i < StatusCount; i++)
        {
            if (excludeCurse && i == (int)STATUSTYPE.Curse) continue;
            currentStatuses[i] = 0f;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddAffliction(Affliction affliction)
    {
        afflictionList.Add(affliction);
    }

    /// <summary>The items in the scout's slots and the worn backpack (with its contents), as the Weight status.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateWeight()
    {
        Player player = character.player;
        int weight = 0;
        foreach (ItemSlot slot in player.itemSlots) weight += WeightOf(slot);
        weight += WeightOf(player.backpackSlot);
        weight += WeightOf(player.tempFullSlot);
        SetStatus(STATUSTYPE.Weight, weight * WeightPerCarryUnit);
    }

    private static int WeightOf(ItemSlot slot)
    {
        if (slot == null || slot.IsEmpty()) return 0;
        int weight = slot.prefab.CarryWeight;
        if (slot.data != null && slot.data.TryGetDataEntry(DataEntryKey.Backpack, out BackpackData contents))
        {
            foreach (ItemSlot inner in contents.itemSlots) weight += WeightOf(inner);
        }
        return weight;
    }

    private void Update()
    {
        UpdateWeight();
    }
}
