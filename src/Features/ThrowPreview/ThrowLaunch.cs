/*
 * Builds the starting state of a simulated throw from the held item's current pose and velocity,
 * the thrower's charge and where they are looking. Backpacks start a little higher and drop their
 * hand velocity.
 */
using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

// The state a held item leaves the hand with when thrown at a given charge.
internal readonly struct ThrowLaunch
{
	private const float BackpackLift = 0.25f;
	private const float ForceToVelocity = 0.5f;

	private ThrowLaunch(Vector3 position, Vector3 velocity, Quaternion rotation, Vector3 spin)
	{
		Position = position;
		Velocity = velocity;
		Rotation = rotation;
		Spin = spin;
	}

	public Vector3 Position { get; }
	public Vector3 Velocity { get; }
	public Quaternion Rotation { get; }
	public Vector3 Spin { get; }

	public static ThrowLaunch FromHeld(Character thrower, Item item, float charge)
	{
		var items = thrower.refs.items;
		// Charge scales force linearly between the thrower's minimum and maximum; for example min
		// 10, max 30 and charge 0.5 give 20, and a charge of zero gives no push at all.
		var force = charge > 0f ? items.minThrowForce + (items.maxThrowForce - items.minThrowForce) * charge : 0f;

		var position = item.transform.position;
		var velocity = item.rig.linearVelocity;
		if (item is Backpack)
		{
			position += BackpackLift * Vector3.up;
			velocity = Vector3.zero;
		}

		var look = HelperFunctions.LookToDirection(thrower.data.lookValues, Vector3.forward).normalized;
		velocity += look * (force * ForceToVelocity * item.throwForceMultiplier);

		// Spin turns about the horizontal axis across the look direction; items tagged NoSpin
		// launch without any.
		var spin = (item.itemTags & ItemTags.NoSpin) != 0
			? Vector3.zero
			: Vector3.Cross(look, Vector3.up) * (force * ForceToVelocity);

		return new ThrowLaunch(position, velocity, item.transform.rotation, spin);
	}
}
