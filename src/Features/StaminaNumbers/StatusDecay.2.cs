using UnityEngine;

namespace PeakSuite.Features.StaminaNumbers
{
    // CharacterAfflictions.Update waits (XCooldown seconds) since the last hit and only then
    // removes up to XReductionPerSecond * dt: the meter tells you the value, this tells you
    // how long it stays there.
    internal static class StatusDecay
    {
        public static bool Decays(CharacterAfflictions.STATUSTYPE type)
        {
            switch (type)
            {
                case CharacterAfflictions.STATUSTYPE.Poison:
                case CharacterAfflictions.STATUSTYPE.Hot:
                case CharacterAfflictions.STATUSTYPE.Spores:
                case CharacterAfflictions.STATUSTYPE.Drowsy:
                    return true;
                default:
                    return false;
            }
        }

        // Seconds before an affliction fully disappears on its own, 0 when it will not.
        public static float SecondsLeft(Character character, CharacterAfflictions.STATUSTYPE type)
        {
            // Only the local character gets a countdown, so a spectated teammate's segments show
            // the value alone.
            if (!character.IsLocal || !Decays(type))
            {
                return 0f;
            }

            var afflictions = character.refs.afflictions;
            float value = afflictions.GetCurrentStatus(type);
            var (perSecond, cooldown) = RateAndCooldown(afflictions, type);
            // This also prevents a division by zero when the reduction rate is 0.
            if (value <= 0f || perSecond <= 0f)
            {
                return 0f;
            }
            // The remaining wait before decay starts, clamped at 0. Example: cooldown 2, last hit
            // 0.5 s ago, value 0.3, rate 0.1 gives 1.5 + 3 = 4.5 s.
            float remainingCooldown = Mathf.Max(0f, cooldown - (Time.time - afflictions.LastAddedStatus(type)));
            // Assumes steady decay with no new hits; a fresh hit restarts the cooldown.
            return remainingCooldown + value / perSecond;
        }

        private static (float perSecond, float cooldown) RateAndCooldown(
            CharacterAfflictions afflictions, CharacterAfflictions.STATUSTYPE type)
        {
            switch (type)
            {
                case CharacterAfflictions.STATUSTYPE.Poison:
                    return (afflictions.poisonReductionPerSecond, afflictions.poisonReductionCooldown);
                case CharacterAfflictions.STATUSTYPE.Hot:
                    return (afflictions.hotReductionPerSecond, afflictions.hotReductionCooldown);
                case CharacterAfflictions.STATUSTYPE.Spores:
                    return (afflictions.sporesReductionPerSecond, afflictions.sporesReductionCooldown);
                case CharacterAfflictions.STATUSTYPE.Drowsy:
                    return (afflictions.drowsyReductionPerSecond, afflictions.drowsyReductionCooldown);
                // Types that do not decay give a rate of 0, which SecondsLeft turns into 0.
                default:
                    return (0f, 0f);
            }
        }
    }
}
