// Stand-in for the game's other item actions (tools, warps, darts, books ...), written for PeakSuite's callers; they carry the fields PeakSuite reads.
using Peak.Afflictions;
using UnityEngine;

public class Action_AskBingBong : ItemAction { }

public class Action_Balloon : ItemAction { }

public class Action_BecomeSkeleton : ItemAction { }

public class Action_CallScoutmaster : ItemAction
{
    public float forcedChaseTime;
}

public class Action_Die : ItemAction { }

public class Action_LaunchPlayer : ItemAction { }

/// <summary>Extra stamina for everyone within boostRadius (negative: everyone).</summary>
public class Action_MoraleBoost : ItemAction
{
    public float boostRadius;
    public float baselineStaminaBoost;
}

public class Action_AddOrRemoveThorns : ItemAction
{
    public int thornCount;
}

public class Action_WarpToRandomPlayer : ItemAction
{
    public float minimumDistance;
    public bool restoreUsesOnFailure;
}

public class Action_WarpToBiome : ItemAction
{
    public Segment segmentToWarpTo;
}

/// <summary>A dart: whoever it hits within maxDistance gets afflictionsOnHit.</summary>
public class Action_RaycastDart : ItemAction
{
    public float maxDistance;
    public Affliction[] afflictionsOnHit;
}

public class Action_ShowBinocularOverlay : ItemAction { }

public class Action_Guidebook : ItemAction { }

public class Action_SpawnGuidebookPage : ItemAction { }

public class Action_Passport : ItemAction { }

public class Action_StrangeGem : ItemAction { }

namespace Peak
{
    public class Action_CloneSelectedItem : ItemAction
    {
        public float range;
    }

    public class Action_RaycastSpawnSomething : ItemAction
    {
        public GameObject prefabToSpawn;
    }

    public class Action_SacrificeFriend : ItemAction { }
}
