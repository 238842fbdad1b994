/*
 * Tests the teammate locator labels. A tap of H shows one HUD label per visible character for
 * eight seconds; in hold mode, labels show only while H is held. Scene places a camera behind the
 * fixture's scout, looking along +z, and places characters by z offset, so distance, and whether
 * someone is behind the camera, follow from z alone. Labels are found by the name
 * PeakSuite_Locator and read as raw rich text.
 */
using System;
using System.Linq;
using PeakSuite.Core;
using PeakSuite.Features.PlayerLocator;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class PlayerLocatorTests(Game game)
{
    [Fact]
    public void TapHShowsATeammatesNameAndDistanceForEightSeconds()
    {
        using var view = new Scene(game);
        // Alice 23.6 units ahead shows as 24 m, rounded to whole metres.
        view.Scout("Alice", 23.6f);

        Game.Tap(Key.H);
        Assert.Equal(new[] { "Alice\n<size=80%>24 m</size>" }, Shown());
        // Still shown after 7.9 s, and gone once 8.1 s have passed.
        Game.Run(7.9f);
        Assert.Single(Shown());
        Game.Run(0.2f);
        Assert.Empty(Shown());
    }

    /// <summary>
    /// The state tag and warning colour of a passed-out teammate, a dead one placed at their body, an
    /// asleep zombie named after the player it was turned from (who gets no label of their own), a
    /// zombie out of range and a teammate behind the camera.
    /// </summary>
    [Fact]
    public void TagsStatesAndSkipsTurnedPlayersFarZombiesAndThoseBehindTheCamera()
    {
        using var view = new Scene(game);
        // Bob, passed out at 57.2, reads 57 m with a passed out tag.
        view.Scout("Bob", 57.2f).data.fullyPassedOut = true;
        Character dave = view.Scout("Dave", 5f);
        dave.data.zombified = true;
        // Dave's owner is set to the zombie's override player, so Dave gets no label and the
        // zombie is named after him.
        dave.photonView.Owner = view.Zombie("Near", 41.4f, "Dave").refs.customization.overridePhotonPlayer;
        Character eve = view.Scout("Eve", 3f);
        eve.Die();
        // Eve dies 3 units away, but her skeleton lies at 30, and her label reads 30 m.
        view.Skeleton(eve, 30f);
        // At 150 units, this zombie is out of range.
        view.Zombie("Far", 150f, "Erin");
        // Carol at -30 is 20 units behind the camera at -10.
        view.Scout("Carol", -30f);

        Game.Tap(Key.H);

        // Sorting with ordinal comparison makes the check independent of the order in which labels
        // were created.
        Assert.Equal(new[]
            {
                "Bob\n<size=80%>57 m · passed out</size>",
                "Eve\n<size=80%>30 m · dead</size>",
                "Zombie (Dave)\n<size=80%>41 m · asleep</size>",
            },
            Shown().OrderBy(text => text, StringComparer.Ordinal));
        Assert.Equal(HudStyle.WithOpacity(HudStyle.WarningText), Label("Bob").color);
        // Waiting 8 s lets the labels expire before the next test.
        Game.Run(8f);
    }

    [Fact]
    public void HoldModeShowsLabelsOnlyWhileHIsHeld()
    {
        using var view = new Scene(game);
        view.Scout("Alice", 23.6f);
        // In hold mode, a 10 s hold keeps the label past the 8 s of a tap, and releasing hides it
        // on the next frame.
        PlayerLocatorFeature.HoldMode.Value = true;
        try
        {
            Keyboard.current.SetKey(Key.H, true);
            Game.Run(10f);
            Assert.Single(Shown());
            Keyboard.current.SetKey(Key.H, false);
            Game.Frame();
            Assert.Empty(Shown());
        }
        finally
        {
            Keyboard.current.SetKey(Key.H, false);
            PlayerLocatorFeature.HoldMode.Value = false;
        }
    }

    private static TextMeshProUGUI[] Labels() => HudRoot.Current.GetComponentsInChildren<TextMeshProUGUI>(true)
        .Where(label => label.name == "PeakSuite_Locator" && label.gameObject.activeSelf).ToArray();

    private static string[] Shown() => Labels().Select(label => label.text).ToArray();

    /// <summary>
    /// Single throws unless exactly one shown label starts with that name followed by a line break.
    /// </summary>
    private static TextMeshProUGUI Label(string name) => Labels().Single(label => label.text.StartsWith(name + "\n", StringComparison.Ordinal));

    /// <summary>
    /// A camera 10 units behind the fixture's scout looking along +z, a font holding '·', and the
    /// characters placed along z; all put back on dispose.
    /// </summary>
    private sealed class Scene : IDisposable
    {
        private readonly Game game;
        private readonly GameObject root = new("LocatorScene");
        /// <summary>
        /// Camera.main is captured when the scene is built and restored on dispose.
        /// </summary>
        private readonly Camera oldCamera = Camera.main;
        private readonly TextMeshProUGUI oldInteractText;

        public Scene(Game game)
        {
            this.game = game;
            var camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.SetParent(root.transform, false);
            camera.transform.position = game.Scout.Center + new Vector3(0f, 0f, -10f);
            Camera.main = camera;

            // The game's interact name label is swapped for this scene's own label, and the old
            // one is restored on dispose.
            oldInteractText = game.Gui.interactNameText;
            var fontLabel = new GameObject("InteractName").AddComponent<TextMeshProUGUI>();
            fontLabel.transform.SetParent(root.transform, false);
            fontLabel.font = new TMP_FontAsset("abcdefghijklmnopqrstuvwxyz ·");
            game.Gui.interactNameText = fontLabel;
        }

        public Character Scout(string name, float z)
        {
            Character scout = Game.NewScout(name);
            scout.transform.SetParent(root.transform, false);
            scout.transform.position = game.Scout.Center + new Vector3(0f, 0f, z);
            return scout;
        }

        public void Skeleton(Character of, float z)
        {
            var body = new GameObject("Skeleton").AddComponent<Skelleton>();
            body.transform.SetParent(root.transform, false);
            body.transform.position = game.Scout.Center + new Vector3(0f, 0f, z);
            body.spawnedFromCharacter = of;
            // hip is set to the skeleton's own transform, so its position is where the test placed
            // it.
            body.hip = body.transform;
        }

        public Character Zombie(string name, float z, string turnedFrom)
        {
            Character zombie = Scout(name, z);
            zombie.gameObject.AddComponent<MushroomZombie>().currentState = MushroomZombie.State.Asleep;
            zombie.isZombie = true;
            zombie.isBot = true;
            // turnedFrom becomes the override player's name, which the zombie's label shows in
            // brackets.
            zombie.refs.customization.overridePhotonPlayer = new Photon.Realtime.Player(turnedFrom, 7);
            return zombie;
        }

        public void Dispose()
        {
            Camera.main = oldCamera;
            game.Gui.interactNameText = oldInteractText;
            // Destroying the root removes every object the scene made, and a frame lets the HUD
            // drop their labels.
            UnityEngine.Object.DestroyImmediate(root);
            Game.Frame();
        }
    }
}
