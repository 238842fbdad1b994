using System.Collections.Generic;
using Peak;
using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

// Plays a throw forward on scratch state, using the game's own motion and collision
// rules. Nothing here runs the real item: every value is copied in and thrown away, so a
// simulation can never disturb what is actually in play.
//
// Gravity and forces are accumulated once per fixed step, drag is applied as a multiplier
// each step, and the path is collision-tested every few steps.
internal sealed class ThrowSimulator
{
	private const float MaxSeconds = 6f;
	private const int StepsPerSweep = 3;
	private const float ThrowerIgnoredSeconds = 0.5f;
	private const float AntiSphereLift = 1.2f;
	private const float EnvironmentRefreshSeconds = 2f;
	private const float MinSweepDistance = 0.0001f;
	private const float MinSpin = 0.0001f;

	// Reused across calls.
	private readonly RaycastHit[] hits = new RaycastHit[64];
	private readonly List<WindChillZone> windZones = new List<WindChillZone>();
	private readonly List<AntiSphere> antiSpheres = new List<AntiSphere>();
	private float environmentReadAt = float.NegativeInfinity;

	public List<Vector3> Path { get; } = new List<Vector3>();
	public float FlightSeconds { get; private set; }

	/// <summary>
	/// Flies one throw, returning where it comes to rest, or <see langword="null"/> if
	/// nothing is struck within the time limit.
	/// </summary>
	public ThrowImpact? Run(in ThrowLaunch launch, ThrowItemTraits traits, Character thrower)
	{
		Path.Clear();
		FlightSeconds = 0f;

		var dt = Time.fixedDeltaTime;
		if (dt <= 0f)
			return null;

		RefreshEnvironment();

		// Drag as a per-step multiplier: with drag 2 and dt 0.02 each step keeps 96% of the
		// velocity; it is floored at zero so large drag cannot reverse motion.
		var linearDamping = Mathf.Max(0f, 1f - traits.Drag * dt);
		var angularDamping = Mathf.Max(0f, 1f - traits.AngularDrag * dt);

		var position = launch.Position;
		var velocity = launch.Velocity;
		var rotation = launch.Rotation;
		var spin = launch.Spin;

		var segmentStart = 0;
		Path.Add(position);
		// With dt 0.02 this is 300 steps for the six-second limit.
		var steps = Mathf.CeilToInt(MaxSeconds / dt);

		for (var step = 1; step <= steps; step++)
		{
			velocity = (velocity + Acceleration(position, velocity, rotation, traits) * dt) * linearDamping;
			position += velocity * dt;

			if (traits.Frisbee != null)
			{
				// Rotation is only tracked for frisbees, the only force here that depends on
				// orientation.
				spin = Vector3.ClampMagnitude(spin * angularDamping, traits.MaxSpin);
				rotation = Rotate(rotation, spin, dt);
			}

			Path.Add(position);

			// Sweeping every third step keeps the number of casts down; the last step is always
			// swept so the tail of the flight is never skipped.
			if (step % StepsPerSweep != 0 && step != steps)
				continue;

			if (TrySweep(Path[segmentStart], position, traits, thrower, segmentStart * dt,
				out var impact, out var share))
			{
				// The path is cut back to the start of the segment that struck and ends at the
				// sphere centre at contact.
				Path.RemoveRange(segmentStart + 1, Path.Count - segmentStart - 1);
				Path.Add(impact.Center);
				// The share of the segment travelled gives the time of contact; striking halfway
				// through a 3-step segment starting at step 6 gives 7.5 steps.
				FlightSeconds = (segmentStart + share * (step - segmentStart)) * dt;
				return impact;
			}
			segmentStart = step;
		}

		// Nothing struck: the whole time limit was flown.
		FlightSeconds = steps * dt;
		return null;
	}

	// --- The forces, applied once per step.

	private Vector3 Acceleration(
		Vector3 position, Vector3 velocity, Quaternion rotation, ThrowItemTraits traits)
	{
		var gravity = Physics.gravity;
		var acceleration = gravity;

		// Inside an anti-sphere an item without antigrav is lifted; outside one, an
		// antigrav item cancels part of gravity.
		if (IsInAntiSphere(position, traits.Radius))
		{
			if (!traits.HasAntigrav)
				acceleration -= gravity * AntiSphereLift;
		}
		else
		{
			acceleration -= gravity * traits.AntigravIntensity;
		}

		if (traits.Frisbee != null)
			acceleration += FrisbeeLift(traits, traits.Frisbee, velocity, rotation);

		foreach (var zone in windZones)
			acceleration += Wind(zone, position);

		return acceleration;
	}

