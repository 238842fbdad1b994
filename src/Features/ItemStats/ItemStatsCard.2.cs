using System.Collections.Generic;
using System.Globalization;
using System.Text;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static PeakSuite.Core.HudShapes;
using static PeakSuite.Core.HudStyle;

namespace PeakSuite.Features.ItemStats;

/// <summary>
/// A card with what an item is and does: its name and icon, weight, uses and fuel above a divider, then its
/// one-shot statuses with what each would do to you from your current value (93 → 100), and extra stamina.
/// </summary>
internal sealed class ItemStatsCard
{
    private const float MinWidth = 300f;
    private const float NameSize = 24f;
    private const float MetaSize = 17f;
    private const float LabelSize = 20f;
    private const float DetailSize = 16f;
    private const float ValueSize = 23f;
    private const float IconFrameSize = 56f;
    private const float IconInset = 7f;
    private const float RowIconSize = 28f;
    private const float RowHeight = 32f;
    private const float ChipRadius = 8f;
    private const float FrameRadius = 10f;
    private const float OutlineScale = 0.6f;

    private static readonly Color FrameFill = new Color(0f, 0f, 0f, 0.35f);
    private static readonly Color FrameRim = new Color(1f, 1f, 1f, 0.9f);

    private readonly RawImage icon;
    private readonly TextMeshProUGUI name;
    private readonly TextMeshProUGUI meta;
    private readonly GameObject divider;
    private readonly RectTransform linesRoot;
    private readonly List<Row> rows = new List<Row>();
    private readonly StringBuilder builder = new StringBuilder();

    public ItemStatsCard(RectTransform parent)
    {
        Card = new HudCard("PeakSuite_ItemCard", parent, MinWidth, new RectOffset(14, 16, 12, 14), 10f);

        RectTransform heading = HudCard.Row("Header", Card.Root, 12f);
        icon = CreateIcon(heading);
        RectTransform titles = HudCard.Column("Titles", heading, 2f);
        name = HudStyle.CreateLabel("Name", titles, NameSize, OutlineScale);
        name.alignment = TextAlignmentOptions.Left;
        name.fontStyle = FontStyles.Bold;
        meta = HudStyle.CreateLabel("Meta", titles, MetaSize, OutlineScale);
        meta.alignment = TextAlignmentOptions.Left;
        meta.color = WithOpacity(MutedText);

        divider = HudCard.Divider(Card.Root).gameObject;
        linesRoot = HudCard.Column("Lines", Card.Root, 6f);
    }

    public HudCard Card { get; }

    public void Show(Item item, IReadOnlyList<StatLine> lines, Character self, bool showOutcome)
    {
        HudStyle.SetText(name, ItemStatsReader.Name(item));

        Texture texture = ItemStatsReader.Icon(item);
        // Reassign the texture only when it differs, so an unchanged icon is not written again on
        // every refresh.
        if (icon.texture != texture)
        {
            icon.texture = texture;
        }
        // An item without an icon hides the image but keeps its frame, so the header keeps its
        // height.
        icon.enabled = texture != null;

        string metaText = BuildMeta(item);
        HudStyle.SetText(meta, metaText);
        // With no weight, uses or fuel the meta line is empty and hidden, leaving the name alone
        // beside the icon.
        SetActive(meta.gameObject, metaText.Length > 0);

        // The divider and the lines column only show when there is at least one effect line.
        SetActive(divider, lines.Count > 0);
        SetActive(linesRoot.gameObject, lines.Count > 0);

        // Rows are only ever added, never destroyed; spare rows are hidden and reused the next
        // time a longer list comes in.
        while (rows.Count < lines.Count)
        {
            rows.Add(new Row(linesRoot));
        }
        for (int i = 0; i < rows.Count; i++)
        {
            bool used = i < lines.Count;
            rows[i].SetVisible(used);
            if (used)
            {
                // Each row gets its own outcome text, which is null where the line has no single
                // value to project from.
                rows[i].Show(lines[i], Outcome(lines[i], self, showOutcome));
            }
        }
    }

