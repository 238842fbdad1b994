// Stand-in for the game's status areas (StatusField, StatusEmitter, WindAffectedStatusEmitter, Peak.GloomSafeZone), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// An area that changes a status of everyone within radius by statusAmountPerSecond each second,
/// for statusType and each of additionalStatuses. With respectScale the radius grows with the
/// object's scale.
/// </summary>
public class StatusField : MonoBehaviour
{
    public CharacterAfflictions.STATUSTYPE statusType;

    public float statusAmountPerSecond;

    public float radius;

    public bool respectScale;

    public AdditionalStatus[] additionalStatuses = new AdditionalStatus[0];

    public class AdditionalStatus
    {
        public CharacterAfflictions.STATUSTYPE statusType;
    }
}

/// <summary>
/// An emitter that adds amount of statusType each second to everyone within radius, fading out
/// over outerFade beyond it (and over innerFade towards the edge).
/// </summary>
public class StatusEmitter : MonoBehaviour
{
    public CharacterAfflictions.STATUSTYPE statusType;

    public float amount;

    public float radius;

    public float innerFade;

    public float outerFade;
}

/// <summary>A StatusEmitter that pauses while the wind blows.</summary>
public class WindAffectedStatusEmitter : StatusEmitter
{
}

namespace Peak
{
    /// <summary>Keeps everyone within statusProtectionRadius safe from the gloom.</summary>
    public class GloomSafeZone : MonoBehaviour
    {
        public float statusProtectionRadius;
    }
}
