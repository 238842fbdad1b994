using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Core
{
    /// <summary>
    /// A no-input visual copy of the vanilla stamina bar. The game's own
    /// behaviours on the copy are disabled, so the original bar remains the only writer.
    /// </summary>
    internal sealed class StaminaBarReplica
    {
        private const float StaminaFontSize = 24f;
        private const float AfflictionFontSize = 20f;
        private const float MinimumVisibleValue = 0.005f;
        private const float SegmentThreshold = 0.01f;
        private const float ExtraBoxSize = 45f;
        private const float ExtraOutlinePadding = 12f;
        private const float ExtraOutlineMinWidth = 20f;
        private const float ExtraFillMinWidth = 6f;
        private const float OutlinePadding = 14f;
        private static bool hasLoggedStructure;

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

        private readonly StaminaBar parts;
        private readonly TextMeshProUGUI staminaLabel;
        private readonly TextMeshProUGUI extraLabel;
        private readonly List<Segment> segments = new List<Segment>();

        private StaminaBarReplica(RectTransform root, StaminaBar parts, float textScale)
        {
            Root = root;
            this.parts = parts;
            staminaLabel = Label("PeakSuite_ReplicaStamina", parts.staminaBar, StaminaFontSize * textScale);
            extraLabel = Label("PeakSuite_ReplicaExtra", parts.extraBarStamina, StaminaFontSize * textScale);
            extraLabel.color = HudStyle.WithOpacity(HudStyle.BonusText);
            foreach (BarAffliction segment in StatusIcons.FindSegments(parts))
            {
                // Segments without a rect transform get no label and are never updated.
                if (segment.rtf == null) continue;
                segments.Add(new Segment(segment, StatusIcons.TypeOf(segment),
                    Label("PeakSuite_Replica" + StatusIcons.TypeOf(segment), segment.rtf, AfflictionFontSize * textScale)));
            }
        }

        public RectTransform Root { get; }
        public float BarWidth => parts.fullBar.rect.width;

        public static StaminaBarReplica Create(string name, Transform parent, float textScale)
        {
            // Returns null when the game's HUD bar does not exist yet; callers must handle that.
            StaminaBar source = GUIManager.instance != null ? GUIManager.instance.bar : null;
            RectTransform sourceRoot = source != null ? source.transform.parent as RectTransform : null;
            if (sourceRoot == null) return null;

            RectTransform root = HudCard.NewRect(name, parent);
            root.anchorMin = root.anchorMax = root.pivot = new Vector2(0.5f, 0.5f);
            root.sizeDelta = Vector2.zero;

            Vector2 size = sourceRoot.rect.size;
            RectTransform copy = (RectTransform)Object.Instantiate(sourceRoot.gameObject, root, false).transform;
            copy.name = "VanillaBarCopy";
            copy.anchorMin = copy.anchorMax = new Vector2(0.5f, 0.5f);
            // The root has zero size, so the copy keeps the original's measured size explicitly.
            copy.sizeDelta = size;
            copy.anchoredPosition = Vector2.zero;
            StaminaBar parts = copy.GetComponentInChildren<StaminaBar>(true);
            if (parts == null)
            {
                Object.Destroy(root.gameObject);
                return null;
            }

            Strip(copy, parts);
            CenterOnBar(root, copy, parts);
            LogStructureOnce(copy, parts);
            return new StaminaBarReplica(root, parts, textScale);
        }

        public void SetVisible(bool isVisible)
        {
            if (Root.gameObject.activeSelf != isVisible) Root.gameObject.SetActive(isVisible);
        }

        public void Destroy()
        {
            if (Root != null) Object.Destroy(Root.gameObject);
        }

        public void Show(Character character, bool showStaminaNumber, bool showSegmentNumbers)
        {
            // Widths come from the copied bar's own full width, so stamina 0.5 on a 600-wide bar
            // gives 300 plus the offset.
            float full = parts.fullBar.sizeDelta.x;
            CharacterData data = character.data;

            float stamina = Width(parts.staminaBar, Mathf.Max(0f, data.currentStamina * full + parts.staminaBarOffset));
            SetActive(parts.staminaBar, stamina > parts.minStaminaBarWidth);

            float ghost = Width(parts.maxStaminaBar, Mathf.Max(0f, character.GetMaxStamina() * full + parts.staminaBarOffset));
            SetActive(parts.maxStaminaBar, ghost > parts.minStaminaBarWidth);
            float totalAffliction = character.refs.afflictions.statusSum;
            // The outline never shrinks below one full bar; a status sum of 1.2 on 600 gives 14 +
            // 720.
            Width(parts.staminaBarOutline, OutlinePadding + Mathf.Max(1f, totalAffliction) * full);
            // The overflow marker shows only past 100.5% so rounding near a full bar does not
            // flicker it.
            SetActive(parts.staminaBarOutlineOverflowBar, totalAffliction > 1.005f);

            bool petrified = false;
            foreach (Segment entry in segments)
            {
                float value = ReadSegment(character, entry);
                bool visible = value > SegmentThreshold;
                SetActive(entry.Bar.rtf, visible);
                // Petrify forces the extra box on even without extra stamina, as ShowExtra draws
                // its outline at full width.
                petrified |= visible && entry.Bar.isPetrify;
                // Small but visible segments keep the game's minimum width so their icon still
                // fits.
                if (visible) entry.Bar.width = Mathf.Max(full * value, parts.minAfflictionWidth);
                HudStyle.SetText(entry.Label, showSegmentNumbers && visible ? Points(value) : string.Empty);
            }
            // Runs after the segment loop because it needs the petrify result.
            ShowExtra(data.extraStamina, petrified, full);

            SetActive(parts.shield, data.isInvincible);
            SetActive(parts.campfire, !character.refs.afflictions.canGetHungry);
            HudStyle.SetText(staminaLabel, showStaminaNumber ? Points(data.currentStamina) : string.Empty);
            HudStyle.SetText(extraLabel, showStaminaNumber ? Points(data.extraStamina) : string.Empty);
        }

        private void ShowExtra(float extra, bool isPetrified, float full)
        {
            // With no extra stamina and no petrify the box is hidden and no sizes are written.
            bool hasExtra = extra > 0f || isPetrified;
            SetActive(parts.extraBar, hasExtra);
            if (!hasExtra) return;
            parts.extraBar.sizeDelta = new Vector2(ExtraBoxSize, ExtraBoxSize);
            float fillWidth = Mathf.Max(0f, extra * full);
            Width(parts.extraBarOutline, Mathf.Max(ExtraOutlineMinWidth,
                                                   (isPetrified ? full : fillWidth) + ExtraOutlinePadding));
            float width = Width(parts.extraBarStamina, Mathf.Max(ExtraFillMinWidth, fillWidth));
            // The fill is clamped to at least 6, so only a width above that minimum counts as real
            // extra stamina.
            bool hasTangibleFill = width > ExtraFillMinWidth + 0.1f;
            SetActive(parts.extraBarStamina, hasTangibleFill);
            if (parts.extraStaminaIcon != null) SetActive(parts.extraStaminaIcon.rectTransform, hasTangibleFill);
        }

        private static float ReadSegment(Character character, Segment entry)
        {
            // Petrify is stored on the character as 0–100 while other statuses are fractions, so
            // it is scaled to match.
            return entry.Bar.isPetrify
                ? character.data.petrifyAmount / 100f
                : character.refs.afflictions.GetCurrentStatus(entry.Type);
        }

        private static string Points(float fraction)
        {
            // Values under 0.5% print nothing rather than "0"; 0.456 prints "46".
            return fraction < MinimumVisibleValue
                ? string.Empty
                : Mathf.RoundToInt(fraction * 100f).ToString(CultureInfo.InvariantCulture);
        }

        private static float Width(RectTransform rect, float width)
        {
            if (rect != null) rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
            return width;
        }

        private static void SetActive(Component component, bool isActive)
        {
            if (component != null && component.gameObject.activeSelf != isActive) component.gameObject.SetActive(isActive);
        }

        private static void SetActive(GameObject target, bool isActive)
        {
            if (target != null && target.activeSelf != isActive) target.SetActive(isActive);
        }

        private static TextMeshProUGUI Label(string name, RectTransform parent, float fontSize)
        {
            TextMeshProUGUI label = HudStyle.CreateLabel(name, parent != null ? parent : null, fontSize, 1f, true);
            RectTransform rect = label.rectTransform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            return label;
        }

        private static void Strip(Transform copy, StaminaBar parts)
        {
            // Disables the game's own scripts on the copy so only the original bar updates game
            // state; Unity UI and TextMeshPro parts stay on to draw, but Animators are stopped
            // too.
            foreach (Behaviour behaviour in copy.GetComponentsInChildren<Behaviour>(true))
            {
                string scope = behaviour.GetType().Namespace ?? string.Empty;
                bool buildingBlock = (scope.StartsWith("UnityEngine", System.StringComparison.Ordinal)
                                      && !(behaviour is Animator))
                                     || scope.StartsWith("TMPro", System.StringComparison.Ordinal);
                if (!buildingBlock) behaviour.enabled = false;
            }
            // Labels and scripts of this mod that were copied along with the vanilla bar are
            // removed so the copy holds no duplicates.
            foreach (TextMeshProUGUI label in copy.GetComponentsInChildren<TextMeshProUGUI>(true))
                if (label.name.StartsWith("PeakSuite_", System.StringComparison.Ordinal)) Object.DestroyImmediate(label.gameObject);
            foreach (MonoBehaviour behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true))
                if (behaviour != null && behaviour.GetType().Namespace?.StartsWith("PeakSuite", System.StringComparison.Ordinal) == true)
                    Object.DestroyImmediate(behaviour);
            HideGlow(parts.staminaGlow);
            HideGlow(parts.extraStaminaGlow);
            SetActive(parts.rainbowStamina, false);
            SetActive(parts.moraleBoostText, false);
            // Resets any state tint copied from the live bar at the moment of copying.
            if (parts.backing != null) parts.backing.color = parts.defaultBackingColor;
            RemoveUnrelatedChildren(copy, parts);
        }

        private static void HideGlow(Image glow)
        {
            if (glow != null) { Color color = glow.color; color.a = 0f; glow.color = color; }
        }

        /// Keeps only children that hold the bar, an affliction segment or the extra bar.
        private static void RemoveUnrelatedChildren(Transform copy, StaminaBar parts)
        {
            List<Transform> essential = new List<Transform> { parts.transform };
            foreach (BarAffliction segment in copy.GetComponentsInChildren<BarAffliction>(true))
                essential.Add(segment.transform);
            if (parts.extraBar != null) essential.Add(parts.extraBar.transform);

            // Walks backwards because destroying a child immediately shifts later indices.
            for (int i = copy.childCount - 1; i >= 0; i--)
            {
                Transform child = copy.GetChild(i);
                // A child stays if it is a kept part or an ancestor of one.
                bool needed = essential.Exists(part => part == child || part.IsChildOf(child));
                if (!needed) Object.DestroyImmediate(child.gameObject);
            }
        }

        private static void CenterOnBar(RectTransform root, RectTransform copy, StaminaBar parts)
        {
            // Layout is rebuilt first so the bounds read below reflect the copied sizes, not stale
            // ones.
            LayoutRebuilder.ForceRebuildLayoutImmediate(copy);
            Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(root, parts.fullBar);
            // Shifts the copy so the full bar's centre, not the whole hierarchy's, sits on the
            // root's pivot.
            copy.anchoredPosition -= (Vector2)bounds.center;
        }

        private static void LogStructureOnce(Transform copy, StaminaBar parts)
        {
            // Logs the copied hierarchy at most once per session, to three levels deep.
            if (hasLoggedStructure) return;
            hasLoggedStructure = true;
            StringBuilder builder = new StringBuilder("[StaminaBarReplica] copied: ");
            AppendTree(builder, copy, 0);
            StringBuilder missing = new StringBuilder();
            foreach (BarAffliction segment in StatusIcons.FindSegments(parts))
            {
                if (segment.icon == null || segment.icon.sprite == null) missing.Append(StatusIcons.TypeOf(segment)).Append(' ');
            }
            builder.Append(" | segments without an icon: ").Append(missing.Length > 0 ? missing.ToString() : "none");
            Plugin.Log.LogInfo(builder.ToString());
        }

        private static void AppendTree(StringBuilder builder, Transform node, int depth)
        {
            builder.Append(node.name);
            if (depth >= 3 || node.childCount == 0) return;
            builder.Append(" { ");
            for (int i = 0; i < node.childCount; i++)
            {
                AppendTree(builder, node.GetChild(i), depth + 1);
                builder.Append(i < node.childCount - 1 ? ", " : " ");
            }
            builder.Append('}');
        }
    }
}