    /// <summary>The line under the name: weight in its status colour, then uses and fuel where the item has them.</summary>
    private string BuildMeta(Item item)
    {
        builder.Clear();
        // The separator falls back to "|" where the font lacks the middle dot, per Glyph.
        string separator = "  " + Glyph('·', "|") + "  ";

        float weight = ItemStatsReader.WeightPoints(item);
        // Weight goes first and takes no separator; an item adding no weight leaves it out
        // altogether.
        if (weight > 0f)
        {
            // The weight is tinted in the weight status colour, so it reads like the weight bar it
            // adds to.
            builder.Append("<color=#")
                .Append(Hex(StatusPalette.ColorFor(CharacterAfflictions.STATUSTYPE.Weight)))
                .Append('>')
                .Append(ItemStatsText.Weight)
                .Append(' ')
                .Append(HudFormat.SignedPoints(weight))
                .Append("</color>");
        }

        (int Remaining, int Total)? uses = ItemStatsReader.Uses(item);
        if (uses.HasValue)
        {
            // AppendPart puts the separator in only when something already precedes it, so the
            // line never starts with one.
            AppendPart(separator)
                .Append(ItemStatsText.Uses)
                .Append(' ')
                .Append(uses.Value.Remaining.ToString(CultureInfo.InvariantCulture))
                .Append('/')
                .Append(uses.Value.Total.ToString(CultureInfo.InvariantCulture));
        }

        float? fuel = ItemStatsReader.Fuel(item);
        if (fuel.HasValue)
        {
            AppendPart(separator)
                .Append(ItemStatsText.Fuel)
                .Append(' ')
                .Append(Mathf.RoundToInt(fuel.Value * 100f).ToString(CultureInfo.InvariantCulture))
                .Append('%');
        }

        return builder.ToString();
    }

    private StringBuilder AppendPart(string separator)
    {
        // An empty builder means this is the first part, so no separator goes before it.
        return builder.Length > 0 ? builder.Append(separator) : builder;
    }

    /// <summary>
    /// What the line becomes if you use the item now from your current value (35 → 15).
    /// </summary>
    private static string Outcome(StatLine line, Character self, bool showOutcome)
    {
        // No outcome for extra stamina, clear-all, qualified petrify lines (whose effect depends
        // on when it applies) or ranged lines (whose amount is not fixed), nor with no local
        // character.
        if (!showOutcome || self == null || line.Kind != StatKind.Status || line.Qualifier != null
            || line.LowPoints.HasValue)
        {
            return null;
        }

        CharacterAfflictions afflictions = self.refs.afflictions;
        // Petrify is read from the character data as points already; the other statuses are
        // fractions, scaled to points.
        float current = line.Status == CharacterAfflictions.STATUSTYPE.Petrify
            ? self.data.petrifyAmount
            : afflictions.GetCurrentStatus(line.Status) * 100f;
        // The cap comes from the game per status, so the result can stop short of 100.
        float top = afflictions.GetStatusCap(line.Status) * 100f;

        // Clamped into 0..cap: at 93 with +20 and a cap of 100 this shows 93 → 100; at 10 with -30
        // it shows 10 → 0.
        float outcome = Mathf.Clamp(current + line.Points, 0f, top);
        return HudFormat.Points(current) + " " + Glyph('→', "->") + " " + HudFormat.Points(outcome);
    }

    private static RawImage CreateIcon(Transform parent)
    {
        RectTransform frame = HudCard.NewRect("IconFrame", parent);
        HudCard.FixSize(frame, IconFrameSize, IconFrameSize);
        AddRounded(frame.gameObject, Fill, WithOpacity(FrameFill), FrameRadius);

        RectTransform rim = HudCard.NewRect("Rim", frame);
        // The rim is drawn over the whole frame, at the same radius as the fill beneath it.
        Stretch(rim, 0f);
        AddRounded(rim.gameObject, Rim, WithOpacity(FrameRim), FrameRadius);

        RectTransform picture = HudCard.NewRect("Icon", frame);
        // The picture sits inset inside the frame so the rounded rim stays visible around it.
        Stretch(picture, IconInset);

        RawImage image = picture.gameObject.AddComponent<RawImage>();
        // Icons take no raycasts, so the card never blocks clicks or aim.
        image.raycastTarget = false;
        image.color = WithOpacity(Color.white);
        return image;
    }

