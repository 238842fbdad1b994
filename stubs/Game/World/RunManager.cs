// Stand-in for the game's RunManager (the current run), written for PeakSuite's callers.
using UnityEngine;

/// <summary>The current run; Instance is set while a run exists.</summary>
public class RunManager : MonoBehaviour
{
    public static RunManager Instance;

    /// <summary>Seconds since the run started.</summary>
    public float TimeSinceRunStarted;

    private void Awake()
    {
        Instance = this;
    }
}
