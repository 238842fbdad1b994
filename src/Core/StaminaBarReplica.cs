using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Core;

/// <summary>
/// A working copy of the game's stamina bar. It is made by copying the original bar wholesale and then
/// switching off everything unwanted, so the copy keeps the prefab's own structure, positions and layout.
/// Its StaminaBar component only serves as a map of the copied parts, which <see cref="Show"/> sizes and
/// toggles itself.
/// </summary>
internal sealed partial class StaminaBarReplica
{
    /// <summary>
    /// Shared by every copy, so the structure is logged only once per run, whichever copy is made
    /// first.
    /// </summary>
    private static bool hasLoggedStructure;

    private readonly StaminaBar parts;
    private readonly List<Segment> segments = new();
    private readonly TextMeshProUGUI staminaLabel;
    private readonly TextMeshProUGUI extraLabel;

    /// <summary>
    /// Create calls this only after Strip and CenterOnBar, so the labels made here are never caught
    /// by Strip's removal of "PeakSuite_" labels, and BottomOffset is measured with the copy
    /// already centred.
    /// </summary>
    private StaminaBarReplica(RectTransform root, StaminaBar parts, float textScale)
    {
        Root = root;
        this.parts = parts;

        staminaLabel = HudStyle.CreateBarLabel("PeakSuite_ReplicaStamina", parts.staminaBar, HudStyle.BarValueFontSize * textScale,
            BarTextColor.For(BarTextColor.StaminaKey, parts.staminaBar));
        extraLabel = HudStyle.CreateBarLabel("PeakSuite_ReplicaExtra", parts.extraBarStamina, HudStyle.BarValueFontSize * textScale,
            BarTextColor.For(BarTextColor.ExtraKey, parts.extraBarStamina));

        foreach (BarAffliction segment in StatusIcons.FindSegments(parts))
        {
            // A segment without a RectTransform gets no label and no entry, so Show never touches
            // it.
            if (segment.rtf == null)
            {
                continue;
            }

            CharacterAfflictions.STATUSTYPE type = StatusIcons.TypeOf(segment);
            TextMeshProUGUI label = HudStyle.CreateBarLabel("PeakSuite_Replica" + type, segment.rtf, HudStyle.BarSegmentFontSize * textScale,
                BarTextColor.For(type.ToString(), segment.rtf, segment.icon));
            segments.Add(new Segment(segment, type, label));
        }

        BottomOffset = LowestPoint(root, parts);
        BarTextColor.LogOnce();
    }

    public RectTransform Root { get; }

    /// <summary>Offset from the copy's pivot to its lowest point.</summary>
    public float BottomOffset { get; }

    public bool IsVisible => Root.gameObject.activeSelf;

    public float BarWidth => parts.fullBar.rect.width;

    public static StaminaBarReplica? Create(string name, Transform parent, float textScale)
    {
        // Returns null when there is no GUIManager, no bar, or the bar's parent is not a
        // RectTransform.
        StaminaBar vanilla = GUIManager.instance != null ? GUIManager.instance.bar : null;
        RectTransform barRect = vanilla != null ? vanilla.transform.parent as RectTransform : null;
        if (barRect == null)
        {
            return null;
        }

        RectTransform holder = HudCard.NewRect(name, parent);
        holder.anchorMin = new Vector2(0.5f, 0.5f);
        holder.anchorMax = new Vector2(0.5f, 0.5f);
        holder.pivot = new Vector2(0.5f, 0.5f);
        holder.sizeDelta = Vector2.zero;

        // The vanilla bar's parent is copied as a whole at its original size, which keeps everything between
        // the panel and the bar exactly as the prefab defines it.
        Vector2 barSize = barRect.rect.size;
        RectTransform copy = (RectTransform)UnityEngine.Object.Instantiate(barRect.gameObject, holder, false).transform;
        copy.name = "VanillaBarCopy";
        copy.anchorMin = new Vector2(0.5f, 0.5f);
        copy.anchorMax = new Vector2(0.5f, 0.5f);
        copy.sizeDelta = barSize;
        copy.anchoredPosition = Vector2.zero;

        // Inactive children are searched as well, so a hidden bar in the prefab is still found.
        StaminaBar? bar = copy.GetComponentInChildren<StaminaBar>(true);
        if (bar == null)
        {
            UnityEngine.Object.Destroy(holder.gameObject);
            return null;
        }

        // Strip must run first so removed children don't count in the layout rebuild and bounds
        // that CenterOnBar measures.
        Strip(copy, bar);
        CenterOnBar(holder, copy, bar);
        LogStructureOnce(copy, bar);
        return new StaminaBarReplica(holder, bar, textScale);
    }

