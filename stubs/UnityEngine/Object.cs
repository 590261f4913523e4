// Stand-in for Unity's engine: Object (null rule), GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{

    public class Object
    {
        static int _nextId;
        internal int _id = ++_nextId;
        internal bool _destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value ?? ""; }
        public int GetInstanceID() => _id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        internal static bool Dead(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && _destroyed;
        public override int GetHashCode() => _id;
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Engine.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!Dead(obj)) Engine.Pending.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// Both overloads call the same removal and the allowDestroyingAssets flag is never read,
        /// whereas Unity refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroy(target);

        public static T FindObjectOfType<T>() where T : Object => Engine.Find(typeof(T), false).OfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => Engine.Find(typeof(T), includeInactive).OfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => Engine.Find(type, false).FirstOrDefault();
        public static Object FindObjectOfType(Type type, bool includeInactive) => Engine.Find(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T), false).OfType<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.Find(typeof(T), includeInactive).OfType<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.Find(type, false).ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => Engine.Find(type, includeInactive).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _comps = new List<Component>();
        internal bool _activeSelf = true, _asset;
        internal SceneData _scene; // set on root objects only
        internal GameObject(string name, bool active, SceneData scene)
        {
            this.name = name; _activeSelf = active;
            Engine.AddComponentRaw(this, typeof(Transform));
            if (scene != null) { _scene = scene; scene.roots.Add(this); }
        }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true, Engine.TargetScene) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        public GameObject gameObject => this;
        public Transform transform => (Transform)_comps[0];
        /// <summary>
        /// The setter stores any string, unlike Unity, which throws when the tag is not defined in
        /// the project's tag list; CompareTag here is a plain string comparison, where Unity also
        /// reports an undefined tag.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        /// <summary>
        /// Any int is stored, unlike Unity, which only accepts layers 0 to 31 and reports an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform._parent != null ? transform._parent.gameObject.activeInHierarchy : _scene != null && !_asset && _scene.isLoaded);
        internal bool ActiveLocal => _activeSelf && (transform._parent == null || transform._parent.gameObject.ActiveLocal);
        public Scene scene { get { var r = transform.root.gameObject; return r._scene != null ? new Scene(r._scene) : default; } }
        public void SetActive(bool value)
        {
            if (value == _activeSelf || _destroyed) return;
            bool was = activeInHierarchy; _activeSelf = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);
        /// <summary>
        /// A T that is neither a Component nor an interface simply finds nothing and gives default
        /// here, whereas Unity's generic GetComponent throws an ArgumentException for such a type.
        /// </summary>
        public T GetComponent<T>() { foreach (var c in _comps) if (c is T t && !c._destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in _comps) if (type.IsInstanceOfType(c) && !c._destroyed) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in _comps) if (c.GetType().Name == type && !c._destroyed) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => _comps.Where(c => !c._destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => _comps.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { foreach (var x in Engine.Down(this, includeInactive)) if (x is T t) return t; return default; }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Engine.Down(this, includeInactive).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.Down(this, includeInactive).OfType<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Engine.Down(this, includeInactive).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) { foreach (var x in Engine.Up(this, includeInactive)) if (x is T t) return t; return default; }
        public Component GetComponentInParent(Type type, bool includeInactive = false) => Engine.Up(this, includeInactive).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => Engine.Up(this, includeInactive).OfType<T>().ToArray();
        public void SendMessage(string method) => SendMessage(method, null);
        public void SendMessage(string method, object value) { foreach (var c in _comps.ToArray()) if (c is MonoBehaviour mb) Engine.CallArg(mb, method, value); }
        public void BroadcastMessage(string method, object value = null) { foreach (var c in Engine.Down(this, false).ToArray()) if (c is MonoBehaviour mb) Engine.CallArg(mb, method, value); }
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.AllObjects(false))
                if (name.Contains('/') ? Engine.PathOf(go).EndsWith(name.TrimStart('/')) : go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal bool _awoken, _onEnabled, _started;
        protected Component() { _go = Engine.Constructing; }
        public GameObject gameObject => _go;
        public Transform transform => _go?.transform;
        public override string name { get => _go?.name ?? base.name; set { if (_go != null) _go.name = value; else base.name = value; } }
        public string tag { get => _go.tag; set => _go.tag = value; }
        public bool CompareTag(string t) => _go.tag == t;
        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public Component GetComponent(string type) => _go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => _go.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => _go.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => _go.GetComponents(results);
        public Component[] GetComponents(Type type) => _go.GetComponents(type);
        public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => _go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => _go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => _go.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => _go.GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => _go.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false) => _go.GetComponentInParent(type, includeInactive);
        public T[] GetComponentsInParent<T>() => _go.GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => _go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string method, object value = null) => _go.SendMessage(method, value);
        public void BroadcastMessage(string method, object value = null) => _go.BroadcastMessage(method, value);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return; _enabled = value;
                if (_awoken && !_destroyed && _go != null && _go.activeInHierarchy) { if (value) Engine.Enable(this); else Engine.Disable(this); }
            }
        }
        public bool isActiveAndEnabled => _enabled && !_destroyed && _go != null && _go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => Engine.StartCoroutine(this, Engine.CallArg(this, methodName, null) as IEnumerator, methodName);
        public Coroutine StartCoroutine(string methodName, object value) => Engine.StartCoroutine(this, Engine.CallArg(this, methodName, value) as IEnumerator, methodName);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c._root == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c._method == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);
        public void Invoke(string methodName, float time) => Engine.Invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, at = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => Engine.Invokes.RemoveAll(i => i.owner == (object)this);
        public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        public bool IsInvoking() => Engine.Invokes.Exists(i => i.owner == (object)this);
        public bool IsInvoking(string methodName) => Engine.Invokes.Exists(i => i.owner == (object)this && i.method == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className) => CreateInstance(Engine.FindType(className));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.SOAwake(so);
            return so;
        }
    }
}
