// Stand-in for Unity's serializer: fills the serialized fields a loaded scene would give, and copies them when instantiating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsInitOnly || fi.IsNotSerialized || fi.IsLiteral) continue;
                    bool serialized = fi.IsPublic || fi.IsDefined(typeof(SerializeField), true) || fi.IsDefined(typeof(SerializeReference), true);
                    if (serialized) list.Add(fi);
                }
            return _fields[type] = list.ToArray();
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Null serialized fields get the value Unity's serializer would give (new instance, empty list or array, "").</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Nesting below depth 7 is left untouched here, while Unity's serializer goes down 10
            // levels before it stops.
            if (target == null || depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.IsDefined(typeof(SerializeReference), true)) continue;
                var v = f.GetValue(target);
                var t = f.FieldType;
                if (v == null)
                {
                    if (t == typeof(string)) f.SetValue(target, "");
                    else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
                    else if (IsSerializableClass(t))
                    {
                        var inst = Activator.CreateInstance(t, true);
                        f.SetValue(target, inst);
                        FillDefaults(inst, depth + 1);
                    }
                }
                else if (IsSerializableClass(v.GetType()) && !t.IsValueType) FillDefaults(v, depth + 1);
            }
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component src, Component dst)>();
            var clone = CloneShell(source, map, pairs);
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
            return clone;
        }

        static GameObject CloneShell(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var types = source.ComponentsRaw.Skip(1).Select(c => c.GetType()).ToArray();
            var go = new GameObject(source.name, false, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            AllDetach(go);
            go.tag = source.tag; go.layer = source.layer;
            go.SetActiveRaw(source.activeSelf);
            var st = source.transform; var dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            map[source] = go; map[st] = dt;
            if (st is RectTransform srt && dt is RectTransform drt)
            {
                drt.sizeDelta = srt.sizeDelta; drt.anchorMin = srt.anchorMin; drt.anchorMax = srt.anchorMax; drt.pivot = srt.pivot;
            }
            foreach (var c in source.ComponentsRaw.Skip(1))
            {
                if (c._destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.ComponentsRaw.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledRaw(b.enabled);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in st.Children)
            {
                var cc = CloneShell(child.gameObject, map, pairs);
                dt.AttachChildClone(cc.transform);
            }
            return go;
        }

        static void AllDetach(GameObject go) { go.sceneData?.Roots.Remove(go); go.sceneData = null; }

        internal static ScriptableObject CloneAsset(ScriptableObject so)
        {
            var clone = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
            clone.name = so.name + "(Clone)";
            CopyFields(so, clone, new Dictionary<Object, Object>());
            return clone;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null value stays null in the copy, while Unity's serializer would give a null
                // string field "" and a null field of a [Serializable] class type a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 7) return v;
            if (t.IsArray)
            {
                var a = (Array)v; var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) l.Add(CopyValue(e, map, depth + 1));
                return l;
            }
            if (t.IsValueType)
            {
                if (t.Namespace == "UnityEngine" || SerializedFields(t).Length == 0) return v;
                var boxed = Activator.CreateInstance(t);
                foreach (var f in SerializedFields(t)) f.SetValue(boxed, CopyValue(f.GetValue(v), map, depth + 1));
                return boxed;
            }
            // The copy takes the value's runtime type, so a subclass instance stays a subclass,
            // while Unity's default serializer stores such a field by its declared type.
            if (IsSerializableClass(t) || v is BehaviorDesigner.Runtime.Tasks.Task) // Behavior Designer serializes its tasks itself
            {
                var n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }

    public sealed partial class GameObject
    {
        internal void SetActiveRaw(bool value) => _activeSelf = value;
    }
}
