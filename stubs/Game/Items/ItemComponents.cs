// Stand-in for the game's item parts (tools, lights, wearables, throwables ...), written for PeakSuite's callers; each carries the fields PeakSuite reads.
using UnityEngine;

public class RopeSpool : MonoBehaviour
{
    public bool isAntiRope;
}

public class RopeTier : MonoBehaviour
{
    public float maxAnchorDistance;
}

public class RopeShooter : MonoBehaviour
{
    public float maxLength;
}

public class VineShooter : MonoBehaviour
{
    public float maxLength;
}

public class RescueHook : MonoBehaviour
{
    public float range;
    public float rangeDownward;
}

public class ClimbingSpikeComponent : MonoBehaviour { }

public class Dynamite : MonoBehaviour
{
    public float startingFuseTime;
}

public class Flare : MonoBehaviour { }

/// <summary>A lantern; what sits under lanternLight works only while it is lit.</summary>
public class Lantern : MonoBehaviour
{
    public GameObject lanternLight;
}

/// <summary>A candle; what sits under awakeField works only while it is lit.</summary>
public class Candle : MonoBehaviour
{
    public GameObject awakeField;
}

public class JetpackItem : MonoBehaviour { }

public class Rocketpack : MonoBehaviour { }

public class BugleSFX : MonoBehaviour { }

/// <summary>A bugle whose playing gives massAffliction to everyone around.</summary>
public class MagicBugle : MonoBehaviour
{
    public Action_ApplyMassAffliction massAffliction;
}

public class Mandrake : MonoBehaviour { }

public class Snowball : MonoBehaviour { }

public class CactusBall : MonoBehaviour { }

/// <summary>An item placed to build constructedPrefab.</summary>
public class Constructable : MonoBehaviour
{
    public GameObject constructedPrefab;
}

public class ScoutEffigy : Constructable { }

public class CheckpointConstructable : Constructable { }

public class CompassPointer : MonoBehaviour
{
    public enum CompassType
    {
        North,
        Luggage,
    }

    public CompassType compassType;
}

public class Glider : MonoBehaviour { }

public class Parasol : MonoBehaviour { }

/// <summary>A disc that lifts, up to liftForce, once its squared speed reaches velocityForLift.</summary>
public class Frisbee : MonoBehaviour
{
    public float liftForce;
    public float velocityForLift;
}

/// <summary>Cancels intensity of gravity on the item.</summary>
public class Antigrav : MonoBehaviour
{
    public float intensity;
}

public class BingBongShieldWhileHolding : MonoBehaviour { }
