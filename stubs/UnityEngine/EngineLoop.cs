// Stand-in for the game engine (UnityEngine): the player loop, driven by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    // One control drawn in the last Repaint pass. Rect is in screen pixels (GUI space: y down from the top).
    public sealed class DrawnControl
    {
        public string Kind;     // window, label, button, toggle, field, slider, texture
        public string Text;     // caption, field text, slider value, texture name
        public Rect Rect;
        public bool On;         // toggle state
        public bool Focused;    // text field with keyboard focus
        public bool Enabled;    // GUI.enabled when drawn
        public int Depth;       // nesting: 0 top level, 1 inside a window, +1 per group / scroll view
        public int Window;      // id of the enclosing window (int.MinValue outside windows)

        public override string ToString()
        {
            var sb = new StringBuilder(new string(' ', Depth * 2)).Append(Kind);
            sb.Append(" \"").Append(Text.Replace("\n", "\\n")).Append('"');
            sb.Append(FormattableString.Invariant($" @{Rect.x:0},{Rect.y:0} {Rect.width:0}x{Rect.height:0}"));
            if (Kind == "toggle") sb.Append(On ? " [on]" : " [off]");
            if (Focused) sb.Append(" [focused]");
            if (!Enabled) sb.Append(" [disabled]");
            return sb.ToString();
        }
    }

    // For the host example, not part of the plugin's surface: runs the engine's player loop by hand.
    // A frame is: Step(dt) (time, Update, coroutines), then GUI passes, e.g. Gui(EventType.Layout) is implied,
    // Gui(inputEvent) for a pending click or key, Gui(EventType.Repaint); then FormatDrawn() shows the screen.
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<DrawnControl> drawn = new List<DrawnControl>();
        private static Vector2 guiMouse;

        // Live behaviours, in the order they were added.
        public static IReadOnlyList<MonoBehaviour> Behaviours => behaviours;
        // The controls drawn in the last Repaint pass, in drawing order.
        public static IReadOnlyList<DrawnControl> Drawn => drawn;

        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }

        // A key pressed during the next frame: Input.GetKeyDown sees it from the next Step until the one after.
        public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);

        // Holds or releases a mouse button; pressing also makes GetMouseButtonDown true for the next frame.
        public static void SetMouseButton(int button, bool down)
        {
            if (down && Input.mouseHeld.Add(button)) Input.pendingMouse.Add(button);
            if (!down) Input.mouseHeld.Remove(button);
        }

        // Mouse in GUI coordinates (y down); Input.mousePosition gets it with y counted from the bottom.
        public static void SetMousePosition(Vector2 guiPosition)
        {
            guiMouse = guiPosition;
            Input.mousePosition = new Vector3(guiPosition.x, Screen.height - guiPosition.y, 0f);
        }

        public static void SetOutputSampleRate(int rate) => AudioSettings.outputSampleRate = rate;

        // Hands a buffer of interleaved samples to OnAudioFilterRead(float[], int) of the live enabled behaviours
        // on this object, as the engine's audio thread does with the sound an object plays.
        public static void PlayAudio(GameObject source, float[] data, int channels)
        {
            foreach (var mb in source.components.OfType<MonoBehaviour>().ToList())
            {
                if (!Runs(mb)) continue;
                var method = mb.GetType().GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new[] { typeof(float[]), typeof(int) }, null);
                try { method?.Invoke(mb, new object[] { data, channels }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        // Starts a frame: advances Time, makes the pressed keys/buttons current, calls Start (once) and Update
        // on every live enabled behaviour, then steps the coroutines.
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.time += dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt;
            Input.keysDown = Input.pendingKeys; Input.pendingKeys = new HashSet<KeyCode>();
            Input.mouseDown = Input.pendingMouse; Input.pendingMouse = new HashSet<int>();

            foreach (var mb in behaviours.ToList())
            {
                if (!Runs(mb)) continue;
                if (!mb.started) { mb.started = true; mb.Call("Start"); }
                if (Runs(mb)) mb.Call("Update");
            }

            foreach (var co in coroutines.ToList())
            {
                bool alive;
                try { alive = !co.owner.destroyed && co.Resume(); }
                catch (Exception e) { Debug.LogException(e); alive = false; }
                if (!alive) coroutines.Remove(co);
            }
        }

        // One GUI pass with an event of this type at the current mouse position (Layout, Repaint, ...).
        public static void Gui(EventType type) => Gui(new Event { type = type, mousePosition = guiMouse });

        // One GUI pass for this event (MouseDown/MouseUp/MouseDrag with mousePosition/delta/button, KeyDown with
        // keyCode/character, ScrollWheel with delta, Repaint, Layout). Any event but Layout is preceded by a
        // Layout pass, as in the engine, so both see the same controls. OnGUI runs on every live enabled behaviour.
        public static void Gui(Event e)
        {
            if (e.type != EventType.Layout) Pass(new Event { type = EventType.Layout, mousePosition = e.mousePosition });
            Pass(e);
        }

        private static void Pass(Event e)
        {
            Event.current = e;
            Imgui.BeginPass(e);
            try
            {
                foreach (var mb in behaviours.ToList())
                {
                    if (!Runs(mb)) continue;
                    Imgui.BeginBehaviour(mb);
                    try { mb.Call("OnGUI"); }
                    finally { Imgui.EndBehaviour(); }
                }
            }
            finally { Event.current = null; }
        }

        // The last Repaint's controls as text, one per line, indented by nesting (textures left out unless asked).
        public static string FormatDrawn(bool includeTextures = false) =>
            string.Join(Environment.NewLine, drawn.Where(d => includeTextures || d.Kind != "texture").Select(d => d.ToString()));

        // Destroys every object (OnDisable/OnDestroy on behaviours), as when the game quits.
        public static void DestroyAll()
        {
            foreach (var o in Object.Snapshot().OfType<GameObject>()) Object.Destroy(o);
            foreach (var o in Object.Snapshot()) Object.Destroy(o);
            coroutines.Clear();
        }

        private static bool Runs(MonoBehaviour mb) =>
            !mb.destroyed && mb.enabled && (mb.gameObject == null || mb.gameObject.activeInHierarchy);
    }
}
