// Stand-in for Unity's serialization as Instantiate and scene loading use it (engine not on these
// machines). Serialized fields are public or [SerializeField], not static, readonly or
// [NonSerialized], of a serializable type: primitives, strings, enums, structs, engine objects,
// arrays and lists of those, and [Serializable] classes (UnityEvent among them). Instantiate copies
// them, pointing references inside the copied hierarchy to the copies; other fields keep the values
// their constructor gave. A new component gets "" strings, empty arrays and lists and new
// [Serializable] objects where its serialized fields are null, as a scene file would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (marked && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            fieldCache[type] = found = list.ToArray();
            return found;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and nested lists count as serialized here, so Instantiate copies them,
            // while Unity does not serialize nested container types.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            // Any non-generic struct counts as serialized here, with or without [Serializable];
            // Unity serializes custom structs only when they carry that attribute, so such fields
            // are copied by Instantiate here but keep their defaults in Unity.
            if (t.IsValueType) return !t.IsGenericType;
            return IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object New(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null) continue;
                if (t == typeof(string)) f.SetValue(target, string.Empty);
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    object value = New(t);
                    FillSerializedDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            EngineHost.loading++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map) CopyFields(pair.Key, pair.Value, map, 0);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
            }
            finally
            {
                EngineHost.loading--;
            }
            EngineHost.ActivateTree(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component c = source.components[i];
                Component n = GameObject.Create(c.GetType());
                n.gameObject_ = copy;
                copy.components.Add(n);
                EngineHost.ComponentAdded(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject_, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = f.GetValue(source);
                if (value == null && IsSerializableClass(f.FieldType)) continue;
                f.SetValue(target, CopyValue(value, map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value.GetType().IsValueType) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth > 7) return null;
            object result = New(value.GetType());
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}
