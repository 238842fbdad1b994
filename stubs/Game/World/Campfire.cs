// Stand-in for the game's Campfire (a lit fire scouts rest and cook at), written for PeakSuite's callers.
using System.Collections.Generic;
using Peak.Afflictions;
using UnityEngine;

/// <summary>
/// A campfire. Every campfire lists itself in ALL_CAMPFIRES while it exists. While Lit, scouts
/// within moraleBoostRadius are by the fire; resting there gives the shared campfire buff.
/// Interacting with an unlit campfire lights it.
/// </summary>
public class Campfire : MonoBehaviour, IInteractible
{
    public static readonly List<Campfire> ALL_CAMPFIRES = new List<Campfire>();

    /// <summary>The buff a lit campfire hands out (no hunger while it lasts); one shared instance.</summary>
    public static Affliction s_CampfireBuff = new Affliction_NoHunger();

    public bool Lit;

    public float moraleBoostRadius;

    /// <summary>Seconds a lit fire burns before it goes out.</summary>
    public float burnsFor;

    private void Awake()
    {
        ALL_CAMPFIRES.Add(this);
    }

    private void OnDestroy()
    {
        ALL_CAMPFIRES.Remove(this);
    }

    public bool IsInteractible(Character interactor)
    {
        return !Lit;
    }

    public void Interact(Character interactor)
    {
        Lit = true;
    }
}
