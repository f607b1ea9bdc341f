// Stand-in for the game engine (no engine runs here): Instantiate's copy of an object tree and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree for Instantiate: objects and components are made first and mapped
    /// from original to copy, then serialized fields are filled with references into the tree
    /// redirected through that map, and the copy is woken last.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> pose)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
                return CloneAsset(original);

            var map = new Dictionary<object, object>();
            Engine.suspendWake++;
            GameObject copy;
            try
            {
                copy = CopyTree(sourceObject, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from)
                        CopyFields(from, (Component)pair.Value, map);
                copy.name = sourceObject.name + "(Clone)";
                copy.SetScene(Engine.assetDepth > 0 ? null : Engine.NewObjectScene());
                if (pose != null)
                {
                    copy.transform.SetParent(parent, false);
                    copy.transform.position = pose.Item1;
                    copy.transform.rotation = pose.Item2;
                }
                else if (parent != null)
                    copy.transform.SetParent(parent, worldSpace);
            }
            finally
            {
                Engine.suspendWake--;
            }
            if (copy.IsLive && copy.activeInHierarchy)
                Engine.WakeObject(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            ConstructorInfo ctor = type.GetConstructor(new[] { type });
            Object copy = ctor != null ? (Object)ctor.Invoke(new object[] { original })
                : (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            map[source] = copy;
            foreach (Component c in source.components)
                map[c] = c is Transform && !(c is RectTransform) ? copy.transform : copy.AddComponent(c.GetType(), false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Transform child in source.transform)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            copy.SetActive(source.activeSelf);
            return copy;
        }

        static Dictionary<Type, bool> plainTypes = new Dictionary<Type, bool>();

        // A value type holding no references to copy, such as a vector or a colour.
        static bool IsPlain(Type type)
        {
            if (!plainTypes.TryGetValue(type, out bool plain))
            {
                plain = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType.IsValueType && f.FieldType != type && IsPlain(f.FieldType));
                plainTypes[type] = plain;
            }
            return plain;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly && !all)
                        continue;
                    if (all || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        yield return f;
                }
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b)
                ((Behaviour)to).enabled = b.enabled;
            if (from is Transform && !(from is RectTransform))
                return;
            bool all = IsEngineType(from.GetType());
            foreach (FieldInfo f in Fields(from.GetType(), all))
            {
                // UnityEvent fields are not copied here, so listeners set in the inspector are
                // lost on the copy; Unity copies them.
                if (!all && IsEventType(f.FieldType))
                {
                    if (f.GetValue(to) == null)
                        f.SetValue(to, Activator.CreateInstance(f.FieldType));
                    continue;
                }
                f.SetValue(to, CloneValue(f.GetValue(from), map, all));
            }
        }

        static bool IsEventType(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.Events")
                    return true;
            return false;
        }

        static object CloneValue(object value, Dictionary<object, object> map, bool all)
        {
            if (value == null)
                return null;
            Type type = value.GetType();
            if (value is Object obj)
                return map.TryGetValue(obj, out object mapped) ? mapped : value;
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || type.IsValueType && IsPlain(type))
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map, all), i);
                return copy;
            }
            // Unity does not serialize dictionaries, so its copy keeps the field as its own
            // initializer set it; this stub copies the entries.
            if (value is IDictionary dictionary && type.IsGenericType)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                    copy[entry.Key] = CloneValue(entry.Value, map, all);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(CloneValue(item, map, all));
                return copy;
            }
            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) || all && !(value is IEnumerable) && !(value is Delegate))
            {
                object copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
                foreach (FieldInfo f in Fields(type, all || type.IsValueType))
                    f.SetValue(copy, CloneValue(f.GetValue(value), map, all));
                return copy;
            }
            // Unity does not serialize a field of a class without Serializable, so its copy keeps
            // its own initializer value; here the copy shares the original's reference.
            return value;
        }
    }
}
