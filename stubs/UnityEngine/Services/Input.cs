// Stand-in for Unity's Input and KeyCode: keys and mouse buttons come from a feed
// (SetKey/SetMouseButton/SetMousePosition) that BeginFrame turns into one-frame Down/Up edges.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        struct Change { public int code; public bool down; }

        static readonly Queue<Change> pending = new Queue<Change>();
        static readonly HashSet<int> held = new HashSet<int>();
        static readonly HashSet<int> downs = new HashSet<int>();
        static readonly HashSet<int> ups = new HashSet<int>();
        static Vector3 mouse;

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetKey(KeyCode key) { return held.Contains((int)key); }
        public static bool GetKeyDown(KeyCode key) { return downs.Contains((int)key); }
        public static bool GetKeyUp(KeyCode key) { return ups.Contains((int)key); }
        public static bool GetMouseButtonDown(int button) { return downs.Contains((int)KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return ups.Contains((int)KeyCode.Mouse0 + button); }

        // Feeds: take effect at the next BeginFrame.
        public static void SetKey(KeyCode key, bool down) { pending.Enqueue(new Change { code = (int)key, down = down }); }
        public static void SetMouseButton(int button, bool down) { SetKey((KeyCode)((int)KeyCode.Mouse0 + button), down); }
        public static void SetMousePosition(Vector3 position) { mouse = position; }

        /// <summary>Called by the frame loop first thing each frame. A press and release fed between
        /// two frames gives Down in one frame and Up in the next.</summary>
        public static void BeginFrame()
        {
            downs.Clear();
            ups.Clear();
            while (pending.Count > 0)
            {
                Change c = pending.Peek();
                if (downs.Contains(c.code) || ups.Contains(c.code)) break;
                pending.Dequeue();
                if (c.down && held.Add(c.code)) downs.Add(c.code);
                else if (!c.down && held.Remove(c.code)) ups.Add(c.code);
            }
        }

        /// <summary>Forgets every key, button and pending change (between tests).</summary>
        public static void Clear()
        {
            pending.Clear(); held.Clear(); downs.Clear(); ups.Clear();
            mouse = new Vector3(0f, 0f, 0f);
        }
    }
}
