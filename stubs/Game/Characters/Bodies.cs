// Stand-in for the game's MushroomZombie, Skelleton and Peak.PetrifiedScout (zombies and the bodies of the dead), written for PeakSuite's callers.
using UnityEngine;

/// <summary>A zombie's brain, on a zombie scout.</summary>
public class MushroomZombie : MonoBehaviour
{
    public enum State
    {
        Asleep,
        Chasing,
        Dead,
    }

    /// <summary>What kind of zombie this is.</summary>
    public class Setting
    {
        public bool isMushroomMan;
    }

    public State currentState;

    public Setting _setting;

    public bool isMushroomMan => _setting.isMushroomMan;
}

/// <summary>The skeleton a dead scout leaves.</summary>
public class Skelleton : MonoBehaviour
{
    public Character spawnedFromCharacter;
    public Transform hip;
}

namespace Peak
{
    /// <summary>The statue a petrified scout leaves.</summary>
    public class PetrifiedScout : MonoBehaviour
    {
        public Character spawnedFromCharacter;
        public Transform hip;
    }
}
