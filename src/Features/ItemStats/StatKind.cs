namespace PeakSuite.Features.ItemStats;

/// <summary>
/// What a <see cref="StatLine"/> or <see cref="CookChange"/> is about, which decides its icon, label
/// and whether more is better.
/// </summary>
internal enum StatKind
{
    /// <summary>A change to the status the line names, in points.</summary>
    Status,
    /// <summary>Extra stamina, in points; the line's status is only a placeholder.</summary>
    ExtraStamina,
    /// <summary>Every status cleared at once; the line carries no points.</summary>
    ClearAll,
}
