// Stand-in for Mirror's NetworkIdentity, NetworkBehaviour (with the weaver's SyncVar helpers), SyncList and SyncDictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        // spawned objects by netId (server and host client share them: one process)
        internal static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        static uint _nextNetId = 1;

        public uint netId { get; internal set; }
        public ulong sceneId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool isOwned { get; internal set; }
        public bool isServerOnly => isServer && !isClient;
        public bool isClientOnly => isClient && !isServer;
        public NetworkConnectionToClient connectionToClient { get; internal set; }

        NetworkBehaviour[] _behaviours;
        bool _serverStarted, _clientStarted, _authorityStarted, _localPlayerStarted;

        public NetworkBehaviour[] NetworkBehaviours => _behaviours ??= GetComponentsInChildren<NetworkBehaviour>(true);
        internal NetworkBehaviour BehaviourAt(int index) => index >= 0 && index < NetworkBehaviours.Length ? NetworkBehaviours[index] : null;

        // Instantiate copies fields: a copy starts unspawned
        void Awake()
        {
            if (netId != 0 && spawned.TryGetValue(netId, out var ni) && ReferenceEquals(ni, this)) return;
            ResetState();
        }

        internal void ResetState()
        {
            netId = 0; sceneId = 0; isServer = isClient = isLocalPlayer = isOwned = false; connectionToClient = null;
            _behaviours = null; _serverStarted = _clientStarted = _authorityStarted = _localPlayerStarted = false;
        }

        internal void AssignNetId()
        {
            _behaviours = null;
            netId = _nextNetId++;
            spawned[netId] = this;
            foreach (var b in NetworkBehaviours) if (b != null) b.TakeSyncVarSnapshot();
        }

        void Each(Action<NetworkBehaviour> f)
        {
            foreach (var b in NetworkBehaviours)
            {
                if (b == null) continue;
                try { f(b); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void StartServer() { if (_serverStarted) return; _serverStarted = true; isServer = true; Each(b => b.OnStartServer()); }

        internal void StartClient()
        {
            if (!_clientStarted) { _clientStarted = true; isClient = true; Each(b => b.OnStartClient()); }
            if (isOwned && !_authorityStarted) { _authorityStarted = true; Each(b => b.OnStartAuthority()); }
            if (isLocalPlayer && !_localPlayerStarted) { _localPlayerStarted = true; Each(b => b.OnStartLocalPlayer()); }
        }

        internal void StopClientSide()
        {
            if (_authorityStarted) { _authorityStarted = false; Each(b => b.OnStopAuthority()); }
            if (_localPlayerStarted) { _localPlayerStarted = false; Each(b => b.OnStopLocalPlayer()); }
            if (_clientStarted) { _clientStarted = false; Each(b => b.OnStopClient()); }
            isClient = false;
        }

        // stop callbacks, forget the netId (the object itself stays)
        internal void Unspawn()
        {
            StopClientSide();
            if (_serverStarted) { _serverStarted = false; Each(b => b.OnStopServer()); }
            if (netId != 0 && spawned.TryGetValue(netId, out var ni) && ReferenceEquals(ni, this)) spawned.Remove(netId);
            if (connectionToClient != null && ReferenceEquals(connectionToClient.identity, this)) connectionToClient.identity = null;
            if (ReferenceEquals(NetworkClient.localPlayer, this)) NetworkClient.localPlayer = null;
            ResetState();
        }

        public bool AssignClientAuthority(NetworkConnectionToClient conn)
        {
            if (!isServer || conn == null) { Debug.LogError("AssignClientAuthority can only be called on the server for spawned objects."); return false; }
            if (connectionToClient != null && connectionToClient != conn) { Debug.LogError($"AssignClientAuthority for {name} already has an owner."); return false; }
            connectionToClient = conn;
            // Only the host's own client gets isOwned and OnStartAuthority here. Mirror also sends
            // a remote client an ownership message and adds the object to that connection's owned
            // objects.
            if (conn == NetworkServer.localConnection && NetworkClient.active) { isOwned = true; if (_clientStarted) StartClient(); }
            return true;
        }

        public void RemoveClientAuthority()
        {
            if (!isServer) { Debug.LogError("RemoveClientAuthority can only be called on the server for spawned objects."); return; }
            if (connectionToClient?.identity == this) { Debug.LogError("RemoveClientAuthority cannot remove authority for a player object"); return; }
            connectionToClient = null;
            if (_authorityStarted) { _authorityStarted = false; Each(b => b.OnStopAuthority()); }
            isOwned = false;
        }

        // per frame: SyncVar fields written directly get their hook, once per change
        void LateUpdate()
        {
            if (netId == 0) return;
            // Mirror has no per-frame scan. Its weaver turns each SyncVar write into a setter
            // call, so hooks fire at the write, and dirty bits are cleared after serialization
            // rather than every frame.
            foreach (var b in NetworkBehaviours) if (b != null) { b.ScanSyncVars(); b.ClearSyncVarDirtyBits(); }
        }

        void OnDestroy()
        {
            if (netId != 0) Unspawn();
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity _netIdentity;
        public NetworkIdentity netIdentity
        {
            get
            {
                if (_netIdentity == null || _netIdentity.gameObject != gameObject)
                {
                    _netIdentity = GetComponent<NetworkIdentity>();
                    if (_netIdentity == null) _netIdentity = GetComponentInParent<NetworkIdentity>();
                }
                return _netIdentity;
            }
        }
        public bool isServer { get { var ni = netIdentity; return ni != null && ni.isServer; } }
        public bool isClient { get { var ni = netIdentity; return ni != null && ni.isClient; } }
        public bool isLocalPlayer { get { var ni = netIdentity; return ni != null && ni.isLocalPlayer; } }
        public bool isOwned { get { var ni = netIdentity; return ni != null && ni.isOwned; } }
        public bool isServerOnly => isServer && !isClient;
        public bool isClientOnly => isClient && !isServer;
        public uint netId { get { var ni = netIdentity; return ni != null ? ni.netId : 0; } }
        public NetworkConnectionToClient connectionToClient { get { var ni = netIdentity; return ni != null ? ni.connectionToClient : null; } }
        public byte ComponentIndex { get { var ni = netIdentity; return ni != null ? (byte)Math.Max(0, Array.IndexOf(ni.NetworkBehaviours, this)) : (byte)0; } }
        public ulong syncVarDirtyBits { get; private set; }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
        protected virtual void OnValidate() { }

        #region Weaver helpers
        /// <summary>
        /// Always false here; Mirror's weaver overrides it to return true on the classes it
        /// processes.
        /// </summary>
        public virtual bool Weaved() => false;
        /// <summary>
        /// These bodies are empty, so no SyncVar state is written or read; in Mirror, the weaver
        /// generates both.
        /// </summary>
        public virtual void SerializeSyncVars(NetworkWriter writer, bool forceAll) { }
        public virtual void DeserializeSyncVars(NetworkReader reader, bool initialState) { }
        internal void ClearSyncVarDirtyBits() => syncVarDirtyBits = 0;

        // A dedicated server (server without a client) runs no hooks, as Mirror.
        static bool HooksRun => !(NetworkServer.active && !NetworkClient.active);
        ulong _hookGuard;

        public void GeneratedSyncVarSetter<T>(T value, ref T field, ulong dirtyBit, Action<T, T> OnChanged)
        {
            if (EqualityComparer<T>.Default.Equals(value, field)) return;
            ScanSyncVars();
            T oldValue = field;
            field = value;
            syncVarDirtyBits |= dirtyBit;
            TakeSyncVarSnapshot();
            // Mirror calls the hook from the setter only in host mode. Here HooksRun only excludes
            // a dedicated server, so the hook also runs on a client-only peer or with no network
            // active.
            if (OnChanged != null && HooksRun && (_hookGuard & dirtyBit) == 0)
            {
                _hookGuard |= dirtyBit;
                try { OnChanged(oldValue, value); } finally { _hookGuard &= ~dirtyBit; }
            }
        }

        public void GeneratedSyncVarSetter_NetworkBehaviour<T>(T value, ref T field, ulong dirtyBit, Action<T, T> OnChanged, ref NetworkBehaviourSyncVar netIdField) where T : NetworkBehaviour
        {
            netIdField = value == null ? new NetworkBehaviourSyncVar(0, 0) : new NetworkBehaviourSyncVar(value.netId, value.ComponentIndex);
            GeneratedSyncVarSetter(value, ref field, dirtyBit, OnChanged);
        }

        public void GeneratedSyncVarDeserialize<T>(ref T field, Action<T, T> OnChanged, T value)
        {
            T oldValue = field;
            field = value;
            TakeSyncVarSnapshot();
            if (OnChanged != null && !EqualityComparer<T>.Default.Equals(oldValue, value)) OnChanged(oldValue, value);
        }

        public void GeneratedSyncVarDeserialize_NetworkBehaviour<T>(ref T field, Action<T, T> OnChanged, NetworkReader reader, ref NetworkBehaviourSyncVar netIdField) where T : NetworkBehaviour
        {
            netIdField = reader.ReadNetworkBehaviourSyncVar();
            GeneratedSyncVarDeserialize(ref field, OnChanged, Resolve<T>(netIdField));
        }

        public T GetSyncVarNetworkBehaviour<T>(NetworkBehaviourSyncVar syncNetBehaviour, ref T behaviourField) where T : NetworkBehaviour
        {
            // A set field is returned as it is, and the lookup runs only while the field is null.
            // In Mirror, the client looks the object up by netId on every read and the server
            // returns the field.
            if (behaviourField != null || syncNetBehaviour.netId == 0) return behaviourField;
            return behaviourField = Resolve<T>(syncNetBehaviour);
        }

        static T Resolve<T>(NetworkBehaviourSyncVar sv) where T : NetworkBehaviour
            => sv.netId != 0 && NetworkIdentity.spawned.TryGetValue(sv.netId, out var ni) && ni != null ? ni.BehaviourAt(sv.componentIndex) as T : null;
        #endregion

        #region SyncVar change detection (stands in for the weaver turning field writes into the setter)
        sealed class SyncVarField { public FieldInfo field; public MethodInfo hook; }
        static readonly Dictionary<Type, SyncVarField[]> _syncVarFields = new Dictionary<Type, SyncVarField[]>();
        object[] _syncVarSnapshot;

        static SyncVarField[] SyncVarFieldsOf(Type type)
        {
            if (_syncVarFields.TryGetValue(type, out var known)) return known;
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType) chain.Insert(0, t);
            var list = new List<SyncVarField>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    var attr = f.GetCustomAttribute<SyncVarAttribute>();
                    if (attr == null) continue;
                    MethodInfo hook = null;
                    // A hook name with no two-parameter method leaves hook null, and the SyncVar
                    // quietly has no hook; Mirror's weaver fails the build instead.
                    for (Type h = type; hook == null && !string.IsNullOrEmpty(attr.hook) && h != null; h = h.BaseType)
                        foreach (MethodInfo m in h.GetMethods(flags | BindingFlags.Static))
                            if (m.Name == attr.hook && m.GetParameters().Length == 2) { hook = m; break; }
                    list.Add(new SyncVarField { field = f, hook = hook });
                }
            return _syncVarFields[type] = list.ToArray();
        }

        internal void TakeSyncVarSnapshot()
        {
            var fields = SyncVarFieldsOf(GetType());
            var snap = new object[fields.Length];
            for (int i = 0; i < fields.Length; i++) snap[i] = fields[i].field.GetValue(this);
            _syncVarSnapshot = snap;
        }

        internal void ScanSyncVars()
        {
            var fields = SyncVarFieldsOf(GetType());
            if (fields.Length == 0) return;
            if (_syncVarSnapshot == null || _syncVarSnapshot.Length != fields.Length) { TakeSyncVarSnapshot(); return; }
            for (int i = 0; i < fields.Length; i++)
            {
                object now = fields[i].field.GetValue(this), old = _syncVarSnapshot[i];
                if (Equals(now, old)) continue;
                _syncVarSnapshot[i] = now;
                if (i < 64) syncVarDirtyBits |= 1UL << i;
                if (fields[i].hook == null || !HooksRun) continue;
                try { fields[i].hook.Invoke(fields[i].hook.IsStatic ? null : this, new[] { old, now }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
        #endregion
    }

    public class SyncList<T> : IList<T>, IReadOnlyList<T>
    {
        public enum Operation : byte { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVEAT, OP_SET }
        public delegate void SyncListChanged(Operation op, int itemIndex, T oldItem, T newItem);
        public event SyncListChanged Callback;

        readonly List<T> _objects = new List<T>();
        public int Count => _objects.Count;
        /// <summary>
        /// The list is always writable here, and changes reach only this instance's Callback.
        /// Mirror makes the list read-only on peers that may not change it, throws on writes there,
        /// and sends changes to clients.
        /// </summary>
        public bool IsReadOnly => false;
        public T this[int i]
        {
            get => _objects[i];
            set
            {
                if (EqualityComparer<T>.Default.Equals(_objects[i], value)) return;
                T old = _objects[i]; _objects[i] = value; Callback?.Invoke(Operation.OP_SET, i, old, value);
            }
        }
        public void Add(T item) { _objects.Add(item); Callback?.Invoke(Operation.OP_ADD, _objects.Count - 1, default, item); }
        public void AddRange(IEnumerable<T> range) { foreach (T item in range) Add(item); }
        public void Insert(int index, T item) { _objects.Insert(index, item); Callback?.Invoke(Operation.OP_INSERT, index, default, item); }
        public void RemoveAt(int index) { T old = _objects[index]; _objects.RemoveAt(index); Callback?.Invoke(Operation.OP_REMOVEAT, index, old, default); }
        public bool Remove(T item) { int i = IndexOf(item); if (i < 0) return false; RemoveAt(i); return true; }
        public void Clear() { _objects.Clear(); Callback?.Invoke(Operation.OP_CLEAR, 0, default, default); }
        public bool Contains(T item) => _objects.Contains(item);
        public int IndexOf(T item) => _objects.IndexOf(item);
        public void CopyTo(T[] array, int index) => _objects.CopyTo(array, index);
        public List<T>.Enumerator GetEnumerator() => _objects.GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => _objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _objects.GetEnumerator();
    }

    public class SyncDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
    {
        public enum Operation : byte { OP_ADD, OP_CLEAR, OP_REMOVE, OP_SET }
        public delegate void SyncDictionaryChanged(Operation op, TKey key, TValue item);
        public event SyncDictionaryChanged Callback;

        readonly Dictionary<TKey, TValue> _objects = new Dictionary<TKey, TValue>();
        public int Count => _objects.Count;
        /// <summary>
        /// As with SyncList, the dictionary is never read-only here and nothing is sent to other
        /// peers.
        /// </summary>
        public bool IsReadOnly => false;
        public ICollection<TKey> Keys => _objects.Keys;
        public ICollection<TValue> Values => _objects.Values;
        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => _objects.Keys;
        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => _objects.Values;
        public TValue this[TKey key]
        {
            get => _objects[key];
            set
            {
                bool had = _objects.ContainsKey(key);
                _objects[key] = value;
                Callback?.Invoke(had ? Operation.OP_SET : Operation.OP_ADD, key, value);
            }
        }
        public void Add(TKey key, TValue value) { _objects.Add(key, value); Callback?.Invoke(Operation.OP_ADD, key, value); }
        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        public bool Remove(TKey key)
        {
            if (!_objects.TryGetValue(key, out TValue old)) return false;
            _objects.Remove(key); Callback?.Invoke(Operation.OP_REMOVE, key, old); return true;
        }
        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);
        public void Clear() { _objects.Clear(); Callback?.Invoke(Operation.OP_CLEAR, default, default); }
        public bool ContainsKey(TKey key) => _objects.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => _objects.TryGetValue(key, out value);
        public bool Contains(KeyValuePair<TKey, TValue> item) => _objects.TryGetValue(item.Key, out TValue v) && EqualityComparer<TValue>.Default.Equals(v, item.Value);
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int index) => ((ICollection<KeyValuePair<TKey, TValue>>)_objects).CopyTo(array, index);
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => _objects.GetEnumerator();
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => _objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _objects.GetEnumerator();
    }
}
