// Stand-in for UnityEngine's Input and Touch (the engine cannot run here): the host sets the touches and
// keys of the next frame; they are visible during that frame only. As on a phone, mousePosition
// follows the first touch and keeps its last place, and "Mouse X" is that touch's move times 0.1.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Touch(TouchPhase phase, Vector2 position, Vector2 deltaPosition)
        {
            this.phase = phase;
            this.position = position;
            this.deltaPosition = deltaPosition;
        }
        public TouchPhase phase { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
    }

    public static class Input
    {
        static Touch[] nextTouches = new Touch[0], touches = new Touch[0];
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetKeyUp(KeyCode key) => keys.Contains(key);

        public static void SetTouches(params Touch[] t) => nextTouches = t ?? new Touch[0];
        public static void SetKeyUp(KeyCode key) => nextKeys.Add(key);

        internal static void BeginFrame()
        {
            touches = nextTouches;
            nextTouches = new Touch[0];
            (keys, nextKeys) = (nextKeys, keys);
            if (touches.Length > 0) mousePosition = touches[0].position;
            if (touches.Length > 0) axes["Mouse X"] = touches[0].deltaPosition.x * 0.1f;
        }

        internal static void EndFrame()
        {
            touches = new Touch[0];
            keys.Clear();
            axes.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            nextTouches = new Touch[0];
            nextKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