    public void SetVisible(bool isVisible)
    {
        // Only a real change calls SetActive, so enable and disable callbacks don't run every
        // frame.
        if (Root.gameObject.activeSelf != isVisible)
        {
            Root.gameObject.SetActive(isVisible);
        }
    }

    public void Destroy()
    {
        // Unity's null check also catches a root that was already destroyed.
        if (Root != null)
        {
            UnityEngine.Object.Destroy(Root.gameObject);
        }
    }

    public void Show(Character character, bool showStaminaNumber, bool showSegmentNumbers, int decimals)
    {
        // Every width below is a fraction of this one. For example, full 600 and stamina 0.25 give
        // 150 plus staminaBarOffset, never below 0.
        float full = parts.fullBar.sizeDelta.x;
        CharacterData data = character.data;

        // Every width is computed straight from the character's current values, so the copy never lags
        // behind them.
        float currentWidth = Width(parts.staminaBar,
            Mathf.Max(0f, data.currentStamina * full + parts.staminaBarOffset));
        // A bar at or below the minimum width is hidden rather than drawn as a sliver.
        SetActive(parts.staminaBar, currentWidth > parts.minStaminaBarWidth);

        float maxWidth = Width(parts.maxStaminaBar,
            Mathf.Max(0f, character.GetMaxStamina() * full + parts.staminaBarOffset));
        SetActive(parts.maxStaminaBar, maxWidth > parts.minStaminaBarWidth);

        float statusSum = character.refs.afflictions.statusSum;
        // The outline never gets shorter than the full bar plus 14. For example, statusSum 1.2 and
        // full 600 give 734.
        Width(parts.staminaBarOutline, OutlinePadding + Mathf.Max(1f, statusSum) * full);
        // A sum only just above 1 does not yet show the overflow bar.
        SetActive(parts.staminaBarOutlineOverflowBar, statusSum > 1.005f);

        bool isPetrified = false;
        foreach (Segment entry in segments)
        {
            float value = ReadSegment(character, entry);
            bool isShown = value > SegmentThreshold;
            SetActive(entry.Bar.rtf, isShown);

            // Petrification only counts while its segment is shown. ShowExtra uses it to keep the
            // extra box open.
            isPetrified |= isShown && entry.Bar.isPetrify;
            if (isShown)
            {
                // Width is written only while shown, so a hidden segment keeps its last width. The
                // copy's BarAffliction is switched off, so the rect is sized here as well.
                entry.Bar.width = Width(entry.Bar.rtf, Mathf.Max(full * value, parts.minAfflictionWidth));
            }

            HudStyle.SetText(entry.Label, showSegmentNumbers && isShown ? HudFormat.BarValue(value, decimals) : string.Empty);
        }

        // This must come after the loop, which is what sets isPetrified.
        ShowExtra(data.extraStamina, isPetrified, full);

        // The shield and campfire icons follow the character's state.
        SetActive(parts.shield, data.isInvincible);
        SetActive(parts.campfire, !character.refs.afflictions.canGetHungry);

        HudStyle.SetText(staminaLabel, showStaminaNumber ? HudFormat.BarValue(data.currentStamina, decimals) : string.Empty);
        HudStyle.SetText(extraLabel, showStaminaNumber ? HudFormat.BarValue(data.extraStamina, decimals) : string.Empty);
    }

