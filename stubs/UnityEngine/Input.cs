// Stand-in for Unity's Input and KeyCode: there is no keyboard or mouse here; the host's Tap (the Player's typed
// "UnityEngine.Input.Tap") stands for a tap on the screen, mouse button 0 reads as pressed down in the next frame.
namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetKeyDown(KeyCode key) => false;
        static int tapFrame = -1;
        public static void Tap() { tapFrame = Time.frameCount + 1; }
        public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == tapFrame;
        public static bool GetMouseButtonUp(int button) => false;
    }
}
