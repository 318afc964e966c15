// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle): it records every control drawn
// in a frame (kind, style, text, rect) and answers the clicks, texts and slider values the host queued.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class GUIStyleState { public Color textColor; }

    public class GUIStyle
    {
        public string name;
        public int fontSize;
        public float fixedHeight, fixedWidth;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public GUIStyle(string name) { this.name = name; }
        public static GUIStyle none { get { return new GUIStyle("none"); } }
        /// <summary>
        /// Makes a new style carrying only that name, unlike Unity, where a string converts by
        /// looking the style up in the current GUI.skin.
        /// </summary>
        public static implicit operator GUIStyle(string name) { return new GUIStyle(name); }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = "label", button = "button", box = "box", textField = "textField";
        public GUIStyle horizontalSlider = "horizontalSlider", horizontalSliderThumb = "horizontalSliderThumb";
        public GUIStyle verticalScrollbar = "verticalScrollbar", verticalScrollbarThumb = "verticalScrollbarThumb";
        public GUIStyle[] customStyles = new GUIStyle[0];
    }

    public class GUILayoutOption
    {
        internal bool isWidth;
        internal float value;
    }

    public static class GUI
    {
        public static GUISkin skin;
        public static Color color = Color.white;
        public static int depth;

        internal static void Record(string kind, Rect rect, string text, GUIStyle style)
        {
            Host.drawing.Add(new Control { kind = kind, style = style == null ? string.Empty : style.name, text = text ?? string.Empty, rect = rect });
        }

        internal static bool Press(string kind, Rect rect, string text, GUIStyle style)
        {
            Record(kind, rect, text, style);
            string n = Host.clickName;
            if (n == null || (style.name != n && text != n)) return false;
            if (++Host.clickSeen < Host.clickIndex) return false;
            Host.clickName = null;
            return true;
        }

        internal static string Typed(string text, int maxLength)
        {
            if (Host.typed == null) return text;
            text = Host.typed.Length > maxLength ? Host.typed.Substring(0, maxLength) : Host.typed;
            Host.typed = null;
            return text;
        }

        public static void Box(Rect position, string text) { Box(position, text, "box"); }
        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", GUILayout.Absolute(position), text, style); }
        public static void Label(Rect position, string text) { Record("Label", GUILayout.Absolute(position), text, "label"); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Press("Button", GUILayout.Absolute(position), text, style); }
        /// <summary>
        /// True only once for each queued click, unlike Unity, where a RepeatButton returns true on
        /// every frame it is held down.
        /// </summary>
        public static bool RepeatButton(Rect position, string text, GUIStyle style) { return Press("RepeatButton", GUILayout.Absolute(position), text, style); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            Record("DrawTexture", GUILayout.Absolute(position), image == null ? string.Empty : image.name, string.Empty);
        }
        public static string TextField(Rect position, string text, GUIStyle style)
        {
            text = Typed(text, int.MaxValue);
            Record("TextField", GUILayout.Absolute(position), text, style);
            return text;
        }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() { return GUILayout.last; }
    }

    public static class GUILayout
    {
        class Group
        {
            public float ox, oy, x, y, width, cx, cy, rowHeight;
            public bool horizontal;
        }

        static Stack<Group> groups = new Stack<Group>();
        internal static Rect last;

        static GUILayout() { Reset(); }

        internal static void Reset()
        {
            groups.Clear();
            groups.Push(new Group { width = Screen.width });
        }

        internal static Rect Absolute(Rect r)
        {
            Group g = groups.Peek();
            return new Rect(r.x + g.ox, r.y + g.oy, r.width, r.height);
        }

        static Rect Place(GUIStyle style, GUILayoutOption[] options)
        {
            Group g = groups.Peek();
            // Sizes ignore content: a control is 100 wide in a row, takes the rest of the width in
            // a column, and is 20 high. Unity's layout instead measures the text with the style.
            float w = style != null && style.fixedWidth > 0 ? style.fixedWidth : g.horizontal ? 100 : g.width - g.cx;
            float h = style != null && style.fixedHeight > 0 ? style.fixedHeight : 20;
            foreach (GUILayoutOption o in options)
                if (o.isWidth) w = o.value; else h = o.value;
            last = new Rect(g.x + g.cx, g.y + g.cy, w, h);
            if (g.horizontal) { g.cx += w; g.rowHeight = System.Math.Max(g.rowHeight, h); }
            else g.cy += h;
            return new Rect(last.x + g.ox, last.y + g.oy, w, h);
        }

        static void Push(bool horizontal, Rect area, bool newOrigin)
        {
            Group g = groups.Peek();
            Group n = new Group { horizontal = horizontal, width = area.width };
            if (newOrigin) { n.ox = g.ox + area.x; n.oy = g.oy + area.y; }
            else { n.ox = g.ox; n.oy = g.oy; n.x = area.x; n.y = area.y; }
            groups.Push(n);
        }

        static void Pop()
        {
            Group g = groups.Pop();
            Group p = groups.Peek();
            float extent = g.horizontal ? g.rowHeight : g.cy;
            if (p.horizontal) { p.cx += g.horizontal ? g.cx : g.width; p.rowHeight = System.Math.Max(p.rowHeight, extent); }
            else p.cy += extent;
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption { isWidth = true, value = width }; }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption { value = height }; }

        public static void BeginArea(Rect screenRect) { Push(false, screenRect, true); }
        public static void EndArea() { if (groups.Count > 1) groups.Pop(); }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            Group g = groups.Peek();
            Push(true, new Rect(g.x + g.cx, g.y + g.cy, g.width - g.cx, 0), false);
        }
        public static void EndHorizontal() { if (groups.Count > 1) Pop(); }

        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            Group g = groups.Peek();
            Push(false, new Rect(g.x + g.cx, g.y + g.cy, g.width - g.cx, 0), false);
            // Returns the position unchanged and clips nothing, whereas Unity returns the scrolled
            // position and clips the contents.
            return scrollPosition;
        }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
        {
            return BeginScrollView(scrollPosition);
        }
        public static void EndScrollView() { if (groups.Count > 1) Pop(); }

        public static void Space(float pixels)
        {
            Group g = groups.Peek();
            if (g.horizontal) g.cx += pixels; else g.cy += pixels;
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Press("Button", Place(style, options), text, style);
        }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Box", Place(style, options), text, style); }
        public static void Label(string text, params GUILayoutOption[] options) { Label(text, "label", options); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", Place(style, options), text, style); }

        public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
        {
            text = GUI.Typed(text, maxLength);
            GUI.Record("TextField", Place(null, options), text, "textField");
            return text;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            if (Host.slid.HasValue)
            {
                value = Mathf.Clamp(Host.slid.Value, leftValue, rightValue);
                Host.slid = null;
            }
            GUI.Record("HorizontalSlider", Place(null, options), value.ToString(System.Globalization.CultureInfo.InvariantCulture), "horizontalSlider");
            return value;
        }
    }
}
