using System.Collections.Generic;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.UI;
using static PeakSuite.Core.HudShapes;
using static PeakSuite.Core.HudStyle;

namespace PeakSuite.Features.ItemStats;

internal sealed partial class ItemStatsCard
{
    private const float NameSize = 24f;
    private const float MetaSize = 17f;
    private const float LabelSize = 20f;
    private const float DetailSize = 16f;
    private const float ValueSize = 23f;
    private const float FrameRadius = 10f;
    private const float OutlineScale = 0.6f;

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

    private static RawImage CreateIcon(Transform parent)
    {
        RectTransform frame = HudCard.NewRect("IconFrame", parent);
        HudCard.FixSize(frame, IconFrameSize, IconFrameSize);
        AddRounded(frame.gameObject, HudShapes.Fill, WithOpacity(FrameFill), FrameRadius);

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
}
