// Stand-in for Unity's engine: the player loop (lifecycle by method name, coroutines, Invoke, Destroy), Time, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static float _time, _dt, _udt, _unscaled, _real, _fixedTime;
        internal static int _frame;
        public static float time => _time;
        public static float deltaTime => _dt;
        public static float unscaledDeltaTime => _udt;
        public static float realtimeSinceStartup => _real;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => _frame;
        /// <summary>
        /// Unscaled and real time move only by the dt the host passes to each frame. So
        /// realtimeSinceStartup and WaitForSecondsRealtime follow that simulated clock, not the
        /// wall clock Unity uses.
        /// </summary>
        internal static void Advance(float dt) { _udt = dt; _dt = dt * timeScale; _time += _dt; _fixedTime = _time; _unscaled += dt; _real += dt; _frame++; }
        internal static void Reset() { _time = _dt = _udt = _unscaled = _real = _fixedTime = 0; _frame = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner; internal IEnumerator _root; internal string _method;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait; internal float _until; internal bool _done; internal int _frame;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float _s; public WaitForSeconds(float seconds) { _s = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting { get { if (_until < 0) _until = Time.realtimeSinceStartup + waitTime; bool w = Time.realtimeSinceStartup < _until; if (!w) _until = -1; return w; } }
        public override void Reset() => _until = -1;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _p; public WaitUntil(Func<bool> predicate) { _p = predicate; }
        public override bool keepWaiting => !_p();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _p; public WaitWhile(Func<bool> predicate) { _p = predicate; }
        public override bool keepWaiting => _p();
    }

    internal static partial class Engine
    {
        internal static GameObject Constructing;
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> Pending = new List<(Object, float)>();
        internal sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; }
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        internal static float LevelLoadTime;
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly HashSet<Type> _stop = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        internal static MethodInfo Method(Type type, string name, int args)
        {
            if (_methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && !_stop.Contains(t) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return _methods[(type, name, args)] = m;
        }
        internal static object Call(object target, string name)
        {
            var m = Method(target.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        internal static object CallArg(object target, string name, object value)
        {
            var m = (value != null ? Method(target.GetType(), name, 1) : null) ?? Method(target.GetType(), name, 0) ?? Method(target.GetType(), name, 1);
            if (m == null) return null;
            var ps = m.GetParameters();
            try { return m.Invoke(target, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        #region components and activity
        internal static Component AddComponentRaw(GameObject go, Type type)
        {
            var prev = Constructing; Constructing = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { Constructing = prev; }
            c._go = go; go._comps.Add(c);
            return c;
        }
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) { Debug.LogError($"AddComponent: cannot add {type}"); return null; }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type != go.transform.GetType() && typeof(RectTransform).IsAssignableFrom(type)) ReplaceTransform(go, type);
                return go.transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            var c = AddComponentRaw(go, type);
            if (go.activeInHierarchy) Awaken(c);
            return c;
        }
        internal static void ReplaceTransform(GameObject go, Type type)
        {
            var old = go.transform; go._comps.RemoveAt(0);
            var rt = (Transform)AddComponentRaw(go, type); go._comps.RemoveAt(go._comps.Count - 1); go._comps.Insert(0, rt);
            rt._lp = old._lp; rt._lr = old._lr; rt._ls = old._ls; rt._parent = old._parent;
            rt._children.AddRange(old._children); foreach (var ch in rt._children) ch._parent = rt;
            if (old._parent != null) { int i = old._parent._children.IndexOf(old); old._parent._children[i] = rt; }
            rt._awoken = old._awoken; old._destroyed = true;
        }
        internal static List<GameObject> Tree(GameObject go)
        {
            var l = new List<GameObject>(); void Walk(GameObject g) { l.Add(g); foreach (var c in g.transform._children) Walk(c.gameObject); }
            Walk(go); return l;
        }
        internal static IEnumerable<Component> Down(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.ActiveLocal) yield break;
            foreach (var c in go._comps.ToArray()) if (!c._destroyed) yield return c;
            foreach (var ch in go.transform._children.ToArray()) foreach (var c in Down(ch.gameObject, includeInactive)) yield return c;
        }
        internal static IEnumerable<Component> Up(GameObject go, bool includeInactive)
        {
            for (var t = go.transform; t != null; t = t._parent)
                if (includeInactive || t.gameObject.ActiveLocal) foreach (var c in t.gameObject._comps.ToArray()) if (!c._destroyed) yield return c;
        }
        internal static string PathOf(GameObject g) => g.transform._parent == null ? "/" + g.name : PathOf(g.transform._parent.gameObject) + "/" + g.name;

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            var tree = Tree(go);
            if (nowActive)
            {
                foreach (var g in tree)
                    foreach (var c in g._comps.ToArray()) { if (!g.activeInHierarchy) break; Awaken(c); }
            }
            else
            {
                foreach (var g in tree)
                    foreach (var c in g._comps.ToArray())
                    {
                        if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
                        if (c is Behaviour b && b._onEnabled) Disable(b);
                    }
            }
        }
        internal static void Awaken(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb._awoken) { mb._awoken = true; Live.Add(mb); Call(mb, "Awake"); }
                if (mb._enabled && !mb._onEnabled && !mb._destroyed && mb._go.activeInHierarchy) { mb._onEnabled = true; Call(mb, "OnEnable"); }
            }
            else { c._awoken = true; if (c is Behaviour b && b._enabled) b._onEnabled = true; }
        }
        internal static void Enable(Behaviour b) { if (b._onEnabled) return; b._onEnabled = true; if (b is MonoBehaviour) Call(b, "OnEnable"); }
        internal static void Disable(Behaviour b) { if (!b._onEnabled) return; b._onEnabled = false; if (b is MonoBehaviour) Call(b, "OnDisable"); }
        internal static void SOAwake(ScriptableObject so) { Call(so, "Awake"); Call(so, "OnEnable"); }
        #endregion

        #region destroy
        internal static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var tree = Tree(go);
                    if (go.activeInHierarchy) ActiveChanged(go, false);
                    foreach (var g in tree) foreach (var c in g._comps.ToArray()) if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Call(mb, "OnDestroy");
                    var t = go.transform;
                    if (t._parent != null) { t._parent._children.Remove(t); t._parent = null; }
                    else go._scene?.roots.Remove(go);
                    foreach (var g in tree) { g._destroyed = true; foreach (var c in g._comps) { c._destroyed = true; if (c is MonoBehaviour m) Forget(m); } }
                    break;
                case Transform tr: DestroyNow(tr.gameObject); break;
                case Component comp:
                    if (comp is MonoBehaviour mono) StopCoroutines(mono, x => true);
                    if (comp is Behaviour b && b._onEnabled) Disable(b);
                    if (comp is MonoBehaviour mo && mo._awoken) Call(mo, "OnDestroy");
                    comp._destroyed = true; comp._go?._comps.Remove(comp);
                    if (comp is MonoBehaviour m2) Forget(m2);
                    break;
                case ScriptableObject so: Call(so, "OnDisable"); Call(so, "OnDestroy"); so._destroyed = true; break;
                default: obj._destroyed = true; break;
            }
        }
        static void Forget(MonoBehaviour m) { Invokes.RemoveAll(i => i.owner == (object)m); }
        #endregion

        #region coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method = null)
        {
            if (routine == null) return null;
            if (Object.Dead(mb) || !mb.gameObject.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the game object '{mb?.name}' is inactive!"); return null; }
            var c = new Coroutine { _owner = mb, _root = routine, _method = method };
            c._stack.Push(routine); Coroutines.Add(c); Step(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var c in Coroutines) if (c._owner == (object)mb && !c._done && which(c)) c._done = true;
        }
        static bool Ready(Coroutine c) => c._wait switch
        {
            null => true,
            WaitForSeconds _ => Time.time >= c._until,
            Coroutine o => o._done,
            AsyncOperation op => op.isDone,
            _ => true
        };
        static void Step(Coroutine c)
        {
            c._frame = Time.frameCount;
            while (!c._done)
            {
                var top = c._stack.Peek(); bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c._done = true; return; }
                if (!more) { c._stack.Pop(); if (c._stack.Count == 0) c._done = true; continue; }
                var cur = top.Current;
                if (cur is IEnumerator ie && !(cur is CustomYieldInstruction cy && !cy.keepWaiting)) { c._stack.Push(ie); continue; }
                c._wait = cur;
                if (cur is WaitForSeconds w) c._until = Time.time + w._s;
                return;
            }
        }
        static void StepCoroutines()
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c._done || c._frame == Time.frameCount) continue;
                if (Object.Dead(c._owner)) { c._done = true; continue; }
                if (Ready(c)) Step(c);
            }
            Coroutines.RemoveAll(c => c._done);
        }
        #endregion

        internal static void RunFrame(float dt)
        {
            Time.Advance(dt); Input.NewFrame();
            StandIn.RaiseEarlyUpdate();
            var snap = Live.ToArray();
            foreach (var mb in snap)
                if (!mb._destroyed && !mb._started && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            // FixedUpdate and one physics step run exactly once per frame whatever dt is, and
            // deltaTime there stays the frame's scaled dt. Unity runs zero or more fixed steps
            // from accumulated time and reports fixedDeltaTime as deltaTime inside FixedUpdate.
            // With dt 0.05 and fixedDeltaTime 0.02, Unity steps two or three times where this
            // steps once.
            Phase(snap, "FixedUpdate");
            if (Physics.autoSimulation) Physics.Step(Time.fixedDeltaTime);
            Phase(snap, "Update");
            StepCoroutines();
            foreach (var i in Invokes.ToArray())
            {
                if (!Invokes.Contains(i)) continue;
                if (Object.Dead(i.owner)) { Invokes.Remove(i); continue; }
                if (Time.time + 1e-6f < i.at) continue;
                if (i.repeat < 0) Invokes.Remove(i); else i.at += Math.Max(i.repeat, 1e-4f);
                CallArg(i.owner, i.method, null);
            }
            Phase(snap, "LateUpdate");
            foreach (var p in Pending.ToArray())
                if (p.at <= Time.time + 1e-6f) { Pending.Remove(p); DestroyNow(p.obj); }
            Pending.RemoveAll(p => Object.Dead(p.obj));
            ProgressAsync();
            Live.RemoveAll(m => m._destroyed);
        }
        static void Phase(MonoBehaviour[] snap, string name)
        {
            foreach (var mb in snap)
                if (mb._started && mb.isActiveAndEnabled && Method(mb.GetType(), name, 0) != null) Call(mb, name);
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name, false);
                if (t != null) return t;
            }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] ts; try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                foreach (var t in ts) if (t.Name == name) return t;
            }
            return null;
        }
    }
}
