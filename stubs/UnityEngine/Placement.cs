// Stand-in for Unity's engine: Instantiate (clone with reference remap) and Unity serialization rules (field walk, defaults, placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Engine
    {
        #region serialized field walk
        /// <summary>
        /// Backs instantiation and the preparation of scene objects. Clone rebuilds a GameObject
        /// tree through Build and records each original-to-copy pair in a map; CopyFields then
        /// copies fields and remaps references through that map. Prepare first fills serialized
        /// defaults with ApplyDefaults, then binds null references with BindRefs. Both paths read
        /// field lists from reflection walks cached per type.
        /// </summary>
        static readonly Dictionary<Type, FieldInfo[]> _serialized = new Dictionary<Type, FieldInfo[]>(), _copied = new Dictionary<Type, FieldInfo[]>();
        internal static bool IsStandIn(Type t) => t.Assembly.GetName().Name is string n && (n == "UnityEngine" || n == "UnityEngine.UI");
        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && !_stop.Contains(t) && t != typeof(Transform) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }
        static bool IsDelegate(Type t) => typeof(Delegate).IsAssignableFrom(t);
        internal static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !IsDelegate(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true));
        /// <summary>Public and [SerializeField] fields (Unity's rule), base classes included.</summary>
        internal static FieldInfo[] SerializedFields(Type t)
        {
            if (!_serialized.TryGetValue(t, out var fs)) _serialized[t] = fs = AllFields(t).Where(IsSerialized).ToArray();
            return fs;
        }
        /// <summary>What Instantiate copies: serialized fields, plus every non-delegate field of the engine's own classes.</summary>
        static FieldInfo[] CopiedFields(Type t)
        {
            if (!_copied.TryGetValue(t, out var fs))
                _copied[t] = fs = AllFields(t).Where(f => IsSerialized(f) || (IsStandIn(f.DeclaringType) && !f.IsStatic && !f.IsInitOnly && !IsDelegate(f.FieldType))).ToArray();
            return fs;
        }
        internal static bool IsSerializableClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !t.IsAbstract
            && (t.IsDefined(typeof(SerializableAttribute), false)) && !IsDelegate(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
        #endregion

        #region clone
        static readonly object NoCopy = new object();
        internal static Object Clone(Object orig, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.Dead(orig)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (orig is GameObject || orig is Component)
            {
                var go = orig as GameObject ?? ((Component)orig).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var root = Build(go, map);
                root.name = go.name + "(Clone)";
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component oc && !(oc is Transform)) CopyFields(oc, kv.Value, map, 0);
                var rt = root.transform; var ot = go.transform;
                if (parent != null) { rt._parent = parent; parent._children.Add(rt); }
                else { root._scene = TargetScene; root._scene.roots.Add(root); }
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot ?? Quaternion.identity; }
                else if (parent == null || worldStays) { rt.position = ot.position; rt.rotation = ot.rotation; if (parent == null) rt._ls = ot.lossyScale; }
                if (root.activeInHierarchy) ActiveChanged(root, true);
                return (Object)map[orig];
            }
            var copy = (Object)Activator.CreateInstance(orig.GetType(), true);
            CopyFields(orig, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
            copy.name = orig.name + "(Clone)";
            if (copy is ScriptableObject so) SOAwake(so);
            return copy;
        }
        static GameObject Build(GameObject g, Dictionary<object, object> map)
        {
            var n = new GameObject(g.name, g._activeSelf, null) { tag = g.tag, layer = g.layer, isStatic = g.isStatic };
            var ot = g.transform;
            if (ot.GetType() != typeof(Transform)) ReplaceTransform(n, ot.GetType());
            var nt = n.transform;
            map[g] = n; map[ot] = nt;
            nt._lp = ot._lp; nt._lr = ot._lr; nt._ls = ot._ls;
            if (ot is RectTransform ort && nt is RectTransform nrt)
            { nrt.anchorMin = ort.anchorMin; nrt.anchorMax = ort.anchorMax; nrt.pivot = ort.pivot; nrt.sizeDelta = ort.sizeDelta; nrt.offsetMin = ort.offsetMin; nrt.offsetMax = ort.offsetMax; }
            foreach (var c in g._comps.Skip(1).ToArray())
            {
                if (c._destroyed) continue;
                var cc = AddComponentRaw(n, c.GetType()); map[c] = cc;
                if (c is Behaviour b) ((Behaviour)cc)._enabled = b._enabled;
            }
            foreach (var ch in ot._children.ToArray())
            {
                var cn = Build(ch.gameObject, map);
                cn.transform._parent = nt; nt._children.Add(cn.transform);
            }
            return n;
        }
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in CopiedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), f.FieldType, map, depth);
                if (v != NoCopy) f.SetValue(dst, v);
            }
        }
        static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 12) return v;
            if (t.IsValueType)
            {
                if (IsStandIn(t) || t.Namespace == "System") return v;
                // v is already a boxed copy, so its fields are set in place
                foreach (var f in SerializedFields(t))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum)
                    { var x = CopyValue(f.GetValue(v), f.FieldType, map, depth + 1); if (x != NoCopy) f.SetValue(v, x); }
                return v;
            }
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { var x = CopyValue(arr.GetValue(i), t.GetElementType(), map, depth + 1); na.SetValue(x == NoCopy ? arr.GetValue(i) : x, i); }
                return na;
            }
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t); var et = t.GetGenericArguments()[0];
                foreach (var e in (IList)v) { var x = CopyValue(e, et, map, depth + 1); nl.Add(x == NoCopy ? e : x); }
                return nl;
            }
            // Gives a fresh empty event, where Unity's Instantiate copies the persistent listeners
            // set on the original.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(t, true);
            if (IsSerializableClass(t) || IsStandIn(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && !IsDelegate(t) && !(v is IDictionary))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); } catch { return NoCopy; }
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return NoCopy;
        }
        #endregion

        #region scene placement
        internal static void ApplyDefaults(object target, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var ft = f.FieldType; var v = f.GetValue(target);
                if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); }
                else if (ft.IsArray) { if (v == null && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); else if (v is Array a) DefaultsIn(a, depth); }
                else if (IsList(ft)) { if (v == null) f.SetValue(target, Activator.CreateInstance(ft)); else DefaultsIn((IList)v, depth); }
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && !IsStandIn(ft) && ft.Namespace != "System" && depth < 8) { ApplyDefaults(v, depth + 1); f.SetValue(target, v); }
                else if (IsSerializableClass(ft) && !ft.IsGenericTypeDefinition && depth < 8)
                {
                    if (v == null && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) f.SetValue(target, v = Activator.CreateInstance(ft, true));
                    if (v != null) ApplyDefaults(v, depth + 1);
                }
                else if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) && v == null && !ft.IsAbstract) f.SetValue(target, Activator.CreateInstance(ft, true));
            }
        }
        static void DefaultsIn(IList l, int depth)
        {
            if (depth >= 8) return;
            var et = l.GetType().IsArray ? l.GetType().GetElementType() : l.GetType().GetGenericArguments()[0];
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i] == null && et == typeof(string)) l[i] = ""; // nor a null string
                // Unity's serializer holds no null element of a [Serializable] class
                if (l[i] == null && IsSerializableClass(et) && et.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) l[i] = Activator.CreateInstance(et, true);
                if (l[i] != null && IsSerializableClass(l[i].GetType())) ApplyDefaults(l[i], depth + 1);
            }
        }
        internal static bool IsEngineRef(Type t) => typeof(GameObject) == t || typeof(Component).IsAssignableFrom(t) && IsStandIn(t);
        internal static bool IsArt(Type t) => typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && t != typeof(Object)
            && !typeof(ScriptableObject).IsAssignableFrom(t) && IsStandIn(t);
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            return t.Assembly.GetTypes().FirstOrDefault(x => !x.IsAbstract && t.IsAssignableFrom(x) && x.GetConstructor(Type.EmptyTypes) != null);
        }
        /// <summary>Binds null engine-typed refs to placeholders (children of owner) and game-typed refs to the single candidate.</summary>
        internal static void BindRefs(Component comp, List<Component> candidates, int depth, object target = null, int nest = 0)
        {
            target ??= comp;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var ft = f.FieldType;
                // references held inside [Serializable] classes are serialized too
                if (nest < 4 && IsSerializableClass(ft) && f.GetValue(target) is object inner) { BindRefs(comp, candidates, depth, inner, nest + 1); continue; }
                if (nest < 4 && ElementType(ft) is Type et && IsSerializableClass(et) && f.GetValue(target) is IList items) { foreach (var e in items) if (e != null) BindRefs(comp, candidates, depth, e, nest + 1); continue; }
                if (!typeof(Object).IsAssignableFrom(ft) || !Object.Dead(f.GetValue(target) as Object)) continue;
                // Unity leaves an unassigned reference null; here a child GameObject named after
                // the field is made, given a component of the field's type or a concrete subtype,
                // and assigned.
                if (IsEngineRef(ft) && depth < 3)
                {
                    var ph = new GameObject(f.Name, true, null);
                    ph.transform._parent = comp.transform; comp.transform._children.Add(ph.transform);
                    if (ft == typeof(GameObject)) { f.SetValue(target, ph); continue; }
                    var ct = Concrete(ft); if (ct == null) continue;
                    var pc = AddComponent(ph, ct);
                    if (pc == null) continue;
                    ApplyDefaults(pc, 0);
                    foreach (var c in ph._comps.ToArray()) if (!(c is Transform)) BindRefs(c, null, depth + 1);
                    f.SetValue(target, pc);
                }
                else if (IsArt(ft) && !ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    var a = (Object)Activator.CreateInstance(ft, true); a.name = f.Name; f.SetValue(target, a);
                }
                else if (candidates != null && typeof(MonoBehaviour).IsAssignableFrom(ft) && !IsStandIn(ft)
                    && !f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SyncVarAttribute")) // a [SyncVar] is network state, not a scene link
                {
                    var found = candidates.Where(c => ft.IsInstanceOfType(c) && !c._destroyed).Distinct().Take(2).ToList();
                    if (found.Count == 1) f.SetValue(target, found[0]);
                }
            }
        }
        internal static void Prepare(GameObject[] roots, bool bind)
        {
            List<Component> cands = null;
            var comps = roots.SelectMany(r => Tree(r)).SelectMany(g => g._comps).Where(c => !(c is Transform)).ToList();
            if (bind) cands = comps.Concat(Find(typeof(MonoBehaviour), true).Cast<Component>()).ToList();
            foreach (var c in comps) ApplyDefaults(c, 0);
            foreach (var c in comps) BindRefs(c, cands, 0);
        }
        #endregion
    }
}
