// Stand-in for Unity's engine: Resources (JSON data assets + host-registered prefabs), JsonUtility, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string), Object> _art = new Dictionary<(Type, string), Object>();
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static Dictionary<string, List<string>> _index;
        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');
        static string Last(string p) { p = Norm(p); int i = p.LastIndexOf('/'); return i >= 0 ? p.Substring(i + 1) : p; }
        internal static void Register(string path, Object asset) { _registered[Norm(path)] = asset; }
        internal static void ClearCache() { _cache.Clear(); _index = null; }
        internal static void Reset() { _registered.Clear(); _cache.Clear(); _art.Clear(); _index = null; }
        static string Folder => StandIn.ResourcesFolder;

        static Object Fit(Object o, Type t)
        {
            if (o == null) return null;
            if (t.IsInstanceOfType(o)) return o;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
            return null;
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = Norm(path);
            if (_registered.TryGetValue(key, out var r) && Fit(r, systemTypeInstance) is Object f) return f;
            var file = Path.Combine(Folder, key + ".json");
            if (File.Exists(file) && Fit(LoadFile(file), systemTypeInstance) is Object j) return j;
            // When Engine.IsArt accepts the type, a path with no asset gives a blank instance
            // named after the path's last segment, cached per type and name. Unity returns null
            // for any missing asset.
            return Engine.IsArt(systemTypeInstance) ? Art(systemTypeInstance, Last(key)) : null;
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// The load is synchronous, so the request is already done, with its asset set, when it is
        /// returned. Unity's ResourceRequest completes over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { var rq = new ResourceRequest { asset = Load(path, type) }; rq.Finish(); return rq; }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var key = Norm(path); var list = new List<Object>();
            foreach (var kv in _registered.OrderBy(k => k.Key, StringComparer.Ordinal))
                if (key == "" || kv.Key.Equals(key, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase))
                    if (Fit(kv.Value, systemTypeInstance) is Object o && !list.Contains(o)) list.Add(o);
            var files = new List<string>();
            var dir = Path.Combine(Folder, key);
            if (Directory.Exists(dir)) files.AddRange(Directory.EnumerateFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
            if (File.Exists(dir + ".json")) files.Add(dir + ".json");
            foreach (var f in files)
                if (Fit(LoadFile(f), systemTypeInstance) is Object o && !list.Contains(o)) list.Add(o);
            return list.ToArray();
        }
        /// <summary>
        /// Unloads nothing and returns an operation that is already done, unlike Unity, which frees
        /// assets nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }

        static Object Art(Type t, string name)
        {
            if (t.IsAbstract || t == typeof(Object)) return null;
            if (!_art.TryGetValue((t, name), out var a)) { _art[(t, name)] = a = (Object)Activator.CreateInstance(t, true); a.name = name; }
            return a;
        }
        static Type TypeNamed(string n) { if (!_types.TryGetValue(n, out var t)) _types[n] = t = Engine.FindType(n); return t; }
        static Object LoadFile(string file)
        {
            file = Path.GetFullPath(file);
            if (_cache.TryGetValue(file, out var o)) return o;
            JsonObject node;
            try { node = JsonNode.Parse(File.ReadAllText(file)) as JsonObject; }
            catch (Exception e) { Debug.LogError($"Resources: {file}: {e.Message}"); return _cache[file] = null; }
            var tn = node?["$type"]?.GetValue<string>();
            var t = tn == null ? null : TypeNamed(tn);
            if (t != null && typeof(Component).IsAssignableFrom(t)) return _cache[file] = null; // a scene component's values (StandIn.Fill), not an asset
            if (t == null || !typeof(Object).IsAssignableFrom(t) || t == typeof(GameObject) || t.IsAbstract)
            { Debug.LogError($"Resources: {file}: unknown or unusable $type '{tn}'"); return _cache[file] = null; }
            o = (Object)Activator.CreateInstance(t, true);
            o.name = Path.GetFileNameWithoutExtension(file);
            _cache[file] = o;
            Json.Fill(o, node, Resolve);
            if (o is ScriptableObject so) Engine.SOAwake(so);
            return o;
        }
        /// <summary>Fills a placed component with the values a data file holds for it, references resolved as for assets.</summary>
        internal static void Fill(Object target, string path) => Json.Fill(target, JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, Norm(path) + ".json"))) as JsonObject, Resolve);
        static Dictionary<string, List<string>> Index()
        {
            if (_index != null) return _index;
            _index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            if (Directory.Exists(Folder))
                foreach (var f in Directory.EnumerateFiles(Folder, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var n = Path.GetFileNameWithoutExtension(f);
                    if (!_index.TryGetValue(n, out var l)) _index[n] = l = new List<string>();
                    l.Add(f);
                }
            return _index;
        }
        /// <summary>An asset named in a data file: by path, else by asset name and type in all of ResourcesFolder, else (art) a blank placeholder.</summary>
        internal static Object Resolve(string name, Type type)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains('/') && Load(name, type) is Object byPath && !(Engine.IsArt(type) && !File.Exists(Path.Combine(Folder, Norm(name) + ".json")) && !_registered.ContainsKey(Norm(name)))) return byPath;
            if (Index().TryGetValue(Last(name), out var files))
                foreach (var f in files) if (Fit(LoadFile(f), type) is Object o) return o;
            foreach (var kv in _registered) if (Last(kv.Key).Equals(Last(name), StringComparison.OrdinalIgnoreCase) && Fit(kv.Value, type) is Object o) return o;
            return Engine.IsArt(type) ? Art(type, Last(name)) : null;
        }
    }

    /// <summary>The field walk shared by JsonUtility and data assets (Unity's serialization rules).</summary>
    internal static class Json
    {
        internal static bool Supported(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && t.GetArrayRank() == 1 && Supported(t.GetElementType())) || (Engine.IsList(t) && Supported(t.GetGenericArguments()[0]))
            || (t.IsValueType && (t.IsDefined(typeof(SerializableAttribute), false) || Engine.IsStandIn(t))) || Engine.IsSerializableClass(t);
        internal static JsonNode ToNode(object v, Type t, int depth)
        {
            if (v == null) return t == typeof(string) ? JsonValue.Create("") : t.IsArray || Engine.IsList(t) ? new JsonArray() : Engine.IsSerializableClass(t) && depth < 10 ? ToNode(Activator.CreateInstance(t, true), t, depth) : null;
            switch (v)
            {
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case char c: return JsonValue.Create((int)c);
                case float f: return float.IsFinite(f) ? JsonValue.Create(f) : JsonValue.Create(f.ToString(CultureInfo.InvariantCulture));
                case double d: return double.IsFinite(d) ? JsonValue.Create(d) : JsonValue.Create(d.ToString(CultureInfo.InvariantCulture));
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case Object o: return new JsonObject { ["instanceID"] = o.GetInstanceID() };
            }
            var vt = v.GetType();
            if (vt.IsPrimitive) return JsonValue.Create(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            if (v is IList l && (vt.IsArray || Engine.IsList(vt)))
            {
                var a = new JsonArray(); var et = Engine.ElementType(vt);
                foreach (var e in l) a.Add(ToNode(e, et, depth + 1));
                return a;
            }
            var obj = new JsonObject();
            if (depth > 10) return obj;
            foreach (var f in Engine.SerializedFields(vt))
                if (Supported(f.FieldType)) obj[f.Name] = ToNode(f.GetValue(v), f.FieldType, depth + 1);
            return obj;
        }
        internal static void Fill(object target, JsonObject node, Func<string, Type, Object> resolve)
        {
            foreach (var f in Engine.SerializedFields(target.GetType()))
            {
                if (!node.TryGetPropertyValue(f.Name, out var n) || !Supported(f.FieldType)) continue;
                var cur = f.GetValue(target);
                var (ok, v) = FromNode(n, f.FieldType, cur, resolve);
                if (ok) f.SetValue(target, v);
            }
        }
        static (bool, object) FromNode(JsonNode n, Type t, object cur, Func<string, Type, Object> resolve)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (resolve == null) return (false, null);
                if (n == null) return (true, null);
                return n is JsonValue sv && sv.TryGetValue<string>(out var nm) ? (true, resolve(nm, t)) : (false, null);
            }
            if (n == null) return t.IsValueType ? (false, null) : (true, null);
            if (t == typeof(string)) return (true, n is JsonValue ? Raw(n, true) : n.ToJsonString());
            if (t.IsEnum)
            {
                var s = Raw(n, true);
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return (true, Enum.ToObject(t, l));
                return Enum.TryParse(t, s, true, out var ev) ? (true, ev) : (false, null);
            }
            if (t == typeof(bool)) { var s = Raw(n, true); return (true, s == "true" || s == "True" || (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d != 0)); }
            if (t == typeof(char)) { var s = Raw(n, true); return (true, n.GetValueKind() == JsonValueKind.Number ? (char)int.Parse(s) : s.Length > 0 ? s[0] : '\0'); }
            if (t == typeof(float) || t == typeof(double)) { var d = double.Parse(Raw(n, true), NumberStyles.Float, CultureInfo.InvariantCulture); return (true, t == typeof(float) ? (object)(float)d : d); }
            if (t.IsPrimitive) { var dm = decimal.Parse(Raw(n, true), NumberStyles.Float, CultureInfo.InvariantCulture); return (true, Convert.ChangeType(Math.Truncate(dm), t, CultureInfo.InvariantCulture)); }
            if (t.IsArray || Engine.IsList(t))
            {
                if (!(n is JsonArray ja)) return (false, null);
                var et = Engine.ElementType(t);
                var items = ja.Select(x => { var (ok, v) = FromNode(x, et, null, resolve); return ok ? v : (et.IsValueType ? Activator.CreateInstance(et) : null); }).ToList();
                if (t.IsArray) { var arr = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i); return (true, arr); }
                var list = (IList)Activator.CreateInstance(t); foreach (var x in items) list.Add(x); return (true, list);
            }
            if (!(n is JsonObject jo)) return (false, null);
            var target = cur ?? Activator.CreateInstance(t, true);
            Fill(target, jo, resolve);
            return (true, target);
        }
        static string Raw(JsonNode n, bool unquote)
        {
            if (n is JsonValue v && v.TryGetValue<string>(out var s)) return s;
            return n.ToJsonString();
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions _pretty = new JsonSerializerOptions { WriteIndented = true, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions _flat = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Json.ToNode(obj, obj.GetType(), 0).ToJsonString(prettyPrint ? _pretty : _flat);
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var o = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            if (JsonNode.Parse(json) is JsonObject jo) Json.Fill(objectToOverwrite, jo, null);
            else throw new ArgumentException("JSON parse error: the document root must be an object.");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _prefs;
        static string FilePath => Path.Combine(StandIn.DataFolder, "playerprefs.json");
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (_prefs != null) return _prefs;
                _prefs = new Dictionary<string, string>();
                try { if (File.Exists(FilePath)) _prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? _prefs; } catch { }
                return _prefs;
            }
        }
        internal static void Unload() => _prefs = null;
        /// <summary>
        /// Every Set rewrites the whole file at once. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string k, string v) { Prefs[k] = v; Save(); }
        static string Get(string k) => Prefs.TryGetValue(k, out var v) ? v : null;
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static float GetFloat(string key, float defaultValue = 0) => Get(key) is string v && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key) is string v && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        public static void Save() { try { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); } catch (IOException) { } }
    }
}
