// Stand-in for Unity UI's Image (UnityEngine.UI), written for PeakSuite's callers.
namespace UnityEngine.UI
{
    /// <summary>A sprite (or, with no sprite, a plain rectangle) drawn in its tint colour.</summary>
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled,
        }

        /// <summary>May be null: the image then draws its colour alone.</summary>
        public Sprite sprite { get; set; }

        public Type type { get; set; } = Type.Simple;

        public bool preserveAspect { get; set; }

        public float pixelsPerUnitMultiplier { get; set; } = 1f;
    }
}
