namespace PeakSuite.Features.InfoPanel;

/// <summary>
/// Where the fog of the current section stands, as <see cref="RunInfo.Fog"/> reads it for the fog row.
/// </summary>
internal enum FogPhase
{
    /// <summary>Not counting down yet: it starts once everyone moves on.</summary>
    WaitingForTeam,
    /// <summary>Counting down until it rises; the count pauses while players rest.</summary>
    Waiting,
    /// <summary>Moving in; Seconds is how long until it reaches you.</summary>
    Approaching,
    /// <summary>You are inside it.</summary>
    Engulfed,
    /// <summary>It has arrived and covers this section.</summary>
    Filling,
}
