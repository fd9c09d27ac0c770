// Stand-in for the Unity engine: Input (keys, axes, mouse, touches), fed by EngineLoop. Plain behaviour, no rendering and no physics.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Input
    {
        private static readonly HashSet<KeyCode> _Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _Down = new HashSet<KeyCode>();
        private static readonly List<KeyValuePair<KeyCode, bool>> _KeyQueue = new List<KeyValuePair<KeyCode, bool>>();
        internal static readonly Dictionary<string, float> _Axes = new Dictionary<string, float>();
        private static Touch[] _Touches = new Touch[0];
        private static Touch[] _QueuedTouches;
        internal static Vector3 _MousePosition;

        internal static void Queue(KeyCode key, bool down) { _KeyQueue.Add(new KeyValuePair<KeyCode, bool>(key, down)); }

        internal static void QueueTouches(Touch[] touches) { _QueuedTouches = (Touch[])touches.Clone(); }

        /// <summary>
        /// Takes in what the host delivered since the last frame; down/up last one frame.
        /// </summary>
        internal static void BeginFrame()
        {
            _Down.Clear();
            foreach (KeyValuePair<KeyCode, bool> change in _KeyQueue)
            {
                if (!change.Value)
                    _Held.Remove(change.Key);
                else if (_Held.Add(change.Key))
                    _Down.Add(change.Key);
            }
            _KeyQueue.Clear();
            if (_QueuedTouches != null)
            {
                _Touches = _QueuedTouches;
                _QueuedTouches = null;
            }
            else
            {
                List<Touch> kept = new List<Touch>();
                foreach (Touch t in _Touches)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                        continue;
                    Touch next = t;
                    next.phase = TouchPhase.Stationary;
                    next.deltaPosition = Vector2.zero;
                    kept.Add(next);
                }
                _Touches = kept.ToArray();
            }
        }

        internal static void Clear()
        {
            _Held.Clear();
            _Down.Clear();
            _KeyQueue.Clear();
            _Axes.Clear();
            _Touches = new Touch[0];
            _QueuedTouches = null;
            _MousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) { return _Held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return _Down.Contains(key); }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis name that was never set gives 0 here; Unity throws an ArgumentException for
            // an axis that is not set up in the input settings.
            return _Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetMouseButtonDown(int button) { return _Down.Contains(KeyCode.Mouse0 + button); }

        public static Vector3 mousePosition { get { return _MousePosition; } }

        public static bool anyKeyDown { get { return _Down.Count > 0; } }

        public static int touchCount { get { return _Touches.Length; } }

        public static Touch GetTouch(int index) { return _Touches[index]; }
    }

    public partial struct Touch
    {
        /// <summary>
        /// Only fingerId, position, deltaPosition and phase exist here; Unity's Touch also has
        /// tapCount, deltaTime, pressure, radius and more.
        /// </summary>
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6
    }

    /// <summary>
    /// Unity's key codes, with Unity's numbers.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        /// <summary>
        /// F13 to F15, which are 294 to 296 in Unity, are absent from this enum.
        /// </summary>
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
        JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
        JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344,
        JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349,
        Joystick1Button0 = 350, Joystick1Button1 = 351, Joystick1Button2 = 352, Joystick1Button3 = 353, Joystick1Button4 = 354,
        Joystick1Button5 = 355, Joystick1Button6 = 356, Joystick1Button7 = 357, Joystick1Button8 = 358, Joystick1Button9 = 359,
        Joystick1Button10 = 360, Joystick1Button11 = 361, Joystick1Button12 = 362, Joystick1Button13 = 363, Joystick1Button14 = 364,
        /// <summary>
        /// The list stops at Joystick1Button19; Unity goes on from 370 with the buttons of further
        /// joysticks.
        /// </summary>
        Joystick1Button15 = 365, Joystick1Button16 = 366, Joystick1Button17 = 367, Joystick1Button18 = 368, Joystick1Button19 = 369
    }
}
