// Stand-in for Unity's engine: Input (answers from states the host sets), KeyCode, Cursor, Screen, Event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _prev = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>(), _axesPrev = new Dictionary<string, float>(), _axesNow = new Dictionary<string, float>();
        internal static Vector3 _mouse;
        static string _inputString = "";
        internal static void SetKey(KeyCode k, bool held) { if (held) _held.Add(k); else _held.Remove(k); }
        internal static void SetAxis(string a, float v) => _axes[a] = v;
        internal static void NewFrame()
        {
            _down.Clear(); _up.Clear();
            foreach (var k in _held) if (!_prev.Contains(k)) _down.Add(k);
            foreach (var k in _prev) if (!_held.Contains(k)) _up.Add(k);
            _prev.Clear(); _prev.UnionWith(_held);
            _axesPrev.Clear(); foreach (var kv in _axesNow) _axesPrev[kv.Key] = kv.Value;
            _axesNow.Clear(); foreach (var kv in _axes) _axesNow[kv.Key] = kv.Value;
            _inputString = string.Concat(_down.Select(Char).Where(c => c != '\0'));
        }
        static char Char(KeyCode k) => k >= KeyCode.A && k <= KeyCode.Z ? (char)k : k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9 ? (char)k : k == KeyCode.Space ? ' ' : k == KeyCode.Return ? '\n' : k == KeyCode.Backspace ? '\b' : '\0';
        internal static void Reset() { _held.Clear(); _prev.Clear(); _down.Clear(); _up.Clear(); _axes.Clear(); _axesPrev.Clear(); _axesNow.Clear(); _mouse = default; _inputString = ""; }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetKey(string name) => TryKey(name, out var k) && GetKey(k);
        public static bool GetKeyDown(string name) => TryKey(name, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => TryKey(name, out var k) && GetKeyUp(k);
        /// <summary>
        /// Names go through Enum.TryParse after spaces are removed. An unknown name gives false
        /// here, where Unity throws. A digit name such as "1" parses as KeyCode value 1 rather than
        /// Alpha1, so it never reads as pressed.
        /// </summary>
        static bool TryKey(string n, out KeyCode k) => Enum.TryParse(n.Replace(" ", ""), true, out k);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// Returns the value the host set, at once and without smoothing, and 0 for an axis never
        /// set. Unity smooths keyboard axes and reports an error for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0f;
        // raw: the value as set (mouse axes are deltas, not clamped to -1..1)
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool anyKey => _held.Count > 0;
        public static Vector3 mousePosition => _mouse;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        /// <summary>
        /// The new size shows in width and height at once, while Unity applies a resolution change
        /// only when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) => SetResolution(w, h, fullscreen);
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
    }

    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Ignore = 11, Used = 12 }
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }
    /// <summary>IMGUI event: only exists while a key/mouse went down this frame.</summary>
    public sealed class Event
    {
        public static Event current
        {
            get
            {
                // Builds a new event on each read from the first key down this frame, in ascending
                // KeyCode order (Space 32 wins over A 97), with character and modifiers unset.
                // Unlike Unity, a second read gives a fresh object, so Use() does not stick.
                foreach (var k in Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>())
                    if (k != KeyCode.None && Input.GetKeyDown(k)) return new Event { keyCode = k, type = k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6 ? EventType.MouseDown : EventType.KeyDown, button = k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6 ? k - KeyCode.Mouse0 : 0 };
                return new Event { type = EventType.Layout };
            }
        }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public int button { get; set; }
        public char character { get; set; }
        public EventModifiers modifiers { get; set; }
        public Vector2 mousePosition { get; set; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag;
        public bool control => (modifiers & EventModifiers.Control) != 0;
        public void Use() => type = EventType.Used;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37,
        Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
        RightApple = 309, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }
}
