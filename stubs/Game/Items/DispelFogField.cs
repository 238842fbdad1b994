// Stand-in for the game's DispelFogField (an item part that thins fog around it), written for PeakSuite's callers.
using UnityEngine;

/// <summary>Thins the fog within outerRadius.</summary>
public class DispelFogField : MonoBehaviour
{
    public float outerRadius;
}
