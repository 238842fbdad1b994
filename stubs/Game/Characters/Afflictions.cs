// Stand-in for the game's afflictions (Peak.Afflictions: Affliction and its kinds), written for PeakSuite's callers.

namespace Peak.Afflictions
{
    /// <summary>A timed effect on a scout, lasting totalTime seconds.</summary>
    public abstract class Affliction
    {
        public float totalTime;
    }

    /// <summary>Changes one status by statusAmount at once.</summary>
    public class Affliction_AdjustStatus : Affliction
    {
        public CharacterAfflictions.STATUSTYPE statusType;
        public float statusAmount;
    }

    public class Affliction_AddBonusStamina : Affliction
    {
        public float staminaAmount;
    }

    public class Affliction_ClearAllStatus : Affliction
    {
        public bool excludeCurse;
        public bool includePetrify;
    }

    /// <summary>Poison at statusPerSecond after delayBeforeEffect, until totalTime.</summary>
    public class Affliction_PoisonOverTime : Affliction
    {
        public float delayBeforeEffect;
        public float statusPerSecond;
    }

    public class Affliction_AdjustColdOverTime : Affliction
    {
        public float statusPerSecond;
    }

    public class Affliction_AdjustDrowsyOverTime : Affliction
    {
        public float statusPerSecond;
    }

    public class Affliction_FasterBoi : Affliction
    {
        public float moveSpeedMod;
        public float climbSpeedMod;
        public float drowsyOnEnd;
        public float climbDelay;
    }

    public class Affliction_InfiniteStamina : Affliction
    {
        public float climbDelay;

        /// <summary>What follows when it ends (drowsiness).</summary>
        public Affliction drowsyAffliction;

        public Affliction_InfiniteStamina(float totalTime)
        {
            this.totalTime = totalTime;
        }
    }

    public class Affliction_LowGravity : Affliction
    {
        public int lowGravAmount;

        public Affliction_LowGravity(int lowGravAmount, float totalTime)
        {
            this.lowGravAmount = lowGravAmount;
            this.totalTime = totalTime;
        }
    }

    public class Affliction_Invincibility : Affliction
    {
    }

    public class Affliction_HealAll : Affliction
    {
        public float maxHealing;
    }

    public class Affliction_Chaos : Affliction
    {
        public float statusAmountAverage;
        public float averageBonusStamina;
    }

    public class Affliction_Blind : Affliction
    {
    }

    public class Affliction_Numb : Affliction
    {
    }

    /// <summary>No hunger while it is on (the campfire buff is one).</summary>
    public class Affliction_NoHunger : Affliction
    {
    }

    public class Affliction_Sunscreen : Affliction
    {
    }

    public class Affliction_RadiateInfiniteStam : Affliction
    {
        public float radius;
    }

    public class Affliction_MassSuperJump : Affliction
    {
        public float radius;
        public float lowGravTime;
    }

    public class Affliction_DoubleJumpAmulet : Affliction
    {
        public int stacks;
    }

    public class Affliction_Exhaustion : Affliction
    {
        public float drainAmount;
    }

    public class Affliction_BingBongShield : Affliction
    {
    }
}
