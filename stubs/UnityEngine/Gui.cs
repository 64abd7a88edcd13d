// Stand-in for Unity's immediate-mode GUI: nothing is drawn; a window runs its contents function and keeps its rect.
namespace UnityEngine
{
    public class GUISkin : ScriptableObject
    {
    }

    public class GUILayoutOption
    {
        internal readonly float value;
        internal GUILayoutOption(float value) { this.value = value; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static GUISkin skin { get; set; }
        public static void DragWindow() { }
    }

    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            // Calls func at once and returns screenRect unchanged, where Unity defers the call and
            // returns a laid-out rect.
            func(id);
            return screenRect;
        }

        public static GUILayoutOption Height(float height) => new GUILayoutOption(height);
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }
}
