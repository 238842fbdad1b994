/*
 * Estimates how long a status takes to clear by itself: the cooldown still to run since it was
 * last added, plus its current value divided by its per-second reduction. Only the local
 * character's poison, heat, spores and drowsiness can give a nonzero result; every other case
 * returns zero.
 */
using UnityEngine;

namespace PeakSuite.Features.StaminaNumbers;

/// <summary>
/// Seconds until a status wears off through the game's own decay, assuming nothing re-inflicts
/// it. Only measured on the local character.
/// </summary>
internal static class StatusDecay
{
    public static bool Decays(CharacterAfflictions.STATUSTYPE type) =>
        type is CharacterAfflictions.STATUSTYPE.Poison
            or CharacterAfflictions.STATUSTYPE.Hot
            or CharacterAfflictions.STATUSTYPE.Spores
            or CharacterAfflictions.STATUSTYPE.Drowsy;

    /// <summary>Zero when the status has nothing left, or doesn't decay.</summary>
    public static float SecondsLeft(Character character, CharacterAfflictions.STATUSTYPE type)
    {
        // Non-local characters and other types return zero before any affliction data is read.
        if (!character.IsLocal || !Decays(type))
            return 0f;

        var afflictions = character.refs.afflictions;
        var value = afflictions.GetCurrentStatus(type);
        var (rate, cooldown) = RateAndCooldown(afflictions, type);
        // A zero or negative rate would divide to infinity or a negative time, so it returns zero
        // instead.
        if (value <= 0f || rate <= 0f)
            return 0f;

        // Example: cooldown 2, status last added 0.5 s ago, value 0.3, rate 0.1 per second gives
        // 1.5 + 3 = 4.5 seconds.
        var untilDecay = Mathf.Max(0f, cooldown - (Time.time - afflictions.LastAddedStatus(type)));
        return untilDecay + value / rate;
    }

    /// <summary>
    /// Types outside the four map to a zero rate, which SecondsLeft turns into zero.
    /// </summary>
    private static (float Rate, float Cooldown) RateAndCooldown(CharacterAfflictions afflictions, CharacterAfflictions.STATUSTYPE type) => type switch
    {
        CharacterAfflictions.STATUSTYPE.Poison => (afflictions.poisonReductionPerSecond, afflictions.poisonReductionCooldown),
        CharacterAfflictions.STATUSTYPE.Hot => (afflictions.hotReductionPerSecond, afflictions.hotReductionCooldown),
        CharacterAfflictions.STATUSTYPE.Spores => (afflictions.sporesReductionPerSecond, afflictions.sporesReductionCooldown),
        CharacterAfflictions.STATUSTYPE.Drowsy => (afflictions.drowsyReductionPerSecond, afflictions.drowsyReductionCooldown),
        _ => (0f, 0f),
    };
}
