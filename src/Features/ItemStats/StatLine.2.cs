using UnityEngine;

namespace PeakSuite.Features.ItemStats;

/// <summary>One effect line on the card.</summary>
internal sealed class StatLine
{
    /// <summary>
    /// Points are on a 0..100 scale; lowPoints marks a range; a qualifier says when the effect
    /// applies.
    /// </summary>
    public StatLine(StatKind kind, CharacterAfflictions.STATUSTYPE status, float points, float? lowPoints = null, string qualifier = null)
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
    public string Qualifier { get; }

    public bool IsGood => Kind switch
    {
        StatKind.ExtraStamina => Points > 0f,
        StatKind.ClearAll => true,
        _ => Points < 0f
    };
}
