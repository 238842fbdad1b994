/*
 * Tests the scoreboard card and the altitude bar. Run puts the fixture's scout at a chosen height,
 * adds a RunManager, MapHandler and MountainProgressHandler under one root, and creates extra
 * scouts there; disposing it releases L and restores the run and the scout's position. The card is
 * read from the HUD by child name. Each ScoutRow's direct labels give its columns, while stamina
 * is a bar with no label of its own, so a row has one text fewer than the header.
 */
using System;
using System.Linq;
using Photon.Pun;
using PeakSuite.Core;
using PeakSuite.Features.Scoreboard;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class ScoreboardTests(Game game)
{
    [Fact]
    public void HoldingLShowsOneRowPerScoutWithTheirCounters()
    {
        using var run = new Run(game, 0f);
        Character alice = run.Scout("Alice", 30f);
        Character bob = run.Scout("Bob", 10f);
        var apple = new GameObject("Apple").AddComponent<Item>();
        apple.holderCharacter = alice;
        // Alice holds the apple and Bob consumes it, so Bob counts one used and Alice one fed.
        apple.Consume(bob);

        Keyboard.current.SetKey(Key.L, true);
        Game.Frame();

        Assert.True(Card.gameObject.activeSelf);
        // 3725 s reads as 01:02:05 (3600 + 120 + 5).
        Assert.Equal(new[] { "Scoreboard", "01:02:05" }, Texts(Card.Find("Title")));
        Assert.Equal(new[] { "Scout", "Stamina", "Height", "Best", "Used", "Fed", "Downs", "Deaths" }, Texts(Card.Find("Header")));
        // Columns after the name: height, best, used, fed, downs, deaths.
        Assert.Equal(new[] { "Alice", "30 m", "30 m", "0", "1", "0", "0" }, Texts(Rows()[0]));
        Assert.Equal(new[] { "Bob", "10 m", "10 m", "1", "0", "0", "0" }, Texts(Rows()[1]));
        // The third row belongs to the fixture's scout.
        Assert.Equal("Scout", Texts(Rows()[2])[0]);

        Keyboard.current.SetKey(Key.L, false);
        Game.Frame();
        Assert.False(Card.gameObject.activeSelf);
    }

    /// <summary>
    /// Downs and deaths come from the game's events, best height is the highest hip height seen,
    /// the dead sink below the living with a dash and no bar, and the master client is tagged.
    /// </summary>
    [Fact]
    public void CountersBestHeightDeadRowAndHostTag()
    {
        using var run = new Run(game, 0f);
        Character alice = run.Scout("Alice", 30f);
        // Making the master client the owner of Alice's view earns her the host tag.
        alice.photonView.Owner = PhotonNetwork.MasterClient;
        alice.data.currentStamina = 0.5f;
        Character bob = run.Scout("Bob", 40f);
        // Bob is seen at 40 first; moving him to 35 afterwards leaves 40 as his best. Setting
        // injury to 1 is then expected to count one down before Die adds a death.
        Game.Frame();
        bob.transform.position = new Vector3(0f, 35f, 0f);
        bob.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Injury, 1f);
        Game.Frame();
        bob.Die();

        Keyboard.current.SetKey(Key.L, true);
        Game.Frame();

        Transform[] rows = Rows();
        Assert.Equal("Bob  <size=75%><color=#" + HudStyle.Hex(HudStyle.BadText) + ">dead</color></size>", Texts(rows[2])[0]);
        // The dead row shows a dash for height, keeps best at 40 m, and counts one down and one
        // death.
        Assert.Equal(new[] { "—", "40 m", "0", "0", "1", "1" }, Texts(rows[2]).Skip(1));
        Assert.False(rows[2].Find("Bar/Replica").gameObject.activeSelf);

        Assert.Equal("Alice  <size=75%><color=#" + HudStyle.Hex(HudStyle.MutedText) + ">host</color></size>", Texts(rows[0])[0]);
        Assert.True(rows[0].Find("Bar/Replica").gameObject.activeSelf);
        // Alice's stamina of 0.5 reads 50.0 on her bar copy.
        Assert.Equal("50.0", rows[0].GetComponentsInChildren<TextMeshProUGUI>(true).Single(label => label.name == "PeakSuite_ReplicaStamina").text);
    }

    [Fact]
    public void WithHoldModeOffATapOpensAndAnotherClosesTheCard()
    {
        using var run = new Run(game, 0f);
        ScoreboardFeature.HoldMode.Value = false;
        try
        {
            Game.Tap(Key.L);
            // A second after the tap the card is still open, so it does not close when the key is
            // released.
            Game.Run(1f);
            Assert.True(Card.gameObject.activeSelf);
            Game.Tap(Key.L);
            Assert.False(Card.gameObject.activeSelf);
        }
        finally
        {
            ScoreboardFeature.HoldMode.Value = true;
        }
    }

    [Fact]
    public void AltitudeBarPinsTheScoutsBetweenTheProgressPoints()
    {
        // On a map running from 0 to 200, the scout at 100 sits at 0.5 of the bar and Bob at 98
        // sits at 0.49.
        using var run = new Run(game, 100f);
        run.Scout("Bob", 98f);
        Game.Frame();

        Transform bar = HudRoot.Current.Find("PeakSuite_AltitudeBar");
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(new[] { "Band_Shore" }, Children(bar.Find("Bands")).Select(band => band.name));
        // The fixture's scout's height is bold and unnamed, while Bob's label carries his name.
        Assert.Equal(new[] { "<b>100 m</b>", "Bob  98 m" }, Texts(bar.Find("Labels")));
        RectTransform[] pins = Children(bar.Find("Pins")).Cast<RectTransform>().ToArray();
        // Pins are placed by anchorMin.y; the fixture's scout's pin is 18 wide and Bob's is 12.
        Assert.Equal(new[] { (0.5f, 18f), (0.49f, 12f) }, pins.Select(pin => (pin.anchorMin.y, pin.sizeDelta.x)));
    }

    private static Transform Card => HudRoot.Current.Find("PeakSuite_Scoreboard");

    /// <summary>
    /// Only active children are returned, in sibling order.
    /// </summary>
    private static Transform[] Children(Transform parent) =>
        Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(child => child.gameObject.activeSelf).ToArray();

    private static Transform[] Rows() => Children(Card).Where(child => child.name == "ScoutRow").ToArray();

    /// <summary>The texts of a row's own labels (not those inside a bar copy), in order.</summary>
    private static string[] Texts(Transform row) =>
        Children(row).Select(child => child.GetComponent<TextMeshProUGUI>()).Where(label => label != null).Select(label => label.text).ToArray();

    /// <summary>
    /// A run 3725 s old on a map whose progress points are Shore at 0 and Peak at 200, with the
    /// fixture's scout at the given height; all put back on dispose.
    /// </summary>
    private sealed class Run : IDisposable
    {
        private readonly Game game;
        private readonly GameObject root = new("ScoreboardRun");
        private readonly RunManager oldRun = RunManager.Instance;
        private readonly Vector3 scoutAt;

        public Run(Game game, float scoutHeight)
        {
            this.game = game;
            // The scout's position is saved for Dispose.
            scoutAt = game.Scout.transform.position;
            game.Scout.transform.position = new Vector3(0f, scoutHeight, 0f);
            // RunManager.Instance is captured by the field initialiser before this component is
            // added, so Dispose can put the earlier one back.
            root.AddComponent<RunManager>().TimeSinceRunStarted = 3725f;
            root.AddComponent<MapHandler>();
            root.AddComponent<MountainProgressHandler>().progressPoints = new[] { Point(Biome.BiomeType.Shore, 0f), Point(Biome.BiomeType.Peak, 200f) };
        }

        public Character Scout(string name, float height)
        {
            Character scout = Game.NewScout(name);
            scout.transform.SetParent(root.transform, false);
            scout.transform.position = new Vector3(0f, height, 0f);
            return scout;
        }

        private MountainProgressHandler.ProgressPoint Point(Biome.BiomeType biome, float height)
        {
            // Each progress point is an object named after its biome and placed at the given
            // height.
            var point = new GameObject(biome.ToString());
            point.transform.SetParent(root.transform, false);
            point.transform.position = new Vector3(0f, height, 0f);
            return new MountainProgressHandler.ProgressPoint { transform = point.transform, biome = biome };
        }

        public void Dispose()
        {
            Keyboard.current.SetKey(Key.L, false);
            UnityEngine.Object.DestroyImmediate(root);
            RunManager.Instance = oldRun;
            game.Scout.transform.position = scoutAt;
            Game.Frame();
        }
    }
}
