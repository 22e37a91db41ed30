// Stand-in for UnityEngine.Input, KeyCode and Touch: the player program presses keys, moves the mouse, types
// characters and puts fingers on the touch screen through Input.SetKey / TapKey / SetMousePosition / AddInputString /
// PutFinger / LiftFinger; the game reads the usual static API. What the player does between two frames
// is seen during the next one: key down/up edges (a press and release between two frames still gives one GetKeyDown
// and one GetKeyUp), the typed characters, a finger's phase (Began when put down, Moved when put elsewhere, then
// Stationary; Ended for one frame when lifted, then gone; one change a finger a frame, the next waits a frame).
// As Unity simulates the mouse with touches, the mouse's position is the first finger's while a finger is down.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        /// <summary>
        /// Nothing in this stub ever sets deltaTime, so it stays 0, whereas Unity's Touch reports
        /// the time since the touch last changed.
        /// </summary>
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), releaseAfterFrame = new HashSet<KeyCode>();
        static Vector3 mouse, lastMouse, mouseDelta;
        static string pendingString = "", frameString = "";
        static List<Touch> m_Touches = new List<Touch>();
        static readonly List<(int finger, Vector2? position)> pendingFingers = new List<(int, Vector2?)>();

        // ---- the player's side ----
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) { if (held.Add(key)) pendingDown.Add(key); }
            else if (held.Remove(key)) pendingUp.Add(key);
        }
        public static void TapKey(KeyCode key) { SetKey(key, true); releaseAfterFrame.Add(key); }
        public static void SetMousePosition(Vector3 position) { mouse = position; }
        public static void AddInputString(string s) { pendingString += s; }
        // the touches as given, phases included, from the next frame on
        // a finger put down at a screen position (Began), or put elsewhere if it is down (Moved)
        public static void PutFinger(int fingerId, Vector2 position) => pendingFingers.Add((fingerId, position));
        public static void LiftFinger(int fingerId) => pendingFingers.Add((fingerId, null));

        internal static void Clear()
        {
            foreach (var s in new[] { held, pendingDown, pendingUp, down, up, releaseAfterFrame }) s.Clear();
            mouse = lastMouse = mouseDelta = Vector3.zero; pendingString = frameString = "";
            m_Touches.Clear(); pendingFingers.Clear();
        }

        internal static void BeginFrame()
        {
            down.Clear(); down.UnionWith(pendingDown); pendingDown.Clear();
            up.Clear(); up.UnionWith(pendingUp); pendingUp.Clear();
            mouseDelta = mouse - lastMouse; lastMouse = mouse;
            frameString = pendingString; pendingString = "";
            BeginTouches();
        }

        static void BeginTouches()
        {
            m_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < m_Touches.Count; i++) m_Touches[i] = With(m_Touches[i], TouchPhase.Stationary, m_Touches[i].position);
            var changed = new HashSet<int>();
            foreach (var (finger, position) in pendingFingers.ToArray())
            {
                if (!changed.Add(finger)) continue;
                pendingFingers.Remove((finger, position));
                int i = m_Touches.FindIndex(t => t.fingerId == finger);
                if (i < 0 && position.HasValue)
                    m_Touches.Add(new Touch { fingerId = finger, position = position.Value, phase = TouchPhase.Began });
                else if (i >= 0)
                    m_Touches[i] = With(m_Touches[i], position.HasValue ? TouchPhase.Moved : TouchPhase.Ended, position ?? m_Touches[i].position);
            }
        }

        static Touch With(Touch touch, TouchPhase phase, Vector2 position)
        {
            touch.phase = phase;
            touch.position = position;
            return touch;
        }
        internal static void EndFrame()
        {
            foreach (var k in releaseAfterFrame) SetKey(k, false);
            releaseAfterFrame.Clear();
        }

        // ---- the game's side ----
        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(string name) => GetKey(ToKey(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ToKey(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ToKey(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKeyDown => down.Count > 0;
        public static Vector3 mousePosition => m_Touches.Count > 0 ? (Vector3)m_Touches[0].position : mouse;
        /// <summary>
        /// Always true here, whereas Unity reports whether a mouse is actually found.
        /// </summary>
        public static bool mousePresent => true;
        /// <summary>
        /// Always false here, even while PutFinger gives the game touches, whereas Unity reports
        /// whether the device has a touch screen.
        /// </summary>
        public static bool touchSupported => false;
        public static string inputString => frameString;
        public static int touchCount => m_Touches.Count;
        public static Touch[] touches => m_Touches.ToArray();
        public static Touch GetTouch(int index) => m_Touches[index];
        /// <summary>
        /// Always zero here, whereas Unity gives the accelerometer reading.
        /// </summary>
        public static Vector3 acceleration => Vector3.zero;

        /// <summary>
        /// Axes here are raw: a held key gives 1 or -1 in the same frame, without the sensitivity
        /// and gravity smoothing that Unity's Input Manager applies. An axis name not listed gives
        /// 0, whereas Unity throws an ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string name)
        {
            switch (name)
            {
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
                case "Mouse X": return mouseDelta.x * 0.1f;
                case "Mouse Y": return mouseDelta.y * 0.1f;
                case "Fire1": return GetKey(KeyCode.Mouse0) || GetKey(KeyCode.LeftControl) ? 1f : 0f;
                case "Jump": return GetKey(KeyCode.Space) ? 1f : 0f;
                default: return 0f;
            }
        }

        public static KeyCode ToKey(string name)
        {
            name = name.Trim();
            if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)Enum.Parse(typeof(KeyCode), name.ToUpperInvariant());
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            switch (name.ToLowerInvariant())
            {
                case "space": return KeyCode.Space;
                case "enter": case "return": return KeyCode.Return;
                case "escape": case "esc": return KeyCode.Escape;
                case "tab": return KeyCode.Tab;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "`": return KeyCode.BackQuote;
            }
            return Enum.TryParse<KeyCode>(name, true, out var k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
