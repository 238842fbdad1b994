// Stand-in for the game's OrbFogHandler, FogSphere and FogSphereOrigin (the fog that closes in on each section), written for PeakSuite's callers.
using UnityEngine;
using Zorro.Core;

/// <summary>
/// The fog of the run. For the section with index currentID it first waits (currentWaitTime
/// counting up to maxWaitTime; not while PlayersAreResting), then moves: the fog sphere, of radius
/// currentSize around sphere.fogPoint, shrinks at speed until it hasArrived.
/// </summary>
public class OrbFogHandler : Singleton<OrbFogHandler>
{
    /// <summary>One origin per section; an origin can switch the fog off for its section.</summary>
    public FogSphereOrigin[] origins = new FogSphereOrigin[0];

    public int currentID;

    public FogSphere sphere;

    public bool isMoving;
    public bool hasArrived;

    public float currentWaitTime;
    public float maxWaitTime;

    public float currentSize;
    public float speed;

    public bool PlayersAreResting;
}

/// <summary>The fog sphere: everything farther than the fog's size from fogPoint is in the fog.</summary>
public class FogSphere : MonoBehaviour
{
    public Vector3 fogPoint;
}

/// <summary>Where a section's fog is centred; disableFog switches the fog off for that section.</summary>
public class FogSphereOrigin : MonoBehaviour
{
    public bool disableFog;
}
