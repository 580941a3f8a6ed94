// Stand-in for the game engine (UnityEngine): the machinery behind the immediate-mode GUI stand-in.
// GUILayout works in two passes like the engine: the Layout pass collects a tree of entries per window
// (and per behaviour for controls outside windows) and computes their rects when the window ends; every
// later pass walks the same tree in call order and hands each control the rect computed for it.
// Windows, groups and scroll views move the origin of local coordinates (Event.mousePosition is made
// local, and hidden from a MouseDown/ScrollWheel that falls outside the visible area or under a window in
// front). In a Repaint pass every drawn control is recorded on EngineLoop.Drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    internal class LEntry
    {
        public Rect rect = Imgui.Dummy;
        public GUIStyle style;
        public GUIContent content;           // null: a fixed base size (GetRect, spaces)
        public float baseW, baseH, sw, sh;  // base size and default stretch weights
        public GUILayoutOption[] options;
        public float minW, prefW, minH, prefH, stretchW, stretchH;

        public virtual void CalcW()
        {
            minW = prefW = content != null ? style.CalcSize(content).x : baseW;
            // As in the engine, word-wrapped text may shrink to its longest word and wrap onto more lines.
            if (content != null && style.wordWrap && style.fixedHeight <= 0f) minW = style.CalcMinWidth(content);
            stretchW = sw;
            Apply(true);
        }

        public virtual void CalcH()
        {
            minH = prefH = content == null ? baseH : style.wordWrap ? style.CalcHeight(content, rect.width) : style.CalcSize(content).y;
            stretchH = sh;
            Apply(false);
        }

        public virtual void SetW(float x, float w) { rect.x = x; rect.width = w; }
        public virtual void SetH(float y, float h) { rect.y = y; rect.height = h; }

        protected void Apply(bool horizontal)
        {
            if (options == null) return;
            foreach (var o in options)
            {
                if (o == null) continue;
                switch (o.kind)
                {
                    case GUILayoutOption.Kind.Width when horizontal: minW = prefW = o.value; stretchW = 0f; break;
                    case GUILayoutOption.Kind.Height when !horizontal: minH = prefH = o.value; stretchH = 0f; break;
                    case GUILayoutOption.Kind.MinWidth when horizontal: minW = o.value; prefW = Math.Max(prefW, o.value); break;
                    case GUILayoutOption.Kind.MinHeight when !horizontal: minH = o.value; prefH = Math.Max(prefH, o.value); break;
                    case GUILayoutOption.Kind.ExpandWidth when horizontal: stretchW = o.value; break;
                    case GUILayoutOption.Kind.ExpandHeight when !horizontal: stretchH = o.value; break;
                }
            }
        }
    }

    // Begin/EndVertical (stacks downwards) or Begin/EndHorizontal (left to right).
    internal class LGroup : LEntry
    {
        public bool vertical, isRoot;
        public RectOffset padding = new RectOffset();
        public readonly List<LEntry> children = new List<LEntry>();
        public int cursor;
        public LScroll owner;

        public override void CalcW()
        {
            foreach (var c in children) c.CalcW();
            float pad = padding.horizontal;
            minW = pad + (vertical ? children.Select(c => c.minW).DefaultIfEmpty(0f).Max() : children.Sum(c => c.minW));
            prefW = pad + (vertical ? children.Select(c => c.prefW).DefaultIfEmpty(0f).Max() : children.Sum(c => c.prefW));
            stretchW = 1f;
            Apply(true);
        }

        public override void SetW(float x, float w)
        {
            base.SetW(x, w);
            float inner = w - padding.horizontal, cx = x + padding.left;
            if (vertical)
                foreach (var c in children)
                    c.SetW(cx, c.stretchW > 0f ? Math.Max(inner, c.minW) : Mathf.Clamp(c.prefW, c.minW, Math.Max(inner, c.minW)));
            else
            {
                float[] sizes = Imgui.Distribute(inner, children.Select(c => (c.minW, c.prefW, c.stretchW)).ToList());
                for (int i = 0; i < children.Count; i++) { children[i].SetW(cx, sizes[i]); cx += sizes[i]; }
            }
        }

        public override void CalcH()
        {
            foreach (var c in children) c.CalcH();
            float pad = padding.vertical;
            minH = pad + (vertical ? children.Sum(c => c.minH) : children.Select(c => c.minH).DefaultIfEmpty(0f).Max());
            prefH = pad + (vertical ? children.Sum(c => c.prefH) : children.Select(c => c.prefH).DefaultIfEmpty(0f).Max());
            stretchH = children.Any(c => c.stretchH > 0f) ? 1f : 0f;
            Apply(false);
        }

        public override void SetH(float y, float h)
        {
            base.SetH(y, h);
            float inner = h - padding.vertical, cy = y + padding.top;
            if (!vertical)
                foreach (var c in children)
                    c.SetH(cy, c.stretchH > 0f ? Math.Max(inner, c.minH) : Mathf.Clamp(c.prefH, c.minH, Math.Max(inner, c.minH)));
            else
            {
                float[] sizes = Imgui.Distribute(inner, children.Select(c => (c.minH, c.prefH, c.stretchH)).ToList());
                for (int i = 0; i < children.Count; i++) { children[i].SetH(cy, sizes[i]); cy += sizes[i]; }
            }
        }
    }

    // A scroll view: takes free room in its parent; its content is a vertical group in its own coordinates.
    internal class LScroll : LEntry
    {
        public readonly LGroup content = new LGroup { vertical = true };
        public LScroll() { content.owner = this; }
        public override void CalcW() { content.CalcW(); minW = 0f; prefW = content.prefW; stretchW = 1f; Apply(true); }
        public override void SetW(float x, float w) { base.SetW(x, w); content.SetW(0f, Math.Max(w, content.minW)); }
        public override void CalcH() { content.CalcH(); minH = 0f; prefH = content.prefH; stretchH = 1f; Apply(false); }
        public override void SetH(float y, float h) { base.SetH(y, h); content.SetH(0f, Math.Max(h, content.prefH)); }
    }

    internal static class Imgui
    {
        internal static readonly Rect Dummy = new Rect(0f, 0f, 1f, 1f);
        private static readonly Vector2 Far = new Vector2(-100000f, -100000f);
        internal const int NoWindow = int.MinValue;

        // Pass state.
        private static bool layoutPass;
        private static Vector2 mouseAbs;
        private static int controlId;
        private static object owner;

        // Clip / origin stack (windows, groups, scroll views).
        private struct Clip { public Vector2 origin; public Rect visible; public Vector2 mouse; }
        private static readonly Stack<Clip> clips = new Stack<Clip>();
        internal static Vector2 origin;
        private static Rect visible;

        // Windows: z order (front first), rects of the windows drawn in the last Layout pass, drag state.
        private static readonly List<int> zOrder = new List<int>();
        private static readonly List<int> raised = new List<int>();
        private static readonly Dictionary<int, Rect> liveWindows = new Dictionary<int, Rect>();
        private static int window = NoWindow, dragging = NoWindow;
        private static Rect windowRect;

        // Layout.
        private static readonly Dictionary<(object, int), LGroup> roots = new Dictionary<(object, int), LGroup>();
        private static readonly Stack<LGroup> groups = new Stack<LGroup>();
        internal static Rect lastRect = Dummy;

        // Control ids (same call order gives the same ids in every pass), names and focus.
        internal static string nextName;
        private static string pendingFocus;
        private static readonly Dictionary<int, string> nameOf = new Dictionary<int, string>();
        private static readonly Dictionary<string, int> idOf = new Dictionary<string, int>();
        private static int hot;

        private static Event Ev => Event.current;
        private static bool Starting(Event e) => e.type == EventType.MouseDown || e.type == EventType.ScrollWheel;

        // ---- passes (called by EngineLoop) ----

        internal static void BeginPass(Event e)
        {
            ApplyRaised();
            layoutPass = e.type == EventType.Layout;
            mouseAbs = e.mousePosition;
            controlId = 0;
            if (layoutPass) liveWindows.Clear();
            if (e.type == EventType.Repaint) EngineLoop.drawn.Clear();
        }

        internal static void BeginBehaviour(object behaviour)
        {
            owner = behaviour;
            clips.Clear(); groups.Clear();
            origin = Vector2.zero;
            visible = new Rect(0f, 0f, Screen.width, Screen.height);
            window = NoWindow;
            nextName = null;
            lastRect = Dummy;
            Ev.mousePosition = mouseAbs;
            BeginRoot(NoWindow, null);
        }

        internal static void EndBehaviour()
        {
            EndRoot(NoWindow, new Rect(0f, 0f, Screen.width, Screen.height));
            owner = null;
        }

        // ---- layout ----

        private static void BeginRoot(int id, RectOffset padding)
        {
            LGroup root;
            if (layoutPass || !roots.TryGetValue((owner, id), out root)) root = new LGroup { vertical = true };
            root.isRoot = true;
            root.padding = padding?.Copy() ?? new RectOffset();
            root.cursor = 0;
            if (layoutPass) root.children.Clear();
            groups.Push(root);
        }

        private static void EndRoot(int id, Rect area)
        {
            LGroup root = null;
            while (groups.Count > 0 && !(root = groups.Pop()).isRoot) { }
            if (root == null || !layoutPass) return;
            root.CalcW(); root.SetW(area.x, area.width);
            root.CalcH(); root.SetH(area.y, area.height);
            roots[(owner, id)] = root;
        }

        // Sizes along a group's axis: preferred sizes plus free room shared by stretch weight, or shrunk towards the minimums.
        internal static float[] Distribute(float avail, List<(float min, float pref, float stretch)> items)
        {
            float min = items.Sum(i => i.min), pref = items.Sum(i => i.pref), stretch = items.Sum(i => i.stretch);
            return items.Select(i =>
                avail >= pref ? i.pref + (stretch > 0f ? (avail - pref) * i.stretch / stretch : 0f)
                : avail > min && pref > min ? i.min + (i.pref - i.min) * (avail - min) / (pref - min)
                : i.min).ToArray();
        }

        private static LEntry Next()
        {
            if (groups.Count == 0) return null;
            var g = groups.Peek();
            return g.cursor < g.children.Count ? g.children[g.cursor++] : null;
        }

        private static Rect Place(LEntry made)
        {
            if (groups.Count == 0 || Ev == null) return lastRect = Dummy;
            if (layoutPass) { groups.Peek().children.Add(made); return lastRect = Dummy; }
            return lastRect = Next()?.rect ?? Dummy;
        }

        internal static Rect LayoutRect(GUIContent content, GUIStyle style, GUILayoutOption[] options) =>
            Place(new LEntry { content = content ?? GUIContent.none, style = style ?? GUIStyle.none, options = options,
                sw = (style ?? GUIStyle.none).stretchWidth ? 1f : 0f, sh = (style ?? GUIStyle.none).stretchHeight ? 1f : 0f });

        internal static Rect LayoutRect(float width, float height, GUIStyle style, GUILayoutOption[] options) =>
            Place(new LEntry { baseW = width, baseH = height, style = style, options = options });

        internal static void AddSpace(float pixels, bool flexible)
        {
            bool vertical = groups.Count == 0 || groups.Peek().vertical;
            var e = new LEntry();
            if (vertical) { e.baseH = pixels; if (flexible) e.sh = 10000f; }
            else { e.baseW = pixels; if (flexible) e.sw = 10000f; }
            Place(e);
        }

        internal static void BeginGroup(bool vertical, GUIStyle style, GUILayoutOption[] options)
        {
            if (groups.Count == 0 || Ev == null) return;
            LGroup g;
            if (layoutPass)
            {
                g = new LGroup { vertical = vertical, options = options, padding = (style ?? GUIStyle.none).padding.Copy() };
                groups.Peek().children.Add(g);
            }
            else
            {
                var e = Next();
                g = e as LGroup ?? new LGroup { vertical = vertical, rect = e?.rect ?? Dummy };
            }
            g.cursor = 0;
            groups.Push(g);
        }

        internal static LGroup EndGroup()
        {
            if (groups.Count < 2 || groups.Peek().isRoot) return null;
            var g = groups.Pop();
            lastRect = layoutPass ? Dummy : g.rect;
            return g;
        }

        internal static Vector2 BeginScroll(Vector2 scroll, GUILayoutOption[] options)
        {
            if (groups.Count == 0 || Ev == null) return scroll;
            LScroll s;
            if (layoutPass)
            {
                s = new LScroll { options = options };
                groups.Peek().children.Add(s);
            }
            else
            {
                var e = Next();
                s = e as LScroll ?? new LScroll { rect = e?.rect ?? Dummy };
                Rect view = s.rect, content = s.content.rect;
                float maxX = Math.Max(0f, content.width - view.width), maxY = Math.Max(0f, content.height - view.height);
                var ev = Ev;
                if (ev.type == EventType.ScrollWheel && Inside(view))
                {
                    if (maxY > 0f) scroll.y += ev.delta.y * 20f; else scroll.x += ev.delta.y * 20f;
                    ev.Use();
                }
                scroll = new Vector2(Mathf.Clamp(scroll.x, 0f, maxX), Mathf.Clamp(scroll.y, 0f, maxY));
            }
            PushClip(s.rect, scroll);
            s.content.cursor = 0;
            groups.Push(s.content);
            return scroll;
        }

        internal static void EndScroll()
        {
            var g = EndGroup();
            if (g == null) return;
            PopClip();
            lastRect = layoutPass ? Dummy : g.owner?.rect ?? Dummy;
        }

        // ---- clipping and windows ----

        internal static void PushClip(Rect local, Vector2 scroll)
        {
            var e = Ev;
            if (e == null) return;
            clips.Push(new Clip { origin = origin, visible = visible, mouse = e.mousePosition });
            Vector2 topLeft = origin + local.position;
            float x0 = Math.Max(visible.x, topLeft.x), y0 = Math.Max(visible.y, topLeft.y);
            float x1 = Math.Min(visible.xMax, topLeft.x + local.width), y1 = Math.Min(visible.yMax, topLeft.y + local.height);
            visible = new Rect(x0, y0, Math.Max(0f, x1 - x0), Math.Max(0f, y1 - y0));
            origin = topLeft - scroll;
            e.mousePosition = Starting(e) && !visible.Contains(mouseAbs) ? Far : mouseAbs - origin;
        }

        internal static void PopClip()
        {
            if (clips.Count == 0) return;
            var c = clips.Pop();
            origin = c.origin;
            visible = c.visible;
            if (Ev != null) Ev.mousePosition = c.mouse;
        }

        // True when a window in front of `id` covers the point (every window is in front of controls outside windows: NoWindow).
        private static bool Covered(int id, Vector2 p)
        {
            foreach (int w in zOrder)
            {
                if (w == id) return false;
                if (liveWindows.TryGetValue(w, out Rect r) && r.Contains(p)) return true;
            }
            return false;
        }

        // The mouse of the current event is over `r` and not hidden by a window in front.
        private static bool Inside(Rect r) => r.Contains(Ev.mousePosition) && !(window == NoWindow && Covered(NoWindow, mouseAbs));
        private static bool Hit(Rect r) => Ev != null && Ev.type == EventType.MouseDown && GUI.enabled && Inside(r);

        // As in the engine, a window raised during a pass comes to the front when the pass ends, so the
        // last raise of a pass wins and every window of the pass is hit-tested in the same order.
        internal static void BringToFront(int id) => raised.Add(id);

        private static void ApplyRaised()
        {
            foreach (int id in raised)
            {
                zOrder.Remove(id);
                zOrder.Insert(0, id);
            }
            raised.Clear();
        }

        internal static Rect DoWindow(int id, Rect rect, GUI.WindowFunction func, string title, GUIStyle style)
        {
            var e = Ev;
            if (e == null) return rect;
            if (!zOrder.Contains(id)) zOrder.Insert(0, id);
            liveWindows[id] = rect;
            Record("window", string.IsNullOrEmpty(title) ? "#" + id : title, rect);

            int prevWindow = window, clipDepth = clips.Count;
            Rect prevRect = windowRect;
            window = id;
            windowRect = rect;
            EventType type = e.type;
            bool hidden = Starting(e) && dragging != id && Covered(id, mouseAbs);
            if (hidden) e.type = EventType.Ignore;
            PushClip(rect, Vector2.zero);
            BeginRoot(id, style?.padding);
            // The window function runs here, inside the OnGUI that calls GUI.Window. Unity instead
            // queues the window and calls the function after that OnGUI returns. So anything the
            // function sets is already visible to code after the GUI.Window call in this stub, but
            // not until later in the pass in Unity.
            try { func?.Invoke(id); }
            finally
            {
                EndRoot(id, new Rect(0f, 0f, rect.width, rect.height));
                while (clips.Count > clipDepth) PopClip();
                if (hidden && e.type == EventType.Ignore) e.type = type;
                rect = windowRect;
                window = prevWindow;
                windowRect = prevRect;
                liveWindows[id] = rect;
            }
            return rect;
        }

        internal static void DoDragWindow(Rect r)
        {
            var e = Ev;
            if (e == null || window == NoWindow) return;
            if (e.type == EventType.MouseDown && r.Contains(e.mousePosition)) { dragging = window; e.Use(); }
            else if (e.type == EventType.MouseDrag && dragging == window) { windowRect.position += e.delta; e.Use(); }
            else if (e.type == EventType.MouseUp && dragging == window) { dragging = NoWindow; e.Use(); }
        }

        // ---- controls ----

        private static int NextId()
        {
            int id = ++controlId;
            if (nextName != null)
            {
                nameOf[id] = nextName;
                idOf[nextName] = id;
                if (pendingFocus == nextName) { GUIUtility.keyboardControl = id; pendingFocus = null; }
                nextName = null;
            }
            else nameOf.Remove(id);
            return id;
        }

        internal static string FocusedName() =>
            GUIUtility.keyboardControl != 0 && nameOf.TryGetValue(GUIUtility.keyboardControl, out string n) ? n : "";

        internal static void Focus(string name)
        {
            pendingFocus = null;
            if (string.IsNullOrEmpty(name)) GUIUtility.keyboardControl = 0;
            else if (idOf.TryGetValue(name, out int id) && nameOf.TryGetValue(id, out string n) && n == name) GUIUtility.keyboardControl = id;
            else pendingFocus = name;
        }

        internal static bool DoButton(Rect r, string text)
        {
            NextId();
            Record("button", text, r);
            // This stub reports a click on the MouseDown inside the rect. Unity's GUI.Button takes
            // the mouse on MouseDown and returns true only on the MouseUp that lands back inside
            // the button. A press that is then dragged off the button therefore counts as a click
            // here, but not in Unity.
            if (!Hit(r)) return false;
            Ev.Use();
            return true;
        }

        internal static bool DoToggle(Rect r, bool value, string text)
        {
            NextId();
            // The value flips on the MouseDown here too. Unity's GUI.Toggle flips it only on the
            // MouseUp inside the rect that follows a press on it.
            if (Hit(r)) { value = !value; Ev.Use(); }
            Record("toggle", text, r, on: value);
            return value;
        }

        internal static string DoTextField(Rect r, string text, int maxLength)
        {
            int id = NextId();
            var e = Ev;
            if (e == null) return text;
            if (Hit(r)) { GUIUtility.keyboardControl = id; e.Use(); }
            else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id && GUI.enabled)
            {
                // Editing here only drops the last character on Backspace or appends a printable
                // character at the end. Unity's text field keeps a cursor and a selection, so
                // arrow keys, Delete, Home/End, selecting and clipboard edits work there but are
                // ignored by this stub.
                if (e.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); e.Use(); }
                else if (e.character >= ' ' && e.character != (char)127)
                {
                    if (maxLength < 0 || text.Length < maxLength) text += e.character;
                    e.Use();
                }
            }
            Record("field", text, r, focused: GUIUtility.keyboardControl == id);
            return text;
        }

        internal static float DoSlider(Rect r, float value, float left, float right)
        {
            int id = NextId();
            var e = Ev;
            if (e == null) return value;
            float At() => left + (right - left) * Mathf.Clamp01((e.mousePosition.x - r.x) / Math.Max(1f, r.width));
            if (Hit(r)) { hot = id; value = At(); e.Use(); }
            else if (e.type == EventType.MouseDrag && hot == id) { value = At(); e.Use(); }
            else if (e.type == EventType.MouseUp && hot == id) { hot = 0; e.Use(); }
            Record("slider", value.ToString("0.###", CultureInfo.InvariantCulture) + " in " + left.ToString("0.###", CultureInfo.InvariantCulture)
                + ".." + right.ToString("0.###", CultureInfo.InvariantCulture), r);
            return value;
        }

        // During Repaint: adds a control to EngineLoop.Drawn with its absolute rect, unless it lies outside the visible area.
        internal static void Record(string kind, string text, Rect local, bool on = false, bool focused = false)
        {
            if (Ev == null || Ev.type != EventType.Repaint) return;
            var abs = new Rect(origin + local.position, local.size);
            if (!visible.Overlaps(abs) && !visible.Contains(abs.position)) return;
            EngineLoop.drawn.Add(new DrawnControl
            {
                Kind = kind, Text = text ?? "", Rect = abs, On = on, Focused = focused,
                Enabled = GUI.enabled, Depth = clips.Count, Window = window,
            });
        }
    }
}
