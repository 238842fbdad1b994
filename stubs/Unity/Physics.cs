// Stand-in for Unity's Physics queries, RaycastHit and QueryTriggerInteraction (UnityEngine), written for PeakSuite's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        private Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get => m_Collider; internal set => m_Collider = value; }
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    /// <summary>
    /// Queries sweep a ray or sphere against the live, enabled colliders of active objects
    /// (BoxCollider as its world-space axis-aligned box, SphereCollider as a sphere), filtered by
    /// layer mask (GameObject.layer) and triggers. A sphere that already overlaps a collider at
    /// the start reports distance 0 and point zero, as Unity does.
    /// </summary>
    public static class Physics
    {
        private static readonly bool[,] s_IgnoredLayers = new bool[32, 32];

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            s_IgnoredLayers[layer1, layer2] = ignore;
            s_IgnoredLayers[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_IgnoredLayers[layer1, layer2];

        /// <summary>Every hit of the sweep (in collider creation order), as many as fit in results.</summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = Sweep(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        private static List<RaycastHit> Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            // UseGlobal follows Unity's default setting, which hits triggers.
            bool hitTriggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            foreach (Collider c in Collider.s_All.ToArray())
            {
                if (c.m_Destroyed || !c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !hitTriggers) continue;
                if (c.Sweep(origin, radius, dir, maxDistance, out float distance, out Vector3 point, out Vector3 normal))
                {
                    hits.Add(new RaycastHit { point = point, normal = normal, distance = distance, collider = c });
                }
            }
            return hits;
        }
    }
}
