// Stand-in for Unity's engine: rendering, audio, animation, camera, light, particle and canvas components and assets (keep values, draw/play nothing).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    #region assets
    public class Texture : Object
    {
        [SerializeField] int _w = 1, _h = 1;
        public virtual int width { get => _w; set => _w = value; }
        public virtual int height { get => _h; set => _h = value; }
        public int anisoLevel { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// Does nothing in this stub, while Unity uploads pending pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public Vector2 pivot { get; set; }
        public Bounds bounds { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture ? texture.name : "" };
        /// <summary>
        /// pixelsPerUnit is ignored, unlike Unity, where it sets how large the sprite is in world
        /// units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }
    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) { if (!_ids.TryGetValue(name, out var i)) _ids[name] = i = _ids.Count + 1; return i; }
        /// <summary>
        /// Always returns a new Shader even for a name that does not exist, unlike Unity, which
        /// returns null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }
    public class Material : Object
    {
        readonly Dictionary<int, object> _props = new Dictionary<int, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { if (source) { shader = source.shader; mainTexture = source.mainTexture; foreach (var kv in source._props) _props[kv.Key] = kv.Value; name = source.name; } }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        T Get<T>(int id, T def) => _props.TryGetValue(id, out var v) && v is T t ? t : def;
        /// <summary>
        /// Both overloads give true for any name, unlike Unity, which gives false when the shader
        /// has no such property.
        /// </summary>
        public bool HasProperty(string name) => true;
        public bool HasProperty(int nameID) => true;
        public void SetColor(string name, Color value) => _props[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => _props[nameID] = value;
        public Color GetColor(string name) => Get(Shader.PropertyToID(name), Color.white);
        public Color GetColor(int nameID) => Get(nameID, Color.white);
        public void SetFloat(string name, float value) => _props[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => _props[nameID] = value;
        public float GetFloat(string name) => Get(Shader.PropertyToID(name), 0f);
        public float GetFloat(int nameID) => Get(nameID, 0f);
        public void SetTextureOffset(string name, Vector2 value) => _props[Shader.PropertyToID(name + "_ST_offset")] = value;
        public void SetTextureOffset(int nameID, Vector2 value) => _props[nameID * 7919] = value;
    }
    public class PhysicMaterial : Object { }
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, frequency = frequency, channels = channels, length = (float)lengthSamples / frequency };
    }
    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        readonly Dictionary<string, AnimationClip> _overrides = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public AnimationClip this[string name] { get => _overrides.TryGetValue(name, out var c) ? c : null; set => _overrides[name] = value; }
        public AnimationClip this[AnimationClip clip] { get => clip ? this[clip.name] : null; set { if (clip) _overrides[clip.name] = value; } }
    }
    public class AnimationClip : Object { public float length { get; set; } = 1f; }
    public class TerrainData : Object { public Vector3 size { get; set; } }
    #endregion

    #region animation
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;
        public Keyframe this[int index] => keys[index];
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { float s = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0); return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0)); }
        /// <summary>Hermite interpolation between keys (clamped outside).</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0; while (keys[i + 1].time < time) i++;
            var a = keys[i]; var b = keys[i + 1]; float dt = b.time - a.time; if (dt <= 0) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }
    public struct AnimatorStateInfo
    {
        internal string _name; internal float _time, _length;
        public bool IsName(string name) => _name == name || (_name != null && _name.EndsWith("." + name));
        /// <summary>
        /// The state length is always 1 in this stub, so normalizedTime equals the seconds since
        /// Play, not the fraction of the clip as in Unity.
        /// </summary>
        public float normalizedTime => _length > 0 ? _time / _length : 0;
        public float length => _length;
        public bool loop => false;
        public float speed => 1;
    }
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _params = new Dictionary<int, object>();
        readonly Dictionary<int, string> _state = new Dictionary<int, string>();
        readonly Dictionary<int, float> _stateTime = new Dictionary<int, float>();
        readonly Dictionary<int, float> _weights = new Dictionary<int, float>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1;
        public static int StringToHash(string name) { unchecked { int h = 23; foreach (var c in name) h = h * 31 + c; return h; } }
        T Get<T>(int id) => _params.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => _params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _params[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => _params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _params[id] = value;
        /// <summary>
        /// The damped overload ignores dampTime and deltaTime and sets the value at once, whereas
        /// Unity moves the parameter toward it over time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetTrigger(string name) => _params[StringToHash(name)] = true;
        public void SetTrigger(int id) => _params[id] = true;
        public void Play(string stateName) => Play(stateName, 0, 0);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0);
        /// <summary>
        /// Both overloads ignore normalizedTime and record the state as starting now, and CrossFade
        /// also ignores its transition duration and switches at once, whereas Unity starts at the
        /// given time and blends over the duration.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { _state[Math.Max(layer, 0)] = stateName; _stateTime[Math.Max(layer, 0)] = Time.time; }
        /// <summary>
        /// The hash overload does nothing in this stub and no state is recorded, unlike Unity,
        /// which plays the state with that hash.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) { }
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, 0);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { _name = _state.TryGetValue(layerIndex, out var n) ? n : null, _time = _stateTime.TryGetValue(layerIndex, out var t) ? Time.time - t : 0, _length = 1 };
        /// <summary>
        /// Does nothing in this stub, while Unity's Animator.Update advances the animator by
        /// deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { isPlaying = true; return true; }
        public void Stop() => isPlaying = false;
    }
    #endregion

    #region renderers
    public class Renderer : Component
    {
        bool _en = true; Material[] _mats = new Material[0];
        public bool enabled { get => _en; set => _en = value; }
        public Material material
        {
            get { if (_mats.Length == 0) _mats = new[] { new Material { name = name } }; return _mats[0]; }
            set { if (_mats.Length == 0) _mats = new[] { value }; else { _mats = (Material[])_mats.Clone(); _mats[0] = value; } }
        }
        public Material[] materials { get { if (_mats.Length == 0) _ = material; return (Material[])_mats.Clone(); } set => _mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        /// <summary>
        /// Always a unit box at the transform's position, not the world bounds of the drawn
        /// geometry as in Unity.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
    }
    public class MaterialPropertyBlock
    {
        /// <summary>
        /// Every setter in this stub discards its value, unlike Unity, where the block keeps it.
        /// </summary>
        public void SetColor(string name, Color value) { }
        public void SetColor(int nameID, Color value) { }
        public void SetFloat(string name, float value) { }
        public void SetFloat(int nameID, float value) { }
        public void Clear() { }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> _bs = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        public float GetBlendShapeWeight(int index) => _bs.TryGetValue(index, out var w) ? w : 0;
        public void SetBlendShapeWeight(int index, float value) => _bs[index] = value;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public class LineRenderer : Renderer
    {
        Vector3[] _pos = new Vector3[2];
        public float startWidth { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public int positionCount { get => _pos.Length; set => Array.Resize(ref _pos, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) { if (index >= _pos.Length) positionCount = index + 1; _pos[index] = position; }
    }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
        public float startWidth { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public void Clear() { }
    }
    public class ParticleSystemRenderer : Renderer { public Mesh mesh { get; set; } }
    public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get => mesh; set => mesh = value; } }
    #endregion

    #region camera, light, canvas, audio
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                var cams = Engine.Find(typeof(Camera), false).Cast<Camera>().Where(c => c.isActiveAndEnabled).ToList();
                // Falls back to the first active camera when none is tagged MainCamera, unlike
                // Unity, which returns null in that case.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }
        /// <summary>
        /// Unity gives the camera being rendered, which is null outside rendering, while this stub
        /// gives main.
        /// </summary>
        public static Camera current => main;
        public float fieldOfView { get; set; } = 60;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public float aspect { get; set; } = 16f / 9f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1)) - transform.position);
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = s.z;
            var l = new Vector3((s.x / Screen.width * 2 - 1) * z * h * aspect, (s.y / Screen.height * 2 - 1) * z * h, z);
            return transform.TransformPoint(l);
        }
        public void Render() { }
    }
    public enum LightType { Spot, Directional, Point, Area }
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public float spotAngle { get; set; } = 30;
        public Texture cookie { get; set; }
    }
    public class Canvas : Behaviour
    {
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1;
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public AudioRolloffMode rolloffMode { get; set; }
        float _started = -1;
        /// <summary>Playing from Play() until the clip's length has passed (or forever when looping).</summary>
        public bool isPlaying => _started >= 0 && isActiveAndEnabled && (loop || clip == null ? _started >= 0 : Time.time - _started < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        /// <summary>
        /// The setter ignores its value, unlike Unity, where setting time seeks in the clip.
        /// </summary>
        public float time { get => _started >= 0 ? Time.time - _started : 0; set { } }
        /// <summary>The last clip given to PlayOneShot (nothing is heard).</summary>
        public AudioClip lastOneShot { get; private set; }
        public void Play() { _started = Time.time; if (clip == null) _started = -1; }
        /// <summary>
        /// The delay is ignored and playback starts at once.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() => _started = -1;
        /// <summary>
        /// Pause here is the same as Stop, so the position is lost, unlike Unity, which keeps it
        /// for resuming.
        /// </summary>
        public void Pause() => _started = -1;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
        public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;
    }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }
    public class AudioLowPassFilter : Behaviour { }
    public class AudioReverbZone : Behaviour
    {
        public float minDistance { get; set; } = 10;
        public float maxDistance { get; set; } = 15;
    }
    #endregion

    #region particles
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    [RequireComponent(typeof(ParticleSystemRenderer))] // as in Unity, a particle system always has its renderer
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax, curveMultiplier;
            public MinMaxCurve(float constant) { this.constant = constant; constantMin = constantMax = constant; curveMultiplier = 1; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; curveMultiplier = 1; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { this.color = color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        public class MainModule
        {
            public MinMaxGradient startColor { get; set; } = new MinMaxGradient(Color.white);
            public float duration { get; set; } = 5;
            public bool loop { get; set; } = true;
            public bool playOnAwake { get; set; } = true;
        }
        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
        }
        public class ShapeModule { public bool enabled { get; set; } = true; public float radius { get; set; } = 1; public float angle { get; set; } = 25; public Vector3 scale { get; set; } = Vector3.one; public Vector3 position { get; set; } public Mesh mesh { get; set; } }
        public class SubEmittersModule
        {
            internal List<ParticleSystem> _subs = new List<ParticleSystem>(); // serialized: a clone keeps its own sub-emitters
            public bool enabled { get; set; } = true;
            public ParticleSystem GetSubEmitterSystem(int index) => _subs[index];
            public void AddSubEmitter(ParticleSystem subEmitter, int type, int properties) => _subs.Add(subEmitter);
        }
        public class ModuleWithEnable { public bool enabled { get; set; } }
        public class ColorOverLifetimeModule : ModuleWithEnable { public MinMaxGradient color { get; set; } }
        public class TrailModule : ModuleWithEnable { }
        public class CollisionModule : ModuleWithEnable { }
        readonly MainModule _main = new MainModule(); readonly EmissionModule _emission = new EmissionModule(); readonly ShapeModule _shape = new ShapeModule();
        SubEmittersModule _subs = new SubEmittersModule(); readonly ColorOverLifetimeModule _col = new ColorOverLifetimeModule();
        public MainModule main => _main;
        public ShapeModule shape => _shape;
        public SubEmittersModule subEmitters => _subs;
        public TrailModule trails { get; } = new TrailModule();
        public CollisionModule collision { get; } = new CollisionModule();
        bool _playing, _emitting; float _start;
        public bool isPlaying => _playing && (_main.loop || Time.time - _start < _main.duration);
        public bool isEmitting => _emitting && isPlaying;
        /// <summary>
        /// The setter ignores its value, unlike Unity, where it seeks the simulation.
        /// </summary>
        public float time { get => _playing ? Time.time - _start : 0; set { } }
        public void Play() => Play(true);
        public void Play(bool withChildren) { _playing = _emitting = true; _start = Time.time; if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) { c._playing = c._emitting = true; c._start = Time.time; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        /// <summary>
        /// stopBehavior is ignored, and playing and emitting end at once for both choices.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { _emitting = false; _playing = false; if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c._playing = c._emitting = false; }
        /// <summary>
        /// Pause and both Clear overloads do nothing in this stub.
        /// </summary>
        public void Pause() { }
        public void Clear() { }
        public void Clear(bool withChildren) { }
    }
    #endregion

    #region terrain
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public bool drawHeightmap { get; set; } = true;
        public bool drawTreesAndFoliage { get; set; } = true;
    }
    #endregion
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _p = new Dictionary<string, float>();
        /// <summary>
        /// Accepts any name and always returns true, unlike Unity, which returns false for a
        /// parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { _p[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _p.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Animations
{
    public struct ConstraintSource { public Transform sourceTransform { get; set; } public float weight { get; set; } }
    public class ParentConstraint : Behaviour
    {
        readonly List<ConstraintSource> _src = new List<ConstraintSource>();
        public bool constraintActive { get; set; }
        public bool locked { get; set; }
        public float weight { get; set; } = 1;
        public int AddSource(ConstraintSource source) { _src.Add(source); return _src.Count - 1; }
    }
}
