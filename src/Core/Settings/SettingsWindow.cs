/*
 * Draws the settings panel and turns edits into live config changes. Create builds an overlay
 * canvas, the panel layout and the pages. There is a General page for the Settings and Hud
 * sections, then one page per feature in Plugin.Features order, each with a sidebar button at the
 * same index. ShowPage rebuilds the rows through SettingRows, whose controls call back into
 * Changed and BeginCapture. A key capture is polled in Update and ends on the next key press.
 * Auto-save is off while the window is open, and one save runs on close.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;

namespace PeakSuite.Core.Settings;

internal sealed class SettingsWindow : MenuWindow
{
    private const float Width = 1100f;
    private const float Height = 760f;
    private const float SideWidth = 250f;
    private const float HeaderHeight = 60f;
    private const float FooterHeight = 64f;
    private const float Padding = 20f;
    private const float TitleFontSize = 26f;

    private readonly List<Page> pages = new();
    private readonly List<Button> pageButtons = new();

    private GameObject panelObject = null!;
    private ConfigFile config = null!;
    private RectTransform pageList = null!;
    private RectTransform entryList = null!;
    private ScrollRect scroll = null!;
    private TextMeshProUGUI pageTitle = null!;
    private int currentPage;

    private ConfigEntry<Key>? capturing;
    private TextMeshProUGUI? captureLabel;
    private int captureEndedFrame = -1;

    /// <summary>
    /// Closing on pause or UI cancel stays off; SettingsHost closes the window on Esc, the settings
    /// key or a scene change.
    /// </summary>
    public override bool openOnStart => false;
    public override bool selectOnOpen => false;
    public override bool closeOnPause => false;
    public override bool closeOnUICancel => false;
    public override bool blocksPlayerInput => true;
    public override bool showCursorWhileOpen => true;
    public override GameObject panel => panelObject;
    /// <summary>
    /// Stays true for the frame in which a capture ended, so the key press that finished it is not
    /// also taken by SettingsHost as the settings key or Esc.
    /// </summary>
    public bool IsCapturingKey => capturing != null || captureEndedFrame == Time.frameCount;

    public static SettingsWindow Create(Transform host, ConfigFile config)
    {
        var canvasObject = new GameObject("PeakSuite_SettingsCanvas", typeof(RectTransform));
        canvasObject.transform.SetParent(host, false);

        var canvas = canvasObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // A high sort order draws the panel over overlay canvases with a lower order.
        canvas.sortingOrder = 1000;

        var scaler = canvasObject.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1920f, 1080f);
        // 0.5 weighs screen width and height equally when scaling from 1920×1080.
        scaler.matchWidthOrHeight = 0.5f;
        canvasObject.AddComponent<GraphicRaycaster>();

        var window = canvasObject.AddComponent<SettingsWindow>();
        window.config = config;
        window.panelObject = window.BuildPanel((RectTransform)canvasObject.transform);
        window.panelObject.SetActive(false);
        // Must follow BuildPanel, which creates the page list the sidebar buttons are added to.
        window.CollectPages();
        return window;
    }

    /// <summary>Runs when a setting should take effect right away rather than at the next launch.</summary>
    public void Changed(ConfigEntryBase entry)
    {
        // Only switching an Enabled entry on reaches a feature, found by matching its Id to the
        // entry's section. Switching off, or an Enabled key in a section with no feature, only
        // asks the HUD to rebuild.
        if (entry.Definition.Key == "Enabled" && entry.BoxedValue is bool on && on)
        {
            Feature? feature = Plugin.Features.FirstOrDefault(candidate => candidate.Id == entry.Definition.Section);
            if (feature != null)
            {
                Plugin.EnsureApplied(feature);
            }
        }

        HudRoot.RequestRebuild();
    }

    /// <summary>Hands the next key press to a key setting.</summary>
    public void BeginCapture(ConfigEntry<Key> entry, TextMeshProUGUI label)
    {
        capturing = entry;
        captureLabel = label;
        // The prompt stays on the button until PollCapture writes the key name back.
        label.text = GameLanguage.Pick("按下新按鍵…（Esc 取消、Backspace 清除）", "Press a key… (Esc cancels, Backspace clears)");
    }

    public override void OnOpen()
    {
        // Binding one entry at a time rewrites the whole file; suspend that until close does it once.
        config.SaveOnConfigSet = false;
        ShowPage(currentPage);
    }

    public override void OnClose()
    {
        // Drops any pending capture so a key pressed later is not bound while the window is
        // closed.
        capturing = null;
        config.Save();
        // Save runs before auto-save is switched back on, so every edit made while open is written
        // once.
        config.SaveOnConfigSet = true;
    }

    public override void Update()
    {
        base.Update();
        PollCapture();
    }

    private void CollectPages()
    {
        pages.Add(new Page(null, EntriesOf("Settings").Concat(EntriesOf("Hud")).ToList()));

        foreach (Feature feature in Plugin.Features)
        {
            pages.Add(new Page(feature, EntriesOf(feature.Id)));
        }

        for (int index = 0; index < pages.Count; index++)
        {
            // A for loop shares one variable across iterations, so without this copy every button
            // would call ShowPage with pages.Count.
            int captured = index;
            // Created blank; ShowPage fills in the names and tints.
            pageButtons.Add(SettingControls.Button(pageList, string.Empty, 234f, 40f, () => ShowPage(captured),
                out _));
        }
    }

    private List<ConfigEntryBase> EntriesOf(string section)
    {
        // Entries come in the order the ConfigFile enumerates them, which sets the row order on a
        // page.
        return config.Where(pair => pair.Key.Section == section).Select(pair => pair.Value).ToList();
    }

    private void ShowPage(int index)
    {
        // The General page always exists, so the range is never empty; an index past the end lands
        // on the last page.
        currentPage = Mathf.Clamp(index, 0, pages.Count - 1);
        // The row holding a pending capture label is about to be destroyed, so the capture is
        // dropped.
        capturing = null;

        for (int buttonIndex = 0; buttonIndex < pageButtons.Count; buttonIndex++)
        {
            pageButtons[buttonIndex].GetComponentInChildren<TextMeshProUGUI>().text = pages[buttonIndex].Name;
            SettingControls.Tint(pageButtons[buttonIndex], buttonIndex == currentPage ? SettingControls.SelectedColor : SettingControls.Idle);
        }

        Page page = pages[currentPage];
        pageTitle.text = page.Name;

        // Removes the previous page's rows, walking backwards so the indices of unvisited children
        // stay valid.
        for (int child = entryList.childCount - 1; child >= 0; child--)
        {
            Destroy(entryList.GetChild(child).gameObject);
        }

        foreach (ConfigEntryBase entry in page.Entries)
        {
            SettingRows.Add(entryList, entry, this);
        }

        // 1 puts the list back at the top.
        scroll.verticalNormalizedPosition = 1f;
    }

    private void ResetPage()
    {
        foreach (ConfigEntryBase entry in pages[currentPage].Entries)
        {
            // Each entry goes through Changed, so a reset that re-enables a feature applies it;
            // the page is then rebuilt so its controls show the defaults.
            entry.BoxedValue = entry.DefaultValue;
            Changed(entry);
        }

        ShowPage(currentPage);
    }

    private void PollCapture()
    {
        Keyboard? keyboard = Keyboard.current;
        if (capturing == null || keyboard == null)
        {
            return;
        }

        Key? assigned = null;
        // Esc ends the capture by writing back the current key, which leaves the binding as it
        // was.
        if (keyboard.escapeKey.wasPressedThisFrame)
        {
            assigned = capturing.Value;
        }
        else
        {
            foreach (KeyControl? control in keyboard.allKeys)
            {
                if (control == null || !control.wasPressedThisFrame)
                {
                    continue;
                }

                // Backspace or Delete unbind the setting; otherwise the first pressed key in the
                // keyboard's key order wins.
                assigned = control.keyCode is Key.Backspace or Key.Delete ? Key.None : control.keyCode;
                break;
            }
        }

        if (assigned == null)
        {
            return;
        }

        ConfigEntry<Key> entry = capturing;
        capturing = null;
        // Marks this frame so IsCapturingKey stays true until the frame ends.
        captureEndedFrame = Time.frameCount;

        entry.Value = assigned.Value;
        if (captureLabel != null)
        {
            captureLabel.text = SettingControls.KeyName(entry.Value);
        }

        Changed(entry);
    }

    /// <summary>
    /// Inset takes margins from each panel edge. Header: top 20, bottom 760 − 60 − 20 = 680,
    /// leaving 60 high. Sidebar: right 1100 − 250 − 20 = 830, leaving 250 wide. Main area starts
    /// 250 + 2 × 20 = 290 from the left. Footer: top 760 − 64 − 20 = 676, bottom 20, leaving 64
    /// high.
    /// </summary>
    private GameObject BuildPanel(RectTransform canvas)
    {
        RectTransform panel = HudCard.NewRect("Panel", canvas);
        panel.anchorMin = panel.anchorMax = panel.pivot = new Vector2(0.5f, 0.5f);
        panel.sizeDelta = new Vector2(Width, Height);

        Layer(panel, HudShapes.Fill, SettingControls.PanelColor);
        Layer(panel, HudShapes.Rim, SettingControls.RimColor);

        RectTransform header = Inset(panel, Padding, Padding, Padding, Height - HeaderHeight - Padding);
        TextMeshProUGUI title = SettingControls.Text(header, "PeakSuite", TitleFontSize, TextAlignmentOptions.Left,
            HudStyle.HighlightText);
        // Title and hint both fill the header and differ only in alignment, left and right.
        SettingControls.Stretch(title.rectTransform);

        TextMeshProUGUI hint = SettingControls.Text(header, string.Empty, SettingControls.SmallFontSize,
            TextAlignmentOptions.Right, HudStyle.MutedText);
        SettingControls.Stretch(hint.rectTransform);
        hint.text = GameLanguage.Pick("改了立刻生效　·　F4 或 Esc 關閉", "Changes apply at once  ·  F4 or Esc to close");

        pageList = Inset(panel, Padding, Width - SideWidth - Padding, HeaderHeight + Padding, FooterHeight + Padding);
        VerticalLayoutGroup listLayout = pageList.gameObject.AddComponent<VerticalLayoutGroup>();
        listLayout.spacing = 6f;
        listLayout.childControlWidth = listLayout.childControlHeight = true;
        listLayout.childForceExpandWidth = listLayout.childForceExpandHeight = false;

        RectTransform main = Inset(panel, SideWidth + 2f * Padding, Padding, HeaderHeight + Padding, FooterHeight + Padding);
        pageTitle = SettingControls.Text(main, string.Empty, 22f, TextAlignmentOptions.TopLeft,
            HudStyle.PrimaryText);
        SettingControls.Stretch(pageTitle.rectTransform);

        BuildScroll(main);

        RectTransform footer = Inset(panel, Padding, Padding, Height - FooterHeight - Padding, Padding);
        Button reset = SettingControls.Button(footer, GameLanguage.Pick("這一頁恢復預設", "Reset this page"), 220f,
            40f, ResetPage, out _);
        var resetRect = (RectTransform)reset.transform;
        // Pins the reset button to the footer's right edge, centred vertically.
        resetRect.anchorMin = resetRect.anchorMax = resetRect.pivot = new Vector2(1f, 0.5f);
        resetRect.anchoredPosition = Vector2.zero;
        resetRect.sizeDelta = new Vector2(220f, 40f);
        return panel.gameObject;
    }

    private void BuildScroll(RectTransform main)
    {
        RectTransform viewport = HudCard.NewRect("Viewport", main);
        SettingControls.Stretch(viewport);
        // Leaves 44 units at the top of the main area for the page title.
        viewport.offsetMax = new Vector2(0f, -44f);
        viewport.gameObject.AddComponent<RectMask2D>();
        // An invisible graphic lets pointer and scroll events over empty space reach the
        // ScrollRect.
        viewport.gameObject.AddComponent<Image>().color = Color.clear;

        entryList = HudCard.NewRect("Entries", viewport);
        entryList.anchorMin = new Vector2(0f, 1f);
        entryList.anchorMax = new Vector2(1f, 1f);
        entryList.pivot = new Vector2(0.5f, 1f);
        // Anchored to the top and sized by the fitter below, so the list grows downward from the
        // top of the viewport.
        entryList.sizeDelta = Vector2.zero;

        VerticalLayoutGroup layout = entryList.gameObject.AddComponent<VerticalLayoutGroup>();
        layout.spacing = 4f;
        layout.childControlWidth = layout.childControlHeight = true;
        layout.childForceExpandWidth = true;
        layout.childForceExpandHeight = false;

        ContentSizeFitter fit = entryList.gameObject.AddComponent<ContentSizeFitter>();
        fit.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        scroll = main.gameObject.AddComponent<ScrollRect>();
        scroll.viewport = viewport;
        scroll.content = entryList;
        scroll.horizontal = false;
        // Clamped movement stops the list at its ends instead of letting it overshoot.
        scroll.movementType = ScrollRect.MovementType.Clamped;
        scroll.scrollSensitivity = 40f;
    }

    /// <summary>
    /// Stretches a new rect over the parent, inset by the given margin from each edge.
    /// </summary>
    private static RectTransform Inset(RectTransform parent, float left, float right, float top, float bottom)
    {
        RectTransform area = HudCard.NewRect("Area", parent);
        area.anchorMin = Vector2.zero;
        area.anchorMax = Vector2.one;
        area.offsetMin = new Vector2(left, bottom);
        area.offsetMax = new Vector2(-right, -top);
        return area;
    }

    private static void Layer(RectTransform parent, Sprite sprite, Color color)
    {
        RectTransform layer = HudCard.NewRect("Layer", parent);
        SettingControls.Stretch(layer);
        HudShapes.AddRounded(layer.gameObject, sprite, color, HudCard.CornerRadius);
    }

    private sealed class Page
    {
        public Page(Feature? feature, List<ConfigEntryBase> entries)
        {
            Feature = feature;
            Entries = entries;
        }

        public Feature? Feature { get; }
        public List<ConfigEntryBase> Entries { get; }
        /// <summary>
        /// The page with no feature is the General page.
        /// </summary>
        public string Name => Feature == null ? GameLanguage.Pick("一般", "General") : Feature.DisplayName;
    }
}
