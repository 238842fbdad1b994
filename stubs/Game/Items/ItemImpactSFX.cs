// Stand-in for the game's ItemImpactSFX (an item's impact sound on collision), written for PeakSuite's callers.
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>Plays an item's impact sound when it strikes something; the stand-in has no audio.</summary>
public class ItemImpactSFX : MonoBehaviour
{
    public Item item => GetComponentInParent<Item>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCollisionEnter(Collision collision)
    {
    }
}
