// Stand-in for Unity UI's ScrollRect (UnityEngine.UI), written for PeakSuite's callers.
namespace UnityEngine.UI
{
    /// <summary>A scrolling view of content inside a viewport; its settings are kept as set.</summary>
    public class ScrollRect : MonoBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public MovementType movementType { get; set; } = MovementType.Elastic;

        public float scrollSensitivity { get; set; } = 1f;

        /// <summary>1 is the top, 0 the bottom (no layout runs here, so it is kept as set).</summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
