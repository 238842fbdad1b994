// Stand-in for Unity UI's layout components (UnityEngine.UI): ILayoutElement, LayoutElement, the layout groups, ContentSizeFitter and LayoutRebuilder, written for PeakSuite's callers.
namespace UnityEngine.UI
{
    /// <summary>A component that reports layout sizes (-1 meaning "no opinion").</summary>
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }

        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();
    }

    /// <summary>Sizes a layout group asks for this object (-1 = unset), kept as set.</summary>
    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
    }

    /// <summary>Base of the layout groups: padding and where children sit. Layout is not computed here.</summary>
    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();

        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;
    }

    /// <summary>Spacing and child sizing of a row or column.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
    }

    /// <summary>Lays its children out in a row.</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    /// <summary>Lays its children out in a column.</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    /// <summary>Sizes its object to its layout's min or preferred size; kept as set.</summary>
    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize,
        }

        public FitMode horizontalFit { get; set; } = FitMode.Unconstrained;

        public FitMode verticalFit { get; set; } = FitMode.Unconstrained;
    }

    /// <summary>Layout rebuilds. No layout is computed by the stand-ins, so a rebuild changes nothing.</summary>
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
