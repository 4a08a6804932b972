// Stand-in for Unity's Input and Touch: the start program feeds mouse, touches and keys per frame (EngineHost).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 s_mouse;
        internal static bool s_pressed;
        internal static bool s_prevPressed;
        internal static List<Touch> s_touches = new List<Touch>();
        internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition
        {
            get { return s_mouse; }
        }

        // With multi-touch off only the first finger is reported, as on a phone.
        public static int touchCount
        {
            get { return multiTouchEnabled ? s_touches.Count : Math.Min(s_touches.Count, 1); }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is tracked, so buttons 1 and 2 always read as not pressed here, unlike
            // Unity, which reports the right and middle buttons.
            return button == 0 && s_pressed && !s_prevPressed;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !s_pressed && s_prevPressed;
        }

        // A held finger stays as Stationary; ended fingers go; a key press lasts one frame.
        internal static void EndFrame()
        {
            s_prevPressed = s_pressed;
            s_keys.Clear();
            List<Touch> held = new List<Touch>();
            foreach (Touch t in s_touches)
            {
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                {
                    Touch h = t;
                    h.phase = TouchPhase.Stationary;
                    h.deltaPosition = Vector2.zero;
                    held.Add(h);
                }
            }
            s_touches = held;
        }

        internal static void Reset()
        {
            s_mouse = Vector3.zero;
            s_pressed = false;
            s_prevPressed = false;
            s_touches = new List<Touch>();
            s_keys.Clear();
            multiTouchEnabled = true;
        }
    }
}
