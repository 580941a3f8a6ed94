// Stand-in for the game engine (UnityEngine): the immediate-mode GUI the plugin calls (GUI, GUILayout, styles, Event).
// The machinery behind it (layout, clipping, focus, recording) is in Imgui.cs.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's immediate-mode GUI surface. Events carry the input of one pass, and
    /// styles measure text with fixed per-character metrics. The GUI, GUILayout and utility calls
    /// hand their rects and text on to Imgui, which records what each control would draw.
    /// </summary>
    public class Event
    {
        // Set by EngineLoop for the length of a GUI pass; null outside one, as in the engine.
        public static Event current { get; set; }

        private EventType typeValue;
        public EventType type
        {
            get => typeValue;
            set { typeValue = value; if (value != EventType.Used && value != EventType.Ignore) rawType = value; }
        }
        // The type before Use() (or a window hiding the event) changed it.
        public EventType rawType { get; private set; }
        public KeyCode keyCode { get; set; }
        // For the host: the character a KeyDown types into a focused text field ('\0' for none).
        public char character { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public bool isKey => typeValue == EventType.KeyDown || typeValue == EventType.KeyUp;

        public void Use()
        {
            // A call on a Repaint or Layout event is silently ignored here; the engine logs an
            // error for it.
            if (typeValue != EventType.Repaint && typeValue != EventType.Layout) type = EventType.Used;
        }
    }

    public class GUIContent
    {
        public string text { get; set; }
        public GUIContent() : this("") { }
        public GUIContent(string text) { this.text = text ?? ""; }
        public static GUIContent none { get; } = new GUIContent("");
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
        internal RectOffset Copy() => new RectOffset(left, right, top, bottom);
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
        internal GUIStyleState Copy() => new GUIStyleState { background = background, textColor = textColor };
    }

    public sealed class GUILayoutOption
    {
        internal enum Kind { Width, Height, MinWidth, MinHeight, ExpandWidth, ExpandHeight }
        internal readonly Kind kind;
        internal readonly float value;
        internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
    }

    public class GUIStyle
    {
        private static readonly Regex RichTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.Compiled);

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
            onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy(); onFocused = other.onFocused.Copy();
            alignment = other.alignment; border = other.border.Copy(); margin = other.margin.Copy(); padding = other.padding.Copy(); overflow = other.overflow.Copy();
            clipping = other.clipping; fixedHeight = other.fixedHeight; font = other.font; fontSize = other.fontSize;
            fontStyle = other.fontStyle; richText = other.richText; wordWrap = other.wordWrap;
            stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
        }

        public static GUIStyle none { get; } = new GUIStyle();

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();
        public TextClipping clipping { get; set; }
        public float fixedHeight { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool richText { get; set; }
        public bool wordWrap { get; set; }
        // Whether GUILayout lets a control with this style grow to fill free room.
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }

        // Text metrics of the stand-in: 8 x 20 px per character at size 14, scaled with the font size.
        private float Px => fontSize > 0 ? fontSize : font != null && font.fontSize > 0 ? font.fontSize
            : GUI.skin?.font != null && GUI.skin.font.fontSize > 0 ? GUI.skin.font.fontSize : 14f;
        private float CharWidth => 8f * Px / 14f;
        private float LineHeight => 20f * Px / 14f;
        internal string Plain(string text) => richText ? RichTag.Replace(text ?? "", "") : text ?? "";

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = Plain(content?.text).Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.Length);
            float h = fixedHeight > 0f ? fixedHeight : lines.Length * LineHeight + padding.vertical;
            return new Vector2(longest * CharWidth + padding.horizontal, h);
        }

        // The width of the longest word plus padding: how narrow word-wrapped text can get.
        internal float CalcMinWidth(GUIContent content)
        {
            int longest = 0;
            foreach (string word in Plain(content?.text).Split(' ', '\n')) longest = Math.Max(longest, word.Length);
            return longest * CharWidth + padding.horizontal;
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f) return fixedHeight;
            if (!wordWrap) return CalcSize(content).y;
            int perLine = Math.Max(1, (int)((width - padding.horizontal) / CharWidth));
            int count = 0;
            foreach (string line in Plain(content?.text).Split('\n')) count += Math.Max(1, (line.Length + perLine - 1) / perLine);
            return count * LineHeight + padding.vertical;
        }

        /// <summary>
        /// Draws no background or state here: only the text is recorded, as a label, and the hover,
        /// active, on and focus flags are ignored.
        /// </summary>
        public void Draw(Rect position, string text, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) =>
            Imgui.Record("label", Plain(text), position);
        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) =>
            Imgui.Record("label", Plain(content?.text), position);
    }

    public class GUISkin : Object
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = new GUIStyle { padding = new RectOffset(4, 4, 4, 4) };
        public GUIStyle button { get; set; } = new GUIStyle { padding = new RectOffset(6, 6, 3, 3), alignment = TextAnchor.MiddleCenter };
        public GUIStyle label { get; set; } = new GUIStyle { padding = new RectOffset(2, 2, 2, 2), wordWrap = true };
        public GUIStyle textField { get; set; } = new GUIStyle { padding = new RectOffset(3, 3, 3, 3) };
        public GUIStyle toggle { get; set; } = new GUIStyle { padding = new RectOffset(16, 2, 2, 2), stretchWidth = false };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { stretchWidth = false, stretchHeight = true };
        public GUIStyle window { get; set; } = new GUIStyle { padding = new RectOffset(6, 6, 20, 6), alignment = TextAnchor.UpperCenter };
        internal GUIStyle horizontalSlider { get; } = new GUIStyle { fixedHeight = 12f };
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin skinValue;
        public static GUISkin skin { get => skinValue ??= new GUISkin { name = "DefaultSkin" }; set => skinValue = value; }
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        // Kept but ignored by the stand-in's layout and hit tests.
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void Label(Rect position, string text) => Label(position, text, skin.label);
        public static void Label(Rect position, string text, GUIStyle style) => Imgui.Record("label", style.Plain(text), position);
        public static bool Button(Rect position, string text) => Button(position, text, skin.button);
        public static bool Button(Rect position, string text, GUIStyle style) => Imgui.DoButton(position, style.Plain(text));
        public static void DrawTexture(Rect position, Texture image) => Imgui.Record("texture", image?.name, position);
        /// <summary>
        /// The scale mode and alpha blending are ignored, so the whole texture is recorded over the
        /// rect.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) => DrawTexture(position, image);
        /// <summary>
        /// texCoords are ignored, so the full texture is recorded rather than the given part of it.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) => DrawTexture(position, image);

        // Calls func(id) at once, with the window's rect as the origin of its controls; returns the rect moved by DragWindow.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent title, GUIStyle style) =>
            Imgui.DoWindow(id, clientRect, func, title?.text, style);
        public static void BringWindowToFront(int windowID) => Imgui.BringToFront(windowID);
        public static void DragWindow() => DragWindow(new Rect(0f, 0f, 10000f, 10000f));
        public static void DragWindow(Rect position) => Imgui.DoDragWindow(position);

        public static void BeginGroup(Rect position) => Imgui.PushClip(position, Vector2.zero);
        public static void EndGroup() => Imgui.PopClip();

        public static void SetNextControlName(string name) => Imgui.nextName = name;
        public static string GetNameOfFocusedControl() => Imgui.FocusedName();
        public static void FocusControl(string name) => Imgui.Focus(name);
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Kind.Width, width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Kind.Height, height);
        public static GUILayoutOption MinWidth(float width) => new GUILayoutOption(GUILayoutOption.Kind.MinWidth, width);
        public static GUILayoutOption MinHeight(float height) => new GUILayoutOption(GUILayoutOption.Kind.MinHeight, height);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1f : 0f);
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand ? 1f : 0f);

        public static void BeginHorizontal(params GUILayoutOption[] options) => Imgui.BeginGroup(false, GUIStyle.none, options);
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(false, style, options);
        public static void EndHorizontal() => Imgui.EndGroup();
        public static void BeginVertical(params GUILayoutOption[] options) => Imgui.BeginGroup(true, GUIStyle.none, options);
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(true, style, options);
        public static void EndVertical() => Imgui.EndGroup();

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => Imgui.BeginScroll(scrollPosition, options);
        /// <summary>
        /// The scrollbar flags and styles are dropped, so this overload behaves like the one above.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
            GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => Imgui.BeginScroll(scrollPosition, options);
        public static void EndScrollView() => Imgui.EndScroll();

        public static void Label(string text, params GUILayoutOption[] options) => Label(text, GUI.skin.label, options);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) =>
            GUI.Label(Imgui.LayoutRect(new GUIContent(text), style, options), text, style);

        public static bool Button(string text, params GUILayoutOption[] options) => Button(text, GUI.skin.button, options);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) =>
            GUI.Button(Imgui.LayoutRect(new GUIContent(text), style, options), text, style);

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) =>
            Imgui.DoToggle(Imgui.LayoutRect(new GUIContent(text), style, options), value, style.Plain(text));

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => TextField(text, -1, style, options);
        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) =>
            Imgui.DoTextField(Imgui.LayoutRect(new GUIContent(text ?? ""), style, options), text ?? "", maxLength);

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) =>
            Imgui.DoSlider(Imgui.LayoutRect(new GUIContent(""), GUI.skin.horizontalSlider, options), value, leftValue, rightValue);

        public static void Space(float pixels) => Imgui.AddSpace(pixels, false);
        public static void FlexibleSpace() => Imgui.AddSpace(0f, true);
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() => Imgui.lastRect;
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) => Imgui.LayoutRect(width, height, null, options);
        public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options) => Imgui.LayoutRect(width, height, style, options);
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Imgui.LayoutRect(content, style, options);
    }

    public static class GUIUtility
    {
        // Id of the text field that has keyboard focus; 0 for none.
        public static int keyboardControl { get; set; }
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) => guiPoint + Imgui.origin;
        // Ends this GUI pass of the calling behaviour here; the engine loop drops the exception quietly.
        public static void ExitGUI() => throw new ExitGUIException();
    }

    public sealed class ExitGUIException : Exception { }
}
