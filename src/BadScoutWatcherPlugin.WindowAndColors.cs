/*
 * Draws the plugin's IMGUI settings window and the theme color machinery behind it. On every event
 * pass, DrawWindowContent draws the animated top line and the header (title, language, config and
 * close buttons). It then draws two page tabs, the page body chosen by currentPage, and a version
 * footer. Theme targets are integer indices shared by EffectSlots, PickerEntry and the effect
 * helpers, so target 2 is both the menu line color and its effect slot. The picker keeps hue,
 * saturation, brightness and hex text in fields that must be resynced from the config entry
 * whenever the stored color changes by any route other than its own sliders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Photon.Pun; 
using Photon.Realtime; 
using ExitGames.Client.Photon;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        private void DrawNavTab(string text, int page)
        {
            // The settings tab also shows as active on page 2, the config editor, which is opened
            // from the settings page.
            bool active = page == 1 ? currentPage >= 1 : currentPage == page;
            // The null-style fallbacks let the tab draw before the custom styles exist.
            if (GUILayout.Button(text, active ? (navTabActiveStyle ?? GUI.skin.button) : (navTabStyle ?? GUI.skin.button), GUILayout.Height(Sz(30f))))
            {
                // The new page is drawn in this same pass, because DrawWindowContent draws the
                // page body after the tabs. Switching the page ends any key listening.
                if (page != currentPage) { isListeningForKey = false; listeningBannerKey = false; listeningOverlayKey = false; configListening = null; }
                currentPage = page;
            }

            // Underline the tab: a bold accent line when selected, a faint line otherwise.
            Rect rect = GUILayoutUtility.GetLastRect();
            // GUI.color is global IMGUI state, so it is saved and restored to keep the tint from
            // leaking into the next control.
            Color previousColor = GUI.color;
            GUI.color = active ? MenuAccent : new Color(1f, 1f, 1f, 0.12f);
            // The line is inset 4 px at each end; a 100 px tab gets a 92 px line, 3 px tall when
            // active and 1 px otherwise, sitting on the tab's bottom edge.
            GUI.DrawTexture(new Rect(rect.x + 4f, rect.yMax - (active ? 3f : 1f), rect.width - 8f, active ? 3f : 1f), Texture2D.whiteTexture);
            GUI.color = previousColor;
        }

        private void DrawWindowContent(int windowID)
        {
            ApplySearchState();
            // The radius is clamped to 0–20, and 8 is used when the entry is not bound.
            float corner = ConfigCornerRadius != null ? Mathf.Clamp(ConfigCornerRadius.Value, 0, 20) : 8f;
            // DrawMenuLine sets GUI.color through DrawAccentBar and leaves it set, so the color is
            // put back afterwards.
            Color previousLineColor = GUI.color;
            // The top line is inset by the radius at both ends; a 400 px window with radius 8 gets
            // a 384 px line, never narrower than 1 px.
            DrawMenuLine(new Rect(corner, 0f, Mathf.Max(1f, windowRect.width - corner * 2f), 3f));
            GUI.color = previousLineColor;

            // The header row is reserved through layout, and then the title and buttons are placed
            // at absolute positions inside it.
            Rect headerRow = GUILayoutUtility.GetRect(1f, Sz(30f), GUILayout.ExpandWidth(true));
            DrawMenuShadowText(new Rect(headerRow.x, headerRow.y + 2f, headerRow.width, headerRow.height),
                PluginName, menuTitleStyle ?? GUI.skin.label, Color.white);
            // DrawLanguageButton returns an x position; the config button is placed 8 px after it.
            float langX = DrawLanguageButton(headerRow);
            DrawConfigButton(headerRow, langX);

            float closeWidth = Sz(30f), buttonHeight = Sz(24f);
            // The close button is as wide as the header is tall and is vertically centered, with
            // the same 2 px drop as the title.
            Rect closeRect = new Rect(headerRow.xMax - closeWidth, headerRow.y + 2f + (headerRow.height - buttonHeight) * 0.5f, closeWidth, buttonHeight);
            // Hiding the window also ends any key listening and refreshes the cursor state.
            if (GUI.Button(closeRect, "X", flatButtonStyle ?? GUI.skin.button)) { ShowUI = false; isListeningForKey = false; listeningBannerKey = false; listeningOverlayKey = false; configListening = null; UpdateCursorState(); }

            GUILayout.BeginHorizontal();
            DrawNavTab(Tr("Lobby Watch"), 0);
            GUILayout.Space(4f);
            DrawNavTab(Tr("Color & Settings"), 1);
            GUILayout.EndHorizontal();
            GUILayout.Space(6f);
            // Any other page value draws no body, and only the header, tabs and footer remain.
            if (currentPage == 0) DrawLobbyPage(); else if (currentPage == 1) DrawSettingsPage(); else if (currentPage == 2) DrawConfigPage();

            // F2 is shown when the toggle key entry is not bound.
            KeyCode toggleKey = ConfigToggleKey != null ? ConfigToggleKey.Value : KeyCode.F2;
            Rect versionRow = GUILayoutUtility.GetRect(1f, Sz(16f), GUILayout.ExpandWidth(true));
            GUI.Label(new Rect(versionRow.x, versionRow.y + Sz(6f), versionRow.width, versionRow.height), Tr("v{0}  ·  {1} to hide", PluginVersion, toggleKey), menuVersionStyle ?? GUI.skin.label);

            // Called last, so the buttons above receive their clicks before the rest of the window
            // becomes a drag handle.
            GUI.DragWindow();
        }

        /// <summary>
        /// Out-of-range targets give null, and EffectOf and EffectSpeedOf then fall back to the
        /// first effect name and speed 1.
        /// </summary>
        internal static ColorEffectSlot EffectSlot(int target) => target >= 0 && target < EffectSlots.Length ? EffectSlots[target] : null;
        // Bind a dropdown + speed-slider pair to chosen theme targets only.
        private static void BindColorEffects(ConfigFile config)
        {
            // Each slot is stored under its theme target index, the same numbering PickerEntry
            // uses. Keys come out as, for example, "TopLineEffect Effect" and "TopLineEffect
            // Effect Speed". They default to the first effect name and speed 1, limited to 0.1–3.
            void bind(int target, string section, string keyBase, string label, bool allowWave)
            {
                EffectSlots[target] = new ColorEffectSlot
                {
                    Effect = config.Bind(section, keyBase + " Effect", ColorEffectNames[0],
                        new ConfigDescription(label + " color effect", new AcceptableValueList<string>(ColorEffectNames))),
                    Speed = config.Bind(section, keyBase + " Effect Speed", 1.0f,
                        new ConfigDescription(label + " effect speed", new AcceptableValueRange<float>(0.1f, 3f))),
                    AllowWave = allowWave
                };
            }
            // Targets 0, 1, 3 and 4 get no slot here. allowWave is true only for the line, bar and
            // launcher targets, which draw through the banded fill.
            bind(2, "UI Theme", "TopLineEffect", "the menu top line", true);
            bind(5, "Colors", "BannerBackgroundEffect", "the banner background", false);
            bind(6, "Colors", "BannerTitleEffect", "the banner title", false);
            bind(7, "Colors", "BannerDetailEffect", "the banner detail text", false);
            bind(8, "Colors", "BannerAccentBarEffect", "the banner accent bar", true);
            bind(9, "Colors", "OverlayBackgroundEffect", "the overlay background", false);
            bind(10, "Colors", "OverlayNamesEffect", "the overlay names", false);
            bind(11, "Colors", "OverlayAccentLineEffect", "the overlay accent line", true);
            bind(12, "Launcher", "ButtonEffect", "the launcher box", true);
        }
        private static string EffectOf(int target) => EffectSlot(target)?.Effect?.Value ?? ColorEffectNames[0];
        private static float EffectSpeedOf(int target) => EffectSlot(target)?.Speed?.Value ?? 1f;
        /// <summary>
        /// Only indices 1 and 2 count as animated; index 0 or any unknown string leaves the color
        /// static.
        /// </summary>
        private static bool HasEffect(string effect) => effect == ColorEffectNames[1] || effect == ColorEffectNames[2];
        // Returns one color of an animated fill based on its position:
        // Rainbow drifts the hue over time; Light Wave spreads the hue along
        // the element and moves it. One full loop takes 8 seconds at speed 1
        // and scales inversely with the selected speed.
        private static Color EffectColor(Color baseColor, string effect, float speed, float position)
        {
            // For example, at speed 1 the shift reaches 0.5 (half a hue turn) after 4 s. At speed
            // 2 it reaches a full turn after 4 s. The clamp matches the config range.
            float shift = Time.unscaledTime * Mathf.Clamp(speed, 0.1f, 3f) / EffectHueSecondsAtSpeedOne;
            Color.RGBToHSV(baseColor, out float hue, out float sat, out float val);
            if (sat < 0.2f) sat = 0.85f; // grey elements keep colour when animated
            // Dark elements are lifted to 0.9 brightness so the animated hue stays visible.
            if (val < 0.4f) val = 0.9f;
            if (effect == ColorEffectNames[1]) hue += shift; // rainbow drifts over time
            else hue = position + shift; // light wave travels along the element
            // Mathf.Repeat wraps the hue into 0–1, so 1.3 becomes 0.3.
            Color colored = Color.HSVToRGB(Mathf.Repeat(hue, 1f), sat, val);
            // The effect changes only the color; the caller's alpha is kept.
            colored.a = baseColor.a;
            return colored;
        }
        // Solid colors with the Off effect always honor the picked theme color.
        private static Color ThemedColor(int target, Color baseColor)
        {
            string effect = EffectOf(target);
            // Any active effect, Light Wave included, is treated as Rainbow at position 0, because
            // a single color has no length for a wave to travel along.
            return HasEffect(effect) ? EffectColor(baseColor, ColorEffectNames[1], EffectSpeedOf(target), 0f) : baseColor;
        }
        // Fill rect with an animated effect. Light Wave is drawn in bands
        // across the fill.
        private static void DrawEffectFill(Rect rect, Color baseColor, string effect, float speed, float alpha, float lighten, bool vertical = false)
        {
            if (effect == ColorEffectNames[2])
            {
                float span = vertical ? rect.height : rect.width;
                // Bands are roughly 4 px each. A 50 px span gives ceil(12.5) = 13 bands of about
                // 3.85 px. Max(1) keeps a zero-length span from dividing by zero.
                int bands = Mathf.Max(1, Mathf.CeilToInt(span / EffectSegmentWidth));
                float bandLength = span / bands;
                for (int i = 0; i < bands; i++)
                {
                    // Each band samples the hue at its center, so positions run from just above 0
                    // to just below 1 and one hue cycle spans the element.
                    Color band = EffectColor(baseColor, effect, speed, (i + 0.5f) / bands);
                    // lighten is added to every channel, and alpha replaces the color's own alpha.
                    band = new Color(band.r + lighten, band.g + lighten, band.b + lighten, alpha);
                    GUI.color = band;
                    // The extra 0.5 px overlaps neighboring bands so no seams show between them.
                    Rect bandRect = vertical ? new Rect(rect.x, rect.y + i * bandLength, rect.width, bandLength + 0.5f) : new Rect(rect.x + i * bandLength, rect.y, bandLength + 0.5f, rect.height);
                    GUI.DrawTexture(bandRect, Texture2D.whiteTexture);
                }
            }
            else
            {
                // The non-wave path fills the whole rect with one tone in a single draw.
                Color tone = EffectColor(baseColor, effect, speed, 0f);
                // GUI.color is left set here; callers restore it.
                GUI.color = new Color(tone.r + lighten, tone.g + lighten, tone.b + lighten, alpha);
                GUI.DrawTexture(rect, Texture2D.whiteTexture);
            }
        }
        // Fill rect with a theme accent color, animating it when the target's
        // effect is on (Light Wave sweeps along the lines length).
        private static void DrawAccentBar(Rect rect, Color baseColor, int target, float alpha, bool vertical)
        {
            string effect = EffectOf(target);
            if (HasEffect(effect))
            {
                // The alpha is folded into the base color before it is handed to the animated
                // fill.
                Color baseWithAlpha = new Color(baseColor.r, baseColor.g, baseColor.b, alpha);
                DrawEffectFill(rect, baseWithAlpha, effect, EffectSpeedOf(target), alpha, 0f, vertical);
            }
            else
            {
                // With no effect, the exact theme color is drawn at the given alpha.
                GUI.color = new Color(baseColor.r, baseColor.g, baseColor.b, alpha);
                GUI.DrawTexture(rect, Texture2D.whiteTexture);
            }
        }
        /// <summary>
        /// Target 2 is the menu line slot bound in BindColorEffects, drawn fully opaque and
        /// horizontal.
        /// </summary>
        private static void DrawMenuLine(Rect rect) => DrawAccentBar(rect, MenuLineColor, 2, 1f, false);

        private void DrawColorEffectControls(int target)
        {
            ColorEffectSlot slot = EffectSlot(target);
            // Targets without a bound slot show no effect controls.
            if (slot == null || slot.Effect == null) return;
            ConfigEntry<string> effect = slot.Effect;
            GUILayout.Space(4f);
            GUILayout.Label(Tr("Effect:"), MenuLabel); SearchMark("Effect");
            // Light Wave is offered only when the slot allows it; other targets get just the first
            // two options.
            int optionCount = slot.AllowWave ? 3 : 2;
            string[] labels = new string[optionCount];
            for (int i = 0; i < optionCount; i++) labels[i] = Tr(ColorEffectNames[i]);
            // current is -1 when the stored value is not one of ColorEffectNames.
            int current = Array.IndexOf(ColorEffectNames, effect.Value);
            int chosen = DrawChipFlow(labels, current, windowRect.width - 90f, optionCount);
            // The entry is written only when a different chip is picked, so the config is not
            // rewritten every frame.
            if (chosen >= 0 && chosen != current) effect.Value = ColorEffectNames[chosen];
            if (HasEffect(effect.Value) && slot.Speed != null)
            {
                GUILayout.Label(Tr("Effect speed: {0}x", slot.Speed.Value.ToString("0.0")), MenuLabel);
                float speed = GUILayout.HorizontalSlider(slot.Speed.Value, 0.1f, 3f);
                // The slider value is rounded to one decimal, so 1.234 becomes 1.2.
                speed = Mathf.Round(speed * 10f) / 10f;
                // The 0.04 threshold is below the 0.1 step, so any real step saves while a
                // repeated value causes no write.
                if (Mathf.Abs(speed - slot.Speed.Value) > 0.04f) slot.Speed.Value = speed;
            }
        }

            private static ConfigEntry<Color> PickerEntry(int target)
            {
                // Negative targets and targets above 11 fall through to the launcher color, which
                // is target 12.
                switch (target)
                {
                    case 0: return ConfigBgColor;
                    case 1: return ConfigBubbleColor;
                    case 2: return ConfigMenuLineColor;
                    case 3: return ConfigListColor;
                    case 4: return ConfigButtonColor;
                    case 5: return ConfigBannerBgColor;
                    case 6: return ConfigBannerTitleColor;
                    case 7: return ConfigBannerDetailColor;
                    case 8: return ConfigBannerAccentColor;
                    case 9: return ConfigOverlayBgColor;
                    case 10: return ConfigOverlayTextColor;
                    case 11: return ConfigOverlayAccentColor;
                    default: return ConfigLauncherColor;
                }
            }

            /// <summary>
            /// Targets 0–4 are the ones whose changes trigger RebuildUIStyles.
            /// </summary>
            private static bool PickerNeedsStyleRebuild(int target) => target <= 4;

            private Color GetSelectedPickerColor()
            {
                ConfigEntry<Color> entry = PickerEntry(pickerTarget);
                // White is returned when the entry is not bound.
                return entry != null ? entry.Value : Color.white;
            }

            private void SyncPickerFromSelectedColor()
            {
                Color selectedColor = GetSelectedPickerColor();
                // This copies the stored color into the picker fields. It runs only on first use
                // or after an outside change, because a grey color converts back with hue 0 and
                // resyncing every frame would reset the hue.
                Color.RGBToHSV(selectedColor, out pickerHue, out pickerSaturation, out pickerBrightness);
                pickerHex = FormatPickerHex(selectedColor);
                pickerStateInitialized = true;
                // The texture is rebuilt only if the hue differs from the one it was built for.
                UpdateSaturationBrightnessTexture();
            }

            private void DrawThemeColorPicker()
            {
                // The picker fields are filled lazily the first time the picker is drawn.
                if (!pickerStateInitialized) SyncPickerFromSelectedColor();
                GUILayout.Space(5f);

                if (SwatchesShown) DrawColorSwatches();
                else DrawHueRingPicker();

                GUILayout.Space(2f);
                GUILayout.Label(Tr("Coloring / saturation: {0}", pickerSaturation.ToString("P0")), MenuLabel);
                float newSaturation = GUILayout.HorizontalSlider(pickerSaturation, 0f, 1f);
                // The small threshold means only real slider movement writes the config and
                // recomputes the color.
                if (Mathf.Abs(newSaturation - pickerSaturation) > 0.001f) { pickerSaturation = newSaturation; ApplyPickerHSVColor(); }

                GUILayout.Label(Tr("Black / white: {0}", pickerBrightness.ToString("P0")), MenuLabel);
                float newBrightness = GUILayout.HorizontalSlider(pickerBrightness, 0f, 1f);
                if (Mathf.Abs(newBrightness - pickerBrightness) > 0.001f) { pickerBrightness = newBrightness; ApplyPickerHSVColor(); }

                GUILayout.BeginHorizontal();
                GUILayout.Label(Tr("Hex:"), MenuLabel, GUILayout.Width(Sz(45f)));
                // Typed text stays local until Apply is pressed; the config is not touched while
                // typing.
                pickerHex = TrackedTextField(pickerHex, MenuField, GUILayout.MinWidth(Sz(90f)), GUILayout.ExpandWidth(true));
                if (GUILayout.Button(Tr("Apply"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    Color parsedColor;
                    // Invalid input resets the field to the current color's hex.
                    if (TryParsePickerHex(pickerHex, out parsedColor))
                    {
                        // Hex carries only RGB, so the stored alpha is kept.
                        parsedColor.a = GetSelectedPickerColor().a;
                        SetSelectedPickerColor(parsedColor);
                        // The resync updates the sliders and normalizes the text, so "b51a68" is
                        // shown as "#B51A68".
                        SyncPickerFromSelectedColor();
                    }
                    else pickerHex = FormatPickerHex(GetSelectedPickerColor());
                }
                GUILayout.EndHorizontal();
                GUILayout.Label(Tr("Enter a 6-digit RGB hex code, such as #B51A68."), MenuLabel);
            }

            private void ApplyPickerHSVColor()
            {
                // The hue comes from the picker field, which these sliders do not change.
                Color selectedColor = Color.HSVToRGB(pickerHue, pickerSaturation, pickerBrightness);
                selectedColor.a = GetSelectedPickerColor().a;
                SetSelectedPickerColor(selectedColor);
                pickerHex = FormatPickerHex(selectedColor);
                // Cheap when only saturation or brightness moved, since the texture depends on hue
                // alone.
                UpdateSaturationBrightnessTexture();
            }

            private void SetSelectedPickerColor(Color color)
            {
                ConfigEntry<Color> entry = PickerEntry(pickerTarget);
                if (entry != null) entry.Value = color;
                // Styles are rebuilt after the write so they pick up the new color.
                if (PickerNeedsStyleRebuild(pickerTarget)) RebuildUIStyles();
            }

            private static string FormatPickerHex(Color color)
            {
                // Each channel is rounded and clamped to 0–255, then packed as R<<16 | G<<8 | B;
                // r=1, g=0, b=0.2 gives 255, 0, 51, shown as FF0033.
                int rgb = (Mathf.Clamp(Mathf.RoundToInt(color.r * 255f), 0, 255) << 16) | (Mathf.Clamp(Mathf.RoundToInt(color.g * 255f), 0, 255) << 8) | Mathf.Clamp(Mathf.RoundToInt(color.b * 255f), 0, 255);
                // "X6" pads the value to six uppercase hex digits.
                return "#" + rgb.ToString("X6");
            }

            private static bool TryParsePickerHex(string value, out Color color)
            {
                color = Color.white;
                // Null is treated as empty, whitespace is trimmed, and one leading # is dropped.
                string hex = (value ?? string.Empty).Trim();
                if (hex.StartsWith("#", StringComparison.Ordinal)) hex = hex.Substring(1);
                // Only exactly six digits are accepted; three-digit shorthand or eight-digit
                // values with alpha are rejected.
                if (hex.Length != 6) return false;
                try
                {
                    // Convert.ToByte in base 16 throws on non-hex characters, and the catch turns
                    // that into a false result.
                    byte red = Convert.ToByte(hex.Substring(0, 2), 16);
                    byte green = Convert.ToByte(hex.Substring(2, 2), 16);
                    byte blue = Convert.ToByte(hex.Substring(4, 2), 16);
                    // Alpha is set to 255 here; callers replace it with the stored alpha.
                    color = new Color32(red, green, blue, 255);
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            private void UpdateSaturationBrightnessTexture()
            {
                // The existing texture is reused while the hue is within 0.001 of the one it was
                // built for.
                if (saturationBrightnessTexture != null && Mathf.Abs(saturationBrightnessTextureHue - pickerHue) < 0.001f) return;
                // Textures created with HideAndDontSave are not unloaded with the scene, so the
                // old one is destroyed explicitly before it is replaced.
                if (saturationBrightnessTexture != null) UnityEngine.Object.Destroy(saturationBrightnessTexture);

                saturationBrightnessTexture = new Texture2D(128, 96, TextureFormat.RGBA32, false)
                {
                    name = "BadScoutWatcherSaturationBrightness",
                    filterMode = FilterMode.Bilinear,
                    wrapMode = TextureWrapMode.Clamp,
                    hideFlags = HideFlags.HideAndDontSave
                };

                Color[] pixels = new Color[128 * 96];
                for (int y = 0; y < 96; y++)
                {
                    // Unity texture rows start at the bottom, so brightness rises from 0 at the
                    // bottom to 1 at the top.
                    float brightness = y / 95f;
                    for (int x = 0; x < 128; x++)
                    {
                        // Saturation goes from 0 at the left column to 1 at the right.
                        float saturation = x / 127f;
                        pixels[y * 128 + x] = Color.HSVToRGB(pickerHue, saturation, brightness);
                    }
                }

                saturationBrightnessTexture.SetPixels(pixels);
                // Apply uploads the pixel data so the texture can be drawn.
                saturationBrightnessTexture.Apply();
                // The hue is recorded for the reuse check above.
                saturationBrightnessTextureHue = pickerHue;
            }

            // Swatch mode: a 10x11 grid - a grayscale column plus ten hues over ten
            // brightness rows. Clicking applies immediately; the selected cell is outlined.
            private static bool SwatchesShown => ConfigColorSwatches != null && ConfigColorSwatches.Value;

            private static Color[] SwatchPalette()
            {
                // The palette is built once and cached in a static field.
                if (swatchColors != null) return swatchColors;
                var swatches = new Color[SwatchRows * SwatchColumns];
                float[] hues = { 0.00f, 0.08f, 0.16f, 0.33f, 0.40f, 0.50f, 0.58f, 0.67f, 0.75f, 0.83f };
                // Down the rows, saturation climbs to full over rows 0–4 while brightness stays at
                // 1; rows 5–9 keep full saturation and darken.
                float[] saturations = { 0.35f, 0.60f, 0.78f, 0.92f, 1f, 1f, 1f, 1f, 1f, 1f };
                float[] brightnesses = { 1f, 1f, 1f, 1f, 1f, 0.88f, 0.70f, 0.52f, 0.34f, 0.18f };
                for (int row = 0; row < SwatchRows; row++)
                {
                    // The grey column fades from white at row 0 to black at row 9; row 3 gives
                    // about 0.667.
                    float gray = 1f - row / 9f;
                    swatches[row * SwatchColumns] = new Color(gray, gray, gray, 1f);
                    for (int hue = 0; hue < hues.Length; hue++)
                        swatches[row * SwatchColumns + 1 + hue] = Color.HSVToRGB(hues[hue], saturations[row], brightnesses[row]);
                }
                return swatchColors = swatches;
            }

            private static void DrawSwatchModeButton()
            {
                GUIStyle style = flatButtonStyle ?? GUI.skin.button;
                string label = SwatchesShown ? Tr("Picker") : Tr("Swatches");
                float width = Mathf.Max(Sz(70f), style.CalcSize(new GUIContent(label)).x + 14f);
                // The click only sets a flag. ApplySwatchMode flips the setting at the next Layout
                // event, so Layout and Repaint in one pass see the same controls.
                if (GUILayout.Button(label, style, GUILayout.Width(width), GUILayout.MinHeight(Sz(22f)))) swatchModePending = true;
            }

            private void ApplySwatchMode()
            {
                // The mode flips only at the start of a Layout event and only when a click is
                // pending.
                if (Event.current.type != EventType.Layout || !swatchModePending) return;
                swatchModePending = false;
                if (ConfigColorSwatches != null) ConfigColorSwatches.Value = !ConfigColorSwatches.Value;
            }

            private void DrawColorSwatches()
            {
                Color[] swatches = SwatchPalette();
                float spacing = Sz(20f);
                // The grid height is ten rows of spacing.
                Rect area = GUILayoutUtility.GetRect(1f, spacing * SwatchRows, GUILayout.ExpandWidth(true), GUILayout.Height(spacing * SwatchRows));
                // The width is split into 11 equal columns.
                float step = area.width / SwatchColumns;
                Color selectedColor = GetSelectedPickerColor();
                Event e = Event.current;
                Color previous = GUI.color;
                int selected = -1;
                for (int i = 0; i < swatches.Length; i++)
                {
                    // Index i maps to column i % SwatchColumns and row i / SwatchColumns. The 0.5
                    // px overlap hides seams between cells.
                    Rect cell = new Rect(area.x + (i % SwatchColumns) * step, area.y + (i / SwatchColumns) * spacing, step + 0.5f, spacing + 0.5f);
                    Color swatch = swatches[i];
                    // The first swatch within 0.004 per RGB channel of the stored color (about one
                    // 8-bit step) counts as selected; alpha is ignored.
                    if (selected < 0 && Mathf.Abs(swatch.r - selectedColor.r) < 0.004f && Mathf.Abs(swatch.g - selectedColor.g) < 0.004f && Mathf.Abs(swatch.b - selectedColor.b) < 0.004f) selected = i;
                    // Cells are painted only on Repaint, and clicks are handled on MouseDown.
                    if (e.type == EventType.Repaint)
                    {
                        GUI.color = swatch;
                        GUI.DrawTexture(cell, Texture2D.whiteTexture);
                        // Hover highlighting is skipped for the selected cell.
                        if (cell.Contains(e.mousePosition) && i != selected)
                        {
                            GUI.color = new Color(1f, 1f, 1f, 0.22f);
                            GUI.DrawTexture(cell, Texture2D.whiteTexture);
                        }
                    }
                    else if (e.type == EventType.MouseDown && e.button == 0 && cell.Contains(e.mousePosition))
                    {
                        Color next = swatch;
                        next.a = selectedColor.a; // keep the picker's current alpha
                        SetSelectedPickerColor(next);
                        SyncPickerFromSelectedColor();
                        // Use() consumes the click so later controls, such as the window drag, do
                        // not also handle it.
                        e.Use();
                    }
                }
                // The outline is drawn after all cells so it can overlap them. It is a shadow,
                // then a white ring 3 px larger, then the swatch color inset 1.5 px, leaving a
                // thin white border.
                if (selected >= 0 && e.type == EventType.Repaint)
                {
                    Rect cell = new Rect(area.x + (selected % SwatchColumns) * step, area.y + (selected / SwatchColumns) * spacing, step, spacing);
                    Rect ring = new Rect(cell.x - 3f, cell.y - 3f, cell.width + 6f, cell.height + 6f);
                    GUI.color = new Color(0f, 0f, 0f, 0.35f);
                    GUI.DrawTexture(new Rect(ring.x + 1f, ring.y + 2f, ring.width + 2f, ring.height + 2f), Texture2D.whiteTexture);
                    GUI.color = new Color(1f, 1f, 1f, 0.85f);
                    GUI.DrawTexture(ring, Texture2D.whiteTexture);
                    GUI.color = swatches[selected];
                    GUI.DrawTexture(new Rect(ring.x + 1.5f, ring.y + 1.5f, ring.width - 3f, ring.height - 3f), Texture2D.whiteTexture);
                }
                // GUI.color is restored after the tinted fills.
                GUI.color = previous;
            }

            // Config button in the header, beside the language button: switches
            // between the settings page and the full config editor.
            private void DrawConfigButton(Rect titleRow, float x)
            {
                // Leaving the config page clears key listening and an armed reset so neither
                // carries over to another page.
                if (currentPage != 2) { configListening = null; configResetArmed = false; }
                if (currentPage == 0) return; // hidden on the lobby page
                bool open = currentPage == 2;
                GUIStyle style = open ? (languagePillOpenStyle ?? GUI.skin.button) : (languagePillStyle ?? GUI.skin.button);
                string label = Tr("Config");
                // The button is at least 80 px wide, or the label width plus 4.
                float width = Mathf.Max(80f, style.CalcSize(new GUIContent(label)).x + 4f);
                float height = Sz(22f);
                Rect configRect = new Rect(x + 8f, titleRow.y + 2f + (titleRow.height - height) * 0.5f, width, height);
                if (GUI.Button(configRect, label, style))
                {
                    // The button toggles between page 1 and page 2 and resets scrolling for the
                    // new page. The rest of this event is skipped, so the new page is first drawn
                    // after its own Layout pass.
                    currentPage = open ? 1 : 2;
                    scrollPos = Vector2.zero; configListening = null;
                    GUIUtility.ExitGUI();
                }
            }

            /// <summary>
            /// Entries of any other setting type are left out of the config editor.
            /// </summary>
            private static bool IsEditableConfig(Type type)
                => type == typeof(bool) || type == typeof(int) || type == typeof(float)
                || type == typeof(string) || type == typeof(KeyCode);

            // Discovered once per session.
            private List<KeyValuePair<string, List<ConfigEntryBase>>> ConfigSections()
            {
                // The first result is cached, so entries bound after that call are not listed.
                if (configSections != null) return configSections;
                var order = new List<string>();
                var map = new Dictionary<string, List<ConfigEntryBase>>();
                // ToList takes a snapshot of the keys before the loop reads the entries.
                foreach (var key in Config.Keys.ToList())
                {
                    var entry = Config[key];
                    if (!IsEditableConfig(entry.SettingType)) continue;
                    // Sections keep the order in which they are first seen, with entries grouped
                    // under each.
                    if (!map.TryGetValue(key.Section, out var list)) { list = new List<ConfigEntryBase>(); map[key.Section] = list; order.Add(key.Section); }
                    list.Add(entry);
                }
                return configSections = order.Select(s => new KeyValuePair<string, List<ConfigEntryBase>>(s, map[s])).ToList();
            }
    }
}
