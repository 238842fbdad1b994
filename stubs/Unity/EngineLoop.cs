// Stand-in for Unity's player loop (UnityEngine): the host calls Frame once per frame. Written for PeakSuite's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A stand-in of Unity's player loop. Frame advances Time, then for every enabled MonoBehaviour
    /// on an object active in the hierarchy, in creation order, runs Start once (before its first
    /// Update), then Update, then LateUpdate on all; Destroy calls made during the frame take effect
    /// at its end. A behaviour added during a frame starts on the next one.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>True while Frame runs; Destroy then waits for the end of the frame.</summary>
        internal static bool InFrame { get; private set; }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;

            InFrame = true;
            try
            {
                MonoBehaviour[] behaviours = MonoBehaviour.s_All.ToArray();
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (!mb.m_Started && Runs(mb))
                    {
                        mb.m_Started = true;
                        Messages.Send(mb, "Start");
                    }
                }
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (mb.m_Started && Runs(mb)) Messages.Send(mb, "Update");
                }
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (mb.m_Started && Runs(mb)) Messages.Send(mb, "LateUpdate");
                }
            }
            finally
            {
                InFrame = false;
                Object.FlushPendingDestroys();
            }
        }

        private static bool Runs(MonoBehaviour mb)
            => !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy;

        /// <summary>Destroys every live object at once (for tests); Time and the rest are kept.</summary>
        public static void Clear()
        {
            var roots = new List<GameObject>();
            foreach (Object o in Object.s_Live)
            {
                if (o is GameObject go && go.transform.m_Parent == null) roots.Add(go);
            }
            foreach (GameObject go in roots) Object.DestroyImmediate(go);
            foreach (Object o in Object.s_Live.ToArray()) Object.DestroyImmediate(o);
        }
    }
}
