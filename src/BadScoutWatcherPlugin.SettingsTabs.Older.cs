/*
 * Draws several tabs of the plugin's IMGUI settings menu: key bindings, protection toggles,
 * opacity sliders, theme customization and detector switches. Each tab method reads BepInEx
 * ConfigEntry values, using a fixed default when an entry is null, and draws a control for each.
 * It writes a value back only when the entry exists, and most controls also require the value to
 * have changed. Colour and corner-radius edits call RebuildUIStyles. The category methods set the
 * shared width fields keyLabelWidth, sliderLabelWidth and sliderStacked before drawing rows that
 * read them. All slider rows share one inline edit state keyed by label text, so only one
 * percentage box can be edited at a time.
 */
using System;
using BadScoutWatcher.Detectors;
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
        // ---------- Settings ----------

        private void DrawKeybindsCategory()
        {
            DrawHeading(Tr("Keybinds"));
            // keyLabelWidth is read by DrawOverlayKeyRow, so it must be set before any key row is
            // drawn in this frame.
            keyLabelWidth = LabelColumnWidth(Tr("Toggle Menu Key:"), Tr("Banner key:"), Tr("Overlay key:"), Tr("Launcher key:"));

            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            GUILayout.BeginHorizontal();
            GUILayout.Label(Tr("Toggle Menu Key:"), MenuLabel, GUILayout.Width(keyLabelWidth));
            // F2 is only shown when the entry is null; nothing is written back for this key here.
            KeyCode menuKey = ConfigToggleKey != null ? ConfigToggleKey.Value : KeyCode.F2;
            string menuLabel = isListeningForKey ? Tr("Press any key...") : menuKey.ToString();
            if (GUILayout.Button(menuLabel, flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(110f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(OverlayDefaultX))))
            {
                // Starting to listen for the menu key clears the other three listening flags, so
                // only one capture is active at a time.
                isListeningForKey = !isListeningForKey;
                if (isListeningForKey)
                {
                    listeningBannerKey = listeningOverlayKey = listeningLauncherKey = false;
                }
            }
            GUILayout.EndHorizontal();

            // Records which of the three row flags was on before this frame's clicks (1 banner, 2
            // overlay, 3 launcher, 0 none), so the newly clicked row can be told apart from the
            // old one.
            int wasListening = listeningBannerKey ? 1 : listeningOverlayKey ? 2 : listeningLauncherKey ? 3 : 0;
            GUILayout.Space(3f);
            // Each row clears only one partner flag (banner clears overlay, overlay clears banner,
            // launcher clears overlay), so two flags can end up set and are resolved below.
            DrawOverlayKeyRow(Tr("Banner key:"), ConfigBannerKey, ref listeningBannerKey, ref listeningOverlayKey);
            GUILayout.Space(3f);
            DrawOverlayKeyRow(Tr("Overlay key:"), ConfigOverlayKey, ref listeningOverlayKey, ref listeningBannerKey);
            GUILayout.Space(3f);
            DrawOverlayKeyRow(Tr("Launcher key:"), ConfigLauncherKey, ref listeningLauncherKey, ref listeningOverlayKey);

            int activeCount = (listeningBannerKey ? 1 : 0) + (listeningOverlayKey ? 1 : 0) + (listeningLauncherKey ? 1 : 0);
            // Keeps only the flag that was not on before. Example: banner was listening
            // (wasListening 1) and launcher is clicked: banner and launcher are both true,
            // nextBanner is false because wasListening is 1, nextOverlay is false, and
            // nextLauncher is true, so only launcher stays on.
            if (activeCount > 1)
            {
                bool nextBanner = listeningBannerKey && wasListening != 1;
                bool nextOverlay = !nextBanner && listeningOverlayKey && wasListening != 2;
                bool nextLauncher = !nextBanner && !nextOverlay && listeningLauncherKey;
                listeningBannerKey = nextBanner;
                listeningOverlayKey = nextOverlay;
                listeningLauncherKey = nextLauncher;
            }
            GUILayout.EndVertical();
        }

        private void DrawProtectionCategory()
        {
            DrawHeading(Tr("Protection Rules"));

            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // A null entry is drawn as off, and the toggle result is discarded.
            bool shield = DrawCustomToggle(ConfigShieldEnabled != null && ConfigShieldEnabled.Value, Tr("RPC Shield"));
            if (ConfigShieldEnabled != null) ConfigShieldEnabled.Value = shield;
            bool antiFling = DrawCustomToggle(ConfigAntiFlingEnabled != null && ConfigAntiFlingEnabled.Value, Tr("Anti-Fling Guard"));
            if (ConfigAntiFlingEnabled != null) ConfigAntiFlingEnabled.Value = antiFling;
            GUILayout.EndVertical();
        }

        private void DrawOpacityCategory()
        {
            DrawHeading(Tr("Opacity"));
            // WidestLabel gives at least Sz(130), so short translations still get a full column.
            sliderLabelWidth = WidestLabel(new[] { Tr("Banner background"), Tr("Banner text"), Tr("Overlay background"), Tr("Overlay text"), Tr("Menu background"), Tr("Box / bubble") });
            float resetWidth = Mathf.Max(Sz(56f), (flatButtonStyle ?? GUI.skin.button).CalcSize(new GUIContent(Tr("Reset"))).x + 8f);
            // When label column, minimum slider width, value box, Reset button and 36 px padding
            // exceed the usable window width, rows switch to stacked mode with the label above the
            // slider.
            sliderStacked = sliderLabelWidth + Sz(90f) + Sz(48f) + resetWidth + 36f > windowRect.width - OverlayRowHeight;

            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // Background sliders can go down to 0, while text sliders use POLL_INTERVAL as their
            // lower bound.
            DrawOpacitySlider(Tr("Banner background"), ConfigBannerBgOpacity, 0f);
            DrawOpacitySlider(Tr("Banner text"), ConfigBannerTextOpacity, POLL_INTERVAL);
            DrawOpacitySlider(Tr("Overlay background"), ConfigOverlayBgOpacity, 0f);
            DrawOpacitySlider(Tr("Overlay text"), ConfigOverlayTextOpacity, POLL_INTERVAL);
            Color menuBg = ConfigBgColor != null ? ConfigBgColor.Value : Color.black;
            // Only the alpha of the stored menu colour is edited, in the range 0.1 to 1; RGB is
            // copied back unchanged.
            float menuAlpha = DrawSliderRow(Tr("Menu background"), menuBg.a, 0.1f, 1f, 0.95f);
            // Changes of 0.005 or less are ignored. For example, 0.95 to 0.953 leaves the config
            // and styles untouched, so styles are not rebuilt on every redraw.
            if (ConfigBgColor != null && Mathf.Abs(menuAlpha - menuBg.a) > 0.005f)
            {
                ConfigBgColor.Value = new Color(menuBg.r, menuBg.g, menuBg.b, menuAlpha);
                RebuildUIStyles();
            }
            // This colour is only used for display when the entry is null.
            Color boxBg = ConfigBubbleColor != null ? ConfigBubbleColor.Value : new Color(0.18f, 0.18f, 0.22f, 0.9f);
            float boxAlpha = DrawSliderRow(Tr("Box / bubble"), boxBg.a, 0.1f, 1f, 0.9f);
            if (ConfigBubbleColor != null && Mathf.Abs(boxAlpha - boxBg.a) > 0.005f)
            {
                ConfigBubbleColor.Value = new Color(boxBg.r, boxBg.g, boxBg.b, boxAlpha);
                RebuildUIStyles();
            }
            GUILayout.EndVertical();
        }

        // Wrapping selector: keeps names readable while using horizontal space.
        // Returns the new active index, or -1 if nothing was clicked.
        private static int DrawChipFlow(string[] texts, int active, float available, int maxPerRow)
        {
            // Lays chips out greedily: each chip's width is its text size plus 8, and 6 more is
            // added per gap. Example: available 300, chips 100 wide: used becomes 106, then 212,
            // and 212+100 > 300 wraps the third chip onto a new row.
            int picked = -1;
            GUIStyle normal = chipStyle ?? GUI.skin.button, selected = chipActiveStyle ?? GUI.skin.button;
            float used = 0f;
            int inRow = 0;
            bool open = false;
            for (int i = 0; i < texts.Length; i++)
            {
                GUIStyle style = i == active ? selected : normal;
                float width = style.CalcSize(new GUIContent(texts[i])).x + 8f;
                // A row is closed only once it holds a chip. A chip wider than the available space
                // therefore still gets its own row instead of leaving an empty horizontal group.
                if (open && (used + width > available || inRow >= maxPerRow))
                {
                    GUILayout.EndHorizontal();
                    open = false;
                    used = 0f;
                    inRow = 0;
                }
                if (!open)
                {
                    GUILayout.BeginHorizontal();
                    open = true;
                }
                // picked keeps the index of whichever button reported a click; -1 stays if none
                // did.
                if (GUILayout.Button(texts[i], style, GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters))))
                    picked = i;
                used += width + 6f;
                inRow++;
            }
            // Closes the last open row so Begin/End calls stay balanced, including when texts is
            // empty.
            if (open) GUILayout.EndHorizontal();
            return picked;
        }

        private void DrawPickerTargetRow(string group, int first, int last)
        {
            // Covers PickerTargetNames from first up to but not including last.
            string[] rows = new string[last - first];
            for (int i = first; i < last; i++)
            {
                string plain = PickerTargetNames[i];
                // A name beginning with the group name plus a space loses that prefix, so "Banner
                // background" in group "Banner" becomes "background".
                if (plain.StartsWith(group + " ", StringComparison.Ordinal)) plain = plain.Substring(group.Length + 1);
                rows[i - first] = Tr(plain);
            }
            string groupLabel = Tr(group);
            float available = windowRect.width - 110f;
            float groupWidth = Mathf.Max(Sz(70f), MenuLabel.CalcSize(new GUIContent(groupLabel)).x + 10f);
            float chipsWidth = 0f;
            foreach (string row in rows) chipsWidth += (chipStyle ?? GUI.skin.button).CalcSize(new GUIContent(row)).x + OverlayBannerGap;
            // If the group label and all chips fit beside each other, the chips flow in the width
            // left after the label. Otherwise the label goes above and the chips get the whole
            // width. maxPerRow is rows.Length, so only width forces a wrap.
            bool oneLine = groupWidth + chipsWidth <= available;
            int picked;
            if (oneLine)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(groupLabel, MenuLabel, GUILayout.Width(groupWidth), GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters)));
                // pickerTarget - first is the index relative to this group. For a target in
                // another group it is negative or past the end, so no chip is highlighted.
                picked = DrawChipFlow(rows, pickerTarget - first, available - groupWidth, rows.Length);
                GUILayout.EndHorizontal();
            }
            else
            {
                GUILayout.Label(groupLabel, MenuLabel);
                picked = DrawChipFlow(rows, pickerTarget - first, available, rows.Length);
            }
            // Only a change of target reloads the picker via SyncPickerFromSelectedColor; clicking
            // the current chip does nothing.
            if (picked >= 0 && pickerTarget != first + picked)
            {
                pickerTarget = first + picked;
                SyncPickerFromSelectedColor();
            }
        }

        private void DrawColorPickerCategory()
        {
            DrawHeading(Tr("Customize"));

            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // Uses 8 when the entry is null. The slider spans 0 to 20 and its float result is
            // truncated to an int.
            int currentRadius = ConfigCornerRadius != null ? ConfigCornerRadius.Value : 8;
            GUILayout.Label(Tr("Corner Roundness: {0} px", currentRadius), MenuLabel);
            int newRadius = (int)GUILayout.HorizontalSlider(currentRadius, 0f, 20f);
            if (ConfigCornerRadius != null && newRadius != ConfigCornerRadius.Value)
            {
                ConfigCornerRadius.Value = newRadius;
                RebuildUIStyles();
            }

            GUILayout.Space(4f);
            GUILayout.Label(Tr("Menu size: {0}%", Mathf.RoundToInt(MenuSize * 100f)), MenuLabel);
            float newSize = GUILayout.HorizontalSlider(MenuSize, 0.8f, 1.6f);
            // The stored size snaps to steps of 0.05. For example, a slider value of 1.23 gives
            // Round(24.6) = 25, so 1.25 is stored.
            if (ConfigMenuSize != null && Mathf.Abs(newSize - ConfigMenuSize.Value) > 0.004f)
                ConfigMenuSize.Value = Mathf.Round(newSize * 20f) / 20f;

            GUILayout.Space(4f);
            GUILayout.Label(Tr("Color Picker: choose what to color"), MenuLabel);
            // The three groups cover indices 0–1, 2–5 and 6–8 with no gaps, so pickerTarget must
            // stay within 0–8 for the label below to index safely.
            DrawPickerTargetRow("Menu",    0, 2);
            DrawPickerTargetRow("Banner",  2, 6);
            DrawPickerTargetRow("Overlay", 6, 9);
            GUILayout.Label(Tr("Editing: {0}", TrPlain(PickerTargetNames[pickerTarget])), MenuLabel);
            DrawThemeColorPicker();
            GUILayout.EndVertical();
        }

        private static void DrawOverlayKeyRow(
            string label,
            ConfigEntry<KeyCode> entry,
            ref bool listening,
            ref bool otherListening)
        {
            // A null entry draws no row at all.
            if (entry == null) return;

            GUILayout.BeginHorizontal();
            GUILayout.Label(label, MenuLabel, GUILayout.Width(keyLabelWidth));
            string buttonLabel = listening
                ? Tr("Press a key...")
                : (entry.Value == KeyCode.None ? Tr("None") : entry.Value.ToString());
            if (GUILayout.Button(buttonLabel, flatButtonStyle ?? GUI.skin.button,
                GUILayout.MinWidth(Sz(110f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(OverlayDefaultX))))
            {
                // Starting to listen clears only the single otherListening flag passed in; the
                // caller resolves any other overlap.
                listening = !listening;
                if (listening) otherListening = false;
            }
            if (GUILayout.Button(Tr("Clear"), flatButtonStyle ?? GUI.skin.button,
                GUILayout.MinWidth(Sz(60f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(OverlayDefaultX))))
            {
                // Clear stores KeyCode.None, which shows as "None", and stops listening for this
                // row.
                entry.Value = KeyCode.None;
                listening = false;
            }
            GUILayout.EndHorizontal();
        }

        private float LabelColumnWidth(params string[] labels)
        {
            // The label column is capped at 45% of the window width, even if a label is wider.
            return Mathf.Min(WidestLabel(labels), windowRect.width * 0.45f);
        }

        private static float WidestLabel(string[] labels)
        {
            GUIStyle style = MenuLabel;
            // Each label's width is its text size plus LauncherMargin, with Sz(130) as the floor.
            float width = Sz(130f);
            foreach (string text in labels)
                width = Mathf.Max(width, style.CalcSize(new GUIContent(text)).x + LauncherMargin);
            return width;
        }

        private static GUIStyle SliderValueStyle()
        {
            GUIStyle source = flatButtonStyle ?? GUI.skin.button;
            // The cached copy is rebuilt when the source style object or its font size changes. It
            // is also rebuilt when the source has a background texture that the copy lacks.
            if (sliderValueStyle == null || sliderValueSource != source || sliderValueFontSize != source.fontSize
                || (source.normal.background != null && sliderValueStyle.normal.background == null))
            {
                sliderValueSource = source;
                sliderValueFontSize = source.fontSize;
                sliderValueStyle = new GUIStyle(source);
                sliderValueStyle.wordWrap = false;
                sliderValueStyle.clipping = TextClipping.Overflow;
                sliderValueStyle.alignment = TextAnchor.MiddleCenter;
            }
            return sliderValueStyle;
        }

        private static float DrawSliderRow(string label, float value, float min, float max, float defaultValue)
        {
            // The label style is created once and reused by every slider row.
            if (sliderLabelStyle == null)
            {
                sliderLabelStyle = new GUIStyle(GUI.skin.label);
                sliderLabelStyle.alignment = TextAnchor.MiddleLeft;
                sliderLabelStyle.wordWrap = true;
                sliderLabelStyle.richText = false;
            }
            float result = value;
            sliderLabelStyle.wordWrap = false;
            if (sliderStacked)
                GUILayout.Label(label, sliderLabelStyle, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(OverlayDefaultX)));
            GUILayout.BeginHorizontal(GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters)));
            if (!sliderStacked)
                GUILayout.Label(label, sliderLabelStyle, GUILayout.Width(sliderLabelWidth), GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters)));
            // The 6 px spacer inside a vertical group shifts the slider down within the row's
            // minimum height.
            GUILayout.BeginVertical(GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters)));
            GUILayout.Space(6f);
            result = GUILayout.HorizontalSlider(result, min, max, GUILayout.ExpandWidth(true));
            GUILayout.EndVertical();
            // Uses this frame's slider value, so 0.456 shows as 46%.
            int percent = Mathf.RoundToInt(result * 100f);
            GUIStyle valueStyle = SliderValueStyle();
            float valueWidth = Mathf.Max(Sz(48f), valueStyle.CalcSize(new GUIContent("100%")).x + 10f);
            // Edit mode is matched by label text, so two rows with identical labels would share
            // the same edit field.
            if (sliderEditKey == label)
            {
                GUI.SetNextControlName(SliderEditControl);
                // The field accepts at most 4 characters, enough for "100%".
                sliderEditBuffer = GUILayout.TextField(sliderEditBuffer, 4, MenuField,
                    GUILayout.Width(valueWidth), GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters)));
                // Focus is requested on the start frame and the next one so the newly shown field
                // receives the typed keys.
                if (Time.frameCount <= sliderEditStartFrame + 1) GUI.FocusControl(SliderEditControl);
                Event e = Event.current;
                bool commit = e.type == EventType.KeyDown && (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter);
                bool cancel = e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape;
                // Focus loss is checked only on Repaint and after a two-frame grace period, so the
                // field is not closed before it has gained focus.
                bool lostFocus = e.type == EventType.Repaint && Time.frameCount > sliderEditStartFrame + 2
                    && GUI.GetNameOfFocusedControl() != SliderEditControl;
                if (commit || cancel || lostFocus)
                {
                    int typed;
                    // Escape discards the text. Enter or focus loss parses it without "%" and
                    // clamps it. For example, "150" gives 1.5, which is clamped to max 1.
                    // Unparseable text leaves the value unchanged but still closes the field.
                    if (!cancel && int.TryParse(sliderEditBuffer.Replace("%", string.Empty).Trim(), out typed))
                        result = Mathf.Clamp(typed / 100f, min, max);
                    sliderEditKey = null;
                    // Consumes Enter or Escape so later controls in this GUI pass do not handle
                    // the same key.
                    if (commit || cancel) e.Use();
                }
            }
            else if (GUILayout.Button(string.Format("{0}%", percent), valueStyle, GUILayout.Width(valueWidth), GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters))))
            {
                // One click turns the fixed-width percentage into an editable field.
                sliderEditKey = label;
                // The buffer starts from the shown percentage, and the start frame drives the
                // focus timing above.
                sliderEditBuffer = percent.ToString();
                sliderEditStartFrame = Time.frameCount;
            }
            if (GUILayout.Button(Tr("Reset"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(56f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters))))
            {
                // Reset returns the default and closes any open edit field.
                result = defaultValue;
                sliderEditKey = null;
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(2f);
            // The caller compares this against the stored value and decides whether to write.
            return result;
        }

        private static void DrawOpacitySlider(string label, ConfigEntry<float> entry, float min)
        {
            if (entry == null) return;
            // The reset value comes from the entry's declared default, or 1 if that default is not
            // a float.
            float fallback = entry.DefaultValue is float ? (float)entry.DefaultValue : 1f;
            float v = DrawSliderRow(label, entry.Value, min, 1f, fallback);
            // Writes only on a real change, so unchanged frames do not touch the config.
            if (!Mathf.Approximately(v, entry.Value)) entry.Value = v;
        }

        private void DrawExtraDetectorSettings()
        {
            GUILayout.Space(4f);
            DrawHeading(Tr("Extra Detectors"));

            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // With the master toggle off, the bulk buttons and per-detector list are hidden, but
            // the original checks below are still shown.
            bool enabled = DrawCustomToggle(
                ConfigExtraDetectors != null && ConfigExtraDetectors.Value,
                Tr("Enable Extra Detectors"));
            if (ConfigExtraDetectors != null) ConfigExtraDetectors.Value = enabled;

            if (enabled)
            {
                GUILayout.Space(3f);
                GUILayout.BeginHorizontal();
                if (GUILayout.Button(Tr("Enable all"), flatButtonStyle ?? GUI.skin.button,
                    GUILayout.MinHeight(Sz(OverlayDefaultX))))
                {
                    // Bulk buttons set every entry in both dictionaries, including detectors not
                    // listed in ExtraDetectorCatalog.Implemented.
                    foreach (ConfigEntry<bool> entry in ConfigDetectors.Values) entry.Value = true;
                    foreach (ConfigEntry<bool> entry in ConfigOriginalEnabled.Values) entry.Value = true;
                }
                if (GUILayout.Button(Tr("Disable all"), flatButtonStyle ?? GUI.skin.button,
                    GUILayout.MinHeight(Sz(OverlayDefaultX))))
                {
                    foreach (ConfigEntry<bool> entry in ConfigDetectors.Values) entry.Value = false;
                    foreach (ConfigEntry<bool> entry in ConfigOriginalEnabled.Values) entry.Value = false;
                }
                if (GUILayout.Button(Tr("Test banner"), flatButtonStyle ?? GUI.skin.button,
                    GUILayout.MinHeight(Sz(OverlayDefaultX))))
                {
                    ShowNoticeBanner("Test warning\nThe banner works. Detectors only watch other players.");
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(3f);
                // Only implemented detectors with a non-null config entry get a toggle, labelled
                // with display name and reliability.
                foreach (string id in ExtraDetectorCatalog.Implemented)
                {
                    ConfigEntry<bool> entry;
                    if (!ConfigDetectors.TryGetValue(id, out entry) || entry == null) continue;
                    string label = Tr("{0} ({1})", TrPlain(DetectorIds.DisplayName(id)), TrPlain(DetectorIds.Reliability(id)));
                    bool value = DrawCustomToggle(entry.Value, label);
                    if (value != entry.Value) entry.Value = value;
                }
            }

            GUILayout.Space(6f);
            GUILayout.Label(Tr("Original checks"), MenuLabel);
            // Original checks are listed whatever the master toggle says, looked up by item.Key;
            // missing or null entries are skipped.
            foreach (OriginalCheck item in OriginalChecks)
            {
                ConfigEntry<bool> entry;
                if (!ConfigOriginalEnabled.TryGetValue(item.Key, out entry) || entry == null) continue;
                bool value = DrawCustomToggle(entry.Value, Tr(item.Name));
                if (value != entry.Value) entry.Value = value;
            }
            GUILayout.EndVertical();
        }
    }
}
