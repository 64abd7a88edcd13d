// Stand-in for Unity's Input and KeyCode: there is no keyboard, mouse or touch here, so nothing is ever pressed.
namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }
}
