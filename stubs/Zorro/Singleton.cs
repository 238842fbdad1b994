// Stand-in for Zorro's Singleton<T> (Zorro.Core), written for PeakSuite's callers.
using UnityEngine;

namespace Zorro.Core
{
    /// <summary>
    /// The one live instance of T. A T deriving from this registers itself in Awake and clears
    /// itself in OnDestroy; the host may also set Instance directly.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; set; }

        protected virtual void Awake()
        {
            Instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(Instance, this))
            {
                Instance = null;
            }
        }
    }
}
