namespace PeakSuite.Features.ItemStats;

/// <summary>
/// When an item's effect reaches you, as <see cref="ItemEffects.TimingOf"/> works it out from the
/// action and the item's consume route.
/// </summary>
internal enum EffectTiming
{
    /// <summary>On every use: the action fires on primary use, or each use consumes the item.</summary>
    OnUse,
    /// <summary>
    /// On picking the item up as well as on using it. TimingOf never gives it; CookPreview uses it
    /// for cooking poison tied to neither use nor consume.
    /// </summary>
    OnPickupAndUse,
    /// <summary>Only once the last of its uses consumes the item; shown with "when used up".</summary>
    OnUsedUp,
    /// <summary>Not at all: nothing fires it and no use consumes the item, so no row is shown.</summary>
    Never,
}
