// Stand-in for the game's consuming and status-changing item actions (Action_Consume, Action_RestoreHunger ...), written for PeakSuite's callers.
using Peak.Afflictions;
using UnityEngine;

/// <summary>Eats the item.</summary>
public class Action_Consume : ItemAction
{
    public override void RunAction(Item item, Character character) => item.Consume(character);
}

/// <summary>Eats the item (the game also spawns something in its place).</summary>
public class Action_ConsumeAndSpawn : ItemAction
{
    public override void RunAction(Item item, Character character) => item.Consume(character);
}

/// <summary>Spends one of the item's uses; the last one consumes it when consumeOnFullyUsed is set.</summary>
public class Action_ReduceUses : ItemAction
{
    public bool consumeOnFullyUsed;

    public override void RunAction(Item item, Character character)
    {
        if (item.data == null || !item.data.TryGetDataEntry(DataEntryKey.Uses, out OptionableIntItemData uses) || !uses.HasData)
            return;
        uses.Value = Mathf.Max(0, uses.Value - 1);
        if (uses.Value == 0 && consumeOnFullyUsed)
            item.Consume(character);
    }
}

/// <summary>Lowers the eater's Hunger by restorationAmount.</summary>
public class Action_RestoreHunger : ItemAction
{
    public float restorationAmount;

    public override void RunAction(Item item, Character character) =>
        character.refs.afflictions.SubtractStatus(CharacterAfflictions.STATUSTYPE.Hunger, restorationAmount);
}

/// <summary>Adds extra stamina.</summary>
public class Action_GiveExtraStamina : ItemAction
{
    public float amount;

    public override void RunAction(Item item, Character character) => character.AddExtraStamina(amount);
}

/// <summary>Raises (or, negative, lowers) one status; skeleton-only changes skip everyone else.</summary>
public class Action_ModifyStatus : ItemAction
{
    public CharacterAfflictions.STATUSTYPE statusType;
    public float changeAmount;
    public bool ifSkeleton;

    public override void RunAction(Item item, Character character)
    {
        if (ifSkeleton && !character.data.isSkeleton) return;
        if (changeAmount >= 0f)
            character.refs.afflictions.AddStatus(statusType, changeAmount);
        else
            character.refs.afflictions.SubtractStatus(statusType, -changeAmount);
    }
}

/// <summary>Poisons the eater: poisonPerSecond for inflictionTime seconds, after delay seconds.</summary>
public class Action_InflictPoison : ItemAction
{
    public float delay;
    public float poisonPerSecond;
    public float inflictionTime;

    public override void RunAction(Item item, Character character) =>
        character.refs.afflictions.AddAffliction(new Affliction_PoisonOverTime
        {
            totalTime = delay + inflictionTime,
            delayBeforeEffect = delay,
            statusPerSecond = poisonPerSecond,
        });
}

/// <summary>Clears every status (curse too unless excludeCurse).</summary>
public class Action_ClearAllStatus : ItemAction
{
    public bool excludeCurse;

    public override void RunAction(Item item, Character character) =>
        character.refs.afflictions.ClearAllStatus(excludeCurse);
}

/// <summary>Gives the user its affliction, then each of extraAfflictions.</summary>
public class Action_ApplyAffliction : ItemAction
{
    public Affliction affliction;
    public Affliction[] extraAfflictions;

    public override void RunAction(Item item, Character character) => ApplyTo(character);

    protected void ApplyTo(Character character)
    {
        if (affliction != null) character.refs.afflictions.AddAffliction(affliction);
        if (extraAfflictions == null) return;
        foreach (Affliction extra in extraAfflictions)
            if (extra != null) character.refs.afflictions.AddAffliction(extra);
    }
}

/// <summary>Gives its afflictions to everyone within radius of the item (the user too unless ignoreCaster).</summary>
public class Action_ApplyMassAffliction : Action_ApplyAffliction
{
    public float radius;
    public bool ignoreCaster;

    public override void RunAction(Item item, Character character)
    {
        foreach (Character other in Character.AllCharacters)
        {
            if (other == null || (ignoreCaster && other == character)) continue;
            if (Vector3.Distance(other.Center, item.transform.position) <= radius)
                ApplyTo(other);
        }
    }
}

/// <summary>Infinite stamina for buffTime seconds.</summary>
public class Action_ApplyInfiniteStamina : ItemAction
{
    public float buffTime;
}

/// <summary>Numbs the user for numbAmount seconds.</summary>
public class Action_Numb : ItemAction
{
    public float numbAmount;
}

/// <summary>
/// A mushroom: its effect (0 to 9) is this run's MushroomManager entry at mushroomTypeIndex, or debugEffect.
/// </summary>
public class Action_RandomMushroomEffect : ItemAction
{
    public static readonly int[] GoodEffects = { 0, 1, 2, 3, 4 };
    public static readonly int[] BadEffects = { 5, 6, 7, 8, 9 };

    public int mushroomTypeIndex;
    public bool useDebugEffect;
    public int debugEffect;
}

namespace Peak
{
    /// <summary>A healing gem: heals through its afflictions at a petrify cost between minPetrify and maxPetrify.</summary>
    public class Action_HealingGem : ItemAction
    {
        public float minPetrify;
        public float maxPetrify;
        public Affliction healingAffliction;
        public Affliction invincibilityAffliction;
    }
}
