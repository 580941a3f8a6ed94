/*
 * Draws an immediate-mode color picker for the theme color chosen by pickerTarget, plus a small
 * draggable launcher box that opens the menu. The picker keeps hue, saturation and brightness in
 * fields. Wheel clicks, field clicks and sliders edit those fields, and ApplyPickerHSVColor writes
 * the resulting color into the selected config entry and the hex text. The hex box and the reset
 * button go the other way, writing the entry first and then calling SyncPickerFromSelectedColor.
 * The launcher keeps its position in static fields, reads the saved config position lazily, and
 * writes back to config only when a drag ends.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        private void DrawThemeColorPicker()
        {
            // The HSV fields are loaded from the stored color on first draw, so the markers start
            // at the saved color rather than at zero.
            if (!pickerStateInitialized) SyncPickerFromSelectedColor();
            EnsureHueWheelTexture();

            GUILayout.Space(5f);

            GUILayout.BeginHorizontal();
            // Both rects are reserved inside one horizontal group: a fixed 124-pixel square for
            // the wheel and a field that stretches to fill the remaining width at the same height.
            Rect wheelRect = GUILayoutUtility.GetRect(124f, 124f, GUILayout.Width(124f), GUILayout.Height(124f));
            Rect colorFieldRect = GUILayoutUtility.GetRect(1f, 124f, GUILayout.ExpandWidth(true), GUILayout.Height(124f));

            GUI.DrawTexture(wheelRect, hueWheelTexture, ScaleMode.StretchToFill, true);
            // Refreshes the saturation/brightness square before drawing it, so it reflects the
            // current hue; the call is a no-op if the hue has not moved.
            UpdateSaturationBrightnessTexture();
            GUI.DrawTexture(colorFieldRect, saturationBrightnessTexture, ScaleMode.StretchToFill, true);

            // 0.43 of the width places the hue marker mid-ring. The texture ring spans radii 0.68
            // to 0.96 of its half-size, about 0.34 to 0.48 of the drawn width, so for 124 pixels
            // the ring runs from about 42 to 60 pixels and the marker sits at about 53.
            float wheelRadius = wheelRect.width * 0.43f;
            float markerAngle = pickerHue * Mathf.PI * 2f;
            Vector2 hueMarker = new Vector2(
                wheelRect.center.x + Mathf.Cos(markerAngle) * wheelRadius,
                wheelRect.center.y - Mathf.Sin(markerAngle) * wheelRadius);
            DrawPickerMarker(hueMarker, 10f);

            Vector2 colorMarker = new Vector2(
                colorFieldRect.x + pickerSaturation * colorFieldRect.width,
                colorFieldRect.y + (1f - pickerBrightness) * colorFieldRect.height);
            DrawPickerMarker(colorMarker, 10f);

            // Pointer input is handled after the markers are drawn, so a click shows its new
            // position on the next repaint.
            HandleColorPickerPointer(wheelRect, colorFieldRect);

            GUILayout.EndHorizontal();
            GUILayout.Space(2f);

            GUILayout.Label(Tr("Coloring / saturation: {0}", pickerSaturation.ToString("P0")), MenuLabel);
            float nextSaturation = GUILayout.HorizontalSlider(pickerSaturation, 0f, 1f);
            // The 0.001 tolerance stops an untouched slider, which returns the same value on each
            // pass, from rewriting the config entry and the hex text on every frame.
            if (Mathf.Abs(nextSaturation - pickerSaturation) > 0.001f)
            {
                pickerSaturation = nextSaturation;
                ApplyPickerHSVColor();
            }

            GUILayout.Label(Tr("Black / white: {0}", pickerBrightness.ToString("P0")), MenuLabel);
            float nextBrightness = GUILayout.HorizontalSlider(pickerBrightness, 0f, 1f);
            if (Mathf.Abs(nextBrightness - pickerBrightness) > 0.001f)
            {
                pickerBrightness = nextBrightness;
                ApplyPickerHSVColor();
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label(Tr("Hex:"), MenuLabel, GUILayout.Width(Sz(45f)));
            pickerHex = GUILayout.TextField(pickerHex, MenuField, GUILayout.MinWidth(Sz(90f)), GUILayout.ExpandWidth(true));
            if (GUILayout.Button(Tr("Apply"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(OverlayDefaultX))))
            {
                Color parsedColor;
                if (TryParsePickerHex(pickerHex, out parsedColor))
                {
                    // The hex code carries only RGB, so the selected color's existing alpha is
                    // copied over before the color is stored.
                    parsedColor.a = GetSelectedPickerColor().a;
                    SetSelectedPickerColor(parsedColor);
                    // Re-derives hue, saturation and brightness from the applied color, so the
                    // markers and sliders jump to the typed value.
                    SyncPickerFromSelectedColor();
                }
                else
                {
                    // On invalid input the text box reverts to the current color's hex code
                    // instead of keeping the bad text.
                    pickerHex = FormatPickerHex(GetSelectedPickerColor());
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.Label(Tr("Enter a 6-digit RGB hex code, such as #B51A68."), MenuLabel);

            if (GUILayout.Button(Tr("Reset {0} to default", TrPlain(PickerTargetNames[pickerTarget]).ToLowerInvariant()), flatButtonStyle ?? GUI.skin.button, GUILayout.MinHeight(Sz(OverlayDefaultX))))
            {
                var entry = PickerEntry(pickerTarget);
                // The reset happens only when the entry exists and its default is a Color;
                // otherwise the click does nothing.
                if (entry != null && entry.DefaultValue is Color defaultColor)
                {
                    entry.Value = defaultColor;
                    // Targets 0 and 1 are the ones whose change requires RebuildUIStyles, the same
                    // rule SetSelectedPickerColor follows.
                    if (pickerTarget <= 1) RebuildUIStyles();
                    SyncPickerFromSelectedColor();
                }
            }
        }

        private void HandleColorPickerPointer(Rect wheelRect, Rect colorFieldRect)
        {
            Event e = Event.current;
            // Only left-button presses and drags are handled; the layout and repaint passes return
            // here, so the rects are only read while the mouse is in use.
            if (e.type != EventType.MouseDown && e.type != EventType.MouseDrag) return;
            if (e.button != 0) return;

            Vector2 mouse = e.mousePosition;

            // The wheel rect is tested first, so a click in a corner of the wheel square outside
            // the ring is ignored rather than passed to the color field.
            if (wheelRect.Contains(mouse))
            {
                Vector2 dir = mouse - wheelRect.center;
                float distance = dir.magnitude;
                // The hit ring, 0.3 to 0.52 of the width (about 37 to 64 pixels at 124), is a
                // little wider than the drawn ring, which makes the edges easier to grab.
                float outer = wheelRect.width * 0.52f;
                float inner = wheelRect.width * 0.3f;
                if (distance >= inner && distance <= outer)
                {
                    // dir.y is negated to turn GUI's downward y back into the wheel's
                    // counter-clockwise angle. Mathf.Repeat maps atan2's range of minus pi to pi
                    // onto 0 to 1; for example, a point straight below the center gives -0.25,
                    // which becomes 0.75.
                    pickerHue = Mathf.Repeat(Mathf.Atan2(-dir.y, dir.x) / (Mathf.PI * 2f), 1f);
                    ApplyPickerHSVColor();
                    // Using the event stops other controls in the same pass from also reacting to
                    // the press or drag.
                    e.Use();
                }
            }
            else if (colorFieldRect.Contains(mouse))
            {
                // Dragging past the field's edges keeps the values pinned at 0 or 1 because of the
                // clamps.
                pickerSaturation = Mathf.Clamp01((mouse.x - colorFieldRect.x) / colorFieldRect.width);
                pickerBrightness = 1f - Mathf.Clamp01((mouse.y - colorFieldRect.y) / colorFieldRect.height);
                ApplyPickerHSVColor();
                e.Use();
            }
        }

        /// <summary>
        /// This is the single path from the HSV fields to the stored color. It keeps the old alpha,
        /// updates the config entry and the hex text, and refreshes the field texture for any hue
        /// change.
        /// </summary>
        private void ApplyPickerHSVColor()
        {
            Color nextColor = Color.HSVToRGB(pickerHue, pickerSaturation, pickerBrightness);
            nextColor.a = GetSelectedPickerColor().a;
            SetSelectedPickerColor(nextColor);
            pickerHex = FormatPickerHex(nextColor);
            UpdateSaturationBrightnessTexture();
        }

        private void SetSelectedPickerColor(Color color)
        {
            var entry = PickerEntry(pickerTarget);
            if (entry != null) entry.Value = color;
            // For targets 0 and 1 the UI styles are rebuilt, even when no entry was found.
            if (pickerTarget <= 1) RebuildUIStyles();
        }

        /// <summary>
        /// Each channel is scaled to 0 to 255, rounded and clamped, so values outside 0 to 1 still
        /// give two hex digits; for example, r = 0.71 gives 181, written as B5.
        /// </summary>
        private static string FormatPickerHex(Color color)
        {
            int r = Mathf.Clamp(Mathf.RoundToInt(color.r * 255f), 0, 255);
            int g = Mathf.Clamp(Mathf.RoundToInt(color.g * 255f), 0, 255);
            int b = Mathf.Clamp(Mathf.RoundToInt(color.b * 255f), 0, 255);
            return string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        private static bool TryParsePickerHex(string value, out Color color)
        {
            color = Color.white;
            // A null input is treated as empty, and surrounding spaces and one leading # are
            // removed, so " #b51a68 " and "B51A68" both parse.
            string hex = (value ?? string.Empty).Trim();
            if (hex.StartsWith("#", StringComparison.Ordinal)) hex = hex.Substring(1);
            if (hex.Length != 6) return false;

            try
            {
                // Convert.ToByte in base 16 throws on non-hex characters such as "GZ"; the catch
                // turns that into a false result, and color stays white.
                byte r = Convert.ToByte(hex.Substring(0, 2), 16);
                byte g = Convert.ToByte(hex.Substring(2, 2), 16);
                byte b = Convert.ToByte(hex.Substring(4, 2), 16);
                // The parsed color is always fully opaque; callers that want to keep the previous
                // alpha copy it over themselves.
                color = new Color32(r, g, b, 255);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void EnsureHueWheelTexture()
        {
            // The wheel does not depend on any picker state, so it is built once and reused for
            // the life of the plugin.
            if (hueWheelTexture != null) return;

            hueWheelTexture = new Texture2D(128, 128, TextureFormat.RGBA32, false)
            {
                name = "BadScoutWatcherHueWheel"
            };
            hueWheelTexture.filterMode = FilterMode.Bilinear;
            hueWheelTexture.wrapMode = TextureWrapMode.Clamp;
            // HideAndDontSave keeps the generated texture out of scene saves and scene unloads, so
            // its lifetime is managed here.
            hueWheelTexture.hideFlags = HideFlags.HideAndDontSave;

            Color[] pixels = new Color[128 * 128];
            // The center is 63.5, the midpoint between the pixel centers 0 and 127, which keeps
            // the ring symmetric.
            float center = (128f - 1f) * 0.5f;
            float outer = 128f * 0.5f * 0.96f;
            float inner = 128f * 0.5f * 0.68f;

            for (int y = 0; y < 128; y++)
            {
                for (int x = 0; x < 128; x++)
                {
                    float dx = x - center;
                    float dy = y - center;
                    float distance = Mathf.Sqrt(dx * dx + dy * dy);
                    int index = y * 128 + x;
                    // Pixels outside the ring are transparent, so only the band shows through when
                    // the texture is drawn with alpha blending.
                    if (distance < inner || distance > outer)
                    {
                        pixels[index] = Color.clear;
                        continue;
                    }

                    float hue = Mathf.Repeat(Mathf.Atan2(dy, dx) / (Mathf.PI * 2f), 1f);
                    pixels[index] = Color.HSVToRGB(hue, 1f, 1f);
                }
            }

            hueWheelTexture.SetPixels(pixels);
            hueWheelTexture.Apply();
        }

        private void UpdateSaturationBrightnessTexture()
        {
            // The texture is regenerated only when the hue has moved by at least 0.001 since the
            // last build. Saturation and brightness changes only move the marker.
            if (saturationBrightnessTexture != null && Mathf.Abs(saturationBrightnessTextureHue - pickerHue) < 0.001f) return;
            // The old texture is destroyed before it is replaced; because of HideAndDontSave,
            // nothing else would free it.
            if (saturationBrightnessTexture != null) Destroy(saturationBrightnessTexture);

            saturationBrightnessTexture = new Texture2D(128, 96, TextureFormat.RGBA32, false)
            {
                name = "BadScoutWatcherSaturationBrightness"
            };
            saturationBrightnessTexture.filterMode = FilterMode.Bilinear;
            saturationBrightnessTexture.wrapMode = TextureWrapMode.Clamp;
            saturationBrightnessTexture.hideFlags = HideFlags.HideAndDontSave;

            Color[] pixels = new Color[128 * 96];
            for (int y = 0; y < 96; y++)
            {
                // Dividing by 95 and 127 makes the last row and column reach exactly 1, so the
                // field covers the full 0 to 1 range in both directions.
                float brightness = y / 95f;
                for (int x = 0; x < 128; x++)
                {
                    float saturation = x / 127f;
                    pixels[y * 128 + x] = Color.HSVToRGB(pickerHue, saturation, brightness);
                }
            }

            saturationBrightnessTexture.SetPixels(pixels);
            saturationBrightnessTexture.Apply();
            saturationBrightnessTextureHue = pickerHue;
        }

        /// <summary>
        /// Draws three nested squares, black, white, then black (10, 6 and 2 pixels for size 10),
        /// so the marker shows on both light and dark colors. It leaves GUI.color set to white.
        /// </summary>
        private static void DrawPickerMarker(Vector2 center, float size)
        {
            Rect outer = new Rect(center.x - size * 0.5f, center.y - size * 0.5f, size, size);
            GUI.color = Color.black;
            GUI.DrawTexture(outer, Texture2D.whiteTexture);
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(outer.x + 2f, outer.y + 2f, outer.width - 4f, outer.height - 4f), Texture2D.whiteTexture);
            GUI.color = Color.black;
            GUI.DrawTexture(new Rect(outer.x + 4f, outer.y + 4f, outer.width - 8f, outer.height - 8f), Texture2D.whiteTexture);
            GUI.color = Color.white;
        }

        // A small box in the top-right corner that opens the menu when clicked.
        private void BindLauncherConfig()
        {
            ConfigLauncherEnabled = Config.Bind("Launcher", "Enabled", true,
                "Show a small box in the top-right corner that opens the menu when clicked.");
            ConfigLauncherKey = Config.Bind("Keybinds", "ToggleLauncher", KeyCode.None,
                "Key that shows or hides the small launcher box. None = no key.");
            ConfigLauncherX = Config.Bind("Launcher", "X", -1f,
                "Launcher box left edge in pixels (-1 = top-right corner). Drag the box to move it.");
            ConfigLauncherY = Config.Bind("Launcher", "Y", -1f,
                "Launcher box top edge in pixels (-1 = top-right corner). Drag the box to move it.");
        }

        private void HandleLauncherHotkey()
        {
            // Does nothing while listeningLauncherKey is set.
            if (listeningLauncherKey) return;
            // The key toggles whether the launcher is enabled in config; it does not open the menu
            // itself.
            if (ConfigLauncherKey != null && ConfigLauncherKey.Value != KeyCode.None && Input.GetKeyDown(ConfigLauncherKey.Value)
                && ConfigLauncherEnabled != null) ConfigLauncherEnabled.Value = !ConfigLauncherEnabled.Value;
        }

        /// <summary>
        /// Sets the in-memory position and the config values back to -1, the corner sentinel, and
        /// clears any press or drag in progress.
        /// </summary>
        internal static void ResetLauncherPosition()
        {
            launcherPosition = new Vector2(-1f, -1f);
            launcherPressed = false;
            launcherDragging = false;
            if (ConfigLauncherX != null) ConfigLauncherX.Value = -1f;
            if (ConfigLauncherY != null) ConfigLauncherY.Value = -1f;
        }

        private static Rect LauncherRect()
        {
            // The saved position is read from config only once, and only when both coordinates are
            // non-negative; after that, launcherPosition is the source of truth.
            if (!launcherPositionLoaded)
            {
                launcherPositionLoaded = true;
                if (ConfigLauncherX != null && ConfigLauncherY != null
                    && ConfigLauncherX.Value >= 0f && ConfigLauncherY.Value >= 0f)
                    launcherPosition = new Vector2(ConfigLauncherX.Value, ConfigLauncherY.Value);
            }
            // A negative coordinate means the default: the right edge minus the box width and
            // margin for x, and the margin for y.
            float x = launcherPosition.x >= 0f ? launcherPosition.x : Screen.width - LauncherWidth - LauncherMargin;
            float y = launcherPosition.y >= 0f ? launcherPosition.y : LauncherMargin;
            // The clamps keep the whole box on screen after a resize. Mathf.Max(0, …) pins the box
            // to 0 when the screen is smaller than the box.
            x = Mathf.Clamp(x, 0f, Mathf.Max(0f, Screen.width - LauncherWidth));
            y = Mathf.Clamp(y, 0f, Mathf.Max(0f, Screen.height - LauncherHeight));
            return new Rect(x, y, LauncherWidth, LauncherHeight);
        }

        private void DrawLauncherButton()
        {
            // While the menu is open or the launcher is disabled, the box is not drawn and any
            // pending press or drag is dropped, so it cannot resume later.
            if (ShowUI || ConfigLauncherEnabled == null || !ConfigLauncherEnabled.Value)
            {
                launcherPressed = launcherDragging = false;
                return;
            }

            Rect r = LauncherRect();
            Event e = Event.current;
            if (e.type == EventType.MouseDown && e.button == 0 && r.Contains(e.mousePosition))
            {
                launcherPressed = true;
                launcherDragging = false;
                // The grab offset keeps the point under the cursor fixed while dragging, instead
                // of snapping the box's corner to the cursor.
                launcherGrabOffset = e.mousePosition - new Vector2(r.x, r.y);
                launcherPressStart = e.mousePosition;
                e.Use();
            }
            else if (launcherPressed && e.type == EventType.MouseDrag)
            {
                // A move of less than 4 pixels from the press point still counts as a click, so a
                // slightly shaky click opens the menu instead of nudging the box.
                if (!launcherDragging && (e.mousePosition - launcherPressStart).magnitude >= 4f) launcherDragging = true;
                if (launcherDragging)
                {
                    launcherPosition = e.mousePosition - launcherGrabOffset;
                    r = LauncherRect();
                    // The position goes through LauncherRect's clamping and is then stored back,
                    // so launcherPosition never holds an off-screen value.
                    launcherPosition = new Vector2(r.x, r.y);
                }
                e.Use();
            }
            else if (launcherPressed && e.type == EventType.MouseUp && e.button == 0)
            {
                launcherPressed = false;
                if (launcherDragging)
                {
                    launcherDragging = false;
                    // Config is written only when a drag is released, not on every drag event.
                    if (ConfigLauncherX != null) ConfigLauncherX.Value = launcherPosition.x;
                    if (ConfigLauncherY != null) ConfigLauncherY.Value = launcherPosition.y;
                }
                else
                {
                    // A release without a drag counts as a click: it opens the menu and updates
                    // the cursor state.
                    ShowUI = true;
                    UpdateCursorState();
                }
                e.Use();
            }

            // The box stays highlighted during a drag even if the cursor briefly leaves it.
            bool hover = r.Contains(e.mousePosition) || launcherDragging;
            Color prev = GUI.color;
            GUI.color = hover ? new Color(0.20f, 0.20f, 0.26f, 0.95f) : new Color(0.10f, 0.10f, 0.12f, 0.85f);
            GUI.DrawTexture(r, Texture2D.whiteTexture);
            GUI.color = MenuAccent;
            GUI.DrawTexture(new Rect(r.x, r.y, r.width, 2f), Texture2D.whiteTexture);
            GUI.color = prev;
            // The label style is created on the first draw and then reused.
            if (launcherStyle == null)
            {
                launcherStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 14,
                    fontStyle = FontStyle.Bold,
                    padding = new RectOffset(0, 0, 0, 0),
                    margin = new RectOffset(0, 0, 0, 0)
                };
            }
            GUI.color = hover ? Color.white : new Color(1f, 1f, 1f, 0.85f);
            // The box's label text is ShareKey.
            GUI.Label(r, ShareKey, launcherStyle);
            GUI.color = prev;
        }
    }
}
