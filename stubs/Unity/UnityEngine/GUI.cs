// Plain stand-in for Unity's immediate-mode GUI (GUI.Label, GUIStyle) and text anchors: the stand-in has no screen, so nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public static class GUI
    {
        // Draws a text label on the screen in Unity; there is no screen here.
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}