    /// <summary>
    /// The extra bar sits in its own 45x45 box with its outline and icon, and the coloured fill appears once
    /// there is anything to show.
    /// </summary>
    private void ShowExtra(float extra, bool isPetrified, float full)
    {
        bool isVisible = extra > 0f || isPetrified;
        SetActive(parts.extraBar, isVisible);
        if (!isVisible)
        {
            return;
        }

        // Reset on every call. LowestPoint assumes this same 45 height.
        parts.extraBar.sizeDelta = new Vector2(ExtraBoxSize, ExtraBoxSize);

        float value = Mathf.Max(0f, extra * full);
        // When petrified, the outline spans the full bar; otherwise it spans the fill plus 12, at
        // least 20. For example, extra 0.1 and full 600 give 72.
        Width(parts.extraBarOutline, Mathf.Max(ExtraOutlineMinWidth, (isPetrified ? full : value) + ExtraOutlinePadding));

        // The fill never goes below 6, and the check against 6.1 treats that floor as empty. For
        // example, extra 0.01 and full 600 give 6, which is hidden.
        float fillWidth = Width(parts.extraBarStamina, Mathf.Max(ExtraFillMinWidth, value));
        bool isFillShown = fillWidth > 6.1f;
        SetActive(parts.extraBarStamina, isFillShown);
        if (parts.extraStaminaIcon != null)
        {
            SetActive(parts.extraStaminaIcon.rectTransform, isFillShown);
        }
    }

    private static float ReadSegment(Character character, Segment entry)
    {
        // petrifyAmount is divided by 100 before it is used as a fraction of the full width, like
        // the other statuses.
        return entry.Bar.isPetrify
            ? character.data.petrifyAmount / 100f
            : character.refs.afflictions.GetCurrentStatus(entry.Type);
    }

    /// <summary>
    /// The width is returned even when rect is null, so callers can still use the computed value.
    /// </summary>
    private static float Width(RectTransform? rect, float width)
    {
        if (rect != null)
        {
            rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
        }

        return width;
    }

    private static void SetActive(Component? component, bool isActive)
    {
        if (component != null && component.gameObject.activeSelf != isActive)
        {
            component.gameObject.SetActive(isActive);
        }
    }

    private static void SetActive(GameObject? target, bool isActive)
    {
        if (target != null && target.activeSelf != isActive)
        {
            target.SetActive(isActive);
        }
    }

    /// <summary>The lowest point of the copy, measured in the pivot's own frame so it stays meaningful after the copy is centred.</summary>
    private static float LowestPoint(RectTransform root, StaminaBar parts)
    {
        float lowest = RectTransformUtility.CalculateRelativeRectTransformBounds(root, parts.fullBar).min.y;

        if (parts.extraBar != null)
        {
            // Uses the fixed 45 height rather than the rect, so the result holds even before
            // ShowExtra has first resized the box.
            float extraBottom = root.InverseTransformPoint(parts.extraBar.position).y
                                - (parts.extraBar.pivot.y * ExtraBoxSize);
            lowest = Mathf.Min(lowest, extraBottom);
        }

        return lowest;
    }

    private static void Strip(Transform copy, StaminaBar parts)
    {
        // Switch off every behaviour the copy brought along, except Unity's own components (animators are
        // switched off as well) and TextMeshPro, so the game's scripts don't run on the copy.
        foreach (Behaviour behaviour in copy.GetComponentsInChildren<Behaviour>(true))
        {
            // A type with no namespace counts as non-vanilla and is switched off.
            string ns = behaviour.GetType().Namespace ?? string.Empty;
            bool isVanilla = (ns.StartsWith("UnityEngine", StringComparison.Ordinal) && behaviour is not Animator)
                             || ns.StartsWith("TMPro", StringComparison.Ordinal);
            if (!isVanilla)
            {
                behaviour.enabled = false;
            }
        }

        foreach (TextMeshProUGUI label in copy.GetComponentsInChildren<TextMeshProUGUI>(true))
        {
            if (label.name.StartsWith("PeakSuite_", StringComparison.Ordinal))
            {
                // DestroyImmediate removes them at once, so the searches and child removal that
                // follow in this call no longer see them.
                UnityEngine.Object.DestroyImmediate(label.gameObject);
            }
        }

        // Any of the mod's own components that came along with the copy are removed.
        foreach (MonoBehaviour behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (behaviour != null && behaviour.GetType().Namespace?.StartsWith("PeakSuite", StringComparison.Ordinal) == true)
            {
                // Removed in the same frame, before the constructor and the layout rebuild run on
                // the copy.
                UnityEngine.Object.DestroyImmediate(behaviour);
            }
        }

        // The glows are made fully transparent but stay active, so their objects keep their place
        // in the layout.
        HideGlow(parts.staminaGlow);
        HideGlow(parts.extraStaminaGlow);
        SetActive(parts.rainbowStamina, false);
        SetActive(parts.moraleBoostText, false);

        // The copy may have been taken while the backing was tinted, so it is reset to its default colour.
        if (parts.backing != null)
        {
            parts.backing.color = parts.defaultBackingColor;
        }

        RemoveUnrelatedChildren(copy, parts);
    }

