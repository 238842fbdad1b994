/*
 * Reads the current run out of the game's singletons on each call and returns plain values for the
 * info panel. Each reader returns null when an object it needs is missing or an index is out of
 * range, so callers must handle absent data. Three readonly structs carry the day/night, fog and
 * rising-field results. The only state kept between calls is the trio of tracked fields, which
 * Waited uses to keep a rising field's wait counting on clients that are not the master.
 */
using System;
using System.Collections.Generic;
using PeakSuite.Core;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;

namespace PeakSuite.Features.InfoPanel
{
    /// <summary>
    /// Reads the state of the current run for the info panel: map, height, next goal, route,
    /// day and night, fog and rising fields.
    /// </summary>
    internal static class RunInfo
    {
        /// <summary>
        /// Stripped from the scene name, so "Level_X" gives "X"; other scene names are returned
        /// whole.
        /// </summary>
        private const string LevelPrefix = "Level_";

        /// <summary>
        /// The field whose wait is being counted, its last seen wait value and the Time.time at
        /// which that value was seen.
        /// </summary>
        private static LavaRising trackedField;
        private static float trackedWaited;
        private static float trackedSince;

        public static bool InRun => MapHandler.ExistsAndInitialized && RunManager.Instance != null;

        public static float ElapsedSeconds => RunManager.Instance != null ? RunManager.Instance.TimeSinceRunStarted : 0f;

        public static string MapName()
        {
            var map = Singleton<MapHandler>.Instance;
            if (map == null) return null;

            string scene = map.gameObject.scene.name;
            return scene.StartsWith(LevelPrefix, StringComparison.Ordinal) ? scene.Substring(LevelPrefix.Length) : scene;
        }

        public static float HeightMeters(Character character) => character.refs.stats.heightInMeters;

        // The campfire of the current segment, else the next progress point (with its title).
        public static (string Title, float Meters)? NextGoal()
        {
            var map = Singleton<MapHandler>.Instance;
            // Guards the segment index so the array lookup below cannot throw.
            if (map == null || map.segments == null || map.currentSegment < 0 || map.currentSegment >= map.segments.Length)
                return null;

            var campfireRoot = map.segments[map.currentSegment].segmentCampfire;
            // Passing true also finds a campfire on an inactive child.
            var campfire = campfireRoot != null ? campfireRoot.GetComponentInChildren<Campfire>(true) : null;
            if (campfire != null)
                return (null, HudFormat.WorldToMeters(campfire.transform.position.y));

            var progress = Singleton<MountainProgressHandler>.Instance;
            if (progress == null || progress.progressPoints == null) return null;

            // The point after the highest one reached: with 2 reached it is point 3, and once the
            // last point is reached, next equals Length and the method returns null.
            int next = progress.maxProgressPointReached + 1;
            if (next < 0 || next >= progress.progressPoints.Length || progress.progressPoints[next].transform == null)
                return null;

            var point = progress.progressPoints[next];
            return (point.localizedTitle, HudFormat.WorldToMeters(point.transform.position.y));
        }

        public static (IReadOnlyList<string> Names, int Current)? Route()
        {
            var progress = Singleton<MountainProgressHandler>.Instance;
            var map = Singleton<MapHandler>.Instance;
            if (progress == null || map == null || progress.progressPoints == null || progress.progressPoints.Length == 0)
                return null;

            // The extra capacity leaves room for the area name that may be appended below.
            var names = new List<string>(progress.progressPoints.Length + 1);
            foreach (var point in progress.progressPoints) names.Add(point.localizedTitle);

            // The clamp keeps the index inside the list, so a reached value of -1 marks the first
            // point.
            int current = Mathf.Clamp(progress.maxProgressPointReached, 0, names.Count - 1);
            // In the nadir, a localized area name is appended and marked current, whatever
            // progress says.
            if (map.inNadir)
            {
                names.Add(LocalizedText.GetText("AREA_VOID", true));
                current = names.Count - 1;
            }

            return (names, current);
        }

        public static DayNightState? DayNight()
        {
            var dayNight = DayNightManager.instance;
            if (dayNight == null || dayNight.dayLengthInMinutes <= 0f) return null;

            // Real seconds per in-game hour: a 24-minute day gives 60.
            float secondsPerHour = dayNight.dayLengthInMinutes * 60f / 24f;
            float hour = dayNight.timeOfDay;
            bool isDay = hour >= dayNight.dayStart && hour < dayNight.dayEnd;
            // Repeat wraps across midnight: with dayStart 6 and hour 22, Repeat(-16, 24) gives 8
            // hours, so 480 seconds at 60 per hour.
            float hoursToSwitch = isDay ? dayNight.dayEnd - hour : Mathf.Repeat(dayNight.dayStart - hour, 24f);

            var progress = Singleton<MountainProgressHandler>.Instance;
            // A cold night needs night, the ascent's cold-night setting and fewer than 3 progress
            // points reached.
            bool isColdNight = !isDay && Ascents.isNightCold && progress != null && progress.maxProgressPointReached < 3;
            return new DayNightState(dayNight.dayCount, hour, isDay, hoursToSwitch * secondsPerHour, isColdNight);
        }

