/*
 * Tests the info panel card found under HudRoot.Current as "PeakSuite_InfoPanel". They cover the
 * text of each row for one fixed run, the wording and colour of each fog and rising-hazard phase,
 * K cycling the panel mode and saving it to the config file, and the card being hidden out of a
 * run or when the feature is off. Level builds that run under one root object and swaps in its own
 * scene name, clock, run manager and scout position; disposing it puts everything back. After each
 * change the tests run 0.3 s of game time before reading the card, and Card, Value and Text find
 * rows by their path.
 */
using System;
using System.IO;
using PeakSuite.Core;
using PeakSuite.Features.InfoPanel;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using Mode = PeakSuite.Features.InfoPanel.InfoPanelFeature.PanelMode;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class InfoPanelTests(Game game)
{
    [Fact]
    public void PanelShowsTheRunsRows()
    {
        using var run = new Level(game);
        Game.Run(0.3f);

        // "Map 7" comes from the scene name "Level_7" that Level sets. The timer shows the 3725.7
        // s that Level sets: 3600 + 120 + 5.7 is 1 h 2 min 5.7 s, shown as 01:02:05.
        Assert.True(Card.gameObject.activeSelf);
        Assert.Equal("Map 7", Text("Header/Map"));
        Assert.Equal("01:02:05", Text("Header/Timer"));
        // Tropics, the progress point at maxProgressPointReached 1, is the one shown bold in the
        // highlight colour, between Shore and Alpine.
        Assert.Matches("Shore.*→.*<b><color=#[0-9A-F]+>Tropics</color></b>.*→.*Alpine", Text("Route"));
        Assert.Contains($"<color=#{HudStyle.Hex(HudStyle.HighlightText)}>Tropics", Text("Route"));
        Assert.Equal("Height", Text("Height/Tag"));
        // The hips are at 412.3 and the segment campfire is at 530.4, so the row shows 412 m,
        // Campfire 530 m and 530.4 − 412.3 = 118.1, given as 118 m to go inside full-width
        // brackets.
        Assert.StartsWith("<b>412 m</b>  ·  Campfire 530 m", Text("Height/Value"));
        Assert.Contains("（118 m to go）", Text("Height/Value"));
        Assert.Equal("Day 2", Text("DayNight/Tag"));
        // At 14.5 o'clock with the day ending at 21, 6.5 game hours are left; a 48-minute day is 2
        // real minutes per game hour, so 13 minutes, shown as 13:00.
        Assert.Equal("Day  ·  night in 13:00", Text("DayNight/Value"));
        // 200 − 55.3 = 144.7 s of fog wait remain, shown as 2:25, and the pause note appears
        // because PlayersAreResting is true.
        Assert.Equal("rises in 2:25 (paused while resting)", Text("Fog/Value"));
        Assert.Equal("Lava", Text("Rising/Tag"));
        // The lava surface is at 382.3, 30 m under the hips; it rises at (600 − 400) / 400 = 0.5
        // m/s, so it reaches the scout in 60 s, shown as 1:00.
        Assert.Equal("382 m  ·  reaches you in 1:00", Text("Rising/Value"));
    }

    /// <summary>Each fog and rising-hazard phase gives its own wording and colour.</summary>
    [Fact]
    public void FogAndRisingPhasesMapToTheirTextAndColour()
    {
        // The cases below run in order, and each one changes only part of the state left by the
        // case before it.
        using var run = new Level(game);
        OrbFogHandler fog = run.Fog;
        LavaRising lava = run.Lava;

        (Action set, string text, Color colour)[] fogCases =
        {
            (() => { fog.isMoving = true; fog.currentSize = 500f; fog.speed = 2f; fog.sphere.fogPoint = new Vector3(0f, 412.3f, 380f); },
                "reaches you in 1:00", HudStyle.PrimaryText),
            (() => fog.currentSize = 400f, "reaches you in 0:10", HudStyle.HighlightText),
            (() => fog.currentSize = 300f, "you are in the fog", HudStyle.BadText),
            (() => { fog.isMoving = false; fog.currentID = 0; }, "starts once everyone moves on", HudStyle.PrimaryText),
            (() => fog.hasArrived = true, "covers this section", HudStyle.BadText),
        };
        // The expected times fit the gap between the fog sphere's size and the scout's 380 m
        // distance from fogPoint, closed at speed 2: (500 − 380) / 2 = 60 s and (400 − 380) / 2 =
        // 10 s. The near one is highlighted, and a size of 300, below 380, counts as being in the
        // fog.
        foreach (var (set, text, colour) in fogCases)
        {
            set();
            Game.Run(0.3f);
            Assert.Equal(text, Text("Fog/Value"));
            Assert.Equal(HudStyle.WithOpacity(colour), Value("Fog").color);
        }

        (Action set, string text, Color colour)[] risingCases =
        {
            (() => lava.lava.position = new Vector3(0f, 402.3f, 0f), "402 m  ·  reaches you in 0:20", HudStyle.HighlightText),
            (() => lava.lava.position = new Vector3(0f, 412.3f, 0f), "412 m  ·  above you", HudStyle.BadText),
            (() => { lava.started = false; lava.initialWaitTime = 100f; lava.secondsWaitedToStart = 40f; }, "rises in 1:00", HudStyle.PrimaryText),
            (() => lava.secondsWaitedToStart = 0f, "not triggered yet", HudStyle.PrimaryText),
            (() => { lava.started = true; lava.ended = true; }, "fully risen", HudStyle.PrimaryText),
        };
        // At 402.3 the lava is 10 m below at 0.5 m/s, so 20 s; at 412.3, level with the hips, it
        // already counts as above. Before it starts, 100 − 40 = 60 s of waiting remain, and with
        // no seconds waited it shows as not triggered yet.
        foreach (var (set, text, colour) in risingCases)
        {
            set();
            Game.Run(0.3f);
            Assert.Equal(text, Text("Rising/Value"));
            Assert.Equal(HudStyle.WithOpacity(colour), Value("Rising").color);
        }
    }

    /// <summary>K cycles Expanded, Collapsed (header only), Hidden and back, saving Mode each time.</summary>
    [Fact]
    public void KCyclesTheModeAndSavesIt()
    {
        // This assumes the panel starts in Expanded; Level restores the mode it found on Dispose,
        // so the cycle here does not leak into other tests.
        using var run = new Level(game);
        Game.Run(0.3f);

        Game.Tap(Key.K);
        Assert.Equal(Mode.Collapsed, InfoPanelFeature.Mode.Value);
        // Each tap must write the new mode to the config file at once, not only change the
        // in-memory value.
        Assert.Contains("Mode = Collapsed", File.ReadAllText(game.ConfigPath));
        // Collapsed keeps the header row active but deactivates the route and fog rows.
        Assert.True(Card.Find("Header").gameObject.activeSelf);
        Assert.False(Card.Find("Route").gameObject.activeSelf);
        Assert.False(Card.Find("Fog").gameObject.activeSelf);

        Game.Tap(Key.K);
        Assert.Equal(Mode.Hidden, InfoPanelFeature.Mode.Value);
        Assert.Contains("Mode = Hidden", File.ReadAllText(game.ConfigPath));
        Assert.False(Card.gameObject.activeSelf);

        Game.Tap(Key.K);
        Assert.Equal(Mode.Expanded, InfoPanelFeature.Mode.Value);
        Assert.Contains("Mode = Expanded", File.ReadAllText(game.ConfigPath));
        Assert.True(Card.Find("Fog").gameObject.activeSelf);
    }

    /// <summary>Out of a run, or with the feature disabled, the card is hidden.</summary>
    [Fact]
    public void CardIsHiddenOutOfARunOrWhenDisabled()
    {
        // The feature is switched on again in a finally block inside the using, so it is on again
        // before the Level is disposed.
        using (var run = new Level(game))
        {
            InfoPanelFeature feature = Feature<InfoPanelFeature>();
            feature.Enabled.Value = false;
            try
            {
                Game.Run(0.3f);
                Assert.False(Card.gameObject.activeSelf);
            }
            finally
            {
                feature.Enabled.Value = true;
            }

            Game.Run(0.3f);
            Assert.True(Card.gameObject.activeSelf);
        }

        // Once the Level is disposed and a further 0.3 s has run, the run is over and the card
        // must be inactive even though the feature is on.
        Game.Run(0.3f);
        Assert.False(Card.gameObject.activeSelf);
    }

    /// <summary>
    /// Returns the first feature in Plugin.Features of type T, or throws InvalidOperationException
    /// with the type's name when none is loaded.
    /// </summary>
    private static T Feature<T>() where T : Feature
    {
        foreach (Feature feature in Plugin.Features)
            if (feature is T found) return found;
        throw new InvalidOperationException(typeof(T).Name);
    }

    /// <summary>
    /// Looks up the card by name under the current HUD root each time it is read, so it always
    /// reflects the card that is there now.
    /// </summary>
    private static Transform Card => HudRoot.Current.Find("PeakSuite_InfoPanel");

    /// <summary>
    /// Gets the text component of the row's "Value" child, for tests that check its colour as well
    /// as its text.
    /// </summary>
    private static TextMeshProUGUI Value(string row) => Card.Find(row + "/Value").GetComponent<TextMeshProUGUI>();

    private static string Text(string path) => Card.Find(path).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// A run on "Level_7": 3725.7 s in, route Shore → Tropics → Alpine at Tropics, the scout's hips at
    /// 412.3 under the Tropics campfire at 530.4, day 2 at 14:00 30, the fog waiting 144.7 s while players
    /// rest, lava rising 30 below the hips at 0.5 per second; a game font with the middot and arrow.
    /// Dispose takes it all down and puts the statics back.
    /// </summary>
    private sealed class Level : IDisposable
    {
        private readonly Game game;
        private readonly GameObject root = new("Level");
        private readonly string scene = SceneManager.GetActiveScene().name;
        private readonly Vector3 scoutAt;
        private readonly TextMeshProUGUI oldInteractText;
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the run manager,
        /// clock and panel mode as they were before the constructor adds its own components;
        /// Dispose writes them back.
        /// </summary>
        private readonly RunManager oldRun = RunManager.Instance;
        private readonly DayNightManager oldClock = DayNightManager.instance;
        private readonly Mode oldMode = InfoPanelFeature.Mode.Value;

        public Level(Game game)
        {
            this.game = game;
            SceneManager.SetActiveSceneName("Level_7");
            scoutAt = game.Scout.transform.position;
            game.Scout.transform.position = new Vector3(0f, 412.3f, 0f);

            // The interact-name label is swapped for one parented to root, so it is destroyed with
            // root, and the old label is put back in Dispose.
            oldInteractText = game.Gui.interactNameText;
            var fontLabel = new GameObject("InteractName").AddComponent<TextMeshProUGUI>();
            fontLabel.transform.SetParent(root.transform, false);
            fontLabel.font = new TMP_FontAsset("abcdefghijklmnopqrstuvwxyz ·→");
            game.Gui.interactNameText = fontLabel;

            root.AddComponent<RunManager>().TimeSinceRunStarted = 3725.7f;

            var map = root.AddComponent<MapHandler>();
            var campfire = Child("Campfire", 530.4f);
            campfire.AddComponent<Campfire>();
            // Only segment 1 has a campfire, and currentSegment 1 selects it, which gives the 530
            // m campfire height on the Height row.
            map.segments = new[] { new MapHandler.MapSegment(), new MapHandler.MapSegment { segmentCampfire = campfire } };
            map.currentSegment = 1;

            var progress = root.AddComponent<MountainProgressHandler>();
            // Three progress points with maxProgressPointReached 1 make Tropics the current stage
            // of the route.
            progress.progressPoints = new[] { Point("Shore"), Point("Tropics"), Point("Alpine") };
            progress.maxProgressPointReached = 1;

            // A 48-minute day with 24 game hours gives 2 real minutes per game hour; 14.5 is
            // 14:30, inside the 5 to 21 daytime.
            var clock = root.AddComponent<DayNightManager>();
            clock.dayLengthInMinutes = 48f;
            clock.timeOfDay = 14.5f;
            clock.dayStart = 5f;
            clock.dayEnd = 21f;
            clock.dayCount = 2;

            // Two origins with currentID 1 let the fog case that sets currentID to 0 change it.
            // The 200 s maximum wait minus the 55.3 s already waited leaves 144.7 s.
            Fog = root.AddComponent<OrbFogHandler>();
            Fog.origins = new[] { Child("Origin0", 0f).AddComponent<FogSphereOrigin>(), Child("Origin1", 0f).AddComponent<FogSphereOrigin>() };
            Fog.currentID = 1;
            Fog.sphere = Child("FogSphere", 0f).AddComponent<FogSphere>();
            Fog.maxWaitTime = 200f;
            Fog.currentWaitTime = 55.3f;
            Fog.PlayersAreResting = true;

            // Lava is tied to the Tropics segment, which is the current one. The surface starts at
            // 382.3 with the top at 600; from startHeight 400, that is 200 m over a travelTime of
            // 400 s.
            Lava = Child("Lava", 0f).AddComponent<LavaRising>();
            Lava.requiredSegment = Segment.Tropics;
            Lava.lava = Child("Surface", 382.3f).transform;
            Lava.topTransform = Child("Top", 600f).transform;
            Lava.startHeight = 400f;
            Lava.travelTime = 400f;
            Lava.started = true;
        }

        public OrbFogHandler Fog { get; }
        public LavaRising Lava { get; }

        /// <summary>
        /// The child is parented without keeping its world pose and is then given a world height y;
        /// since root sits at the origin, y is also its local height, and destroying root removes
        /// the child too.
        /// </summary>
        private GameObject Child(string name, float y)
        {
            var child = new GameObject(name);
            child.transform.SetParent(root.transform, false);
            child.transform.position = new Vector3(0f, y, 0f);
            return child;
        }

        /// <summary>
        /// Each progress point gets its title and a transform at height 0 under root.
        /// </summary>
        private MountainProgressHandler.ProgressPoint Point(string title) =>
            new() { localizedTitle = title, transform = Child(title, 0f).transform };

        /// <summary>
        /// Destroying root first removes every component the constructor added; the statics, the
        /// panel mode, the label, the scout's position and the scene name are then set back to what
        /// was saved.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(root);
            RunManager.Instance = oldRun;
            DayNightManager.instance = oldClock;
            InfoPanelFeature.Mode.Value = oldMode;
            game.Gui.interactNameText = oldInteractText;
            game.Scout.transform.position = scoutAt;
            SceneManager.SetActiveSceneName(scene);
        }
    }
}
