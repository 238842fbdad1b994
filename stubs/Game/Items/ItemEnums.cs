// Stand-in for the game's ItemState and ItemTags enums, written for PeakSuite's callers.
using System;

/// <summary>Where an item is: lying in the world or in a hand.</summary>
public enum ItemState
{
    Ground,
    Held,
}

[Flags]
public enum ItemTags
{
    None = 0,
    NoSpin = 1 << 0,
}
