using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

// The steering properties of one item, gathered once per item so the simulator has
// no Unity lookups in its hot loop.
internal sealed class ThrowItemTraits
{
	private const float MinRadius = 0.02f;
	private const float MaxRadius = 0.3f;
	private const int LayerCount = 32;

	/// <summary>
	/// The cache is per layer and static, so each layer's mask is computed once for the session.
	/// </summary>
	private static readonly int?[] MaskByLayer = new int?[LayerCount];

	public ThrowItemTraits(Item item)
	{
		Item = item;
		Name = item.name;
		CollisionMask = CollisionMaskFor(item.gameObject.layer);
		Radius = RadiusOf(item);
		Drag = item.rig.linearDamping;
		AngularDrag = item.rig.angularDamping;
		MaxSpin = item.rig.maxAngularVelocity;
		// Mass is floored so that dividing by it in the frisbee lift never divides by zero.
		Mass = Mathf.Max(item.rig.mass, 0.0001f);

		var antigrav = item.GetComponent<Antigrav>();
		HasAntigrav = antigrav != null;
		AntigravIntensity = antigrav != null ? antigrav.intensity : 0f;

		var frisbee = item.GetComponentInChildren<Frisbee>();
		// The explicit null test turns a destroyed Unity object into a real null, so later plain
		// null checks hold.
		Frisbee = frisbee != null ? frisbee : null;
		// Projected from the root: the frisbee sits on its own child transform.
		FrisbeeLocalUp = frisbee != null
			? Quaternion.Inverse(item.transform.rotation) * frisbee.transform.up
			: Vector3.up;

		var bean = item.GetComponent<MagicBean>();
		Bean = bean != null ? bean : null;
	}

	public Item Item { get; }
	public string Name { get; }
	public int CollisionMask { get; }
	public float Radius { get; }
	public float Drag { get; }
	public float AngularDrag { get; }
	public float MaxSpin { get; }
	public float Mass { get; }
	public bool HasAntigrav { get; }
	public float AntigravIntensity { get; }
	public Frisbee Frisbee { get; }
	public Vector3 FrisbeeLocalUp { get; }
	public MagicBean Bean { get; }

	// What the item's own rigidbody stops against. Asked of the physics settings rather than
	// assumed, so the preview cannot drift away from it.
	private static int CollisionMaskFor(int layer)
	{
		if (MaskByLayer[layer] is { } cached)
			return cached;

		var mask = 0;
		for (var collidesWith = 0; collidesWith < LayerCount; collidesWith++)
		{
			if (!Physics.GetIgnoreLayerCollision(layer, collidesWith))
				mask |= 1 << collidesWith;
		}
		MaskByLayer[layer] = mask;
		return mask;
	}

	private static float RadiusOf(Item item)
	{
		var found = false;
		Bounds bounds = default;
		foreach (var collider in item.colliders ?? System.Array.Empty<Collider>())
		{
			if (collider == null || !collider.enabled || collider.isTrigger)
				continue;
			if (found) bounds.Encapsulate(collider.bounds);
			else { bounds = collider.bounds; found = true; }
		}

		if (!found)
			return MinRadius;

		// A sphere is enough: the sweep only has to keep the path off scenery.
		var half = bounds.extents;
		// The smallest half extent is used, clamped to 0.02–0.3 m; a 0.1×0.4×0.2 m item gives 0.05
		// m.
		return Mathf.Clamp(Mathf.Min(half.x, Mathf.Min(half.y, half.z)), MinRadius, MaxRadius);
	}
}
