/*
 * Draws the menu's hue-ring color picker and the draggable launcher box with IMGUI. The picker
 * builds its textures when they are missing and paints the ring plus a triangle or square
 * saturation/brightness area on Repaint. It then maps mouse presses and drags back to pickerHue,
 * pickerSaturation and pickerBrightness before calling ApplyPickerHSVColor. The launcher box reads
 * its saved position once, keeps it on screen, and tells a click from a drag by a 4-pixel
 * threshold. It writes the position to config only when a drag ends. Fields such as pickerDrag and
 * launcherPressed carry a gesture across separate OnGUI events.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using Photon.Realtime;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Builds the ring and marker-disc textures only when they are null, so calling it every
        /// frame costs nothing after the first bake.
        /// </summary>
        private void EnsureHuePickerTextures()
        {
            if (hueRingTexture == null)
            {
                hueRingTexture = NewPickerTexture("BadScoutWatcherHueRing", 256);
                Color[] pixels = new Color[256 * 256];
                // A centre of 127.5 puts the origin between pixels 127 and 128, so the ring is
                // symmetric in the 256-pixel texture.
                float c = 127.5f, outer = 125.44f, inner = 94.72f;
                for (int y = 0; y < 256; y++)
                {
                    for (int x = 0; x < 256; x++)
                    {
                        float dx = x - c, dy = y - c;
                        float dist = Mathf.Sqrt(dx * dx + dy * dy);
                        // Each Clamp01 factor is a one-pixel linear fade. For example, dist 125.44
                        // gives 0.5 from the outer factor, which antialiases both edges. Pixels in
                        // the hole or outside the ring get alpha 0.
                        float a = Mathf.Clamp01(outer - dist + 0.5f) * Mathf.Clamp01(dist - inner + 0.5f);
                        // Hue is the pixel's angle as a fraction of a full turn, with Repeat
                        // folding negative Atan2 results into 0..1. The marker and pointer code
                        // use the same counterclockwise-from-right convention.
                        Color col = Color.HSVToRGB(Mathf.Repeat(Mathf.Atan2(dy, dx) / (Mathf.PI * 2f), 1f), 1f, 1f);
                        col.a = a;
                        pixels[y * 256 + x] = col;
                    }
                }
                hueRingTexture.SetPixels(pixels);
                hueRingTexture.Apply();
            }
            if (pickerCircleTexture == null)
            {
                int n = 64;
                pickerCircleTexture = NewPickerTexture("BadScoutWatcherPickerCircle", n);
                Color[] pixels = new Color[n * n];
                // The half-pixel smaller radius lets the disc's edge fade out inside the texture
                // instead of being cut off.
                float mid = (n - 1) * 0.5f, r = (n - 1) * 0.5f - 0.5f;
                for (int y = 0; y < n; y++)
                    for (int x = 0; x < n; x++)
                        pixels[y * n + x] = new Color(1f, 1f, 1f, Mathf.Clamp01(r - Mathf.Sqrt((x - mid) * (x - mid) + (y - mid) * (y - mid)) + 0.5f));
                pickerCircleTexture.SetPixels(pixels);
                pickerCircleTexture.Apply();
            }
        }

        private static Texture2D NewPickerTexture(string name, int size)
        {
            // HideAndDontSave keeps the texture out of the scene and out of scene unloads, so it
            // lives until it is destroyed explicitly.
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false) { name = name };
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.hideFlags = HideFlags.HideAndDontSave;
            return texture;
        }

        /// <summary>
        /// The triangle's colors depend only on hue, so the bake is skipped unless the hue moved by
        /// at least 0.002 since the last bake.
        /// </summary>
        private void UpdatePickerTriangleTexture()
        {
            if (pickerTriangleTexture != null && Mathf.Abs(pickerTriangleHue - pickerHue) < 0.002f) return;
            if (pickerTriangleTexture == null) pickerTriangleTexture = NewPickerTexture("BadScoutWatcherPickerTriangle", 160);
            Color[] pixels = new Color[160 * 160];
            Color hueColor = Color.HSVToRGB(pickerHue, 1f, 1f);
            for (int y = 0; y < 160; y++)
            {
                for (int x = 0; x < 160; x++)
                {
                    // The y flip is needed because texture row 0 is the bottom. The triangle
                    // corners are in top-down 0..1 coordinates, the same ones the marker and
                    // pointer code use.
                    Vector2 point = new Vector2(x / 159f, 1f - y / 159f);
                    TriangleWeights(point, out float w1, out float w2, out float w3);
                    float minWeight = Mathf.Min(w1, Mathf.Min(w2, w3));
                    // minWeight goes negative outside the triangle. Dividing by 0.0085 gives a
                    // narrow antialiased edge with alpha 0.5 exactly on the border.
                    float alpha = Mathf.Clamp01(minWeight / 0.0085f + 0.5f);
                    float positiveHue = Mathf.Max(w1, 0f), positiveWhite = Mathf.Max(w2, 0f);
                    // The color is hue times w1 plus white w2; the black weight adds nothing. At
                    // the white corner w2 = 1, giving (1, 1, 1).
                    pixels[y * 160 + x] = new Color(hueColor.r * positiveHue + positiveWhite, hueColor.g * positiveHue + positiveWhite, hueColor.b * positiveHue + positiveWhite, alpha);
                }
            }
            pickerTriangleTexture.SetPixels(pixels);
            pickerTriangleTexture.Apply();
            pickerTriangleHue = pickerHue;
        }

        /// <summary>
        /// Returns barycentric weights of p for the corners TriangleHue (a), TriangleWhite (b) and
        /// TriangleBlack (c). They sum to 1 and are all non-negative only inside the triangle.
        /// </summary>
        private static void TriangleWeights(Vector2 p, out float a, out float b, out float c)
        {
            Vector2 v0 = TriangleWhite - TriangleHue, v1 = TriangleBlack - TriangleHue, v2 = p - TriangleHue;
            float d00 = Vector2.Dot(v0, v0), d01 = Vector2.Dot(v0, v1), d11 = Vector2.Dot(v1, v1);
            float d20 = Vector2.Dot(v2, v0), d21 = Vector2.Dot(v2, v1);
            float den = d00 * d11 - d01 * d01;
            b = (d11 * d20 - d01 * d21) / den; c = (d00 * d21 - d01 * d20) / den; a = 1f - b - c;
        }

        /// <summary>
        /// Draws three stacked discs: black one pixel larger, then white, then the fill shrunk by 6
        /// so a 3-pixel white ring shows. Fill alpha is forced to 1 and GUI.color is restored
        /// afterwards.
        /// </summary>
        private static void DrawRoundMarker(Vector2 center, float diameter, Color fill, Texture2D circle)
        {
            Color previous = GUI.color;
            GUI.color = Color.black;
            GUI.DrawTexture(new Rect(center.x - diameter * 0.5f - 1f, center.y - diameter * 0.5f - 1f, diameter + 2f, diameter + 2f), circle);
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(center.x - diameter * 0.5f, center.y - diameter * 0.5f, diameter, diameter), circle);
            GUI.color = new Color(fill.r, fill.g, fill.b, 1f);
            float inner = diameter - 6f;
            GUI.DrawTexture(new Rect(center.x - inner * 0.5f, center.y - inner * 0.5f, inner, inner), circle);
            GUI.color = previous;
        }

        private void DrawHueRingPicker()
        {
            EnsureHuePickerTextures();
            bool triangle = TriangleShape;
            // Window width minus 70 is capped to Sz(176), with Sz(120) as the floor. For example,
            // a 300-wide window gives 230, which is capped to Sz(176).
            float pickerSize = Mathf.Max(Sz(120f), Mathf.Min(Sz(176f), windowRect.width - 70f));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // The flexible spaces on both sides center the reserved square horizontally.
            Rect square = GUILayoutUtility.GetRect(pickerSize, pickerSize, GUILayout.Width(pickerSize), GUILayout.Height(pickerSize));
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            Vector2 center = square.center;
            float ringOuter = pickerSize * 0.49f;
            float ringInner = pickerSize * 0.37f;
            // The picking area sits inside the ring.
            float shapeHalf = ringInner - 3f;
            // The triangle uses the full half-size, while the square is divided by √2 so its
            // corners stay within radius shapeHalf. For example, shapeHalf 60 gives a half-width
            // of about 42.4.
            float shapeWidth = triangle ? shapeHalf : shapeHalf / 1.4142135f;
            Rect shape = new Rect(center.x - shapeWidth, center.y - shapeWidth, shapeWidth * 2f, shapeWidth * 2f);
            Color currentColor = Color.HSVToRGB(pickerHue, pickerSaturation, pickerBrightness);
            Event pickerEvent = Event.current;

            // Drawing happens only on Repaint; pointer handling below still runs for every event
            // type.
            if (pickerEvent.type == EventType.Repaint)
            {
                Color previousColor = GUI.color;
                GUI.color = Color.white;
                GUI.DrawTexture(square, hueRingTexture, ScaleMode.StretchToFill, true);
                if (triangle)
                {
                    UpdatePickerTriangleTexture();
                    GUI.DrawTexture(shape, pickerTriangleTexture, ScaleMode.StretchToFill, true);
                }
                else
                {
                    UpdateSaturationBrightnessTexture();
                    GUI.DrawTexture(shape, saturationBrightnessTexture, ScaleMode.StretchToFill, true);
                }
                GUI.color = previousColor;
                // Hue 0 points right, and subtracting the sine makes hue grow counterclockwise on
                // screen, matching the ring texture.
                float theta = pickerHue * Mathf.PI * 2f, ringMid = (ringInner + ringOuter) * 0.5f;
                Vector2 hueMarker = new Vector2(center.x + Mathf.Cos(theta) * ringMid, center.y - Mathf.Sin(theta) * ringMid);
                DrawRoundMarker(hueMarker, 15f, Color.HSVToRGB(pickerHue, 1f, 1f), pickerCircleTexture);
                Vector2 colorMarker;
                if (triangle)
                {
                    // Inverts the pointer mapping: the hue weight is S·V, white is V·(1−S) and
                    // black is 1−V. For example, S 0.5 and V 0.8 give 0.4, 0.4 and 0.2.
                    float w1 = pickerSaturation * pickerBrightness, w2 = pickerBrightness * (1f - pickerSaturation), w3 = 1f - pickerBrightness;
                    Vector2 weighted = TriangleHue * w1 + TriangleWhite * w2 + TriangleBlack * w3;
                    colorMarker = new Vector2(shape.x + weighted.x * shape.width, shape.y + weighted.y * shape.height);
                }
                else colorMarker = new Vector2(shape.x + pickerSaturation * shape.width, shape.y + (1f - pickerBrightness) * shape.height);
                DrawRoundMarker(colorMarker, 15f, currentColor, pickerCircleTexture);
            }

            HandleHuePickerPointer(pickerEvent, center, ringInner, ringOuter, shape, triangle);
        }

        private void HandleHuePickerPointer(Event e, Vector2 center, float ringInner, float ringOuter, Rect shape, bool triangle)
        {
            // rawType is checked so a release anywhere, even outside this control, ends the drag.
            if (e.rawType == EventType.MouseUp) pickerDrag = 0;
            // Only left-button presses and drags go further.
            if (e.button != 0 || (e.type != EventType.MouseDown && e.type != EventType.MouseDrag)) return;
            Vector2 mouse = e.mousePosition;
            Vector2 delta = mouse - center;
            if (e.type == EventType.MouseDown)
            {
                pickerDrag = 0;
                float dist = delta.magnitude;
                // pickerDrag 1 means the ring (with 4 pixels of slack on both sides) and 2 means
                // the shape. The target chosen on press holds for the whole drag, so dragging off
                // the ring still changes hue.
                if (dist >= ringInner - 4f && dist <= ringOuter + 4f) pickerDrag = 1;
                else if (triangle)
                {
                    TriangleWeights(new Vector2((mouse.x - shape.x) / shape.width, (mouse.y - shape.y) / shape.height), out float a, out float b, out float c);
                    // The -0.03 tolerance lets a press just outside a triangle edge still grab the
                    // area.
                    if (Mathf.Min(a, Mathf.Min(b, c)) > -0.03f) pickerDrag = 2;
                }
                else if (shape.Contains(mouse)) pickerDrag = 2;
            }
            if (pickerDrag == 0) return;
            if (pickerDrag == 1) pickerHue = Mathf.Repeat(Mathf.Atan2(-delta.y, delta.x) / (Mathf.PI * 2f), 1f);
            else if (triangle)
            {
                TriangleWeights(new Vector2((mouse.x - shape.x) / shape.width, (mouse.y - shape.y) / shape.height), out float a, out float b, out float c);
                // Negative weights are dropped and the rest renormalised, so a drag outside the
                // triangle maps to a point on its edge.
                a = Mathf.Max(a, 0f); b = Mathf.Max(b, 0f); c = Mathf.Max(c, 0f);
                float sum = a + b + c; if (sum < 0.0001f) return;
                a /= sum; b /= sum;
                // Brightness is the hue plus white weight, and saturation is the hue weight over
                // brightness. For example, a 0.4 and b 0.4 give V 0.8 and S 0.5. Near the black
                // corner S is left unchanged because it is undefined there.
                pickerBrightness = Mathf.Clamp01(a + b);
                if (pickerBrightness > 0.0001f) pickerSaturation = Mathf.Clamp01(a / pickerBrightness);
            }
            else
            {
                pickerSaturation = Mathf.Clamp01((mouse.x - shape.x) / shape.width);
                // Screen y grows downward, so the top edge of the square is brightness 1.
                pickerBrightness = 1f - Mathf.Clamp01((mouse.y - shape.y) / shape.height);
            }
            ApplyPickerHSVColor();
            // Consuming the event keeps other controls from also reacting to this press or drag.
            e.Use();
        }

        private void DestroyHuePickerTextures()
        {
            if (hueRingTexture != null) { UnityEngine.Object.Destroy(hueRingTexture); }
            if (pickerCircleTexture != null) { UnityEngine.Object.Destroy(pickerCircleTexture); }
            if (pickerTriangleTexture != null) { UnityEngine.Object.Destroy(pickerTriangleTexture); }
        }

        /// <summary>
        /// Both launcher dimensions scale with LauncherSize from a 54 by 28 base.
        /// </summary>
        private static float LauncherWidth => 54f * LauncherSize;
        private static float LauncherHeight => 28f * LauncherSize;

        private void BindLauncherConfig()
        {
            // X and Y default to -1, which LauncherRect treats as "use the top-right corner".
            ConfigLauncherColor = Config.Bind("Launcher", "ButtonColor", new Color(0.1f, 0.1f, 0.12f, 1f),
                "Color of the small launcher box in the top-right corner (it gets lighter when the mouse is over it).");
            ConfigLauncherEnabled = Config.Bind("Launcher", "Enabled", true,
                "Show a small box in the top-right corner that opens the menu when clicked.");
            ConfigLauncherKey = Config.Bind("Keybinds", "ToggleLauncher", KeyCode.None,
                "Key that shows or hides the small launcher box. None = no key.");
            ConfigLauncherX = Config.Bind("Launcher", "X", -1f, "Launcher box left edge in pixels (-1 = top-right corner). Drag the box to move it.");
            ConfigLauncherY = Config.Bind("Launcher", "Y", -1f, "Launcher box top edge in pixels (-1 = top-right corner). Drag the box to move it.");
        }
        private void HandleLauncherHotkey()
        {
            // Skipped while listeningLauncherKey is set, so a key press being captured does not
            // also toggle the box.
            if (listeningLauncherKey) return;
            // Flips the Enabled entry only when a real key is bound and pressed this frame.
            if (ConfigLauncherKey != null && ConfigLauncherKey.Value != KeyCode.None && Input.GetKeyDown(ConfigLauncherKey.Value) &&
                ConfigLauncherEnabled != null) ConfigLauncherEnabled.Value = !ConfigLauncherEnabled.Value;
        }

        // Snaps the launcher box back to the top-right corner (and the saved position to the default).
        internal static void ResetLauncherPosition()
        {
            // -1 on both axes makes LauncherRect fall back to the corner position.
            launcherPosition = new Vector2(-1f, -1f);
            launcherPressed = false;
            launcherDragging = false;
            if (ConfigLauncherX != null) ConfigLauncherX.Value = -1f;
            if (ConfigLauncherY != null) ConfigLauncherY.Value = -1f;
        }

        private static Rect LauncherRect()
        {
            // The saved position is read only on the first call, and only when both saved values
            // are non-negative.
            if (!launcherPositionLoaded)
            {
                launcherPositionLoaded = true;
                if (ConfigLauncherX != null && ConfigLauncherY != null && ConfigLauncherX.Value >= 0f && ConfigLauncherY.Value >= 0f)
                    launcherPosition = new Vector2(ConfigLauncherX.Value, ConfigLauncherY.Value);
            }
            // Each negative axis falls back to the default: the right edge minus the box width and
            // LauncherMargin, or LauncherMargin from the top.
            float x = launcherPosition.x >= 0f ? launcherPosition.x : Screen.width - LauncherWidth - LauncherMargin;
            float y = launcherPosition.y >= 0f ? launcherPosition.y : LauncherMargin;
            // Clamping on every call keeps the box visible after a screen resize. The Max(0)
            // handles a screen smaller than the box.
            x = Mathf.Clamp(x, 0f, Mathf.Max(0f, Screen.width - LauncherWidth));
            y = Mathf.Clamp(y, 0f, Mathf.Max(0f, Screen.height - LauncherHeight));
            return new Rect(x, y, LauncherWidth, LauncherHeight);
        }

        /// <summary>
        /// The rounded white texture is cached and rebuilt only when the pixel size or radius
        /// changes; color comes from GUI.color tinting.
        /// </summary>
        private void DrawLauncherFill(Rect rect, Color baseColor, string effect, bool hover, int radius)
        {
            int pixelWidth = Mathf.RoundToInt(rect.width), pixelHeight = Mathf.RoundToInt(rect.height);
            if (launcherTexture == null || launcherTextureRadius != radius || launcherTextureWidth != pixelWidth || launcherTextureHeight != pixelHeight)
            {
                if (launcherTexture != null) UnityEngine.Object.Destroy(launcherTexture);
                launcherTexture = CreateRoundedTexture(pixelWidth, pixelHeight, Color.white, radius);
                launcherTextureRadius = radius;
                launcherTextureWidth = pixelWidth;
                launcherTextureHeight = pixelHeight;
            }
            float alpha = hover ? 0.95f : 0.85f;
            float speed = EffectSpeedOf(12);
            if (effect == ColorEffectNames[2])
            {
                // Per-column gradient: the color changes along the width.
                float tintBoost = hover ? 0.08f : 0f;
                // The two edge slices are cut from the rounded texture so the corners stay
                // rounded, while the middle is drawn as plain columns.
                float edge = Mathf.Max(1f, radius);
                float edgeU = edge / rect.width;
                GUI.color = WithAlpha(EffectColor(baseColor, effect, speed, 0f), Mathf.Clamp01(tintBoost * alpha));
                GUI.DrawTextureWithTexCoords(new Rect(rect.x, rect.y, edge, rect.height), launcherTexture, new Rect(0f, 0f, edgeU, 1f));
                GUI.color = WithAlpha(EffectColor(baseColor, effect, speed, 1f), Mathf.Clamp01(tintBoost * alpha));
                GUI.DrawTextureWithTexCoords(new Rect(rect.xMax - edge, rect.y, edge, rect.height), launcherTexture, new Rect(1f - edgeU, 0f, edgeU, 1f));
                float middleWidth = rect.width - edge * 2f;
                // Columns are about 4 pixels wide. For example, a width of 54 with radius 6 leaves
                // 42 pixels, giving 11 columns of about 3.82 pixels.
                int columns = Mathf.Max(1, Mathf.CeilToInt(middleWidth / EffectSegmentWidth));
                float columnWidth = middleWidth / columns;
                for (int column = 0; column < columns; column++)
                {
                    // progress is the column's centre as a fraction of the full width, continuing
                    // from the edge slices drawn at 0 and 1.
                    float progress = (edge + (column + 0.5f) * columnWidth) / rect.width;
                    GUI.color = WithAlpha(EffectColor(baseColor, effect, speed, progress), Mathf.Clamp01(tintBoost * alpha));
                    // The extra half pixel overlaps neighbouring columns so fractional widths
                    // leave no gaps.
                    GUI.DrawTexture(new Rect(rect.x + edge + column * columnWidth, rect.y, columnWidth + 0.5f, rect.height), Texture2D.whiteTexture);
                }
            }
            else if (effect == ColorEffectNames[1])
            {
                GUI.color = WithAlpha(EffectColor(baseColor, effect, speed, 0f), Mathf.Clamp01((hover ? 0.08f : 0f) * alpha));
                GUI.DrawTexture(rect, launcherTexture);
            }
            else
            {
                // On hover, red and green are raised by 0.1 and blue by 0.14, clamped to 1. Alpha
                // is 0.95 on hover and 0.85 otherwise.
                GUI.color = hover
                    ? new Color(Mathf.Clamp01(baseColor.r + 0.1f), Mathf.Clamp01(baseColor.g + 0.1f), Mathf.Clamp01(baseColor.b + 0.14f), 0.95f)
                    : new Color(baseColor.r, baseColor.g, baseColor.b, 0.85f);
                GUI.DrawTexture(rect, launcherTexture);
            }
        }

        private void DrawLauncherButton()
        {
            // While the menu is shown or the box is disabled, the gesture state is cleared so a
            // stale press cannot carry over.
            if (ShowUI || ConfigLauncherEnabled == null || !ConfigLauncherEnabled.Value)
            {
                launcherPressed = false;
                launcherDragging = false;
                return;
            }

            Rect rect = LauncherRect();
            Event e = Event.current;
            // Drag the box anywhere on the screen; a click without dragging opens the menu.
            if (e.type == EventType.MouseDown && e.button == 0 && rect.Contains(e.mousePosition))
            {
                launcherPressed = true;
                launcherDragging = false;
                // The grab offset keeps the same point of the box under the cursor while dragging.
                launcherGrabOffset = e.mousePosition - new Vector2(rect.x, rect.y);
                launcherPressStart = e.mousePosition;
                e.Use();
            }
            else if (launcherPressed && e.type == EventType.MouseDrag)
            {
                // Movement under 4 pixels still counts as a click.
                if (!launcherDragging && (e.mousePosition - launcherPressStart).magnitude >= LauncherDragThreshold) launcherDragging = true;
                if (launcherDragging)
                {
                    // The raw position is clamped through LauncherRect and stored back. This keeps
                    // it on screen and non-negative, so the saved value is reloaded next time.
                    launcherPosition = e.mousePosition - launcherGrabOffset;
                    rect = LauncherRect();
                    launcherPosition = new Vector2(rect.x, rect.y);
                }
                e.Use();
            }
            else if (launcherPressed && e.type == EventType.MouseUp && e.button == 0)
            {
                launcherPressed = false;
                if (launcherDragging)
                {
                    launcherDragging = false;
                    // Config is written only once, when the drag ends, not on every MouseDrag
                    // event.
                    if (ConfigLauncherX != null) ConfigLauncherX.Value = launcherPosition.x;
                    if (ConfigLauncherY != null) ConfigLauncherY.Value = launcherPosition.y;
                }
                else
                {
                    // A press and release without dragging opens the menu, then updates the cursor
                    // for it.
                    ShowUI = true;
                    UpdateCursorState();
                }
                e.Use();
            }

            // Hover stays on during a drag even if the cursor leaves the box.
            bool hover = rect.Contains(e.mousePosition) || launcherDragging;
            Color previousColor = GUI.color;
            Color baseColor = ConfigLauncherColor != null ? ConfigLauncherColor.Value : new Color(0.1f, 0.1f, 0.12f, 1f);
            string effect = EffectOf(12);
            bool effectsOn = HasEffect(effect);
            // The corner radius is kept between 0 and 12.
            int radius = Mathf.Clamp(ConfigLauncherCornerRadius != null ? ConfigLauncherCornerRadius.Value : 0, 0, 12);

            // Rounded fill with its own texture, plus the menu line across its top edge.
            DrawLauncherFill(rect, baseColor, effect, hover, radius);
            // The line is inset by the radius on each side so it does not run over the rounded
            // corners; Max(1) keeps its width positive.
            DrawMenuLine(new Rect(rect.x + radius, rect.y, Mathf.Max(1f, rect.width - radius * 2f), 2f));

            GUI.color = previousColor;
            if (launcherStyle == null)
            {
                launcherStyle = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter, fontSize = 14, fontStyle = FontStyle.Bold, padding = new RectOffset(0, 0, 0, 0), margin = new RectOffset(0, 0, 0, 0) };
            }
            // The font size is recomputed every call from 14 times LauncherSize,
            // with a minimum of 8.
            launcherStyle.fontSize = Mathf.Max(8, Mathf.RoundToInt(14f * LauncherSize));
            // Uses the 0.299, 0.587 and 0.114 luma weights. A light base above 0.6 gets dark text,
            // unless effects are on, which use white text with a shadow.
            bool lightBase = baseColor.r * 0.299f + baseColor.g * 0.587f + baseColor.b * 0.114f > 0.6f;
            Color dark = lightBase && !effectsOn ? new Color(0.03f, 0.07f, 0.09f, 1f) : Color.white;
            if (effectsOn)
            {
                GUI.color = new Color(0f, 0f, 0f, 0.65f);
                // The shadow copy is offset one pixel down and right.
                GUI.Label(new Rect(rect.x + 1f, rect.y + 1f, rect.width, rect.height), "BSW", launcherStyle);
            }
            GUI.color = hover ? dark : new Color(dark.r, dark.g, dark.b, 0.85f);
            GUI.Label(rect, "BSW", launcherStyle);
            GUI.color = previousColor;
        }
    }
}
