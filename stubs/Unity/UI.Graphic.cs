// Stand-in for Unity UI's Graphic and MaskableGraphic (UnityEngine.UI), written for PeakSuite's callers.
namespace UnityEngine.UI
{
    /// <summary>Base of every drawn UI element: a tint colour and whether it takes pointer hits.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget { get; set; } = true;

        /// <summary>The element's RectTransform (UI objects are made with one).</summary>
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest Canvas on this object or above it.</summary>
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    /// <summary>A Graphic that a mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
