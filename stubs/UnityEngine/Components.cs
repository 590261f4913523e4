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
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
        public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };
        public void SetPixel(int x, int y, Color c) { }
        public Color GetPixel(int x, int y) => Color.white;
        public void Apply() { }
        public byte[] EncodeToPNG() => new byte[0];
        public bool LoadImage(byte[] data) => true;
    }
    public class RenderTexture : Texture { public RenderTexture(int w, int h, int depth) { width = w; height = h; } public RenderTexture() { } }
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public Vector2 pivot { get; set; }
        public Bounds bounds { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture ? texture.name : "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; }
        public int vertexCount => vertices.Length;
        public int blendShapeCount => 0;
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }
    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) { if (!_ids.TryGetValue(name, out var i)) _ids[name] = i = _ids.Count + 1; return i; }
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalFloat(int id, float value) { }
        public static void SetGlobalColor(int id, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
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
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; } = 2000;
        T Get<T>(int id, T def) => _props.TryGetValue(id, out var v) && v is T t ? t : def;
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
        public void SetInt(string name, int value) => _props[Shader.PropertyToID(name)] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetVector(string name, Vector4 value) => _props[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => _props[nameID] = value;
        public Vector4 GetVector(string name) => Get(Shader.PropertyToID(name), Vector4.zero);
        public void SetTexture(string name, Texture value) => _props[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => _props[nameID] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);
        public void SetTextureOffset(string name, Vector2 value) => _props[Shader.PropertyToID(name + "_ST_offset")] = value;
        public void SetTextureOffset(int nameID, Vector2 value) => _props[nameID * 7919] = value;
        public Vector2 GetTextureOffset(string name) => Get(Shader.PropertyToID(name + "_ST_offset"), Vector2.zero);
        public void SetTextureScale(string name, Vector2 value) { }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }
    public class PhysicMaterial : Object { public float dynamicFriction { get; set; } public float staticFriction { get; set; } public float bounciness { get; set; } }
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, frequency = frequency, channels = channels, length = (float)lengthSamples / frequency };
    }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        readonly Dictionary<string, AnimationClip> _o = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public AnimationClip this[string name] { get => _o.TryGetValue(name, out var c) ? c : null; set => _o[name] = value; }
        public AnimationClip this[AnimationClip clip] { get => clip ? this[clip.name] : null; set { if (clip) _o[clip.name] = value; } }
    }
    public class AnimationClip : Object { public float length { get; set; } = 1f; public bool legacy { get; set; } public float frameRate { get; set; } = 60; public WrapMode wrapMode { get; set; } }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public class Avatar : Object { }
    public class TerrainData : Object { public Vector3 size { get; set; } }
    public class Font : Object { public Font() { } public Font(string name) { this.name = name; } }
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
        public void AddKey(float time, float value) { keys = keys.Append(new Keyframe(time, value)).OrderBy(k => k.time).ToArray(); }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { float s = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0); return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0)); }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public static AnimationCurve Constant(float t0, float t1, float v) => new AnimationCurve(new Keyframe(t0, v), new Keyframe(t1, v));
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
        public int shortNameHash => Animator.StringToHash(_name ?? "");
        public int fullPathHash => Animator.StringToHash(_name ?? "");
        public float normalizedTime => _length > 0 ? _time / _length : 0;
        public float length => _length;
        public bool loop => false;
        public float speed => 1;
        public bool IsTag(string tag) => false;
    }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _params = new Dictionary<int, object>();
        readonly Dictionary<int, string> _state = new Dictionary<int, string>();
        readonly Dictionary<int, float> _stateTime = new Dictionary<int, float>();
        readonly Dictionary<int, float> _weights = new Dictionary<int, float>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized => true;
        public bool hasBoundPlayables => false;
        public int layerCount => 8;
        public bool keepAnimatorStateOnDisable { get; set; }
        public static int StringToHash(string name) { unchecked { int h = 23; foreach (var c in name) h = h * 31 + c; return h; } }
        T Get<T>(int id) => _params.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => _params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _params[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => _params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _params[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => _params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => _params[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetTrigger(string name) => _params[StringToHash(name)] = true;
        public void SetTrigger(int id) => _params[id] = true;
        public void ResetTrigger(string name) => _params[StringToHash(name)] = false;
        public void ResetTrigger(int id) => _params[id] = false;
        public void Play(string stateName) => Play(stateName, 0, 0);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0);
        public void Play(string stateName, int layer, float normalizedTime) { _state[Math.Max(layer, 0)] = stateName; _stateTime[Math.Max(layer, 0)] = Time.time; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) { }
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, 0);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Play(stateName, 0);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => Play(stateName, layer);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { _name = _state.TryGetValue(layerIndex, out var n) ? n : null, _time = _stateTime.TryGetValue(layerIndex, out var t) ? Time.time - t : 0, _length = 1 };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public void SetLayerWeight(int layerIndex, float weight) => _weights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => _weights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1 : 0;
        public int GetLayerIndex(string layerName) => -1;
        public void Rebind() { }
        public void Update(float deltaTime) { }
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => null;
    }
    public enum HumanBodyBones { Hips = 0, Spine = 7, Chest = 8, Neck = 9, Head = 10, LeftHand = 17, RightHand = 18 }
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool playAutomatically { get; set; } = true;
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
        public bool isVisible => _en && gameObject.activeInHierarchy;
        public Material material
        {
            get { if (_mats.Length == 0) _mats = new[] { new Material { name = name } }; return _mats[0]; }
            set { if (_mats.Length == 0) _mats = new[] { value }; else { _mats = (Material[])_mats.Clone(); _mats[0] = value; } }
        }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get { if (_mats.Length == 0) _ = material; return (Material[])_mats.Clone(); } set => _mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool forceRenderingOff { get; set; }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
        public void GetPropertyBlock(MaterialPropertyBlock properties) { }
    }
    public class MaterialPropertyBlock
    {
        public void SetColor(string name, Color value) { }
        public void SetColor(int nameID, Color value) { }
        public void SetFloat(string name, float value) { }
        public void SetFloat(int nameID, float value) { }
        public void SetTexture(string name, Texture value) { }
        public void Clear() { }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> _bs = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        public float GetBlendShapeWeight(int index) => _bs.TryGetValue(index, out var w) ? w : 0;
        public void SetBlendShapeWeight(int index, float value) => _bs[index] = value;
        public void BakeMesh(Mesh mesh) { }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
    public class LineRenderer : Renderer
    {
        Vector3[] _pos = new Vector3[2];
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public float widthMultiplier { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public int positionCount { get => _pos.Length; set => Array.Resize(ref _pos, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) { if (index >= _pos.Length) positionCount = index + 1; _pos[index] = position; }
        public Vector3 GetPosition(int index) => _pos[index];
        public void SetPositions(Vector3[] positions) => _pos = (Vector3[])positions.Clone();
    }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
        public bool emitting { get; set; } = true;
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public void Clear() { }
    }
    public class ParticleSystemRenderer : Renderer { public Mesh mesh { get; set; } public Material trailMaterial { get; set; } }
    public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get => mesh; set => mesh = value; } }
    public class LODGroup : Component { public bool enabled { get; set; } = true; }
    public class Projector : Behaviour { public Material material { get; set; } public float orthographicSize { get; set; } = 10; public float farClipPlane { get; set; } = 100; }
    #endregion

    #region camera, light, canvas, audio
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                var cams = Engine.Find(typeof(Camera), false).Cast<Camera>().Where(c => c.isActiveAndEnabled).ToList();
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras => Engine.Find(typeof(Camera), false).Cast<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
        public static int allCamerasCount => allCameras.Length;
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float aspect { get; set; } = 16f / 9f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];
        public bool layerCullSpherical { get; set; }
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1)) - transform.position);
        public Ray ViewportPointToRay(Vector3 pos) => ScreenPointToRay(new Vector3(pos.x * Screen.width, pos.y * Screen.height, pos.z));
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p); float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Math.Abs(l.z) < 1e-6f) return new Vector3(Screen.width / 2f, Screen.height / 2f, l.z);
            return new Vector3((l.x / (l.z * h * aspect) + 1) * 0.5f * Screen.width, (l.y / (l.z * h) + 1) * 0.5f * Screen.height, l.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = s.z;
            var l = new Vector3((s.x / Screen.width * 2 - 1) * z * h * aspect, (s.y / Screen.height * 2 - 1) * z * h, z);
            return transform.TransformPoint(l);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        public void Render() { }
        public void ResetAspect() { }
    }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public float spotAngle { get; set; } = 30;
        public Texture cookie { get; set; }
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1;
        public int cullingMask { get; set; } = -1;
        public float bounceIntensity { get; set; } = 1;
    }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1;
        public float planeDistance { get; set; } = 100;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas => transform.parent == null || !transform.parent.GetComponentInParent<Canvas>(true);
        public Canvas rootCanvas { get { Canvas c = this; foreach (var p in GetComponentsInParent<Canvas>(true)) c = p; return c; } }
        public static void ForceUpdateCanvases() { }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public class CanvasRenderer : Component { public Color GetColor() => Color.white; public void SetColor(Color c) { } public void SetAlpha(float a) { } public bool cull { get; set; } }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public float reverbZoneMix { get; set; } = 1;
        public bool bypassEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        float _started = -1;
        /// <summary>Playing from Play() until the clip's length has passed (or forever when looping).</summary>
        public bool isPlaying => _started >= 0 && isActiveAndEnabled && (loop || clip == null ? _started >= 0 : Time.time - _started < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        public float time { get => _started >= 0 ? Time.time - _started : 0; set { } }
        public int timeSamples { get; set; }
        /// <summary>The last clip given to PlayOneShot (nothing is heard).</summary>
        public AudioClip lastOneShot { get; private set; }
        public void Play() { _started = Time.time; if (clip == null) _started = -1; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayScheduled(double time) => Play();
        public void Stop() => _started = -1;
        public void Pause() => _started = -1;
        public void UnPause() { }
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
        public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }
    public class AudioLowPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000; public float lowpassResonanceQ { get; set; } = 1; }
    public class AudioHighPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000; }
    public class AudioReverbFilter : Behaviour { }
    public enum AudioReverbPreset { Off, Generic, PaddedCell, Room, Bathroom, Livingroom, Stoneroom, Auditorium, Concerthall, Cave, Arena, Hangar, CarpetedHallway, Hallway, StoneCorridor, Alley, Forest, City, Mountains, Quarry, Plain, ParkingLot, SewerPipe, Underwater, Drugged, Dizzy, Psychotic, User }
    public class AudioReverbZone : Behaviour
    {
        public float minDistance { get; set; } = 10;
        public float maxDistance { get; set; } = 15;
        public AudioReverbPreset reverbPreset { get; set; } = AudioReverbPreset.Generic;
    }
    #endregion

    #region particles
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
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
            public MinMaxCurve startSize { get; set; } = 1;
            public MinMaxCurve startSpeed { get; set; } = 5;
            public MinMaxCurve startLifetime { get; set; } = 5;
            public MinMaxCurve startRotation { get; set; }
            public MinMaxCurve gravityModifier { get; set; }
            public float duration { get; set; } = 5;
            public bool loop { get; set; } = true;
            public bool playOnAwake { get; set; } = true;
            public int maxParticles { get; set; } = 1000;
            public float simulationSpeed { get; set; } = 1;
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public bool prewarm { get; set; }
        }
        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
            public MinMaxCurve rateOverTime { get; set; } = 10;
            public MinMaxCurve rateOverDistance { get; set; }
            public float rateOverTimeMultiplier { get; set; } = 10;
            public int burstCount { get; set; }
        }
        public class ShapeModule { public bool enabled { get; set; } = true; public float radius { get; set; } = 1; public float angle { get; set; } = 25; public Vector3 scale { get; set; } = Vector3.one; public Vector3 position { get; set; } public MeshRenderer meshRenderer { get; set; } public SkinnedMeshRenderer skinnedMeshRenderer { get; set; } public Mesh mesh { get; set; } }
        public class SubEmittersModule
        {
            internal List<ParticleSystem> _subs = new List<ParticleSystem>(); // serialized: a clone keeps its own sub-emitters
            public bool enabled { get; set; } = true;
            public int subEmittersCount => _subs.Count;
            public ParticleSystem GetSubEmitterSystem(int index) => _subs[index];
            public void AddSubEmitter(ParticleSystem subEmitter, int type, int properties) => _subs.Add(subEmitter);
        }
        public class ModuleWithEnable { public bool enabled { get; set; } }
        public class ColorOverLifetimeModule : ModuleWithEnable { public MinMaxGradient color { get; set; } }
        public class VelocityOverLifetimeModule : ModuleWithEnable { }
        public class TrailModule : ModuleWithEnable { }
        public class NoiseModule : ModuleWithEnable { }
        public class CollisionModule : ModuleWithEnable { }
        readonly MainModule _main = new MainModule(); readonly EmissionModule _emission = new EmissionModule(); readonly ShapeModule _shape = new ShapeModule();
        SubEmittersModule _subs = new SubEmittersModule(); readonly ColorOverLifetimeModule _col = new ColorOverLifetimeModule();
        public MainModule main => _main;
        public EmissionModule emission => _emission;
        public ShapeModule shape => _shape;
        public SubEmittersModule subEmitters => _subs;
        public ColorOverLifetimeModule colorOverLifetime => _col;
        public VelocityOverLifetimeModule velocityOverLifetime { get; } = new VelocityOverLifetimeModule();
        public TrailModule trails { get; } = new TrailModule();
        public NoiseModule noise { get; } = new NoiseModule();
        public CollisionModule collision { get; } = new CollisionModule();
        bool _playing, _emitting; float _start;
        public bool isPlaying => _playing && (_main.loop || Time.time - _start < _main.duration);
        public bool isEmitting => _emitting && isPlaying;
        public bool isStopped => !_playing;
        public bool isPaused => false;
        public int particleCount => 0;
        public float time { get => _playing ? Time.time - _start : 0; set { } }
        public void Play() => Play(true);
        public void Play(bool withChildren) { _playing = _emitting = true; _start = Time.time; if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) { c._playing = c._emitting = true; c._start = Time.time; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { _emitting = false; _playing = false; if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c._playing = c._emitting = false; }
        public void Pause() { }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren) => isPlaying;
    }
    #endregion

    #region terrain
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public bool drawHeightmap { get; set; } = true;
        public bool drawTreesAndFoliage { get; set; } = true;
        public float detailObjectDistance { get; set; } = 80;
        public float treeDistance { get; set; } = 5000;
        public float basemapDistance { get; set; } = 1000;
        public static Terrain activeTerrain => Object.FindObjectOfType<Terrain>();
        public float SampleHeight(Vector3 worldPosition) => 0;
    }
    #endregion
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
    public class AudioMixerSnapshot : Object { public void TransitionTo(float timeToReach) { } }
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _p = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool SetFloat(string name, float value) { _p[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _p.TryGetValue(name, out value);
        public bool ClearFloat(string name) => _p.Remove(name);
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new AudioMixerGroup[0];
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name };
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
        public int sourceCount => _src.Count;
        public int AddSource(ConstraintSource source) { _src.Add(source); return _src.Count - 1; }
        public void RemoveSource(int index) => _src.RemoveAt(index);
        public ConstraintSource GetSource(int index) => _src[index];
        public void SetSource(int index, ConstraintSource source) => _src[index] = source;
        public void SetSources(List<ConstraintSource> sources) { _src.Clear(); _src.AddRange(sources); }
        public void SetTranslationOffset(int index, Vector3 offset) { }
        public void SetRotationOffset(int index, Vector3 offset) { }
    }
}
