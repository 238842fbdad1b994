// Stand-in for the game's ItemCooking and its cooking behaviours (AdditionalCookingBehavior, CookingBehavior_*), written for PeakSuite's callers.
using System;
using UnityEngine;

/// <summary>How an item reacts to being cooked on a campfire.</summary>
public class ItemCooking : MonoBehaviour
{
    public bool canBeCooked = true;
    public bool wreckWhenCooked;
    public bool ignoreDefaultCookBehavior;
    public bool ignoreDefaultPoisonBehavior;
    public AdditionalCookingBehavior[] additionalCookingBehaviors;
}

/// <summary>Something extra that happens once the item reaches cookedAmountToTrigger.</summary>
[Serializable]
public abstract class AdditionalCookingBehavior
{
    public int cookedAmountToTrigger = 1;
    public bool onlyOnce;
    public bool triggered;
}

public class CookingBehavior_AddPoisonOnUse : AdditionalCookingBehavior
{
    public bool onUse;
    public bool onConsume;
}

public class CookingBehavior_Explode : AdditionalCookingBehavior
{
    public bool dontRunIfOutOfFuel;
}

public class CookingBehavior_Wreck : AdditionalCookingBehavior { }

public class CookingBehavior_ReplaceItem : AdditionalCookingBehavior
{
    public Item replaceWithItem;
    public bool cookNewItem;
}

public class CookingBehavior_SummonScoutmaster : AdditionalCookingBehavior
{
    public float chaseTime;
}

public class CookingBehavior_AdjustStatusInstantly : AdditionalCookingBehavior
{
    public CharacterAfflictions.STATUSTYPE statusType;
    public float amount;
}

public class CookingBehavior_RunActions : AdditionalCookingBehavior
{
    public ItemAction[] actionsToRun;
}

public class CookingBehavior_ChangeAfflictionTime : AdditionalCookingBehavior
{
    public Action_ApplyAffliction action;
    public float change;
}

public class CookingBehavior_ModifyEtcStats : AdditionalCookingBehavior
{
    public bool canPocket;
    public bool canBackpack;
}

public class CookingBehavior_EnableScripts : AdditionalCookingBehavior
{
    public MonoBehaviour[] scriptsToEnable;
}

public class CookingBehavior_DisableScripts : AdditionalCookingBehavior
{
    public MonoBehaviour[] scriptsToDisable;
}
