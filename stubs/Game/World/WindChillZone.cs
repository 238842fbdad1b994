// Stand-in for the game's WindChillZone and Peak.AntiSphere (areas that push thrown items), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// A windy area: inside windZoneBounds the wind blows along currentWindDirection with windForce;
/// if windMovesItems, items are pushed by windForce × windItemFactor (scaled by windIntensity
/// when useIntensityCurve).
/// </summary>
public class WindChillZone : MonoBehaviour
{
    public Bounds windZoneBounds;

    public Vector3 currentWindDirection;

    public float windForce;

    public float windItemFactor;

    public float windIntensity;

    public bool useIntensityCurve;

    public bool windMovesItems;
}

namespace Peak
{
    /// <summary>
    /// An anti-gravity sphere (coll): people and items inside float. With hasLifetime it lasts
    /// lifetime seconds.
    /// </summary>
    public class AntiSphere : MonoBehaviour
    {
        public SphereCollider coll;

        public bool hasLifetime;

        public float lifetime;
    }
}
