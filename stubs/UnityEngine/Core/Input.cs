// Stand-in for Unity's Input and TouchScreenKeyboard (engine not on these machines): the host sets
// touches and keys between frames; each frame publishes them with their phase and delta, and touch 0
// stands for mouse button 0 as on a phone. The on-screen keyboard's text and done are set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, I = 105, V = 118 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        class Finger
        {
            public Vector2 position, published;
            public bool began, ended;
        }

        static readonly SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> keysQueued = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Vector3 mouse;
        static bool mouseHeld, mouseDown, mouseUp;

        internal static void Reset()
        {
            fingers.Clear();
            touches.Clear();
            keysQueued.Clear();
            keysDown.Clear();
            mouseHeld = mouseDown = mouseUp = false;
        }

        /// <summary>The host puts a finger down, moves it or lifts it; the next frame reports it.</summary>
        public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            if (!fingers.TryGetValue(fingerId, out Finger f))
            {
                if (phase != TouchPhase.Began) return;
                f = new Finger { published = position };
                fingers[fingerId] = f;
            }
            f.position = position;
            if (phase == TouchPhase.Began) f.began = true;
            if (phase == TouchPhase.Ended) f.ended = true;
        }

        /// <summary>The host presses a key; the next frame reports it down.</summary>
        public static void PressKey(KeyCode key) { keysQueued.Add(key); }

        internal static void BeginFrame()
        {
            touches.Clear();
            foreach (KeyValuePair<int, Finger> kv in fingers)
            {
                Finger f = kv.Value;
                Vector2 delta = f.position - f.published;
                TouchPhase phase = f.began ? TouchPhase.Began : f.ended ? TouchPhase.Ended : delta != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
                touches.Add(new Touch { fingerId = kv.Key, position = f.position, deltaPosition = f.began ? Vector2.zero : delta, phase = phase });
                f.published = f.position;
                f.began = false;
            }
            mouseDown = mouseUp = false;
            if (touches.Count > 0)
            {
                Touch t = touches[0];
                mouse = t.position;
                mouseDown = t.phase == TouchPhase.Began;
                mouseUp = t.phase == TouchPhase.Ended;
                mouseHeld = !mouseUp;
            }
            else
            {
                mouseHeld = false;
            }
            keysDown.Clear();
            keysDown.UnionWith(keysQueued);
            keysQueued.Clear();
        }

        internal static void EndFrame()
        {
            List<int> gone = new List<int>();
            foreach (KeyValuePair<int, Finger> kv in fingers)
            {
                if (kv.Value.ended) gone.Add(kv.Key);
            }
            foreach (int id in gone) fingers.Remove(id);
        }

        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        public static Vector3 mousePosition { get { return mouse; } }

        /// <summary>
        /// Always zero in this stub, unlike Unity, which reports the scroll wheel's movement for
        /// the frame.
        /// </summary>
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

        /// <summary>
        /// Only button 0 is ever reported, and it is fed from the first touch. In Unity, buttons 1
        /// and 2 report the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>
        /// A pressed key sits in keysDown for exactly one frame, so GetKey is true only on the
        /// frame where GetKeyDown is. In Unity, GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        /// <summary>The keyboard last opened; the host types into it.</summary>
        public static TouchScreenKeyboard active;
        public string text;
        public bool done;
        public bool wasCanceled;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            Debug.Log("TouchScreenKeyboard: open \"" + text + "\" (" + textPlaceholder + ")");
            active = new TouchScreenKeyboard { text = text };
            return active;
        }
    }
}
