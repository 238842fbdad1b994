// Stand-in for the game's MushroomManager (which effect each mushroom type has this run), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// This run's mushrooms: mushroomEffects[type] is the effect (0-9) a mushroom of that type has,
/// mushroomStamAmt[type] the extra-stamina steps it gives.
/// </summary>
public class MushroomManager : MonoBehaviour
{
    public static MushroomManager instance;

    public int[] mushroomEffects = new int[0];

    public int[] mushroomStamAmt = new int[0];

    private void Awake()
    {
        instance = this;
    }
}
