/*
 * Drives the settings window through simulated key taps and direct button and slider callbacks on
 * the shared Game fixture, then checks the config entries and HUD that result. The helpers find
 * the single SettingsWindow, locate rows by their "Row_" object names, and locate pages and
 * buttons by their visible labels. Each test restores the values it changed and ends by running
 * 0.3 s, so the 0.25 s delayed HUD rebuild has fired before the next test starts.
 */
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using PeakSuite.Core;
using PeakSuite.Core.Settings;
using PeakSuite.Features.InfoPanel;
using PeakSuite.Features.StaminaNumbers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace PeakSuite.Tests;

/// <summary>
/// Tests in the "Game" collection share one Game fixture and, as xUnit does within a collection,
/// run one after another rather than in parallel.
/// </summary>
[Collection("Game")]
public sealed class SettingsWindowTests(Game game)
{
    /// <summary>
    /// Single throws unless exactly one SettingsWindow exists, so every test relies on the window
    /// being built once and kept.
    /// </summary>
    private static SettingsWindow Window => Object.FindObjectsByType<SettingsWindow>(FindObjectsSortMode.None).Single();

    private static ConfigFile Config => Plugin.SettingsKey.ConfigFile;

    /// <summary>The page title, the first label of the area that holds the scrolling rows.</summary>
    private static string Title => Window.panel.GetComponentInChildren<ScrollRect>().GetComponentInChildren<TextMeshProUGUI>().text;

    /// <summary>
    /// Rows are matched by GameObject name, so "TextScale" finds the object named "Row_TextScale";
    /// a missing or repeated name throws.
    /// </summary>
    private static Transform Row(string key) =>
        Window.panel.GetComponentsInChildren<RectTransform>().Single(rect => rect.name == "Row_" + key);

    /// <summary>The button of a row, or the page button with this name.</summary>
    private static Button Button(string rowOrPage) =>
        rowOrPage.StartsWith("Row_")
            ? Row(rowOrPage.Substring(4)).GetComponentInChildren<Button>()
            : Window.panel.GetComponentsInChildren<Button>().First(button => Label(button) == rowOrPage);

    /// <summary>
    /// The last label under a control is its visible text: for a button its caption, for a slider
    /// row the value readout such as "1.46".
    /// </summary>
    private static string Label(Component control) => control.GetComponentsInChildren<TextMeshProUGUI>().Last().text;

    /// <summary>The job from the start: F4 opens, a toggle flips, F5 is captured, F5 closes and the file holds both.</summary>
    [Fact]
    public void F4OpensTheWindowAToggleAndACapturedKeyAreSavedOnceOnClose()
    {
        Game.Tap(Key.F4);
        Assert.True(Window.isOpen);
        Assert.Equal("General", Title);
        // While the window is open the config does not save on each set, which is why the file
        // still reads true after the toggle below.
        Assert.False(Config.SaveOnConfigSet);

        Button("Stamina numbers").onClick.Invoke();
        Assert.Equal("Stamina numbers", Title);
        Button("Row_ShowAfflictions").onClick.Invoke();
        Assert.Equal("Off", Label(Button("Row_ShowAfflictions")));
        Assert.False(StaminaNumbersFeature.ShowAfflictions.Value);
        Assert.Contains("ShowAfflictions = true", File.ReadAllText(game.ConfigPath));

        Button("General").onClick.Invoke();
        Button("Row_Key").onClick.Invoke();
        // Clicking the key row starts capture, and the next tap becomes the new key instead of
        // acting as a shortcut, so F5 here leaves the window open.
        Assert.StartsWith("Press a key", Label(Button("Row_Key")));
        Game.Tap(Key.F5);
        Assert.Equal(Key.F5, Plugin.SettingsKey.Value);
        Assert.Equal("F5", Label(Button("Row_Key")));
        Assert.True(Window.isOpen);

        // After the rebind F4 no longer toggles the window and F5 does; closing turns saving back
        // on and writes both changes together.
        Game.Tap(Key.F4);
        Assert.True(Window.isOpen);
        Game.Tap(Key.F5);
        Assert.False(Window.isOpen);
        Assert.True(Config.SaveOnConfigSet);
        string cfg = File.ReadAllText(game.ConfigPath);
        Assert.Contains("Key = F5", cfg);
        Assert.Contains("ShowAfflictions = false", cfg);

        // Restores the defaults so later tests still open the window with F4.
        Plugin.SettingsKey.Value = Key.F4;
        StaminaNumbersFeature.ShowAfflictions.Value = true;
        Game.Run(0.3f);
    }

