// Stand-in for Unity's engine: the control surface the host and tests drive (not Unity API).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>One frame: Time advances; early update; Start; FixedUpdate; Update; coroutines; Invoke timers; LateUpdate; end-of-frame destroys; async operations.</summary>
        public static void Frame(float deltaTime = 0.02f) => Engine.RunFrame(deltaTime);
        public static void Frames(int n, float dt = 0.02f) { for (int i = 0; i < n; i++) Engine.RunFrame(dt); }

        /// <summary>An inactive GameObject (in the scene being built / the active scene) carrying those components; Awake waits until it is activated.</summary>
        public static GameObject NewObject(string name, params Type[] components)
        {
            var go = new GameObject(name, false, Engine.TargetScene);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }
        /// <summary>Places hierarchies as a scene file would: serialization defaults, placeholder engine refs, game refs bound to the single live instance; then activates the roots.</summary>
        public static void Place(params GameObject[] roots)
        {
            Engine.Prepare(roots, true);
            foreach (var r in roots) { if (r.transform._parent == null && r._scene == null) { r._scene = Engine.TargetScene; r._scene.roots.Add(r); } r.SetActive(true); }
        }
        /// <summary>Marks a hierarchy as an asset (never live); Instantiate(prefab) returns a live copy.</summary>
        public static void MakePrefab(GameObject go)
        {
            Engine.Prepare(new[] { go }, false);
            if (go.activeInHierarchy) Engine.ActiveChanged(go, false);
            if (go.transform._parent != null) { go.transform._parent._children.Remove(go.transform); go.transform._parent = null; }
            go._scene?.roots.Remove(go); go._scene = null; go._asset = true; go._activeSelf = true;
        }
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);
        /// <summary>Sets a scene component's serialized values from a JSON file below ResourcesFolder (as its scene file would).</summary>
        public static void Fill(Object target, string path) => Resources.Fill(target, path);

        static string _resources, _data;
        public static string ResourcesFolder
        {
            get
            {
                if (_resources != null) return _resources;
                var env = Environment.GetEnvironmentVariable("ATLYSS_RESOURCES");
                if (!string.IsNullOrEmpty(env)) return _resources = env;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return _resources = Path.Combine(d.FullName, "Resources");
                return _resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            }
            set { _resources = value; Resources.ClearCache(); }
        }
        public static string DataFolder
        {
            get
            {
                if (_data == null) { var env = Environment.GetEnvironmentVariable("ATLYSS_DATA"); _data = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "atlyss-data") : env; }
                Directory.CreateDirectory(_data); return _data;
            }
            set { _data = value; PlayerPrefs.Unload(); }
        }
        /// <summary>Called at the start of each frame, before any Update (the player loop's early update, where Mirror hands over received messages).</summary>
        public static event Action EarlyUpdate;
        internal static void RaiseEarlyUpdate() => EarlyUpdate?.Invoke();
        public static bool BatchMode { get; set; }
        /// <summary>Height of the world's flat floor that character controllers stand on (NaN: no floor).</summary>
        public static float FloorHeight { get; set; }
        /// <summary>Set by Application.Quit (the process does not exit).</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions thrown by game code inside the loop (also logged, as Unity does).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void SetKey(KeyCode key, bool held) => Input.SetKey(key, held);
        public static void SetAxis(string axis, float value) => Input.SetAxis(axis, value);
        public static void SetMouseButton(int button, bool held) => Input.SetKey(KeyCode.Mouse0 + button, held);

        public static List<string> BuildScenes { get; } = new List<string>();
        public static event Action<Scene> SceneBuilding;
        internal static void RaiseSceneBuilding(Scene s) => SceneBuilding?.Invoke(s);

        /// <summary>Destroys every live object and clears scenes, time, input, resources, PlayerPrefs in memory.</summary>
        public static void Reset()
        {
            foreach (var s in Engine.Scenes.ToArray()) foreach (var r in s.roots.ToArray()) Engine.DestroyNow(r);
            if (Engine.DDOL != null) foreach (var r in Engine.DDOL.roots.ToArray()) Engine.DestroyNow(r);
            Engine.Scenes.Clear(); Engine.Active = null; Engine.Building = null; Engine.DDOL = null;
            Engine.Live.Clear(); Engine.Coroutines.Clear(); Engine.Invokes.Clear(); Engine.Pending.Clear(); Engine.Async.Clear();
            Engine.LevelLoadTime = 0;
            Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Unload();
            SceneManager.ClearEvents(); Application.ResetState();
            QuitRequested = false; Errors.Clear(); FloorHeight = 0f;
        }
    }
}
