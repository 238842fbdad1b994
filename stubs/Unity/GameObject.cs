// Stand-in for Unity's GameObject (UnityEngine), written for PeakSuite's callers.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Components in the order they were added; the Transform is first.</summary>
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        private Transform m_Transform;

        public GameObject(string name) : this(name, true)
        {
        }

        /// <summary>A Transform subclass in the list (RectTransform) replaces the Transform.</summary>
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            Type transformType = typeof(Transform);
            foreach (Type t in components)
            {
                if (typeof(Transform).IsAssignableFrom(t)) transformType = t;
            }
            AttachComponent((Component)Activator.CreateInstance(transformType, true));
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            }
        }

        private GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) AttachComponent(Transform.Create());
        }

        /// <summary>An empty GameObject with no components; Instantiate fills it.</summary>
        internal static GameObject CreateEmpty(string name) => new GameObject(name, false);

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform t)
            {
                m_Transform = t;
                m_Components.Insert(0, t);
            }
            else
            {
                m_Components.Add(c);
            }
        }

        public Transform transform => m_Transform;

        /// <summary>
        /// Any int is stored; Unity accepts only layers 0 to 31 and reports an error otherwise.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, while Unity rejects a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>The active scene, or "DontDestroyOnLoad" under a root passed to DontDestroyOnLoad.</summary>
        public Scene scene => transform.root.gameObject.m_DontDestroyOnLoad ? new Scene("DontDestroyOnLoad") : SceneManager.GetActiveScene();

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform parent = m_Transform != null ? m_Transform.m_Parent : null;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Runs Awake (first time) and OnEnable, or OnDisable, on every object whose activeInHierarchy changes.</summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.HierarchyActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Creates the component, wires it, and runs Awake then OnEnable when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            // A Transform type passed here becomes the new transform and is put first, with the
            // old one still in the list; Unity refuses to add a second Transform.
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            c.OnAttached();
            if (activeInHierarchy) Lifecycle.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>This object, then its descendants depth-first; inactive ones only with includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
            {
                if (c is T t) list.Add(t);
            }
            foreach (Transform child in go.transform.m_Children)
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        /// <summary>This object, then its ancestors.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.m_Components)
                {
                    if (c is T found) return found;
                }
            }
            return default;
        }

        /// <summary>OnDisable and OnDestroy on the whole hierarchy, then every object and component is gone.</summary>
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) Lifecycle.HierarchyActiveChanged(this, false);
            DestroyTree(this);
            // By reference: the transform is already marked destroyed, so Unity's == would read it as null.
            if (!ReferenceEquals(m_Transform, null) && !ReferenceEquals(m_Transform.m_Parent, null))
            {
                m_Transform.m_Parent.m_Children.Remove(m_Transform);
                m_Transform.m_Parent = null;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Awoken) Messages.Send(mb, "OnDestroy");
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                c.MarkDestroyed();
            }
            go.MarkDestroyed();
        }
    }
}
