// Stand-in for the game's IsLookedAt (where a scout's name tag shows), written for PeakSuite's callers.
using UnityEngine;

/// <summary>On a scout: the point its name tag is drawn at.</summary>
public class IsLookedAt : MonoBehaviour
{
    public Transform playerNamePos;
}
