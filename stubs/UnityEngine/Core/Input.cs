// Stand-in for Unity's input devices (UnityEngine.Input, Touch, TouchScreenKeyboard): the touches, the pointer and the
// touch keyboard are state set by a driver or test.

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Plus = 43,
        Minus = 45,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Equals = 61,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadMinus = 269,
        KeypadPlus = 270,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    // The game is played by touch here: no driver presses a key or mouse button or moves an axis.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }

        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount => touches.Length;

        public static bool GetKey(KeyCode key) => false;

        public static bool GetKeyDown(KeyCode key) => false;

        public static bool GetMouseButton(int button) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static bool GetMouseButtonUp(int button) => false;

        /// <summary>
        /// Any axis name gives 0 here, whereas Unity throws an ArgumentException for an axis that
        /// is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;

        public static float GetAxisRaw(string axisName) => 0f;

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }

    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible,
            Done,
            Canceled,
            LostFocus
        }

        public static bool visible { get; set; }

        public static TouchScreenKeyboard Last { get; private set; }

        public string text { get; set; }

        public Status status { get; set; } = Status.Visible;

        public static TouchScreenKeyboard Open(string text)
        {
            visible = true;
            Last = new TouchScreenKeyboard { text = text ?? "" };
            return Last;
        }
    }
}
