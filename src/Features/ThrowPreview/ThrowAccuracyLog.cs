using System.Globalization;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

/// <summary>
/// How close the preview was, for checking it against real throws. A landing is verified
/// without any trap item: the preview marks one point, <see cref="ItemImpactSFX"/> reports
/// where that same item then lands, and the gap is logged when it learns both.
///
/// A magic bean's vine is verified the same way: the vine about to plant is compared with
/// the one the planted bean grows — its length, its direction, and whether it can be walked.
/// </summary>
internal static class ThrowAccuracyLog
{
    /// <summary>
    /// An aim older than this at spawn time is treated as a different throw and not matched.
    /// </summary>
    private const float ReleaseWindowSeconds = 0.5f;

    /// <summary>
    /// The aim this charge was still holding when it let go. The net sends a throw as it
    /// happens, later than this panel last redrew in charging, so this snapshot lets the
    /// spawn be matched with the preview the player actually released on.
    /// </summary>
    private static Aim? lastAim;

    /// <summary>The thrown throw waiting for its impact report, and what the net did with it.</summary>
    private static Flight? flight;

    public static void Aimed(string itemName, float charge, ThrowImpact? impact,
        float flightSeconds, VinePrediction? vine)
    {
        // Overwritten on every redraw while charging, so the last one before release is what
        // Spawned sees.
        lastAim = new Aim(itemName, charge, impact?.Point, flightSeconds, vine, Time.time);
    }

    public static void Spawned(Item item)
    {
        // Only the local player's own throws are checked; anyone else's spawn is ignored.
        if (item.lastThrownCharacter == null || item.lastThrownCharacter != Character.localCharacter)
        {
            return;
        }

        if (lastAim is not { } aim || Time.time - aim.At > ReleaseWindowSeconds)
        {
            return;
        }

        // Cleared so one aim is matched with at most one spawned item.
        lastAim = null;
        flight = new Flight(item, aim, Time.time);
    }

    public static void Collided(Item item, Collision collision)
    {
        // Only the first contact with contacts of the tracked item counts; later bounces are
        // ignored.
        if (flight is not { } current || current.HasLanded || item == null || item != current.Item
            || collision.contactCount == 0)
        {
            return;
        }

        // Dropped here unless a vine is still to be checked, in which case it waits for Planted.
        flight = current.WithLanded();

        var aim = current.Aim;
        float seconds = Time.time - current.SpawnedAt;
        // The first contact point stands for where it landed, even if it bounces or rolls on.
        var point = collision.GetContact(0).point;

        string result = aim.Point is { } predicted
            ? "landed " + Meters(Vector3.Distance(predicted, point))
              + " from the ring after " + Seconds(seconds)
              + " (predicted " + Seconds(aim.FlightSeconds) + ")"
            : "no landing was predicted within the simulated time; first contact after " + Seconds(seconds);

        Plugin.Log.LogInfo($"[ThrowPreview] Throw check: {aim.ItemName}, charge "
            + aim.Charge.ToString("F2", CultureInfo.InvariantCulture)
            + ", hit " + collision.gameObject.name + " — " + result + ".");
    }

    /// <summary>
    /// Compares the vine the throw predicted with the one the planted bean grows: length,
    /// whether it can be walked, direction, and where it starts.
    /// </summary>
    public static void Planted(MagicBean bean, in VinePrediction actual)
    {
        // Only a bean whose throw carried a vine prediction is compared; anything else leaves the
        // flight waiting.
        if (flight is not { } current || current.Item == null
            || current.Item != bean.item || current.Aim.Vine is not { } predicted)
        {
            return;
        }

        // Cleared before logging, so each throw yields at most one vine check.
        flight = null;

        Plugin.Log.LogInfo($"[ThrowPreview] Vine check: predicted {Meters(predicted.Length)} "
            + Walk(predicted.IsWalkable) + ", actual " + Meters(actual.Length) + " "
            + Walk(actual.IsWalkable) + ", directions "
            + Vector3.Angle(predicted.Direction, actual.Direction)
                .ToString("F1", CultureInfo.InvariantCulture)
            + "° apart, starts "
            + Meters(Vector3.Distance(predicted.Start, actual.Start)) + " apart.");
    }

    private static string Meters(float units) =>
        HudFormat.WorldToMeters(units).ToString("F2", CultureInfo.InvariantCulture) + " m";

    private static string Seconds(float seconds) =>
        seconds.ToString("F2", CultureInfo.InvariantCulture) + " s";
    
    private static string Walk(bool isWalkable) => isWalkable ? "walkable" : "climb";

    /// <summary>
    /// A snapshot of the preview at one redraw; At is the Time.time it was taken.
    /// </summary>
    private readonly struct Aim
    {
        public Aim(string itemName, float charge, Vector3? point, float flightSeconds,
            VinePrediction? vine, float at)
        {
            ItemName = itemName;
            Charge = charge;
            Point = point;
            FlightSeconds = flightSeconds;
            Vine = vine;
            At = at;
        }

        public string ItemName { get; }

        public float Charge { get; }

        public Vector3? Point { get; }

        public float FlightSeconds { get; }

        public VinePrediction? Vine { get; }

        public float At { get; }
    }

    /// <summary>
    /// HasLanded is set once the landing gap is logged, so the vine check alone remains.
    /// </summary>
    private readonly struct Flight(Item item, Aim aim, float spawnedAt, bool hasLanded = false)
    {
        public Item Item { get; } = item;

        public Aim Aim { get; } = aim;

        public float SpawnedAt { get; } = spawnedAt;

        public bool HasLanded { get; } = hasLanded;

        /// <summary>
        /// Keeps waiting once its own landing is spent, for the vine check still to come.
        /// </summary>
        public Flight? WithLanded() => Aim.Vine.HasValue ? new Flight(Item, Aim, SpawnedAt, hasLanded: true) : null;
    }
}
