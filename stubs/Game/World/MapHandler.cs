// Stand-in for the game's MapHandler and Segment (the run's map and its sections), written for PeakSuite's callers.
using UnityEngine;
using Zorro.Core;

/// <summary>The sections of the mountain, bottom to top.</summary>
public enum Segment
{
    Shore,
    Tropics,
    Alpine,
    Caldera,
    TheKiln,
    Peak,
}

/// <summary>
/// The map of the current run: its sections (each with the campfire at its top), the section the
/// scouts are in, and whether they are in the Nadir. Lives in the level's scene ("Level_N").
/// </summary>
public class MapHandler : Singleton<MapHandler>
{
    public MapSegment[] segments = new MapSegment[0];

    /// <summary>Index into segments of the section the scouts are in.</summary>
    public int currentSegment;

    public bool inNadir;

    /// <summary>True while a map exists in the scene.</summary>
    public static bool ExistsAndInitialized => Instance != null;

    public Segment GetCurrentSegment()
    {
        return (Segment)currentSegment;
    }

    public class MapSegment
    {
        /// <summary>The campfire prop at the top of the section (a Campfire sits on it or below).</summary>
        public GameObject segmentCampfire;
    }
}
