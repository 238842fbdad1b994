/*
 * Holds items in the scout's hand over a flat ground box, charges a throw by holding Q, and checks
 * what the throw preview produces. That covers the path and landing-ring line renderers, the held
 * item being hidden while charging, a logged comparison of the real landing against the
 * prediction, and the vine label for magic beans. The Throwing helper owns the scene it builds and
 * restores the camera, scout position and held item on Dispose, so each test wraps it in using.
 */
using System;
using System.Linq;
using PeakSuite.Core;
using PeakSuite.Features.ThrowPreview;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class ThrowPreviewTests(Game game)
{
    [Fact]
    public void PreviewPredictsTheLanding()
    {
        using var throwing = new Throwing(game, HelperFunctions.TerrainLayer);
        throwing.Hold("Stone");
        throwing.Charge();

        // The path starts at the hand and ends 5.39 m ahead at a height of 0.02, which is the held
        // item's radius above the ground top at y = 0.
        Vector3[] path = Points("PeakSuite_ThrowPath");
        Assert.Equal(new Vector3(0f, 1.5f, 0f), path[0]);
        AssertNear(new Vector3(0f, 0.02f, 5.39f), path[^1]);
        // The ring's centre is taken as the mean of its points, dividing by 32, the point count
        // the ring is expected to have.
        Vector3 ring = Points("PeakSuite_ThrowLanding").Aggregate(Vector3.zero, (sum, p) => sum + p) / 32f;
        AssertNear(new Vector3(0f, 0.04f, 5.39f), ring);
    }

    /// <summary>HideHeldItem turns the item's renderers off while charging and back on after; the throw is checked in the log.</summary>
    [Fact]
    public void HeldItemIsHiddenWhileChargingAndTheLandingIsLogged()
    {
        using var throwing = new Throwing(game, HelperFunctions.TerrainLayer);
        Renderer look = throwing.Hold("Stone").GetComponent<Renderer>();
        throwing.Charge();
        Assert.True(look.forceRenderingOff);

        int logged;
        // Reads are done under a lock on Game.Log, and skipping the earlier count keeps only the
        // lines written during this release.
        lock (Game.Log) logged = Game.Log.Count;
        throwing.Release();
        Assert.False(look.forceRenderingOff);
        string line;
        lock (Game.Log) line = Game.Log.Skip(logged).Single(l => l.Contains("Throw check"));
        // The real landing must be within 0.1 m of the ring and take 0.50 to 0.59 s against a
        // predicted 0.54 s, at the charge of 0.50 from the half-second hold.
        Assert.Matches(@"\[ThrowPreview\] Throw check: Stone, charge 0\.50, hit Ground — landed 0\.0\d m from the ring after 0\.5\d s \(predicted 0\.54 s\)\.$", line);
    }

    /// <summary>
    /// A magic bean aimed at terrain shows its vine (no game font: a plain separator), and keeps showing it
    /// once planted there; aimed off terrain it is marked as not sprouting.
    /// </summary>
    [Fact]
    public void BeanShowsItsVineOnTerrainOnly()
    {
        using (var throwing = new Throwing(game, HelperFunctions.TerrainLayer))
        {
            throwing.HoldBean();
            throwing.Charge();
            // Without the game font, the label uses " | " as its separator.
            Assert.Equal("Vine 20 m | climb it", Label("PeakSuite_VineLabel"));

            throwing.Release();
            // The 1.5 s after release covers the 1 s planting time, and the label is still shown
            // once the bean has planted.
            Game.Run(1.5f);
            Assert.Equal("Vine 20 m | climb it", Label("PeakSuite_VineLabel"));
        }

        // Layer 0 is Unity's default layer rather than the terrain layer, so the bean is marked as
        // not sprouting and no vine label is active.
        using (var throwing = new Throwing(game, 0))
        {
            throwing.HoldBean();
            throwing.Charge();
            Assert.Equal("won't sprout here", Label("PeakSuite_ThrowLandingNote"));
            Assert.DoesNotContain(HudRoot.Current.GetComponentsInChildren<TextMeshProUGUI>(),
                l => l.name == "PeakSuite_VineLabel" && l.gameObject.activeInHierarchy);
        }
    }

    /// <summary>
    /// Only active labels count, since a hidden label with the same name may remain under the root.
    /// </summary>
    private static string Label(string name) => HudRoot.Current.GetComponentsInChildren<TextMeshProUGUI>()
        .Single(l => l.name == name && l.gameObject.activeInHierarchy).text;

    private static Vector3[] Points(string line)
    {
        LineRenderer renderer = UnityEngine.Object.FindObjectsByType<LineRenderer>(FindObjectsSortMode.None)
            .Single(r => r.gameObject.name == line && r.gameObject.activeInHierarchy);
        var points = new Vector3[renderer.positionCount];
        renderer.GetPositions(points);
        return points;
    }

    private static void AssertNear(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");

    /// <summary>
    /// A ground box on the given layer with its top at y = 0, a camera behind the scout, and the scout
    /// standing so its hand is at (0, 1.5, 0), looking along +z; Hold puts a 2 cm item with no drag in
    /// that hand. Dispose takes it all down.
    /// </summary>
    private sealed class Throwing : IDisposable
    {
        private readonly Game game;
        private readonly GameObject ground = new("Ground");
        private readonly GameObject eye = new("Eye");
        /// <summary>
        /// Captured when the helper is created, so Dispose can put back whichever camera was main
        /// before.
        /// </summary>
        private readonly Camera oldCamera = Camera.main;
        private readonly Vector3 scoutAt;
        /// <summary>
        /// Set by Hold, and stays null if nothing was held, which Dispose checks before destroying
        /// it.
        /// </summary>
        private Item item;

        public Throwing(Game game, int groundLayer)
        {
            this.game = game;
            ground.layer = groundLayer;
            var box = ground.AddComponent<BoxCollider>();
            // A centre at y = -0.5 with a height of 1 puts the top face at y = 0, across a 100 m
            // square.
            box.center = new Vector3(0f, -0.5f, 0f);
            box.size = new Vector3(100f, 1f, 100f);
            eye.transform.position = new Vector3(0f, 5f, -10f);
            Camera.main = eye.AddComponent<Camera>();
            scoutAt = game.Scout.transform.position;
            // The scout's old position is saved first so Dispose can move it back.
            game.Scout.transform.position = new Vector3(0f, 1.5f, -0.5f);
        }

        public Item Hold(string name)
        {
            item = new GameObject(name).AddComponent<Item>();
            item.gameObject.AddComponent<Rigidbody>();
            item.gameObject.AddComponent<SphereCollider>().radius = 0.02f;
            item.gameObject.AddComponent<Renderer>();
            item.gameObject.AddComponent<ItemImpactSFX>();
            item.holderCharacter = game.Scout;
            // Marks the item as held by the scout and makes it the scout's current item.
            item.itemState = ItemState.Held;
            game.Scout.data.currentItem = item;
            return item;
        }

        public Item HoldBean()
        {
            Item bean = Hold("Magic Bean");
            var magic = bean.gameObject.AddComponent<MagicBean>();
            // The vine prefab is a child of the bean and is kept inactive; its 20 m maximum length
            // is the figure the label shows.
            magic.plantPrefab = new GameObject("Vine").AddComponent<MagicBeanVine>();
            magic.plantPrefab.transform.SetParent(bean.transform, false);
            magic.plantPrefab.gameObject.SetActive(false);
            magic.plantPrefab.maxLength = 20f;
            magic.snapToVerticalAngle = 30f;
            magic.timeToPlant = 1f;
            return bean;
        }

        /// <summary>Holds Q for half a second: charge 0.5.</summary>
        public void Charge()
        {
            Keyboard.current.SetKey(Key.Q, true);
            // One 0.5 s frame with Q down gives a charge of 0.5.
            Game.Frame(0.5f);
        }

        public void Release()
        {
            Keyboard.current.SetKey(Key.Q, false);
            // One second after letting go gives the throw time to land and be logged.
            Game.Run(1f);
        }

        public void Dispose()
        {
            Keyboard.current.SetKey(Key.Q, false);
            // Clears the current item only if it is still this one, then zeroes the charge and
            // runs a frame with nothing held before the item is destroyed.
            if (game.Scout.data.currentItem == item) game.Scout.data.currentItem = null;
            game.Scout.refs.items.throwChargeLevel = 0f;
            Game.Frame();
            if (item != null) UnityEngine.Object.DestroyImmediate(item.gameObject);
            UnityEngine.Object.DestroyImmediate(ground);
            // Runs another frame after the ground is removed, before the camera is destroyed and
            // the old main camera and scout position come back.
            Game.Frame();
            UnityEngine.Object.DestroyImmediate(eye);
            Camera.main = oldCamera;
            game.Scout.transform.position = scoutAt;
        }
    }
}
