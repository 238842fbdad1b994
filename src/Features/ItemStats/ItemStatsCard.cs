/*
 * Builds an item card on the HUD and refreshes it for each item. The card has a header with a
 * framed icon, the item's name and a meta line for weight, uses and fuel. Below that come a
 * wrapped description, a list of stat rows and a cooking preview section. The constructor creates
 * every element once. Show then rewrites the texts and turns sections on or off for each item, so
 * nothing is destroyed between items. Stat rows and cook rows are kept in two separate pools,
 * which Fill grows as needed and hides beyond the needed count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Features.ItemStats;

internal sealed partial class ItemStatsCard
{
    private const float MinWidth = 300f;
    private const float NameFontSize = 24f;
    private const float MetaFontSize = 17f;
    private const float LabelFontSize = 20f;
    private const float DetailFontSize = 16f;
    private const float ValueFontSize = 23f;
    /// <summary>
    /// The icon is stretched inside the 56-unit frame with a 7-unit inset on every side, so the
    /// visible icon is 56 - 2×7 = 42 units across.
    /// </summary>
    private const float IconFrameSize = 56f;
    private const float IconInset = 7f;
    private const float RowIconSize = 28f;
    private const float RowHeight = 32f;
    private const float ChipRadius = 8f;

    /// <summary>
    /// Passed as the outline scale argument to every HudStyle.CreateLabel call in this class,
    /// including those inside Row.
    /// </summary>
    private const float CardOutlineScale = 0.6f;

    /// <summary>
    /// These are the icon frame colours before HudStyle.WithOpacity is applied in CreateIconFrame:
    /// a translucent black fill and a nearly opaque white rim.
    /// </summary>
    private static readonly Color FrameFill = new(0f, 0f, 0f, 0.35f);
    private static readonly Color FrameRim = new(1f, 1f, 1f, 0.9f);

    private const float DescriptionFontSize = 17f;
    /// <summary>
    /// Width limit for the wrapping texts, passed to HudCard.WrapToContent for both the description
    /// and the cook notes.
    /// </summary>
    private const float TextMaxEms = 28f;
    private const float CookTitleFontSize = 18f;

    /// <summary>
    /// ShowCook turns the cook divider and the cook root on and off together. cookRows is its own
    /// pool, so a Row never serves both a stat line and a cook change.
    /// </summary>
    private readonly UnityEngine.GameObject cookDivider;
    private readonly RectTransform cookLinesRoot;
    private readonly TextMeshProUGUI cookNotes;
    private readonly RectTransform cookRoot;
    private readonly TextMeshProUGUI cookTitle;
    /// <summary>
    /// BuildMeta clears and refills this one builder on every call, and AppendPart appends to the
    /// same instance.
    /// </summary>
    private readonly StringBuilder builder = new();
    private readonly RawImage icon;
    private readonly List<Row> cookRows = [];

    private readonly TextMeshProUGUI description;
    private readonly UnityEngine.GameObject divider;
    private readonly RectTransform linesRoot;
    private readonly TextMeshProUGUI meta;
    private readonly TextMeshProUGUI name;
    private readonly List<Row> rows = [];

    /// <summary>
    /// Every element is created once here, in this order: the header (icon frame, then name and
    /// meta stacked in a column), the description, the divider and stat lines, then the cook
    /// divider and the cook section with its title, lines and notes.
    /// </summary>
    public ItemStatsCard(RectTransform parent)
    {
        // RectOffset takes left, right, top, bottom, so the card is padded 14 on the left, 16 on
        // the right, 12 on top and 14 at the bottom.
        Card = new HudCard("PeakSuite_ItemCard", parent, MinWidth,
            new RectOffset(14, 16, 12, 14), 10f);

        var header = HudCard.Row("Header", Card.Root, 12f);
        icon = CreateIconFrame(header);

        var titles = HudCard.Column("Titles", header, 2f);
        name = HudStyle.CreateLabel("Name", titles, NameFontSize, CardOutlineScale, true);
        name.alignment = TextAlignmentOptions.Left;
        name.fontStyle = FontStyles.Bold;
        meta = HudStyle.CreateLabel("Meta", titles, MetaFontSize, CardOutlineScale, true);
        meta.alignment = TextAlignmentOptions.Left;
        meta.color = HudStyle.WithOpacity(HudStyle.MutedText);

        description = HudStyle.CreateLabel("Description", Card.Root, DescriptionFontSize, CardOutlineScale, true);
        description.alignment = TextAlignmentOptions.TopLeft;
        description.color = HudStyle.WithOpacity(HudStyle.MutedText);
        HudCard.WrapToContent(description, TextMaxEms);

        divider = HudCard.Divider(Card.Root).gameObject;
        linesRoot = HudCard.Column("Lines", Card.Root, 6f);

        cookDivider = HudCard.Divider(Card.Root).gameObject;
        cookRoot = HudCard.Column("Cook", Card.Root, 6f);
        cookTitle = HudStyle.CreateLabel("CookTitle", cookRoot, CookTitleFontSize, CardOutlineScale, true);
        cookTitle.alignment = TextAlignmentOptions.Left;
        cookTitle.color = HudStyle.WithOpacity(HudStyle.HighlightText);
        cookLinesRoot = HudCard.Column("CookLines", cookRoot, 6f);
        cookNotes = HudStyle.CreateLabel("CookNotes", cookRoot, DescriptionFontSize, CardOutlineScale, true);
        cookNotes.alignment = TextAlignmentOptions.TopLeft;
        cookNotes.color = HudStyle.WithOpacity(HudStyle.WarningText);
        HudCard.WrapToContent(cookNotes, TextMaxEms);
    }

    public HudCard Card { get; }

    /// <summary>
    /// Refreshes the whole card for one item. A null or empty descriptionText hides the
    /// description, and a null or empty cook hides the cook section. A non-null self with
    /// showOutcome on lets status rows show their now → after detail.
    /// </summary>
    public void Show(Item item, IReadOnlyList<StatLine> lines, string? descriptionText,
        CookPreview? cook, Character? self, bool showOutcome)
    {
        HudStyle.SetText(name, ItemStatsReader.Name(item));

        var texture = ItemStatsReader.Icon(item);

        // Tool icons are RenderTextures rendered once when the item is built: assigning the same
        // one again every frame lets the UI end up with its previous texture instead.
        if (icon.texture != texture) icon.texture = texture;

        // With no texture the RawImage is disabled rather than left to draw its plain colour.
        icon.enabled = texture != null;

        var metaText = BuildMeta(item);
        HudStyle.SetText(meta, metaText);
        // The meta line is hidden when BuildMeta returns an empty string: weight of 0 or less, no
        // uses and no fuel.
        SetActive(meta.gameObject, metaText.Length > 0);

        // The text is always set, so an empty string replaces the previous item's description.
        // Visibility follows the raw descriptionText, not the formatted result.
        HudStyle.SetText(description, HudFormat.KeepNumbersTogether(descriptionText ?? string.Empty));
        SetActive(description.gameObject, !string.IsNullOrEmpty(descriptionText));

        // The divider and the lines hide together. Fill still runs when the count is 0, so every
        // pooled row gets hidden.
        SetActive(divider, lines.Count > 0);
        SetActive(linesRoot.gameObject, lines.Count > 0);
        Fill(rows, linesRoot, lines.Count, (row, index) => row.Show(lines[index], Outcome(lines[index], self, showOutcome)));

        ShowCook(cook);
    }

    /// <summary>"What cooking it once more does" - only while there is a preview to show.</summary>
    private void ShowCook(CookPreview? cook)
    {
        // A null preview and a preview whose IsEmpty is true are handled the same way: both hide
        // the section.
        var hasPreview = cook is { IsEmpty: false };
        SetActive(cookDivider, hasPreview);
        SetActive(cookRoot.gameObject, hasPreview);

        // Returning after the hide leaves the cook texts untouched while the section is inactive.
        if (!hasPreview) return;

        // The non-null assertion holds because hasPreview is only true for a non-null cook.
        HudStyle.SetText(cookTitle, ItemStatsText.CookTitle(cook!.NextName));

        SetActive(cookLinesRoot.gameObject, cook.Changes.Count > 0);
        Fill(cookRows, cookLinesRoot, cook.Changes.Count, (row, index) => row.ShowCook(cook.Changes[index]));

        // KeepNumbersTogether: the notes carry sentences, and they wrap like any other text.
        var notes = HudFormat.KeepNumbersTogether(string.Join("\n", cook.Notes));
        HudStyle.SetText(cookNotes, notes);
        // Notes are joined one per line. With no notes the joined text is empty, and the label
        // hides.
        SetActive(cookNotes.gameObject, notes.Length > 0);
    }

    /// <summary>Grow the pool of rows on demand, then show the first count and hide the rest.</summary>
    private static void Fill(List<Row> pool, RectTransform parent, int count, Action<Row, int> show)
    {
        while (pool.Count < count) pool.Add(new Row(parent));

        // The loop walks the whole pool, not just count, so rows left over from an item with more
        // lines get hidden. Example: a pool of 5 with count 3 shows and fills rows 0-2 and hides
        // rows 3-4.
        for (var index = 0; index < pool.Count; index++)
        {
            var isVisible = index < count;
            pool[index].SetVisible(isVisible);
            // show runs after SetVisible, so a row is already active when its content is written.
            if (isVisible) show(pool[index], index);
        }
    }

    /// <summary>
    /// Joins up to three parts. With weight 5, uses 2 of 3 and fuel 0.5, the result is the weight
    /// part wrapped in a colour tag, then "Uses 2/3", then "Fuel 50%", with the separator between
    /// them.
    /// </summary>
    private string BuildMeta(Item item)
    {
        builder.Clear();
        // The separator is the glyph HudStyle.Glyph picks from '·' and "|", with two spaces on
        // each side.
        var separator = $"  {HudStyle.Glyph('·', "|")}  ";

        // Weight is shown applied: a backpack counts the items inside it too, so the item's
        // own weight value alone undersells what actually gets carried.
        var weight = ItemStatsReader.WeightPoints(item);
        // A weight of 0 or less writes nothing, so the meta line can start with uses or fuel
        // instead.
        if (weight > 0f)
        {
            var weightColour = HudStyle.Hex(StatusPalette.ColorFor(CharacterAfflictions.STATUSTYPE.Weight));
            builder.Append("<color=#").Append(weightColour).Append('>')
                .Append(ItemStatsText.Weight).Append(' ')
                .Append(HudFormat.SignedPoints(weight)).Append("</color>");
        }

        // Uses and fuel go through AppendPart, which adds the separator only when the builder
        // already holds text. The weight part is the only one appended directly.
        if (ItemStatsReader.Uses(item) is var (left, total))
            AppendPart(separator).Append(ItemStatsText.Uses).Append(' ')
                .Append(left.ToString(CultureInfo.InvariantCulture)).Append('/')
                .Append(total.ToString(CultureInfo.InvariantCulture));

        if (ItemStatsReader.Fuel(item) is { } fuel)
            AppendPart(separator).Append(ItemStatsText.Fuel).Append(' ')
                .Append(Mathf.RoundToInt(fuel * 100f).ToString(CultureInfo.InvariantCulture)).Append('%');

        return builder.ToString();
    }

    private StringBuilder AppendPart(string separator)
    {
        if (builder.Length > 0) builder.Append(separator);
        return builder;
    }

    /// <summary>
    /// The value the status reads now → what it reads once the item is used. Only for plain
    /// status lines without a qualifier or a rolled range. Petrify is a petrifyAmount, not 0-1,
    /// so it reads that value directly.
    /// </summary>
    private static string? Outcome(StatLine line, Character? self, bool showOutcome)
    {
        // Returns null, meaning the row shows no outcome, when the option is off, there is no
        // character, the line is not a status, or the line has a qualifier or a rolled low end.
        if (!showOutcome || self == null || line.Kind != StatKind.Status || line.Qualifier != null ||
            line.LowPoints.HasValue) return null;

        var afflictions = self.refs.afflictions;
        // Petrify is read as petrifyAmount as-is. Other statuses are fractions, scaled by 100 into
        // points.
        var current = line.Status == CharacterAfflictions.STATUSTYPE.Petrify
            ? self.data.petrifyAmount : afflictions.GetCurrentStatus(line.Status) * 100f;
        // The result is clamped to 0..cap×100. With a current value of 35 and Points of -50, the
        // sum is -15, which clamps to 0.
        var after = Mathf.Clamp(current + line.Points, 0f, afflictions.GetStatusCap(line.Status) * 100f);

        return $"{HudFormat.Points(current)} {HudStyle.Glyph('→', "->")} {HudFormat.Points(after)}";
    }

    /// <summary>
    /// A framed icon box, lifted off the dark HUD with a light rim. Without it a dark icon
    /// sitting on the HUD is barely visible.
    /// </summary>
    private static RawImage CreateIconFrame(Transform parent)
    {
        // Builds three layers: a rounded fill on the frame itself, a rim child stretched to the
        // frame's full size, and the icon child inset by IconInset.
        var frame = HudCard.NewRect("IconFrame", parent);
        HudCard.FixSize(frame, IconFrameSize, IconFrameSize);
        HudShapes.AddRounded(frame.gameObject, HudShapes.Fill, HudStyle.WithOpacity(FrameFill), FrameRadius);

        var rim = HudCard.NewRect("Rim", frame);
        Stretch(rim, 0f);
        HudShapes.AddRounded(rim.gameObject, HudShapes.Rim, HudStyle.WithOpacity(FrameRim), FrameRadius);

        var iconRect = HudCard.NewRect("Icon", frame);
        Stretch(iconRect, IconInset);
        var image = iconRect.gameObject.AddComponent<RawImage>();
        // Turning off raycastTarget keeps the icon out of UI raycasts.
        image.raycastTarget = false;
        image.color = HudStyle.WithOpacity(Color.white);
        return image;
    }

    /// <summary>
    /// Anchors the rect to its parent's four corners and pulls each edge in by inset. An inset of 0
    /// fills the parent, and 7 inside a 56-unit frame leaves 42 by 42.
    /// </summary>
    private static void Stretch(RectTransform rect, float inset)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = new Vector2(inset, inset);
        rect.offsetMax = new Vector2(-inset, -inset);
    }

    /// <summary>
    /// GameObject.SetActive is only called when activeSelf actually differs, so frames that repeat
    /// the same state make no call.
    /// </summary>
    private static void SetActive(UnityEngine.GameObject target, bool isActive)
    {
        if (target.activeSelf != isActive) target.SetActive(isActive);
    }

    /// <summary>
    /// One pooled line of the card: an icon, a label, an optional detail, a spacer and a
    /// right-aligned value. Show and ShowCook each overwrite every element they use, because a Row
    /// keeps whatever the previous line left in it.
    /// </summary>
    private sealed class Row
    {
        private readonly UnityEngine.GameObject root;
        private readonly Image icon;
        private readonly TextMeshProUGUI label;

        private readonly TextMeshProUGUI detail;
        private readonly TextMeshProUGUI value;

        public Row(Transform parent)
        {
            var row = HudCard.Row("Row", parent, 10f);
            root = row.gameObject;
            // The LayoutElement only sets a minimum height. The row's actual height still comes
            // from its contents.
            var layout = root.AddComponent<LayoutElement>();

            // A row with no detail line (end status, trait...) would otherwise be shorter.
            layout.minHeight = RowHeight;

            var iconRect = HudCard.NewRect("Icon", row);
            HudCard.FixSize(iconRect, RowIconSize, RowIconSize);
            icon = iconRect.gameObject.AddComponent<Image>();
            icon.raycastTarget = false;

            label = HudStyle.CreateLabel("Label", row, LabelFontSize, CardOutlineScale, true);
            label.alignment = TextAlignmentOptions.Left;

            detail = HudStyle.CreateLabel("Detail", row, DetailFontSize, CardOutlineScale, true);
            detail.alignment = TextAlignmentOptions.Left;
            detail.color = HudStyle.WithOpacity(HudStyle.MutedText);

            // Sits between the label and detail texts and the value label.
            HudCard.Spacer(row);

            value = HudStyle.CreateLabel("Value", row, ValueFontSize, CardOutlineScale, true);
            value.alignment = TextAlignmentOptions.Right;
            value.fontStyle = FontStyles.Bold;
        }

        public void SetVisible(bool isVisible)
        {
            SetActive(root, isVisible);
        }

        public void Show(StatLine line, string? outcome)
        {
            // ExtraStamina and ClearAll have fixed icons, colours and labels. Every other kind
            // takes all three from line.Status. ClearAll has no sprite, so SetIcon draws a
            // GoodText chip for it.
            var (sprite, colour, labelText) = line.Kind switch
            {
                StatKind.ExtraStamina => (StatusIcons.ExtraStamina, StatusPalette.Parse(StatusPalette.ExtraStaminaHex), ItemStatsText.ExtraStamina),
                StatKind.ClearAll => (null, HudStyle.GoodText, ItemStatsText.ClearsAllStatus),
                _ => (StatusIcons.For(line.Status), StatusPalette.ColorFor(line.Status), ItemStatsText.Status(line.Status)),
            };

            SetIcon(sprite, colour);

            HudStyle.SetText(label, labelText);
            // A qualifier takes precedence over the outcome. Outcome already returns null whenever
            // a qualifier is present, so at most one of them is ever non-null.
            var detailText = line.Qualifier ?? outcome ?? string.Empty;
            HudStyle.SetText(detail, detailText);
            SetActive(detail.gameObject, detailText.Length > 0);
            HudStyle.SetText(value, ValueText(line));
            // IsGood decides the colour: lower points are good for statuses, and higher points are
            // good for extra stamina.
            value.color = HudStyle.WithOpacity(line.IsGood ? HudStyle.GoodText : HudStyle.BadText);
        }

        public void ShowCook(CookChange change)
        {
            var extra = change.Kind == StatKind.ExtraStamina;

            SetIcon(extra ? StatusIcons.ExtraStamina : StatusIcons.For(change.Status),
                extra ? StatusPalette.Parse(StatusPalette.ExtraStaminaHex) : StatusPalette.ColorFor(change.Status));

            HudStyle.SetText(label, extra ? ItemStatsText.ExtraStamina : ItemStatsText.Status(change.Status));

            // The status value now, then what it becomes once cooked.
            var now = Mathf.Abs(change.Before) < 0.05f ? "0" : HudFormat.SignedPoints(change.Before);
            // The detail reads "qualifier  now →" and the value column holds the cooked value, so
            // the row reads left to right as before → after.
            var detailText = (change.Qualifier != null ? $"{change.Qualifier}  " : string.Empty) +
                             $"{now} {HudStyle.Glyph('→', "->")}";
            HudStyle.SetText(detail, detailText);
            // Always shown, because the detail always contains at least the arrow.
            SetActive(detail.gameObject, true);

            HudStyle.SetText(value, Mathf.Abs(change.After) < 0.05f ? "0" : HudFormat.SignedPoints(change.After));
            value.color = HudStyle.WithOpacity(change.IsBetter ? HudStyle.GoodText : HudStyle.BadText);
        }

        /// <summary>
        /// ClearAll shows no value. A rolled range shows the signed low end, a tilde, then the
        /// unsigned high end. Any other line shows its signed points.
        /// </summary>
        private static string ValueText(StatLine line) =>
            line.Kind == StatKind.ClearAll
                ? string.Empty
                : line.LowPoints is { } low
                    ? $"{HudFormat.SignedPoints(low)}~{HudFormat.Points(line.Points)}"
                    : HudFormat.SignedPoints(line.Points);

        /// <summary>
        /// The game's status glyph when it has one, otherwise a rounded chip in the status's own
        /// colour - which is also what gives affliction colours a readable surface to sit on.
        /// </summary>
        private void SetIcon(Sprite? sprite, Color colour)
        {
            // With a sprite, the Image draws it untinted in white at its own aspect ratio.
            if (sprite != null)
            {
                this.icon.sprite = sprite;
                this.icon.type = Image.Type.Simple;
                this.icon.preserveAspect = true;
                this.icon.color = HudStyle.WithOpacity(Color.white);
                return;
            }

            // A chip in the status's own colour.
            HudShapes.Apply(this.icon, HudShapes.Fill, HudStyle.WithOpacity(colour), ChipRadius);
        }
    }
}
