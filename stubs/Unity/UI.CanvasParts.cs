// Stand-in for Unity UI's CanvasScaler, GraphicRaycaster and RectMask2D (UnityEngine.UI), written for PeakSuite's callers.
namespace UnityEngine.UI
{
    /// <summary>How a canvas scales with the screen; its settings are kept as set.</summary>
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize,
        }

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;

        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

        public float matchWidthOrHeight { get; set; }
    }

    /// <summary>Lets a canvas's graphics take pointer hits (no pointer runs here).</summary>
    public class GraphicRaycaster : MonoBehaviour
    {
    }

    /// <summary>Clips its children to its rect (nothing is drawn here).</summary>
    public class RectMask2D : MonoBehaviour
    {
    }
}
