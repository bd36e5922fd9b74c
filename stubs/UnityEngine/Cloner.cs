// Stand-in for the Unity engine (UnityEngine): Instantiate's cloning, as the engine's serialisation does it.
// Public and [SerializeField] fields of serialisable types are copied; references into the cloned hierarchy
// point at the clones; other fields keep the new instance's initial values. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Keep = new object();

        public static Object Clone(Object original)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(root, null, map);
            copy.name = root.name + "(Clone)";
            copy.transform.localPosition = root.transform.position;
            copy.transform.localRotation = root.transform.rotation;
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Value is Component && !(kv.Value is Transform)) Engine.Added((Component)kv.Value);
            return map[original];
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.active = src.activeSelf;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            if (src is Behaviour) ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized) continue;
                    object v = Convert(f.GetValue(src), f.FieldType, map);
                    if (v != Keep) f.SetValue(dst, v);
                }
            }
        }

        private static object Convert(object value, Type type, Dictionary<Object, Object> map)
        {
            // A null field stays null here; the engine's serialiser gives a null field of a
            // serialisable plain class, array or list a new empty value in the clone.
            if (value == null) return null;
            // Every struct is copied whole here, whatever its type; the engine serialises only its
            // own structs and those marked [Serializable], so a field of any other struct type
            // keeps its initial value in the engine's clone.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                if (!Serialisable(element)) return Keep;
                IList source = (IList)value;
                IList copy = type.IsArray ? (IList)Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < source.Count; i++)
                {
                    object v = Convert(source[i], element, map);
                    if (type.IsArray) copy[i] = v; else copy.Add(v);
                }
                return copy;
            }
            if (!Serialisable(type)) return Keep;
            object result = Activator.CreateInstance(type, true);
            CopyFields(value, result, type, map);
            return result;
        }

        private static bool Serialisable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serialisable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialisable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }
    }
}
