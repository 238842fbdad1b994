// Stand-in for the game's LavaRising (a rising lava, gloom or lost-souls field), written for PeakSuite's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A field that rises through a section. Once triggered it waits initialWaitTime seconds
/// (secondsWaitedToStart counting up), then started: its surface (lava) rises from startHeight to
/// topTransform's height over travelTime seconds, after which it has ended. Every field lists
/// itself in ALL_LAVA while it exists.
/// </summary>
public class LavaRising : MonoBehaviour
{
    public static readonly List<LavaRising> ALL_LAVA = new List<LavaRising>();

    public enum RisingFieldType
    {
        Lava,
        Gloom,
        LostSouls,
    }

    public RisingFieldType risingFieldType;

    /// <summary>The section the field rises in.</summary>
    public Segment requiredSegment;

    /// <summary>The surface, which moves up while the field rises.</summary>
    public Transform lava;

    /// <summary>Where the surface stops.</summary>
    public Transform topTransform;

    public float startHeight;
    public float travelTime;
    public float initialWaitTime;
    public float secondsWaitedToStart;

    public bool started;
    public bool ended;

    private void Awake()
    {
        ALL_LAVA.Add(this);
    }

    private void OnDestroy()
    {
        ALL_LAVA.Remove(this);
    }
}