    private static void HideGlow(Image? glow)
    {
        if (glow != null)
        {
            Color color = glow.color;
            color.a = 0f;
            glow.color = color;
        }
    }

    /// <summary>
    /// Removes every direct child of the copy that neither is nor holds the bar itself, one of the segments
    /// or the extra bar.
    /// </summary>
    private static void RemoveUnrelatedChildren(Transform copy, StaminaBar parts)
    {
        // The bar's own transform is always kept.
        List<Transform> keep = new() { parts.transform };
        foreach (BarAffliction segment in copy.GetComponentsInChildren<BarAffliction>(true))
        {
            keep.Add(segment.transform);
        }

        if (parts.extraBar != null)
        {
            keep.Add(parts.extraBar.transform);
        }

        // Goes backwards because DestroyImmediate shrinks childCount and shifts the later indices.
        for (int i = copy.childCount - 1; i >= 0; i--)
        {
            Transform child = copy.GetChild(i);
            // A child stays if it is a kept part or an ancestor of one.
            if (!keep.Exists(part => part == child || part.IsChildOf(child)))
            {
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Positions the copy so the bar inside it lands on the card's pivot. LayoutElement sizing only happens
    /// through the layout system, so it is forced before the bounds are measured.
    /// </summary>
    private static void CenterOnBar(RectTransform root, RectTransform copy, StaminaBar parts)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(copy);

        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(root, parts.fullBar);
        // The bounds are in the holder's frame, so subtracting their centre puts the bar's centre
        // on the holder's pivot. For example, a centre of (12, -30) moves the copy by (-12, 30).
        copy.anchoredPosition -= (Vector2)bounds.center;
    }

    private static void LogStructureOnce(Transform copy, StaminaBar parts)
    {
        if (hasLoggedStructure)
        {
            return;
        }

        hasLoggedStructure = true;

        StringBuilder structure = new StringBuilder("[StaminaBarReplica] copied: ");
        AppendTree(structure, copy, 0);

        StringBuilder missingIcons = new StringBuilder();
        foreach (BarAffliction segment in StatusIcons.FindSegments(parts))
        {
            if (segment.icon == null || segment.icon.sprite == null)
            {
                missingIcons.Append(StatusIcons.TypeOf(segment)).Append(' ');
            }
        }

        structure.Append(" | segments without an icon: ")
            .Append(missingIcons.Length > 0 ? missingIcons.ToString() : "none");
        Plugin.Log.LogInfo(structure.ToString());
    }

    private static void AppendTree(StringBuilder builder, Transform node, int depth)
    {
        builder.Append(node.name);
        // Depth stops at 3, so at most four levels of names are logged and the line stays bounded.
        if (depth >= 3 || node.childCount == 0)
        {
            return;
        }

        builder.Append(" { ");
        for (int i = 0; i < node.childCount; i++)
        {
            AppendTree(builder, node.GetChild(i), depth + 1);
            builder.Append(i < node.childCount - 1 ? ", " : " ");
        }

        builder.Append('}');
    }

    private sealed class Segment
    {
        public Segment(BarAffliction bar, CharacterAfflictions.STATUSTYPE type, TextMeshProUGUI label)
        {
            Bar = bar;
            Type = type;
            Label = label;
        }

        public BarAffliction Bar { get; }

        public CharacterAfflictions.STATUSTYPE Type { get; }

        public TextMeshProUGUI Label { get; }
    }
}
