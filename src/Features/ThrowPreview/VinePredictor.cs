using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

internal readonly struct VinePrediction
{
	public VinePrediction(Vector3 start, Vector3 direction, float length, bool isWalkable)
	{
		Start = start;
		Direction = direction;
		Length = length;
		IsWalkable = isWalkable;
	}

	public Vector3 Start { get; }
	public Vector3 Direction { get; }
	public float Length { get; }
	public bool IsWalkable { get; }
	public Vector3 End => Start + Direction * Length;
}

// Predicts the line a bean's plant will take. It is only a prediction: state that
// changes mid-throw is something a trajectory can never see.
internal static class VinePredictor
{
	private const float ProbeSpacing = 0.2f;
	private const float ProbeHeight = 1f;
	private const float MinStopDistance = 0.7f;
	private const float FallbackMaxLength = 20f;
	private const float FallbackStandAngle = 50f;
	private const float ContactSearchDistance = 0.75f;

	/// <summary>
	/// Built once at type load and shared by every contact search.
	/// </summary>
	private static readonly Vector3[] SearchDirections = BuildSearchDirections();
	/// <summary>
	/// Shared static buffer: Length is not safe to call from more than one thread at a time, and
	/// more than 128 hits are not seen.
	/// </summary>
	private static readonly RaycastHit[] StopHits = new RaycastHit[128];

	// A bean sprouts only on an object in the TerrainMap layers.
	public static bool Plants(GameObject hitObject)
	{
		return HelperFunctions.IsLayerInLayerMask(HelperFunctions.LayerType.TerrainMap, hitObject.layer);
	}

	// The live path of a bean that has not moved or grown yet.
	public static VinePrediction Predict(
		MagicBean bean, Vector3 beanPosition, Vector3 contactPoint, Vector3 contactNormal)
	{
		return Grow(bean, beanPosition, AverageNormal(contactPoint, contactNormal, bean.snapToVerticalAngle));
	}

	// MagicBean's own test, widened to catch the instant between release and the local
	// plant event.
	public static bool IsPlanted(MagicBean bean)
	{
		if (bean.isPlanted)
			return true;

		var item = bean.item;
		return item != null
			&& item.itemState == ItemState.Ground
			&& item.rig != null
			&& item.rig.isKinematic;
	}

	// Before the plant event arrives, the contact is searched for from where the bean
	// is resting.
	public static bool TryPlanted(MagicBean bean, out VinePrediction vine)
	{
		var position = bean.transform.position;
		if (bean.isPlanted)
		{
			// Once planted, the bean's own averageNormal is used instead of a fresh probe, so the
			// prediction matches the grown plant.
			vine = Grow(bean, position, bean.averageNormal);
			return true;
		}

		if (TryFindContact(position, out var contactPoint, out var contactNormal))
		{
			vine = Predict(bean, position, contactPoint, contactNormal);
			return true;
		}

		vine = default;
		return false;
	}

	// The contact normal plus eight probes around it, each cast from ProbeHeight metres
	// above the surface, snapped to straight up when within snapToVerticalAngle of it.
	public static Vector3 AverageNormal(Vector3 contactPoint, Vector3 contactNormal, float snapToVerticalAngle)
	{
		var sum = contactNormal;
		for (var dx = -1; dx <= 1; dx++)
		{
			for (var dz = -1; dz <= 1; dz++)
			{
				if (dx == 0 && dz == 0)
					continue;

				// Probe offsets are the eight grid directions flattened onto the surface plane and
				// spaced ProbeSpacing apart, so they stay on sloped ground.
				var offset = (Vector3.ProjectOnPlane(new Vector3(dx, 0f, dz), contactNormal).normalized) * ProbeSpacing;
				var origin = contactPoint + offset + contactNormal * ProbeHeight;
				// Each probe reaches ProbeHeight below the surface, twice ProbeHeight in all;
				// probes that find nothing leave the sum unchanged.
				var hit = HelperFunctions.LineCheck(origin, origin - contactNormal * (2f * ProbeHeight),
					HelperFunctions.LayerType.TerrainMap, 0f, QueryTriggerInteraction.Ignore);
				if (hit.collider != null)
					sum += hit.normal;
			}
		}

		var average = sum.normalized;
		return Vector3.Angle(average, Vector3.up) < snapToVerticalAngle ? Vector3.up : average;
	}

	// The nearest TerrainMap hit further than MinStopDistance, else the plant's own cap.
	public static float Length(Vector3 start, Vector3 direction, float maxLength)
	{
		var count = HelperFunctions.LineCheckAll(start, start + direction * maxLength, HelperFunctions.LayerType.TerrainMap, StopHits,
			0f, QueryTriggerInteraction.Ignore);
		var length = maxLength;
		for (var i = 0; i < count; i++)
		{
			ref RaycastHit hit = ref StopHits[i];
			// Hits within MinStopDistance are ignored so the surface the bean sits on does not
			// stop the vine at once.
			if (hit.collider != null && hit.distance > MinStopDistance && hit.distance < length)
				length = hit.distance;
		}
		return length;
	}

	// |90 - angle_to_world_up| < the stand angle.
	public static bool IsWalkable(Vector3 direction)
	{
		// A vine lying flat has a tilt of 0; one pointing straight up has 90; with a 50 degree
		// stand angle a vine 60 degrees from up, tilt 30, is walkable.
		var tilt = Mathf.Abs(90f - Vector3.Angle(direction, Vector3.up));
		return tilt < StandAngle();
	}

	private static VinePrediction Grow(MagicBean bean, Vector3 start, Vector3 direction)
	{
		var maxLength = bean.plantPrefab != null ? bean.plantPrefab.maxLength : FallbackMaxLength;
		return new VinePrediction(start, direction, Length(start, direction, maxLength), IsWalkable(direction));
	}

	private static float StandAngle()
	{
		var scout = Character.localCharacter;
		if (scout != null && scout.refs.movement != null)
			return scout.refs.movement.maxAngle;

		// No live MovementData to ask; fall back to a default.
		return FallbackStandAngle;
	}

	// Used until the plant event hands over the exact normal the plant grows on.
	private static bool TryFindContact(Vector3 beanPosition, out Vector3 point, out Vector3 normal)
	{
		point = default;
		normal = default;

		var nearest = float.MaxValue;
		foreach (var direction in SearchDirections)
		{
			var hit = HelperFunctions.LineCheck(beanPosition, beanPosition + direction * ContactSearchDistance,
				HelperFunctions.LayerType.TerrainMap, 0f, QueryTriggerInteraction.Ignore);
			if (hit.collider == null || hit.distance >= nearest)
				continue;
			nearest = hit.distance;
			point = hit.point;
			normal = hit.normal;
		}

		// False when none of the 26 casts within ContactSearchDistance strikes TerrainMap; the
		// nearest hit wins.
		return nearest < float.MaxValue;
	}

	// The 26 directions from the centre of a cube to its neighbours.
	private static Vector3[] BuildSearchDirections()
	{
		var directions = new Vector3[26];
		var count = 0;
		for (var x = -1; x <= 1; x++)
			for (var y = -1; y <= 1; y++)
				for (var z = -1; z <= 1; z++)
					if (x != 0 || y != 0 || z != 0)
						directions[count++] = new Vector3(x, y, z).normalized;
		return directions;
	}
}
