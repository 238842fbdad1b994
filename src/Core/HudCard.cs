/*
 * Builds rounded HUD cards and the layout pieces placed inside them. The constructor makes a root
 * object, adds a background layer and a rim layer that stretch behind the content, and then adds a
 * vertical layout group and a content size fitter so the root takes the size its children ask for.
 * The static helpers create the rows, columns, spacers, dividers and fixed-size elements that fill
 * a card, and each one starts from NewRect. WrapToContent attaches WrapWidth, which reports a
 * capped preferred width so a label wraps onto more lines instead of pushing the card wider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Core;

/// <summary>
/// A rounded, translucent surface that always fits its content.
///
/// The layout group and content size fitter resize the card to whatever its children currently
/// want, so a card never needs to be sized by hand.
/// </summary>
internal sealed class HudCard
{
    /// <summary>
    /// Passed to HudShapes for both layers, which turns it into a pixels-per-unit multiplier so the
    /// drawn corner matches this radius.
    /// </summary>
    public const float CornerRadius = 14f;

    /// <summary>
    /// These colours go through WithOpacity only when a card is built, so a card that already
    /// exists keeps the alpha it was created with.
    /// </summary>
    private static readonly Color Background = new(0.06f, 0.07f, 0.09f, 0.86f);
    private static readonly Color RimColor = new(1f, 1f, 1f, 0.45f);
    private static readonly Color DividerColor = new(1f, 1f, 1f, 0.14f);

    public HudCard(string name, Transform parent, float minWidth, RectOffset padding, float spacing)
    {
        var go = new GameObject(name, typeof(RectTransform));
        Root = (RectTransform)go.transform;
        Root.SetParent(parent, false);

        // The background is added before the rim, and both come before any content, so sibling
        // order draws the fill first, the rim on top of it, and the children above both.
        AddLayer("Background", HudShapes.Fill, Background);
        AddLayer("Rim", HudShapes.Rim, RimColor);

        var column = go.AddComponent<VerticalLayoutGroup>();
        column.padding = padding;
        column.spacing = spacing;
        column.childAlignment = TextAnchor.UpperLeft;
        column.childControlWidth = true;
        column.childControlHeight = true;
        column.childForceExpandWidth = true;
        column.childForceExpandHeight = false;

        var fitter = go.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        // A LayoutElement outranks the group's own minimum, and the fitter never sizes below a
        // minimum, so the card is always at least minWidth wide.
        var size = go.AddComponent<LayoutElement>();
        size.minWidth = minWidth;
    }

    public RectTransform Root { get; }

    public void Place(Vector2 position, Vector2 pivot, float scale)
    {
        // Both anchors sit on one normalized point, and the pivot picks which part of the card
        // lands there. For example, position (1,1) with pivot (1,1) puts the card's top-right
        // corner at the parent's top-right corner.
        Root.anchorMin = Root.anchorMax = position;
        Root.pivot = pivot;
        Root.anchoredPosition = Vector2.zero;
        Root.localScale = new Vector3(scale, scale, 1f);
    }

    public void SetVisible(bool isVisible)
    {
        // The state check means that a card which is already visible is not moved in front again
        // on every call.
        if (Root.gameObject.activeSelf != isVisible)
        {
            Root.gameObject.SetActive(isVisible);
            if (isVisible)
            {
                // The last sibling draws above the other children of the same parent.
                Root.SetAsLastSibling();
            }
        }
    }

    /// <summary>An unfilled row.</summary>
    public static RectTransform Row(string name, Transform parent, float spacing)
    {
        RectTransform row = NewRect(name, parent);
        var group = row.gameObject.AddComponent<HorizontalLayoutGroup>();
        group.spacing = spacing;
        group.childAlignment = TextAnchor.MiddleLeft;
        group.childControlWidth = true;
        group.childControlHeight = true;
        // Children keep their preferred widths, so a Spacer's flexible width takes up whatever
        // room is left over.
        group.childForceExpandWidth = false;
        group.childForceExpandHeight = false;
        return row;
    }

    public static RectTransform Column(string name, Transform parent, float spacing)
    {
        RectTransform column = NewRect(name, parent);
        var group = column.gameObject.AddComponent<VerticalLayoutGroup>();
        group.spacing = spacing;
        group.childAlignment = TextAnchor.MiddleLeft;
        group.childControlWidth = true;
        group.childControlHeight = true;
        group.childForceExpandWidth = true;
        group.childForceExpandHeight = false;
        return column;
    }

    /// <summary>A flexible gap inside a filling row.</summary>
    public static void Spacer(Transform parent)
    {
        RectTransform gap = NewRect("Spacer", parent);
        var element = gap.gameObject.AddComponent<LayoutElement>();
        element.flexibleWidth = 1f;
    }

    public static Image Divider(Transform parent)
    {
        RectTransform rect = NewRect("Divider", parent);
        var image = rect.gameObject.AddComponent<Image>();
        image.color = HudStyle.WithOpacity(DividerColor);
        image.raycastTarget = false;

        var element = rect.gameObject.AddComponent<LayoutElement>();
        element.minHeight = element.preferredHeight = 2f;

        return image;
    }

    /// <summary>
    /// Forces a component to a fixed outer size.
    /// </summary>
    public static void FixSize(Component component, float width, float height)
    {
        // An existing LayoutElement is reused, so calling this again overwrites the old sizes
        // instead of adding a second element.
        if (!component.TryGetComponent(out LayoutElement element))
        {
            element = component.gameObject.AddComponent<LayoutElement>();
        }

        element.minWidth = element.preferredWidth = width;
        element.minHeight = element.preferredHeight = height;
    }

    public static RectTransform NewRect(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    /// <summary>
    /// Wraps a label onto extra lines instead of widening the container indefinitely.
    /// </summary>
    public static void WrapToContent(TMP_Text label, float maxEms)
    {
        label.textWrappingMode = TextWrappingModes.Normal;
        // Wrapping has to be enabled here, because WrapWidth only limits the width the layout asks
        // for and does not break lines itself.
        label.gameObject.AddComponent<WrapWidth>().Initialize(label, maxEms);
    }

    private void AddLayer(string name, Sprite sprite, Color color)
    {
        RectTransform rect = NewRect(name, Root);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;

        HudShapes.AddRounded(rect.gameObject, sprite, HudStyle.WithOpacity(color), CornerRadius);
        // Without ignoreLayout, the vertical group would stack the layer as if it were a content
        // row.
        rect.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
    }

    /// <summary>
    /// Caps a text block at a multiple of its own font size.
    ///
    /// The reported width is the text's single-line width, rounded up to whole pixels plus one
    /// pixel of slack, but never more than the cap.
    /// </summary>
    private sealed class WrapWidth : MonoBehaviour, ILayoutElement
    {
        private const float RoundingSlack = 1f;

        private TMP_Text label;
        private float maxEms;
        /// <summary>
        /// This stays at -1, meaning no preference, until the first horizontal layout pass.
        /// </summary>
        private float width = -1f;

        public float minWidth => -1f;
        public float preferredWidth => width;
        public float flexibleWidth => -1f;
        public float minHeight => -1f;
        public float preferredHeight => -1f;
        public float flexibleHeight => -1f;
        /// <summary>
        /// A value of -1 leaves that axis to the other layout elements, and priority 2 beats a
        /// default LayoutElement's priority of 1.
        /// </summary>
        public int layoutPriority => 2;

        public void Initialize(TMP_Text text, float maxWidthEms)
        {
            label = text;
            maxEms = maxWidthEms;
        }

        public void CalculateLayoutInputHorizontal()
        {
            // For example, with a preferred width of 211.3, a font size of 20 and 12 ems, the
            // result is min(212 + 1, 240) = 213. A 300-wide line is capped at 240 and wraps.
            width = label == null
                ? -1f
                : Mathf.Min(Mathf.Ceil(label.preferredWidth) + RoundingSlack, label.fontSize * maxEms);
        }

        public void CalculateLayoutInputVertical()
        {
        }
    }
}
