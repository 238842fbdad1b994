namespace PeakSuite.Features.InfoPanel;

/// <summary>
/// Where the rising field (lava or the like) of the current segment stands, as
/// <see cref="RunInfo.Rising"/> reads it for the hazard row.
/// </summary>
internal enum RisingPhase
{
    /// <summary>Its countdown has not been triggered yet.</summary>
    Dormant,
    /// <summary>Triggered; Seconds is how long until it starts to rise.</summary>
    Waiting,
    /// <summary>Rising below you; Seconds is how long until it reaches your hips.</summary>
    Rising,
    /// <summary>Its surface is at or above your hips.</summary>
    AboveYou,
    /// <summary>It has finished rising.</summary>
    Risen,
}