    private static void Stretch(RectTransform rect, float inset)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = new Vector2(inset, inset);
        rect.offsetMax = new Vector2(-inset, -inset);
    }

    private static void SetActive(GameObject target, bool isActive)
    {
        // SetActive is skipped when the state already matches, as this runs on every refresh.
        if (target.activeSelf != isActive)
        {
            target.SetActive(isActive);
        }
    }

    /// <summary>One bar: status icon and name, the change beside it, and what it does at the other end of the bar.</summary>
    private sealed class Row
    {
        private readonly GameObject root;
        private readonly Image icon;
        private readonly TextMeshProUGUI label;
        private readonly TextMeshProUGUI detail;
        private readonly TextMeshProUGUI value;

        public Row(Transform parent)
        {
            RectTransform row = HudCard.Row("Row", parent, 10f);
            root = row.gameObject;
            LayoutElement sizing = root.AddComponent<LayoutElement>();
            // A minimum height keeps rows even whether or not an icon or detail text is present.
            sizing.minHeight = RowHeight;

            RectTransform chip = HudCard.NewRect("Icon", row);
            HudCard.FixSize(chip, RowIconSize, RowIconSize);
            icon = chip.gameObject.AddComponent<Image>();
            icon.raycastTarget = false;

            label = HudStyle.CreateLabel("Label", row, LabelSize, OutlineScale);
            label.alignment = TextAlignmentOptions.Left;

            detail = HudStyle.CreateLabel("Detail", row, DetailSize, OutlineScale);
            detail.alignment = TextAlignmentOptions.Left;
            detail.color = WithOpacity(MutedText);

            // The spacer pushes the value to the right edge of the row.
            HudCard.Spacer(row);

            value = HudStyle.CreateLabel("Value", row, ValueSize, OutlineScale);
            value.alignment = TextAlignmentOptions.Right;
            value.fontStyle = FontStyles.Bold;
        }

        public void SetVisible(bool isVisible)
        {
            SetActive(root, isVisible);
        }

        public void Show(StatLine line, string outcome)
        {
            (Sprite sprite, Color colour, string text) = line.Kind switch
            {
                StatKind.ExtraStamina => (StatusIcons.ExtraStamina, StatusPalette.Parse("F2D04D"), ItemStatsText.ExtraStamina),
                StatKind.ClearAll => ((Sprite)null, GoodText, ItemStatsText.ClearsAllStatus),
                _ => (StatusIcons.For(line.Status), StatusPalette.ColorFor(line.Status), ItemStatsText.Status(line.Status))
            };
            SetIcon(sprite, colour);
            HudStyle.SetText(label, text);

            // A qualifier takes the detail slot ahead of the outcome; Outcome already returns null
            // for qualified lines.
            string detailText = line.Qualifier ?? outcome ?? string.Empty;
            HudStyle.SetText(detail, detailText);
            SetActive(detail.gameObject, detailText.Length > 0);

            HudStyle.SetText(value, ValueText(line));
            // Green or red follows StatLine.IsGood, which flips meaning per kind.
            value.color = WithOpacity(line.IsGood ? GoodText : BadText);
        }

        /// <summary>The signed amount, or the range where the amount is picked between two values.</summary>
        private static string ValueText(StatLine line)
        {
            // Clear-all has no amount, so its value text stays empty.
            if (line.Kind == StatKind.ClearAll)
            {
                return string.Empty;
            }
            return line.LowPoints.HasValue
                ? HudFormat.SignedPoints(line.LowPoints.Value) + "~" + HudFormat.Points(line.Points)
                : HudFormat.SignedPoints(line.Points);
        }

        private void SetIcon(Sprite sprite, Color colour)
        {
            if (sprite != null)
            {
                icon.sprite = sprite;
                // A sprite icon replaces any rounded chip left on a reused row: type, aspect and
                // tint are reset.
                icon.type = Image.Type.Simple;
                icon.preserveAspect = true;
                icon.color = WithOpacity(Color.white);
                return;
            }

            // With no sprite, the row's icon becomes a rounded chip filled with the status colour.
            Apply(icon, Fill, WithOpacity(colour), ChipRadius);
        }
    }
}
