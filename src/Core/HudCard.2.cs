using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Core {
internal sealed class HudCard {
	public const float CornerRadius = 14f;
	static readonly Color Background = new Color(0.060f, 0.070f, 0.090f, 0.86f);
	static readonly Color RimColor = new Color(1f, 1f, 1f, 0.45f);
	static readonly Color DividerColor = new Color(1f, 1f, 1f, 0.14f);

	public RectTransform Root { get; }

	public HudCard(string name, Transform parent, float minWidth, RectOffset padding, float spacing) {
		var go = new GameObject(name, typeof(RectTransform));
		Root = (RectTransform) go.transform;
		Root.SetParent(parent, false);

		// Background is added before Rim, so the rim draws on top of it.
		AddLayer("Background", HudShapes.Fill, Background);
		AddLayer("Rim", HudShapes.Rim, RimColor);

		// Children take the full card width and their own preferred heights, stacked from the top.
		var column = go.AddComponent<VerticalLayoutGroup>();
		column.padding = padding;
		column.spacing = spacing;
		column.childAlignment = TextAnchor.UpperLeft;
		column.childControlWidth = true;
		column.childControlHeight = true;
		column.childForceExpandWidth = true;
		column.childForceExpandHeight = false;

		// The card sizes itself to its content. The LayoutElement below keeps the width at least
		// minWidth.
		var fit = go.AddComponent<ContentSizeFitter>();
		fit.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		fit.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

		var size = go.AddComponent<LayoutElement>();
		size.minWidth = minWidth;
	}

	public void Place(Vector2 position, Vector2 pivot, float scale) {
		// Both anchors collapse to one normalized point, and the pivot decides which corner sits
		// on it. Position (1,1) with pivot (1,1) puts the top-right corner at the parent's
		// top-right.
		Root.anchorMin = Root.anchorMax = position;
		Root.pivot = pivot;
		Root.anchoredPosition = Vector2.zero;
		Root.localScale = new Vector3(scale, scale, 1f);
	}

	public void SetVisible(bool isVisible) {
		// This only acts on a change. Showing a card moves it last among its siblings, so it draws
		// in front of them.
		if (Root.gameObject.activeSelf != isVisible) {
			Root.gameObject.SetActive(isVisible);
			if (isVisible)
				Root.SetAsLastSibling();
		}
	}

	public static RectTransform Row(string name, Transform parent, float spacing) {
		var rect = NewRect(name, parent);
		var row = rect.gameObject.AddComponent<HorizontalLayoutGroup>();
		row.spacing = spacing;
		row.childAlignment = TextAnchor.MiddleLeft;
		row.childControlWidth = true;
		row.childControlHeight = true;
		row.childForceExpandWidth = false;
		row.childForceExpandHeight = false;
		return rect;
	}

	public static RectTransform Column(string name, Transform parent, float spacing) {
		var rect = NewRect(name, parent);
		var column = rect.gameObject.AddComponent<VerticalLayoutGroup>();
		column.spacing = spacing;
		column.childAlignment = TextAnchor.MiddleLeft;
		column.childControlWidth = true;
		column.childControlHeight = true;
		column.childForceExpandWidth = true;
		column.childForceExpandHeight = false;
		return rect;
	}

	/// <summary>
	/// The spacer takes the leftover row width, pushing later children to the far end.
	/// </summary>
	public static void Spacer(Transform parent) => NewRect("Spacer", parent).gameObject.AddComponent<LayoutElement>().flexibleWidth = 1f;

	public static Image Divider(Transform parent) {
		var rect = NewRect("Divider", parent);
		var image = rect.gameObject.AddComponent<Image>();
		// Opacity is read once here, so a later Opacity change does not reach an existing divider.
		image.color = HudStyle.WithOpacity(DividerColor);
		image.raycastTarget = false;
		var layout = rect.gameObject.AddComponent<LayoutElement>();
		layout.minHeight = layout.preferredHeight = 2f;
		return image;
	}

	public static void FixSize(Component component, float width, float height) {
		// An existing LayoutElement is reused. Min and preferred are set equal so the layout gets
		// one fixed size.
		if (!component.TryGetComponent<LayoutElement>(out var layout))
			layout = component.gameObject.AddComponent<LayoutElement>();
		layout.minWidth = layout.preferredWidth = width;
		layout.minHeight = layout.preferredHeight = height;
	}

	public static RectTransform NewRect(string name, Transform parent) {
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return (RectTransform) go.transform;
	}

	void AddLayer(string name, Sprite sprite, Color color) {
		var rect = NewRect(name, Root);
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		HudShapes.AddRounded(rect.gameObject, sprite, HudStyle.WithOpacity(color), CornerRadius);
		// ignoreLayout lets the layer stretch over the whole card instead of becoming a row in the
		// column.
		rect.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
	}
}
}
