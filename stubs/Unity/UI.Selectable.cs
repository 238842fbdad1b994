// Stand-in for Unity UI's Selectable and ColorBlock (UnityEngine.UI), written for PeakSuite's callers.
namespace UnityEngine.UI
{
    /// <summary>The tints a selectable shows per state.</summary>
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        /// <summary>Unity's defaults.</summary>
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
            selectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f,
        };
    }

    /// <summary>Base of the interactive controls: the graphic it tints and its colours.</summary>
    public class Selectable : MonoBehaviour
    {
        public Graphic targetGraphic { get; set; }

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        public bool interactable { get; set; } = true;
    }
}
