// Stand-in for the game's DayNightManager (the in-game clock), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// The day-night clock: timeOfDay in hours (0-24), day between dayStart and dayEnd, dayCount the
/// current day; one in-game day lasts dayLengthInMinutes real minutes.
/// </summary>
public class DayNightManager : MonoBehaviour
{
    public static DayNightManager instance;

    public float dayLengthInMinutes;
    public float timeOfDay;
    public float dayStart;
    public float dayEnd;
    public int dayCount;

    private void Awake()
    {
        instance = this;
    }
}
