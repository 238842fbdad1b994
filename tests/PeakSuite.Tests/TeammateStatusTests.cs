/*
 * Checks the stamina bar replica that the teammate status feature draws under the HUD root for a
 * nearby teammate. WithTeammate places a camera behind the scout and creates a teammate 10 m ahead
 * with 62% stamina and 20% hunger. It runs a tick and then the check, and tears everything down in
 * a finally block, including a frame so the replica can be removed. The tests confirm that the
 * replica carries its own number labels, follows the teammate's values, hides on distance, death
 * or the feature switch, and leaves the game's own bar as it was.
 */
using System.Linq;
using PeakSuite.Core;
using PeakSuite.Features.StaminaNumbers;
using PeakSuite.Features.TeammateStatus;
using TMPro;
using UnityEngine;
using Xunit;
using STATUS = CharacterAfflictions.STATUSTYPE;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class TeammateStatusTests(Game game)
{
    /// <summary>
    /// Returns null when no replica exists, which the first test uses to show that the replica goes
    /// away with the teammate.
    /// </summary>
    private static Transform? Replica() => HudRoot.Current.Find("PeakSuite_TeammateStatus");

    private static string Label(Transform replica, string name) =>
        replica.GetComponentsInChildren<TextMeshProUGUI>(true).Single(l => l.name == name).text;

    /// <summary>A camera behind the scout facing the teammate 10 m ahead; runs <paramref name="check"/>, then removes both.</summary>
    private void WithTeammate(System.Action<Character> check)
    {
        int places = StaminaNumbersFeature.DecimalPlaces.Value;
        var camera = new GameObject("Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 1f, -5f);
        var mate = Game.NewScout("Mate");
        mate.transform.position = game.Scout.Center + new Vector3(0f, 0f, 10f);
        mate.data.currentStamina = 0.62f;
        mate.refs.afflictions.SetStatus(STATUS.Hunger, 0.2f);
        Camera.main = camera;
        StaminaNumbersFeature.DecimalPlaces.Value = 1;
        try
        {
            Game.Run(0.1f);
            check(mate);
        }
        finally
        {
            StaminaNumbersFeature.DecimalPlaces.Value = places;
            Camera.main = null;
            Object.DestroyImmediate(camera.gameObject);
            Object.DestroyImmediate(mate.gameObject);
            Game.Frame();
        }
    }

    [Fact]
    public void TeammateInRangeGetsAReplicaWithNumbersAndTheGameBarIsUntouched()
    {
        var bar = game.Gui.bar;
        // Counted including inactive objects, so any object added under the game's bar would
        // change the total.
        int children = bar.transform.parent.GetComponentsInChildren<Transform>(true).Length;
        WithTeammate(mate =>
        {
            var replica = Replica();
            Assert.NotNull(replica);
            Assert.True(replica!.gameObject.activeSelf);
            // Values show as percent with one decimal: stamina 0.62 gives "62.0" and hunger 0.2
            // gives "20.0".
            Assert.Equal("62.0", Label(replica, "PeakSuite_ReplicaStamina"));
            Assert.Equal("20.0", Label(replica, "PeakSuite_ReplicaHunger"));
            var parts = replica.GetComponentInChildren<StaminaBar>(true);
            var hunger = parts.afflictions.Single(a => a.afflictionType == STATUS.Hunger);
            Assert.True(hunger.gameObject.activeSelf);
            // The teammate has no extra stamina, so that bar segment stays inactive.
            Assert.False(parts.extraBar.gameObject.activeSelf);
            mate.refs.afflictions.SetStatus(STATUS.Hunger, 0.3f);
            Game.Run(0.1f);
            // Segment width follows the value at 600 units per full bar, the local bar's width at
            // stamina 1, so hunger 0.3 gives 180.
            Assert.Equal(180f, hunger.rtf.sizeDelta.x, 2);

            // The game's own bar still shows the local scout (stamina 1, no hunger) with all its parts.
            Assert.True(bar.enabled);
            Assert.Equal(600f, bar.staminaBar.sizeDelta.x);
            Assert.False(bar.afflictions.Single(a => a.afflictionType == STATUS.Hunger).gameObject.activeSelf);
            // The game's bar gains no children, and its own hunger label is still present, reached
            // through the bar's parent.
            Assert.Equal(children, bar.transform.parent.GetComponentsInChildren<Transform>(true).Length);
            Assert.True(bar.transform.parent.GetComponentsInChildren<TextMeshProUGUI>(true)
                .Single(l => l.name == "PeakSuite_Hunger") != null);
        });
        Assert.Null(Replica());
    }

    [Fact]
    public void ReplicaHiddenAtSixtyMetresWhenDeadAndWhenDisabled()
    {
        var feature = Plugin.Features.OfType<TeammateStatusFeature>().Single();
        WithTeammate(mate =>
        {
            var replica = Replica()!;
            // At 60 m the teammate is out of range, so the replica is deactivated on the next
            // frame.
            mate.transform.position = game.Scout.Center + new Vector3(0f, 0f, 60f);
            Game.Frame();
            Assert.False(replica.gameObject.activeSelf);

            mate.transform.position = game.Scout.Center + new Vector3(0f, 0f, 10f);
            mate.data.dead = true;
            Game.Frame();
            Assert.False(replica.gameObject.activeSelf);
            mate.data.dead = false;

            feature.Enabled.Value = false;
            Game.Frame();
            // The feature is re-enabled without a frame in between, so the replica still shows the
            // state from the disabled frame.
            feature.Enabled.Value = true;
            Assert.False(replica.gameObject.activeSelf);
        });
    }
}
