// Part of the stand-in for the Unity engine: touches, keys and the screen, all set by the host through Engine.
namespace UnityEngine
{
    public static class Input
    {
        public static int touchCount => Engine.touches.Count;

        public static Touch[] touches => Engine.touches.ToArray();

        public static Touch GetTouch(int index)
        {
            return Engine.touches[index];
        }

        // True during the frame after Engine.PressKey(key).
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.KeyDown(key);
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here; Unity reports the real display size.
        /// </summary>
        public static int width => 800;
        public static int height => 480;
    }
}