    /// <summary>Escape pauses the game only with the window closed; during capture it cancels, Backspace clears.</summary>
    [Fact]
    public void EscapeIsSwallowedOnlyWhenTheWindowTakesItAndASceneChangeCloses()
    {
        // With the window closed, Escape reaches the game and opens the pause menu, which the test
        // then resets by hand.
        Game.Tap(Key.Escape);
        Assert.True(game.Gui.pauseMenuOpen);
        game.Gui.pauseMenuOpen = false;

        Game.Tap(Key.F4);
        Button("Row_Key").onClick.Invoke();
        // Escape during capture cancels it: the window stays open and the key keeps F4.
        Game.Tap(Key.Escape);
        Assert.True(Window.isOpen);
        Assert.Equal("F4", Label(Button("Row_Key")));
        Assert.Equal(Key.F4, Plugin.SettingsKey.Value);

        Button("Row_Key").onClick.Invoke();
        // Backspace during capture clears the binding to Key.None, which the row shows as
        // "(none)".
        Game.Tap(Key.Backspace);
        Assert.Equal(Key.None, Plugin.SettingsKey.Value);
        Assert.Equal("(none)", Label(Button("Row_Key")));
        Plugin.SettingsKey.Value = Key.F4;

        // With no capture running, Escape closes the window and is not passed on to the pause
        // menu.
        Game.Tap(Key.Escape);
        Assert.False(Window.isOpen);
        Assert.False(game.Gui.pauseMenuOpen);

        string scene = SceneManager.GetActiveScene().name;
        Game.Tap(Key.F4);
        // Changing the active scene name alone closes the open window; the old name is put back
        // afterwards.
        SceneManager.SetActiveSceneName("Elsewhere");
        Assert.False(Window.isOpen);
        SceneManager.SetActiveSceneName(scene);
        Game.Run(0.3f);
    }

    /// <summary>A change rebuilds the HUD 0.25 s later at the new text scale (Timer: base 24); reset puts it back.</summary>
    [Fact]
    public void ASliderChangeRebuildsTheHudAQuarterSecondLaterAndResetPageUndoesIt()
    {
        RectTransform oldRoot = HudRoot.Current;
        Game.Tap(Key.F4);
        Transform row = Row("TextScale");
        // The readout rounds to two decimals, so 1.456 shows as "1.46".
        row.GetComponentInChildren<Slider>().value = 1.456f;
        Assert.Equal("1.46", Label(row));
        row.GetComponentInChildren<Slider>().value = 1.5f;
        // At 0.2 s after the change the HUD root is still the old one, and by 0.3 s it has been
        // replaced, which brackets the 0.25 s delay.
        Game.Run(0.2f);
        Assert.Same(oldRoot, HudRoot.Current);
        Game.Run(0.1f);
        Assert.NotSame(oldRoot, HudRoot.Current);
        // The rebuilt Timer label is its base size times the scale: 24 × 1.5 = 36.
        Assert.Equal(36f, HudRoot.Current.GetComponentsInChildren<TextMeshProUGUI>(true).First(label => label.name == "Timer").fontSize);

        // Reset returns the slider to 1, shown as "1" with no decimals; after closing and waiting
        // out the delay, the Timer is back to 24.
        Button("Reset this page").onClick.Invoke();
        Assert.Equal(1f, Row("TextScale").GetComponentInChildren<Slider>().value);
        Assert.Equal("1", Label(Row("TextScale")));
        Game.Tap(Key.F4);
        Game.Run(0.3f);
        Assert.Equal(24f, HudRoot.Current.GetComponentsInChildren<TextMeshProUGUI>(true).First(label => label.name == "Timer").fontSize);
    }

    /// <summary>Info panel Mode wraps from Hidden to Expanded; Anchor's x/y sliders store three decimals.</summary>
    [Fact]
    public void AnEnumRowCyclesAndWrapsAndAnXyRowStoresThreeDecimals()
    {
        Vector2 anchor = InfoPanelFeature.Anchor.Value;
        Game.Tap(Key.F4);
        Button("Info panel").onClick.Invoke();
        Button mode = Button("Row_Mode");
        // From Expanded, two clicks reach Hidden and a third wraps back to Expanded, so the cycle
        // has three values here.
        Assert.Equal("Expanded", Label(mode));
        mode.onClick.Invoke();
        mode.onClick.Invoke();
        Assert.Equal(InfoPanelFeature.PanelMode.Hidden, InfoPanelFeature.Mode.Value);
        mode.onClick.Invoke();
        Assert.Equal("Expanded", Label(mode));
        Assert.Equal(InfoPanelFeature.PanelMode.Expanded, InfoPanelFeature.Mode.Value);

        Slider[] xy = Row("Anchor").GetComponentsInChildren<Slider>();
        // The x slider's 0.12345 is stored as 0.123, rounded to three decimals, while 0.5 passes
        // through unchanged.
        xy[0].value = 0.12345f;
        xy[1].value = 0.5f;
        Assert.Equal(new Vector2(0.123f, 0.5f), InfoPanelFeature.Anchor.Value);

        // Returns to the General page and closes the window, so the next test starts from the same
        // state this one did.
        Button("General").onClick.Invoke();
        Game.Tap(Key.F4);
        InfoPanelFeature.Anchor.Value = anchor;
        Game.Run(0.3f);
    }
}
