// Stand-in for the game's Bodypart and BodypartType (a scout's body parts), written for PeakSuite's callers.
using UnityEngine;

public enum BodypartType
{
    Hip,
    Chest,
}

/// <summary>One part of a scout's body, on a child object of the scout.</summary>
public class Bodypart : MonoBehaviour
{
    public BodypartType partType;
}
