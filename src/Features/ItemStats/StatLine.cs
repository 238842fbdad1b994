namespace PeakSuite.Features.ItemStats;

/// <summary>
/// One effect the card prints for an item: a status change, extra stamina, or a status being
/// cleared - including a low end when the value is rolled.
/// </summary>
internal sealed class StatLine
{
    /// <summary>
    /// lowPoints is set only for rolled values, and Points is then the high end. A qualifier is
    /// free text shown as the row's detail.
    /// </summary>
    public StatLine(StatKind kind, CharacterAfflictions.STATUSTYPE status, float points,
        float? lowPoints = null, string? qualifier = null)
    {
        Kind = kind;
        Status = status;
        Points = points;
        LowPoints = lowPoints;
        Qualifier = qualifier;
    }

    public StatKind Kind { get; }
    public CharacterAfflictions.STATUSTYPE Status { get; }
    public float Points { get; }
    public float? LowPoints { get; }
    public string? Qualifier { get; }

    /// <summary>
    /// For statuses, fewer points is better, since a negative change lowers an affliction. Extra
    /// stamina is good when positive. Clearing is always good.
    /// </summary>
    public bool IsGood => Kind switch
    {
        StatKind.ExtraStamina => Points > 0f,
        StatKind.ClearAll => true,
        _ => Points < 0f,
    };
}
