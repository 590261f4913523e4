// Stand-in for Unity's engine: SceneManagement (blank scenes), AsyncOperation, DontDestroyOnLoad, object search.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action _work; internal int _frame; internal bool _done;
        public bool isDone => _done;
        /// <summary>
        /// Reports a fixed 0.9 until the operation is done, whereas Unity's progress rises from 0
        /// while loading.
        /// </summary>
        public float progress => _done ? 1f : 0.9f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        event Action<AsyncOperation> _completed;
        public event Action<AsyncOperation> completed { add { if (_done) value(this); else _completed += value; } remove => _completed -= value; }
        internal void Finish() { _done = true; _completed?.Invoke(this); }
    }

    internal sealed class SceneData
    {
        static int _next;
        public readonly int handle = ++_next;
        public string name, path; public int buildIndex = -1; public bool isLoaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    internal static partial class Engine
    {
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData Active, Building, DDOL;
        internal static readonly List<AsyncOperation> Async = new List<AsyncOperation>();
        internal static SceneData TargetScene => Building ?? ActiveScene;
        internal static SceneData ActiveScene
        {
            get
            {
                if (Active == null || !Active.isLoaded)
                {
                    Active = Scenes.FirstOrDefault(s => s.isLoaded);
                    if (Active == null)
                    {
                        string n = StandIn.BuildScenes.Count > 0 ? StandIn.BuildScenes[0] : "SampleScene";
                        Active = NewScene(n); Scenes.Add(Active);
                    }
                }
                return Active;
            }
        }
        /// <summary>A blank scene from a name or an "Assets/.../Name.unity" path (kept as the scene's path).</summary>
        internal static SceneData NewScene(string nameOrPath)
        {
            var n = ShortName(nameOrPath);
            var path = nameOrPath.Contains('/') ? (nameOrPath.EndsWith(".unity") ? nameOrPath : nameOrPath + ".unity") : "Assets/Scenes/" + n + ".unity";
            return new SceneData { name = n, path = path, buildIndex = StandIn.BuildScenes.FindIndex(b => ShortName(b) == n) };
        }
        internal static string ShortName(string n) { n = n ?? ""; int i = n.LastIndexOf('/'); n = i >= 0 ? n.Substring(i + 1) : n; return n.EndsWith(".unity") ? n.Substring(0, n.Length - 6) : n; }
        internal static void DontDestroy(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (Object.Dead(go)) return;
            var root = go.transform.root.gameObject;
            if (root._scene == null || root._asset) return;
            DDOL ??= new SceneData { name = "DontDestroyOnLoad", path = "" };
            root._scene.roots.Remove(root); root._scene = DDOL; DDOL.roots.Add(root);
        }
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            var scenes = Scenes.Where(s => s.isLoaded).ToList(); if (DDOL != null) scenes.Add(DDOL);
            foreach (var s in scenes)
                foreach (var r in s.roots.ToArray())
                    foreach (var g in Tree(r))
                        if (!g._destroyed && (includeInactive || g.activeInHierarchy)) yield return g;
        }
        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (var g in AllObjects(includeInactive))
            {
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g._comps.ToArray()) if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// <summary>
        /// Any name gives a new blank scene, even one that is not in StandIn.BuildScenes; its
        /// buildIndex is then -1. Unity refuses to load scenes missing from the build settings. The
        /// load also happens at once, with sceneLoaded raised before this returns, while Unity's
        /// LoadScene finishes on the next frame.
        /// </summary>
        internal static Scene Load(string name, LoadSceneMode mode)
        {
            if (name == null) return default;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in Scenes.ToArray()) Unload(s);
            }
            var sd = NewScene(name); Scenes.Add(sd);
            var old = Active;
            if (mode == LoadSceneMode.Single) { Active = sd; LevelLoadTime = Time.time; }
            var prev = Building; Building = sd;
            try { StandIn.RaiseSceneBuilding(new Scene(sd)); } finally { Building = prev; }
            SceneManager.RaiseLoaded(new Scene(sd), mode);
            if (mode == LoadSceneMode.Single) SceneManager.RaiseActiveChanged(old != null ? new Scene(old) : default, new Scene(sd));
            return new Scene(sd);
        }
        internal static void Unload(SceneData s)
        {
            if (!s.isLoaded) return;
            foreach (var r in s.roots.ToArray()) DestroyNow(r);
            s.isLoaded = false; Scenes.Remove(s);
            if (Active == s) Active = null;
            SceneManager.RaiseUnloaded(new Scene(s));
        }
        internal static AsyncOperation Later(Action work) { var op = new AsyncOperation { _work = work, _frame = Time.frameCount }; Async.Add(op); return op; }
        internal static void ProgressAsync()
        {
            foreach (var op in Async.ToArray())
            {
                if (op._frame >= Time.frameCount || !op.allowSceneActivation) continue;
                Async.Remove(op); op._work?.Invoke(); op.Finish();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode { get; set; }
        public LocalPhysicsMode localPhysicsMode { get; set; }
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
        public LoadSceneParameters(LoadSceneMode mode, LocalPhysicsMode physicsMode) { loadSceneMode = mode; localPhysicsMode = physicsMode; }
    }
    public struct CreateSceneParameters { public LocalPhysicsMode localPhysicsMode { get; set; } }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData _d;
        internal Scene(SceneData d) { _d = d; }
        public int handle => _d?.handle ?? 0;
        public string name { get => _d?.name; set { if (_d != null) _d.name = value; } }
        public string path => _d?.path ?? "";
        public int buildIndex => _d?.buildIndex ?? -1;
        public bool isLoaded => _d != null && _d.isLoaded;
        public bool IsValid() => _d != null;
        public GameObject[] GetRootGameObjects() => _d?.roots.Where(r => !r._destroyed).ToArray() ?? new GameObject[0];
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public PhysicsScene GetPhysicsScene() => new PhysicsScene { _scene = _d };
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

        public static int sceneCount => Engine.Scenes.Count(s => s.isLoaded);
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
        public static Scene GetSceneAt(int index) => new Scene(Engine.Scenes.Where(s => s.isLoaded).ElementAt(index));
        public static Scene GetSceneByName(string name) => new Scene(Engine.Scenes.FirstOrDefault(s => s.isLoaded && (s.name == name || s.path == name)) ?? Engine.Scenes.FirstOrDefault(s => s.isLoaded && s.name == Engine.ShortName(name)));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(Engine.Scenes.FirstOrDefault(s => s.isLoaded && s.buildIndex == index));
        public static Scene CreateScene(string name) { var sd = Engine.NewScene(name); sd.buildIndex = -1; Engine.Scenes.Add(sd); return new Scene(sd); }
        public static Scene CreateScene(string name, CreateSceneParameters parameters) => CreateScene(name);
        static string NameOf(int index)
        {
            if (index >= 0 && index < StandIn.BuildScenes.Count) return StandIn.BuildScenes[index];
            Debug.LogError($"Scene with build index {index} couldn't be loaded: not in StandIn.BuildScenes."); return null;
        }
        public static void LoadScene(string sceneName) => Engine.Load(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.Load(sceneName, mode);
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) => Engine.Load(sceneName, parameters.loadSceneMode);
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.Load(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return sceneName == null ? null : Engine.Later(() => Engine.Load(sceneName, mode)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => scene.isLoaded ? Engine.Later(() => Engine.Unload(scene._d)) : null;
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (Object.Dead(go) || !scene.isLoaded || go.transform._parent != null) return;
            go._scene?.roots.Remove(go); go._scene = scene._d; scene._d.roots.Add(go);
        }
    }
}
