// Stand-in for the game's MountainProgressHandler and Biome (the route's progress points), written for PeakSuite's callers.
using UnityEngine;
using Zorro.Core;

/// <summary>A biome of the mountain.</summary>
public class Biome : MonoBehaviour
{
    public enum BiomeType
    {
        Shore,
        Tropics,
        Alpine,
        Mesa,
        Volcano,
        Roots,
        Peak,
    }
}

/// <summary>
/// The progress points along the route, bottom to top, and the highest one the scouts have reached
/// (-1 before the first).
/// </summary>
public class MountainProgressHandler : Singleton<MountainProgressHandler>
{
    public ProgressPoint[] progressPoints = new ProgressPoint[0];

    public int maxProgressPointReached = -1;

    public class ProgressPoint
    {
        /// <summary>Where the point is; its height marks the biome's start.</summary>
        public Transform transform;

        /// <summary>The point's title in the current language.</summary>
        public string localizedTitle;

        public Biome.BiomeType biome;
    }
}
