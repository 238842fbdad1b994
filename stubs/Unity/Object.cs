// Stand-in for Unity's Object base class (UnityEngine), written for PeakSuite's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public enum FindObjectsSortMode
    {
        None = 0,
        InstanceID = 1
    }

    /// <summary>
    /// Base of every engine object. Live objects are kept in creation order; a destroyed object
    /// compares equal to null and is false as a bool (Unity's rule).
    /// </summary>
    public class Object
    {
        /// <summary>Every live object, in creation order.</summary>
        internal static readonly List<Object> s_Live = new List<Object>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static int s_NextId;

        [NoClone] private readonly int m_InstanceID;
        [NoClone] internal bool m_Destroyed;
        [NoClone] private string m_Name = "";

        public Object()
        {
            m_InstanceID = ++s_NextId;
            s_Live.Add(this);
        }

        public string name
        {
            get => GetObjectName();
            set => SetObjectName(value);
        }

        internal virtual string GetObjectName() => m_Name;
        internal virtual void SetObjectName(string value) => m_Name = value ?? "";

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceID;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && IsNull(this);
        }

        public override int GetHashCode() => m_InstanceID;

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Removes the object at the end of the current frame, or at once when no frame is running.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (EngineLoop.InFrame)
            {
                if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
            }
            else
            {
                DestroyImmediate(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        /// <summary>Runs the destroys that Destroy queued during the frame.</summary>
        internal static void FlushPendingDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch) DestroyImmediate(o);
            }
        }

        /// <summary>Marks this object destroyed; GameObject and Component add their own teardown.</summary>
        internal virtual void DestroyNow() => MarkDestroyed();

        internal void MarkDestroyed()
        {
            if (m_Destroyed) return;
            m_Destroyed = true;
            s_Live.Remove(this);
            Forget();
        }

        /// <summary>Drops the object from its type's own registry (behaviours, colliders).</summary>
        internal virtual void Forget()
        {
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        /// <summary>Live objects of type T; components only when their GameObject is active in the hierarchy.</summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (Object o in s_Live)
            {
                if (o is T t && !o.m_Destroyed)
                {
                    if (o is Component c && (c.gameObject == null || !c.gameObject.activeInHierarchy)) continue;
                    if (o is GameObject g && !g.activeInHierarchy) continue;
                    found.Add(t);
                }
            }
            if (sortMode == FindObjectsSortMode.InstanceID) found.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
            return found.ToArray();
        }

        /// <summary>A deep copy (see ObjectCloner) placed at the original's world pose, with no parent.</summary>
        public static T Instantiate<T>(T original) where T : Object
            => (T)ObjectCloner.Clone(original, null, true);

        /// <summary>A deep copy under parent; worldPositionStays keeps the original's world pose.</summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)ObjectCloner.Clone(original, parent, worldPositionStays);
    }

    /// <summary>Marks engine bookkeeping fields that Instantiate must not copy.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NoCloneAttribute : Attribute
    {
    }
}
