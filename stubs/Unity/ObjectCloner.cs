// Stand-in for Unity's Object.Instantiate copy (UnityEngine), written for PeakSuite's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>A plain class that Instantiate copies by value even without [Serializable] (UnityEvent and its subclasses).</summary>
    internal interface ICopiedByValue
    {
    }

    /// <summary>
    /// Instantiate's deep copy: the GameObject hierarchy is rebuilt, every component is created anew
    /// and copied field by field (all the state of the engine's own types except its bookkeeping;
    /// of scripts only public fields, as Unity serializes them), and every reference that pointed at a GameObject or Component of the
    /// original hierarchy is pointed at its copy. Arrays and List&lt;T&gt; fields are copied with their
    /// elements remapped; [Serializable] plain classes and UnityEvents are copied by value; other references are shared.
    /// Awake and OnEnable then run on the copy when it is active in the hierarchy.
    /// </summary>
    internal static class ObjectCloner
    {
        private sealed class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(new ByReference());

            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                // An asset such as a Material: a field-by-field copy.
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, typeof(Object), map);
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copyRoot = CreateTree(sourceRoot, null, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, typeof(Component), map);
            }
            copyRoot.name = sourceRoot.name + "(Clone)";

            Transform source = sourceRoot.transform;
            Transform copy = copyRoot.transform;
            if (parent != null)
            {
                copy.m_Parent = parent;
                parent.m_Children.Add(copy);
            }
            if (parent == null || worldPositionStays)
            {
                copy.rotation = source.rotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
                Vector3 world = source.lossyScale;
                copy.localScale = new Vector3(Divide(world.x, parentScale.x), Divide(world.y, parentScale.y), Divide(world.z, parentScale.z));
                copy.position = source.position;
            }

            if (copyRoot.activeInHierarchy) Lifecycle.HierarchyActiveChanged(copyRoot, true);
            return (Object)map[original];
        }

        private static float Divide(float a, float b) => b == 0f ? 0f : a / b;

        private static GameObject CreateTree(GameObject source, Transform copyParent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = GameObject.CreateEmpty(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.hideFlags = source.hideFlags;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = copy;
            foreach (Component c in source.m_Components)
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            if (copyParent != null)
            {
                copy.transform.m_Parent = copyParent;
                copyParent.m_Children.Add(copy.transform);
            }
            foreach (Transform child in source.transform.m_Children)
            {
                CreateTree(child.gameObject, copy.transform, map, pairs);
            }
            return copy;
        }

        /// <summary>Copies the instance fields declared below stopAt (exclusive) from source to target.</summary>
        private static void CopyFields(object source, object target, Type stopAt, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NoCloneAttribute), false) || !Serialized(t, f)) continue;
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        /// <summary>
        /// What Unity serializes, and so copies: all the state of its own types (UnityEngine, TMPro), but of
        /// a script (the game's, a plug-in's) only the public, non-readonly fields. A script's private fields
        /// keep the values its constructor gave the copy.
        /// </summary>
        private static bool Serialized(Type declaring, FieldInfo f)
        {
            string ns = declaring.Namespace ?? string.Empty;
            return ns.StartsWith("UnityEngine", StringComparison.Ordinal) || ns.StartsWith("TMPro", StringComparison.Ordinal)
                || (f.IsPublic && !f.IsInitOnly);
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object copied)) return copied;
            Type type = value.GetType();
            if (value is Object || value is string || value is Delegate || type.IsValueType) return value;

            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                map[value] = copy;
                if (!type.GetElementType().IsValueType)
                {
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value) copy.Add(Remap(item, map));
                return copy;
            }

            if (value is ICopiedByValue || (type.IsSerializable && type.Namespace != "System" && !(value is IEnumerable)))
            {
                // Built with its parameterless constructor when it has one, so [NoClone] fields keep their fresh value.
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : FormatterServices.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, typeof(object), map);
                return copy;
            }

            return value;
        }
    }
}
