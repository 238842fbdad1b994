// Stand-in for the game's StickyItemComponent (an item stuck to a scout), written for PeakSuite's callers.
using UnityEngine;

/// <summary>An item stuck on a scout; throwing it off needs at least throwChargeRequirement of charge.</summary>
public class StickyItemComponent : MonoBehaviour
{
    public float throwChargeRequirement;
}
