// Stands in for the Unity engine core's serializer: Instantiate's deep copy and the defaults a new
// component or ScriptableObject gets. Script types (outside this assembly) copy only their serialized
// fields; stand-in types copy every instance field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly Type[] coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

        // A GameObject or component copies its whole GameObject tree; references into the tree point at the copies.
        internal static Object Clone(Object original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            Hold();
            var root = CopyTree(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c)
                {
                    CopyFields(c, pair.Value, map);
                    if (c is Behaviour b) ((Behaviour)pair.Value)._enabled = b._enabled;
                }
            root.name = source.name + "(Clone)";
            root._transform._localPosition = source._transform.position;
            root._transform._localRotation = source._transform.rotation;
            Release();
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject g, Dictionary<object, object> map)
        {
            var copy = new GameObject(g.name, g._transform.GetType()) { tag = g.tag, layer = g.layer };
            copy._activeSelf = g._activeSelf;
            map[g] = copy;
            map[g._transform] = copy._transform;
            copy._transform._localPosition = g._transform._localPosition; copy._transform._localRotation = g._transform._localRotation; copy._transform._localScale = g._transform._localScale;
            foreach (var c in g.components.Skip(1)) map[c] = Create(copy, c.GetType());
            foreach (var k in g._transform.children)
            {
                var kc = CopyTree(k.gameObject, map);
                kc._transform._parent = copy._transform;
                copy._transform.children.Add(kc._transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (Plain(t)) return v;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (!t.IsValueType && map.TryGetValue(v, out var done)) return done;
            if (v is Delegate d)
                return Delegate.Combine(d.GetInvocationList().Select(x => x.Target != null && map.TryGetValue(x.Target, out var target)
                    ? Delegate.CreateDelegate(x.GetType(), target, x.Method) : x).ToArray());
            if (v is Array a)
            {
                var arr = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = arr;
                for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
                return arr;
            }
            if (v is IList list && t.IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var x in list) l.Add(CloneValue(x, map));
                return l;
            }
            if (v is IDictionary dict)
            {
                var dc = (IDictionary)Activator.CreateInstance(t);
                map[v] = dc;
                foreach (DictionaryEntry e in dict) dc[CloneValue(e.Key, map)] = CloneValue(e.Value, map);
                return dc;
            }
            if (t.Assembly == typeof(object).Assembly || !t.IsValueType && t.Assembly != typeof(Object).Assembly && !Serializable(t)) return v;
            var c = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : New(t);
            if (!t.IsValueType) map[v] = c;
            CopyFields(v, c, map);
            return c;
        }

        // Null fields of serializable types get a value: "" , an empty array or list, a new [Serializable] object.
        internal static void FillDefaults(object o, int depth)
        {
            foreach (var f in Fields(o.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(o) != null || depth > 7) continue;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && Serializable(t))
                {
                    var v = New(t);
                    FillDefaults(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        // The fields the serializer handles, from the type up to (not including) the core base classes.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && Array.IndexOf(coreTypes, t) < 0; t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (t.Assembly == typeof(Object).Assembly
                        || !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                           && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            // Any value type passes here, marked [Serializable] or not; Unity serializes only
            // primitives, enums, its own structs and structs marked [Serializable].
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers pass these two checks, so an array of arrays or a list of lists is
            // copied and given defaults, while Unity serializes no multilevel container.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        // Primitives, enums, strings and structs made only of them copy as they are.
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (!t.IsValueType) return typeof(Type).IsAssignableFrom(t);
            if (plainCache.TryGetValue(t, out var p)) return p;
            return plainCache[t] = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => Plain(f.FieldType));
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }
}
