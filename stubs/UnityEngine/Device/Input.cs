// Stand-in for Unity's Input, Touch, KeyCode, Screen and SystemInfo; the pointer and keys are fed by StubInput (engine stand-in, stubs/UnityEngine/Device).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only three phases exist in this stub, whereas Unity's TouchPhase also has Stationary and
    /// Canceled.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }

    public enum KeyCode { Escape = 27, A = 97, B = 98, P = 112 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private struct PointerFrame
        {
            public int frame;
            public Vector2 position;
            public TouchPhase phase;
        }

        private static readonly List<PointerFrame> s_Pointer = new List<PointerFrame>();
        private static readonly Dictionary<KeyCode, int> s_KeyDown = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> s_KeyUp = new Dictionary<KeyCode, int>();
        private static Vector3 s_MousePosition;
        private static int s_SeenFrame;

        /// <summary>
        /// This value is stored but ignored here, because the stub reports at most one touch, and
        /// touchCount is never above 1.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;

        // Forgets queued input when the engine was reset (frame count went back).
        private static void Sync()
        {
            int f = Time.frameCount;
            if (f < s_SeenFrame)
            {
                s_Pointer.Clear();
                s_KeyDown.Clear();
                s_KeyUp.Clear();
                s_MousePosition = Vector3.zero;
            }
            s_SeenFrame = f;
        }

        private static int NextFreeFrame()
        {
            Sync();
            int next = Time.frameCount + 1;
            if (s_Pointer.Count > 0) next = Math.Max(next, s_Pointer[s_Pointer.Count - 1].frame + 1);
            return next;
        }

        internal static void StubQueuePointer(Vector2 position, TouchPhase phase)
        {
            s_Pointer.Add(new PointerFrame { frame = NextFreeFrame(), position = position, phase = phase });
        }

        internal static void StubSetMousePosition(Vector2 position)
        {
            Sync();
            // The finger is here now: what an earlier finger left queued for this frame is over.
            s_Pointer.RemoveAll(p => p.frame <= Time.frameCount);
            s_MousePosition = position;
        }

        internal static void StubPressKey(KeyCode key)
        {
            Sync();
            s_KeyDown[key] = Time.frameCount + 1;
            s_KeyUp[key] = Time.frameCount + 2;
        }

        private static bool Current(out PointerFrame current)
        {
            Sync();
            int f = Time.frameCount;
            while (s_Pointer.Count > 0 && s_Pointer[0].frame < f) s_Pointer.RemoveAt(0);
            if (s_Pointer.Count > 0 && s_Pointer[0].frame == f)
            {
                current = s_Pointer[0];
                s_MousePosition = current.position;
                return true;
            }
            current = default(PointerFrame);
            return false;
        }

        public static Vector3 mousePosition
        {
            get
            {
                PointerFrame p;
                Current(out p);
                return s_MousePosition;
            }
        }

        public static int touchCount
        {
            get
            {
                PointerFrame p;
                return Current(out p) ? 1 : 0;
            }
        }

        public static Touch GetTouch(int index)
        {
            PointerFrame p;
            if (index != 0 || !Current(out p)) throw new ArgumentException("Index out of bounds.");
            return new Touch { fingerId = 0, position = p.position, phase = p.phase };
        }

        /// <summary>
        /// Only button 0 can be held in this stub, and it is driven by queued pointer frames,
        /// whereas Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            PointerFrame p;
            return button == 0 && Current(out p) && p.phase != TouchPhase.Ended;
        }

        public static bool GetMouseButtonDown(int button)
        {
            PointerFrame p;
            return button == 0 && Current(out p) && p.phase == TouchPhase.Began;
        }

        public static bool GetMouseButtonUp(int button)
        {
            PointerFrame p;
            return button == 0 && Current(out p) && p.phase == TouchPhase.Ended;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            Sync();
            int f;
            return s_KeyDown.TryGetValue(key, out f) && f == Time.frameCount;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            Sync();
            int f;
            return s_KeyUp.TryGetValue(key, out f) && f == Time.frameCount;
        }
    }

    public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, unlike Unity, which reports the actual screen in pixels.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fixed string, unlike Unity, which reports the system of the running device.
        /// </summary>
        public static string operatingSystem { get { return "Android OS 8.1.0 / API-27 (stand-in)"; } }
    }
}
