// Stand-in for the game's item parts in namespace Peak (amulets, parachute, ritual dagger, warp-on-throw), written for PeakSuite's callers.
using UnityEngine;

namespace Peak
{
    /// <summary>An amulet that works in hand, pocket or backpack once active.</summary>
    public class AmuletBase : MonoBehaviour { }

    public class ScoutsHonor : AmuletBase { }

    public class DoubleJumpAmulet : AmuletBase { }

    public class HealingAmulet : AmuletBase { }

    /// <summary>Infinite stamina for everyone within radius.</summary>
    public class InfiniteStamAmulet : AmuletBase
    {
        public float radius;
    }

    public class ParachuteItem : MonoBehaviour { }

    public class RitualDaggerFeedBehavior : MonoBehaviour
    {
        public float bonusStamina;
        public float infiniteStaminaTime;
    }

    public class WarpOnThrow : MonoBehaviour { }
}
