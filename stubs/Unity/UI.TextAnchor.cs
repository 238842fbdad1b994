// Stand-in for Unity's TextAnchor (UnityEngine), written for PeakSuite's callers.
namespace UnityEngine
{
    /// <summary>Where content sits inside its area, as Unity numbers them.</summary>
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
    }
}
