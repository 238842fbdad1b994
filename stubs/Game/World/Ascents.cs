// Stand-in for the game's Ascents (the run's difficulty settings), written for PeakSuite's callers.

/// <summary>The difficulty ("ascent") of the current run and the settings it implies.</summary>
public static class Ascents
{
    /// <summary>The ascent level; 0 is the base game, below 0 the tenderfoot run.</summary>
    public static int currentAscent;

    /// <summary>Multiplies the damage the ascent scales (status damage; cures are not scaled).</summary>
    public static float etcDamageMultiplier = 1f;

    public static bool isNightCold;

    public static bool fogEnabled = true;
}
