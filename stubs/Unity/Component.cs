// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine), written for PeakSuite's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NoClone] internal GameObject m_GameObject;
        /// <summary>Awake has run (MonoBehaviours only).</summary>
        [NoClone] internal bool m_Awoken;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject != null ? m_GameObject.transform : null;

        internal override string GetObjectName() => m_GameObject != null ? m_GameObject.name : base.GetObjectName();

        internal override void SetObjectName(string value)
        {
            if (m_GameObject != null) m_GameObject.name = value;
            else base.SetObjectName(value);
        }

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        /// <summary>Called right after AddComponent (or Instantiate) wires the component, before Awake.</summary>
        internal virtual void OnAttached()
        {
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);

        /// <summary>OnDisable (when it was enabled and active) and OnDestroy, then off its GameObject.</summary>
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform)
            {
                Debug.LogError("Destroying the Transform of a GameObject is not allowed; destroy the GameObject instead.");
                return;
            }
            if (this is MonoBehaviour mb)
            {
                if (mb.m_Awoken && mb.enabled && m_GameObject != null && m_GameObject.activeInHierarchy) Messages.Send(mb, "OnDisable");
                if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
            }
            m_GameObject?.m_Components.Remove(this);
            MarkDestroyed();
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        /// <summary>Setting it runs OnEnable/OnDisable when the object is active in the hierarchy.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_Awoken && gameObject != null && gameObject.activeInHierarchy)
                {
                    Messages.Send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Every live MonoBehaviour, in creation order (the engine loop's order).</summary>
        internal static readonly List<MonoBehaviour> s_All = new List<MonoBehaviour>();
        [NoClone] internal bool m_Started;

        public MonoBehaviour()
        {
            s_All.Add(this);
        }

        internal override void Forget() => s_All.Remove(this);
    }

    /// <summary>Awake/OnEnable/OnDisable across a hierarchy whose activeInHierarchy changed.</summary>
    internal static class Lifecycle
    {
        /// <summary>Awake (the first time) and then OnEnable when enabled, as Unity does on activation.</summary>
        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnEnable");
        }

        /// <summary>root and the descendants reached through active children, top-down.</summary>
        internal static void HierarchyActiveChanged(GameObject root, bool nowActive)
        {
            var affected = new List<GameObject>();
            Gather(root, affected);
            foreach (GameObject go in affected)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (nowActive)
                    {
                        Activate(c);
                    }
                    else if (c is MonoBehaviour mb && mb.m_Awoken && mb.enabled && !mb.m_Destroyed)
                    {
                        Messages.Send(mb, "OnDisable");
                    }
                }
            }
        }

        private static void Gather(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_Children)
            {
                if (child.gameObject.m_ActiveSelf) Gather(child.gameObject, into);
            }
        }
    }
}
