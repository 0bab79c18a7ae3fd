// Part of the stand-in for the Unity engine: immediate-mode GUI (recorded for the host), textures and sprites.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            // The style is ignored and nothing is drawn; Unity lays out and draws the text with
            // it.
            Record("label", position, text, null);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("texture", position, null, image);
        }

        // True in the frame after the host called Engine.TapButton with this text.
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record("button", position, text, null);
            return Engine.ConsumeTap(text);
        }

        private static void Record(string kind, Rect rect, string text, Texture texture)
        {
            Engine.guiBuilding?.Add(new GuiDraw
            {
                kind = kind,
                rect = rect,
                text = text,
                texture = texture is null ? null : texture.name,
                color = color,
            });
        }
    }

    // One GUI call of a frame's OnGUI, as recorded for the host (Engine.GuiDraws).
    public class GuiDraw
    {
        public string kind;       // "label", "texture" or "button"
        public Rect rect;
        public string text;
        public string texture;    // the texture's name
        public Color color;       // GUI.color at the time

        public override string ToString()
        {
            return kind + " " + rect + " " + (text ?? texture);
        }
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();

        internal GUIStyle Copy()
        {
            var copy = (GUIStyle)MemberwiseClone();
            copy.normal = normal == null ? null : new GUIStyleState { textColor = normal.textColor };
            return copy;
        }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }

        public Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }
    }

    public class Sprite : Object
    {
    }
}
