using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

// Where a simulated throw came to rest.
internal readonly struct ThrowImpact
{
	public ThrowImpact(Vector3 point, Vector3 normal, Vector3 center, Collider collider)
	{
		Point = point;
		Normal = normal;
		Center = center;
		Collider = collider;
	}

	// Where the surface was struck.
	public Vector3 Point { get; }

	// The surface's own normal.
	public Vector3 Normal { get; }

	// The centre of the swept sphere at the moment it touched.
	public Vector3 Center { get; }

	public Collider Collider { get; }

	// The object that owns the struck collider: whoever holds its rigidbody, else the
	// collider's own object.
	public GameObject HitObject =>
		Collider.attachedRigidbody != null ? Collider.attachedRigidbody.gameObject : Collider.gameObject;
}