        public static FogState? Fog(Character character)
        {
            var fog = Singleton<OrbFogHandler>.Instance;
            // Null when fog is off in this ascent, the current origin index is out of range, or
            // that origin disables fog.
            if (fog == null || !Ascents.fogEnabled || fog.origins == null || fog.currentID < 0
                || fog.currentID >= fog.origins.Length || fog.origins[fog.currentID] == null
                || fog.origins[fog.currentID].disableFog) return null;

            // Once the fog has arrived there is no countdown, so Filling is reported with zero
            // seconds.
            if (fog.hasArrived) return new FogState(FogPhase.Filling, 0f, false);

            if (!fog.isMoving)
            {
                // Below these conditions the wait is reported as WaitingForTeam.
                bool counting = Ascents.currentAscent >= 0 && fog.currentID > 0;
                return new FogState(counting ? FogPhase.Waiting : FogPhase.WaitingForTeam,
                    Mathf.Max(0f, fog.maxWaitTime - fog.currentWaitTime), fog.PlayersAreResting);
            }

            // A zero speed would divide by zero below.
            if (fog.sphere == null || fog.speed <= 0f) return null;

            // Sphere size minus the character's distance from the fog point: with size 100 and the
            // character 40 away, 60 remains, and at speed 2 that is 30 seconds; zero or less means
            // the character is outside the sphere.
            float distance = fog.currentSize - Vector3.Distance(fog.sphere.fogPoint, character.Center);
            return distance <= 0f
                ? new FogState(FogPhase.Engulfed, 0f, false)
                : new FogState(FogPhase.Approaching, distance / fog.speed, false);
        }

        // The first active rising field of the current segment.
        public static RisingState? Rising(Character character)
        {
            var map = Singleton<MapHandler>.Instance;
            if (map == null) return null;

            var segment = map.GetCurrentSegment();
            // The first match in ALL_LAVA order wins.
            foreach (var rising in LavaRising.ALL_LAVA)
            {
                if (rising != null && rising.isActiveAndEnabled && rising.requiredSegment == segment
                    && rising.topTransform != null)
                    return ReadRising(rising, character);
            }

            return null;
        }

        private static RisingState ReadRising(LavaRising rising, Character character)
        {
            var kind = rising.risingFieldType;
            if (rising.ended)
                return new RisingState(kind, RisingPhase.Risen, 0f, HudFormat.WorldToMeters(rising.topTransform.position.y));

            if (rising.started)
            {
                // Without a lava transform the surface is taken to still be at the start height.
                float surface = rising.lava != null ? rising.lava.position.y : rising.startHeight;
                // Linear speed from start to top: start 10, top 70 and travel time 120 give 0.5
                // units per second, so hips 20 units above the surface give 40 seconds.
                float speed = rising.travelTime > 0f ? (rising.topTransform.position.y - rising.startHeight) / rising.travelTime : 0f;
                float above = character.HipPos().y - surface;
                // With the hips at or below the surface the phase is AboveYou and the seconds stay
                // zero.
                var phase = above <= 0f ? RisingPhase.AboveYou : RisingPhase.Rising;
                float seconds = above > 0f && speed > 0f ? above / speed : 0f;
                return new RisingState(kind, phase, seconds, HudFormat.WorldToMeters(surface));
            }

            // A field that has not begun waiting is Dormant with no time or height.
            if (rising.secondsWaitedToStart <= 0f) return new RisingState(kind, RisingPhase.Dormant, 0f, 0f);

            // The remaining wait is clamped at zero.
            return new RisingState(kind, RisingPhase.Waiting, Mathf.Max(0f, rising.initialWaitTime - Waited(rising)), 0f);
        }

        // Off the master client, count on locally from the last value that changed.
        private static float Waited(LavaRising rising)
        {
            // The master client's own value is read directly.
            if (PhotonNetwork.IsMasterClient) return rising.secondsWaitedToStart;

            // A new field or a changed value resets the baseline; otherwise local time is added,
            // so a value of 5 seen at time 100 reads as 8 at time 103.
            if (rising != trackedField || !Mathf.Approximately(rising.secondsWaitedToStart, trackedWaited))
            {
                trackedField = rising;
                trackedWaited = rising.secondsWaitedToStart;
                trackedSince = Time.time;
            }

            return trackedWaited + (Time.time - trackedSince);
        }
    }

    /// <summary>
    /// SecondsToSwitch is in real seconds until day and night flip.
    /// </summary>
    internal readonly struct DayNightState
    {
        public DayNightState(int day, float hour, bool isDay, float secondsToSwitch, bool isColdNight)
        {
            Day = day;
            Hour = hour;
            IsDay = isDay;
            SecondsToSwitch = secondsToSwitch;
            IsColdNight = isColdNight;
        }

        public int Day { get; }
        public float Hour { get; }
        public bool IsDay { get; }
        public float SecondsToSwitch { get; }
        public bool IsColdNight { get; }
    }

    /// <summary>
    /// Seconds is the time left in the given phase; it is zero for Filling and Engulfed.
    /// </summary>
    internal readonly struct FogState
    {
        public FogState(FogPhase phase, float seconds, bool isPaused)
        {
            Phase = phase;
            Seconds = seconds;
            IsPaused = isPaused;
        }

        public FogPhase Phase { get; }
        public float Seconds { get; }
        public bool IsPaused { get; }
    }

    /// <summary>
    /// SurfaceMeters is zero while the field is dormant or waiting.
    /// </summary>
    internal readonly struct RisingState
    {
        public RisingState(LavaRising.RisingFieldType kind, RisingPhase phase, float seconds, float surfaceMeters)
        {
            Kind = kind;
            Phase = phase;
            Seconds = seconds;
            SurfaceMeters = surfaceMeters;
        }

        public LavaRising.RisingFieldType Kind { get; }
        public RisingPhase Phase { get; }
        public float Seconds { get; }
        public float SurfaceMeters { get; }
    }
}
