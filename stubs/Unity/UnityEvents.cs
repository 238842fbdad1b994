// Stand-in for Unity's UnityAction and UnityEvent (UnityEngine.Events), written for PeakSuite's callers.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// A list of listeners; Invoke calls each in the order added. Instantiate gives a copy its own
    /// event without the listeners added at run time, as in Unity.
    /// </summary>
    public class UnityEvent : ICopiedByValue
    {
        [NoClone] private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray()) call();
        }
    }

    /// <summary>A list of one-argument listeners; as UnityEvent.</summary>
    public class UnityEvent<T0> : ICopiedByValue
    {
        [NoClone] private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Listeners.ToArray()) call(arg0);
        }
    }
}
