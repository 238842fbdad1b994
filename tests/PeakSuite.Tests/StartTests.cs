/*
 * Checks what plugin start-up left in the shared Game fixture: eleven registered features, a
 * config file with a section per feature, one "enabled" log line per feature, and a HUD root under
 * the game's HUD canvas holding each feature's view component. ThrowPreview is the exception in
 * the log, because it starts disabled in the file and is switched on later during the fixture's
 * load.
 */
using System.IO;
using PeakSuite.Core;
using PeakSuite.Features.BalloonMerge;
using PeakSuite.Features.CarryTeammate;
using PeakSuite.Features.InfoPanel;
using PeakSuite.Features.ItemStats;
using PeakSuite.Features.OwnBackpack;
using PeakSuite.Features.PlayerLocator;
using PeakSuite.Features.Scoreboard;
using PeakSuite.Features.StaminaNumbers;
using PeakSuite.Features.TeammateStatus;
using PeakSuite.Features.ThrowPreview;
using Xunit;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class StartTests(Game game)
{
    [Fact]
    public void LoadWritesTheConfigAndBuildsOneViewPerFeatureOnTheHudRoot()
    {
        Assert.Equal(11, Plugin.Features.Count);
        string cfg = File.ReadAllText(game.ConfigPath);
        Assert.Contains("[Settings]", cfg);
        Assert.Contains("Key = F4", cfg);
        Assert.Contains("[Hud]", cfg);
        foreach (Feature feature in Plugin.Features)
        {
            Assert.Contains($"[{feature.Id}]", cfg);
            // ThrowPreview is skipped here because it writes the "disabled in config" and
            // "settings window" lines checked below instead.
            if (feature.Id != "ThrowPreview") Assert.Contains($"[Info   : PeakSuite] [{feature.Id}] enabled.", Game.Log);
        }
        // Disabled in the file, it had no patches until the settings window switched it on (Game's load).
        Assert.Contains("[Info   : PeakSuite] [ThrowPreview] disabled in config, patches skipped.", Game.Log);
        // No patches were applied for ThrowPreview at load.
        Assert.False(game.ThrowPreviewPatchedAtLoad);
        Assert.Contains("[Info   : PeakSuite] [ThrowPreview] enabled from the settings window.", Game.Log);
        Assert.Contains("[Info   : PeakSuite] PeakSuite 1.0.0 loaded with 11 features.", Game.Log);

        // The HUD root is named "PeakSuiteHud" and is parented directly to the game's HUD canvas.
        Assert.Equal("PeakSuiteHud", HudRoot.Current.name);
        Assert.Same(game.Gui.hudCanvas.transform, HudRoot.Current.parent);
        var root = HudRoot.Current.gameObject;
        Assert.NotNull(root.GetComponent<PlayerLocatorView>());
        Assert.NotNull(root.GetComponent<OwnBackpackInput>());
        Assert.NotNull(root.GetComponent<BalloonMergeInput>());
        Assert.NotNull(root.GetComponent<ItemStatsView>());
        Assert.NotNull(root.GetComponent<TeammateStatusView>());
        Assert.NotNull(root.GetComponent<CarriedSelfWatcher>());
        Assert.NotNull(root.GetComponent<InfoPanelView>());
        Assert.NotNull(root.GetComponent<ScoreboardView>());
        Assert.NotNull(root.GetComponent<AltitudeBarView>());
        Assert.NotNull(root.GetComponent<ThrowPreviewView>());
        // Stamina numbers attach to the game's own stamina bar, not to the HUD root.
        Assert.NotNull(game.Gui.bar.GetComponent<StaminaNumbersView>());
    }
}
