// Stand-in for UnityEngine.Input (the Unity engine is not available here). No device is attached: the player feeds
// taps and key presses with SimulateTap and SimulateKey; the state moves on once per frame after LateUpdate.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Queue<Vector2> s_taps = new Queue<Vector2>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>(), s_keysHeld = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
        static bool s_held, s_down, s_up;

        static Input() { Engine.OnFrame += NextFrame; }

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && s_held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_up;
        public static bool GetKey(KeyCode key) => s_keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_keysUp.Contains(key);
        public static bool anyKey => s_held || s_keysHeld.Count > 0;
        public static bool anyKeyDown => s_down || s_keysDown.Count > 0;
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>For the player: the mouse goes down at the point in the next frame and up in the one after.</summary>
        public static void SimulateTap(Vector2 screenPos) { s_taps.Enqueue(screenPos); StartTap(); }
        /// <summary>For the player: the key is down (and held) in the next frame, up in the one after.</summary>
        public static void SimulateKey(KeyCode key) { s_keysDown.Add(key); s_keysHeld.Add(key); }

        static void StartTap()
        {
            if (s_held || s_up || s_taps.Count == 0) return;
            mousePosition = s_taps.Dequeue();
            s_held = s_down = true;
        }
        static void NextFrame()
        {
            if (s_up) s_up = false;
            else if (s_down) { s_down = false; s_held = false; s_up = true; }
            s_keysUp.Clear();
            foreach (var k in s_keysDown) { s_keysHeld.Remove(k); s_keysUp.Add(k); }
            s_keysDown.Clear();
            StartTap();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