	// The frisbee's lift: grows with speed and comes from whichever way the disc is
	// facing, divided by mass.
	private static Vector3 FrisbeeLift(
		ThrowItemTraits traits, Frisbee frisbee, Vector3 velocity, Quaternion rotation)
	{
		var up = rotation * traits.FrisbeeLocalUp;
		// speedFactor compares squared speed against velocityForLift, reaching full lift once the
		// squared speed equals it.
		var speedFactor = Mathf.InverseLerp(0f, frisbee.velocityForLift, velocity.sqrMagnitude);
		var facing = Mathf.Clamp01(Vector3.Dot(up, Vector3.up));
		return up * (facing * frisbee.liftForce * speedFactor / traits.Mass);
	}

	// A wind zone's push on an item inside its bounds.
	private static Vector3 Wind(WindChillZone zone, Vector3 position)
	{
		if (zone == null || !zone.isActiveAndEnabled || !zone.windMovesItems || !zone.windZoneBounds.Contains(position))
			return Vector3.zero;

		// With the intensity curve, wind below 0.5 intensity gives no push and 1 gives the full
		// push; 0.75 gives half.
		var scale = zone.useIntensityCurve ? Mathf.Clamp01(zone.windIntensity - 0.5f) * 2f : 1f;
		return zone.currentWindDirection * (zone.windForce * zone.windItemFactor * scale);
	}

	private bool IsInAntiSphere(Vector3 position, float radius)
	{
		// Tests against the collider the sphere actually has.
		foreach (var sphere in antiSpheres)
		{
			if (sphere == null || !sphere.isActiveAndEnabled || sphere.coll == null || !sphere.coll.enabled)
				continue;

			// Only the x scale is used for the sphere radius, and the item's own radius is added
			// so touching counts as inside.
			var reach = sphere.coll.radius * sphere.transform.lossyScale.x + radius;
			if ((position - sphere.coll.bounds.center).sqrMagnitude < reach * reach)
				return true;
		}
		return false;
	}

	// --- Collision: a sphere cast along the segment, minus anything the game itself lets
	// the item pass through.

	private bool TrySweep(
		Vector3 from, Vector3 to, ThrowItemTraits traits, Character thrower, float time,
		out ThrowImpact impact, out float share)
	{
		impact = default;
		share = 0f;

		var delta = to - from;
		var distance = delta.magnitude;
		if (distance < MinSweepDistance)
			return false;

		var direction = delta / distance;
		var count = Physics.SphereCastNonAlloc(
			from, traits.Radius, direction, hits, distance, traits.CollisionMask, QueryTriggerInteraction.Ignore);

		var best = -1;
		for (var i = 0; i < count; i++)
		{
			ref RaycastHit hit = ref hits[i];
			// Unity reports a start-penetrating sphere with all hit data zeroed, and because
			// the sweep follows the flight there is almost always something touching the
			// previous sample. A real segment hit always carries a point and a distance, so
			// treating these as contacts would end the simulation before the item moves at all.
			var unusable = hit.distance <= 0f && hit.point == Vector3.zero;
			if (hit.collider == null || unusable || IsIgnored(hit.collider, traits.Item, thrower, time))
				continue;
			if (best < 0 || hit.distance < hits[best].distance)
				best = i;
		}

		if (best < 0)
			return false;

		ref RaycastHit first = ref hits[best];
		impact = new ThrowImpact(first.point, first.normal, from + direction * first.distance, first.collider);
		share = first.distance / distance;
		return true;
	}

	private static bool IsIgnored(Collider collider, Item held, Character thrower, float time)
	{
		if (Item.TryGetItemFromCollider(collider, out var item) && item == held)
			return true;

		// The thrower is ignored for the first half second: the item starts inside them.
		return time < ThrowerIgnoredSeconds
			&& CharacterRagdoll.TryGetCharacterFromCollider(collider, out var character)
			&& character == thrower;
	}

	private static Quaternion Rotate(Quaternion rotation, Vector3 spin, float dt)
	{
		var speed = spin.magnitude;
		if (speed < MinSpin)
			return rotation;
		// Spin is in radians per second and AngleAxis takes degrees, hence the conversion.
		return Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, spin / speed) * rotation;
	}

	private void RefreshEnvironment()
	{
		// Zones and spheres barely ever move, but searching for them is not free, so it
		// happens at most every two seconds instead of every preview frame.
		if (Time.time - environmentReadAt < EnvironmentRefreshSeconds)
			return;
		environmentReadAt = Time.time;

		windZones.Clear();
		windZones.AddRange(Object.FindObjectsByType<WindChillZone>(FindObjectsSortMode.None));
		antiSpheres.Clear();
		antiSpheres.AddRange(Object.FindObjectsByType<AntiSphere>(FindObjectsSortMode.None));
	}
}
