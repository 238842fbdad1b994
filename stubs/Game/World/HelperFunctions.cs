// Stand-in for the game's HelperFunctions (layer masks, line checks, look direction), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// Shared helpers: the layer masks the game names by LayerType, line checks against the colliders
/// on those layers (real queries through Physics), and turning look angles into a direction.
/// </summary>
public static class HelperFunctions
{
    public enum LayerType
    {
        /// <summary>The level's ground and rock: the Terrain and Map layers.</summary>
        TerrainMap,
    }

    /// <summary>The layer of terrain colliders.</summary>
    public const int TerrainLayer = 20;

    /// <summary>The layer of the map's rock and props that count as ground.</summary>
    public const int MapLayer = 21;

    private static readonly RaycastHit[] Scratch = new RaycastHit[64];

    public static int GetMask(LayerType layerType)
    {
        switch (layerType)
        {
            case LayerType.TerrainMap:
                return (1 << TerrainLayer) | (1 << MapLayer);
            default:
                return 0;
        }
    }

    public static bool IsLayerInLayerMask(LayerType layerType, int layer)
    {
        return (GetMask(layerType) & (1 << layer)) != 0;
    }

    /// <summary>
    /// The first collider on the layers between from and to (a sphere of radius swept along the
    /// line when radius > 0); a default hit (collider null) when there is none.
    /// </summary>
    public static RaycastHit LineCheck(Vector3 from, Vector3 to, LayerType layerType, float radius = 0f,
        QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        int count = LineCheckAll(from, to, layerType, Scratch, radius, triggerInteraction);
        int best = -1;
        for (int i = 0; i < count; i++)
        {
            if (best < 0 || Scratch[i].distance < Scratch[best].distance)
            {
                best = i;
            }
        }

        return best >= 0 ? Scratch[best] : default;
    }

    /// <summary>
    /// Every collider on the layers between from and to, written into hits; returns how many.
    /// Colliders the line starts inside are left out, as a line check does not report them.
    /// </summary>
    public static int LineCheckAll(Vector3 from, Vector3 to, LayerType layerType, RaycastHit[] hits, float radius = 0f,
        QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        Vector3 delta = to - from;
        float distance = delta.magnitude;
        if (distance <= 0f)
        {
            return 0;
        }

        int count = Physics.SphereCastNonAlloc(from, radius, delta / distance, hits, distance, GetMask(layerType), triggerInteraction);
        int kept = 0;
        for (int i = 0; i < count; i++)
        {
            // A sweep reports a collider it starts inside with zero distance and point.
            bool startsInside = hits[i].distance <= 0f && hits[i].point == Vector3.zero;
            if (hits[i].collider != null && !startsInside)
            {
                hits[kept++] = hits[i];
            }
        }

        return kept;
    }

    /// <summary>Turns look angles (x = yaw, y = pitch, in degrees; up is positive) into a direction.</summary>
    public static Vector3 LookToDirection(Vector2 look, Vector3 dir)
    {
        return Quaternion.Euler(-look.y, look.x, 0f) * dir;
    }
}
