/*
 * Draws the settings menu's tab contents with Unity's immediate-mode GUI, redrawn on every GUI
 * event. Each control reads a BepInEx config entry, draws it, and writes the user's change
 * straight back, so the entries themselves are the only state that persists. The category methods
 * build on shared row helpers: hotkey rows, percentage sliders with a typed-value mode, and
 * wrapping chip rows. Several pieces of static state carry across frames and rows, such as which
 * hotkey is capturing, which slider is being typed into, and the cached value style. Nearly every
 * row registers its caption with SearchMark.
 */
using System;
using System.Linq;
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
        // ---- tab content ----

        void DrawGeneralCategory()
        {
            DrawHeading(Tr("General"));
            ConfigEntry<bool>[] generalToggles =
            {
                ConfigOpenOnStartup, ConfigBannerEnabled, ConfigOverlayEnabled,
                ConfigLauncherEnabled, ConfigColoredNames,
            };
            // The heading's Reset is enabled only if at least one of these five toggles differs
            // from its default; the text size has its own Reset further down.
            bool anyCustomized = false;
            foreach (ConfigEntry<bool> entry in generalToggles)
                if (entry != null && entry.DefaultValue is bool def && entry.Value != def) anyCustomized = true;
            // GetLastRect is read straight after DrawHeading, with nothing drawn in between, so
            // the Reset button is placed over the heading's own rectangle at its right edge.
            Rect generalHeading = GUILayoutUtility.GetLastRect();
            GUIStyle resetStyle = flatButtonStyle ?? GUI.skin.button;
            string resetText = Tr("Reset");
            // The button is at least Sz(56) wide, or wider if the translated text plus 16 of
            // padding needs more room.
            float resetWidth = Mathf.Max(Sz(56f), resetStyle.CalcSize(new GUIContent(resetText)).x + 16f);
            bool resetWasEnabled = GUI.enabled;
            // The earlier GUI.enabled value is saved and restored afterwards, so disabling this
            // button never re-enables controls an outer caller had disabled.
            GUI.enabled = resetWasEnabled && anyCustomized;
            if (GUI.Button(new Rect(generalHeading.xMax - resetWidth, generalHeading.y, resetWidth, generalHeading.height), resetText, resetStyle))
            {
                foreach (ConfigEntry<bool> entry in generalToggles)
                    if (entry != null && entry.DefaultValue is bool df) entry.Value = df;
            }
            GUI.enabled = resetWasEnabled;
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // A missing entry draws as off here, and the toggle's result is dropped unless the
            // entry exists.
            bool startupOpen = DrawCustomToggle(ConfigOpenOnStartup != null && ConfigOpenOnStartup.Value, Tr("Open on Startup"));
            if (ConfigOpenOnStartup != null) ConfigOpenOnStartup.Value = startupOpen;
            GUILayout.Space(3f);
            bool bannerOn = DrawCustomToggle(ConfigBannerEnabled != null && ConfigBannerEnabled.Value, Tr("Show Warning Banner"));
            if (ConfigBannerEnabled != null) ConfigBannerEnabled.Value = bannerOn;
            GUILayout.Space(3f);
            bool overlayOn = DrawCustomToggle(ConfigOverlayEnabled != null && ConfigOverlayEnabled.Value, Tr("Show Player Overlay"));
            if (ConfigOverlayEnabled != null) ConfigOverlayEnabled.Value = overlayOn;
            GUILayout.Space(3f);
            // Unlike the toggles above, the launcher and coloured-name toggles draw as on when
            // their entry is missing.
            bool launcherOn = DrawCustomToggle(ConfigLauncherEnabled == null || ConfigLauncherEnabled.Value, Tr("Show Launcher Button"));
            if (ConfigLauncherEnabled != null) ConfigLauncherEnabled.Value = launcherOn;
            GUILayout.Space(3f);
            bool coloredOn = DrawCustomToggle(ConfigColoredNames == null || ConfigColoredNames.Value, Tr("Colored Player Names"));
            if (ConfigColoredNames != null) ConfigColoredNames.Value = coloredOn;
            GUILayout.Space(6f);
            GUILayout.Label(Tr("Text size"), MenuLabel);
            SearchMark("Text size");
            GUILayout.BeginHorizontal();
            // The slider runs from 100% to 200%. It is compared against the stored value, so a
            // slider left untouched never rewrites the entry.
            float ts = GUILayout.HorizontalSlider(TextScale, 1f, 2f, GUILayout.ExpandWidth(true));
            // Snap to 5% steps.
            if (ConfigTextScale != null && Mathf.Abs(ts - ConfigTextScale.Value) > 0.004f)
                ConfigTextScale.Value = Mathf.Round(ts * 20f) / 20f;
            GUIStyle valueStyle = SliderValueStyle();
            float valueWidth = Mathf.Max(Sz(48f),
                valueStyle.CalcSize(new GUIContent("100%")).x + 10f);
            GUILayout.Label(Mathf.RoundToInt(TextScale * 100f) + "%", valueStyle,
                GUILayout.Width(valueWidth), GUILayout.MinHeight(Sz(22f)));
            // Reset is enabled only when the scale is more than 0.001 away from 1.
            GUI.enabled = ConfigTextScale != null && Mathf.Abs(TextScale - 1f) > 0.001f;
            if (GUILayout.Button(Tr("Reset"), flatButtonStyle ?? GUI.skin.button,
                GUILayout.MinWidth(Sz(56f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f))) && ConfigTextScale != null)
            {
                ConfigTextScale.Value = 1f;
            }
            // GUI.enabled is set back to true here rather than to a saved value.
            GUI.enabled = true;
            GUILayout.EndHorizontal();

            GUILayout.Space(3f);
            if (GUILayout.Button(Tr("Reset overlay position"), flatButtonStyle ?? GUI.skin.button,
                GUILayout.MinHeight(Sz(20f))))
                ResetOverlayPosition();
            SearchMark("Reset overlay position");
            GUILayout.Label(Tr("Drag the overlay while this menu is open to move it."), MenuLabel);

            GUILayout.Space(3f);
            if (GUILayout.Button(Tr("Reset launcher position"), flatButtonStyle ?? GUI.skin.button,
                GUILayout.MinHeight(Sz(20f))))
                ResetLauncherPosition();
            SearchMark("Reset launcher position");
            GUILayout.Label(Tr("Drag the launcher box to move it; it is shown while this menu is closed."), MenuLabel);

            GUILayout.EndVertical();
        }

        void DrawKeybindsCategory()
        {
            DrawHeading(Tr("Keybinds"));

            // All four captions share one width, so the key buttons line up in a column.
            keyLabelWidth = LabelColumnWidth(Tr("Menu"), Tr("Banner"), Tr("Overlay"), Tr("Launcher"));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

            // The menu row runs first and is compared with its earlier state, because it follows
            // its own exclusivity rule.
            bool wasListening = isListeningForKey;
            bool launcherOn = ConfigLauncherEnabled == null || ConfigLauncherEnabled.Value;
            // The menu key's Clear button is enabled only while the launcher button is shown, or
            // while its entry is missing.
            DrawOverlayKeyRow(Tr("Menu"), ConfigToggleKey, ref isListeningForKey, ref listeningBannerKey, launcherOn);
            // Starting capture for the menu key stops every other hotkey capture.
            if (isListeningForKey && !wasListening)
            {
                listeningBannerKey = false;
                listeningOverlayKey = false;
                listeningLauncherKey = false;
            }

            // This records which of the three keys was capturing before this frame's rows: 1 for
            // banner, 2 for overlay, 3 for launcher, 0 for none.
            int capturing = listeningBannerKey ? 1 : (listeningOverlayKey ? 2 : (listeningLauncherKey ? 3 : 0));

            GUILayout.Space(3f);
            // Each row clears just one neighbour's flag when it starts, so two captures can be
            // active at once after these calls.
            DrawOverlayKeyRow(Tr("Banner"), ConfigBannerKey, ref listeningBannerKey, ref listeningOverlayKey, true);
            GUILayout.Space(3f);
            DrawOverlayKeyRow(Tr("Overlay"), ConfigOverlayKey, ref listeningOverlayKey, ref listeningBannerKey, true);
            GUILayout.Space(3f);
            DrawOverlayKeyRow(Tr("Launcher"), ConfigLauncherKey, ref listeningLauncherKey, ref listeningOverlayKey, true);

            int listening = (listeningBannerKey ? 1 : 0) + (listeningOverlayKey ? 1 : 0) + (listeningLauncherKey ? 1 : 0);
            // When two captures are active, the newly started one is kept. For example, if the
            // banner was capturing (1) and Launcher is clicked, nextBanner is false because
            // capturing is 1, nextOverlay is false, and nextLauncher is true. If the launcher was
            // capturing (3) and Banner is clicked, the banner wins.
            if (listening > 1)
            {
                bool nextBanner = listeningBannerKey && capturing != 1;
                bool nextOverlay = !nextBanner && listeningOverlayKey && capturing != 2;
                bool nextLauncher = !nextBanner && !nextOverlay && listeningLauncherKey;
                listeningBannerKey = nextBanner;
                listeningOverlayKey = nextOverlay;
                listeningLauncherKey = nextLauncher;
            }
            // If the menu key was already capturing and one of the other rows started, the menu
            // capture stops, so only one key ever listens.
            if (isListeningForKey && wasListening && (listeningBannerKey || listeningOverlayKey || listeningLauncherKey))
                isListeningForKey = false;

            GUILayout.EndVertical();
        }

        void DrawProtectionCategory()
        {
            DrawHeading(Tr("Protection Rules"));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // Both protection switches draw as off when their entry is missing, and each writes
            // back only if its entry exists.
            bool shield = DrawCustomToggle(ConfigShieldEnabled != null && ConfigShieldEnabled.Value, Tr("RPC Shield"));
            if (ConfigShieldEnabled != null) ConfigShieldEnabled.Value = shield;
            bool antiFling = DrawCustomToggle(ConfigAntiFlingEnabled != null && ConfigAntiFlingEnabled.Value, Tr("Anti-Fling Guard"));
            if (ConfigAntiFlingEnabled != null) ConfigAntiFlingEnabled.Value = antiFling;
            GUILayout.EndVertical();
        }

        void DrawColorPickerCategory()
        {
            DrawHeading(Tr("Customize"));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

            // The controls are drawn in this order: size, roundness and opacity, then the colour
            // picker header, the target chips, and effect controls only for targets that have an
            // effect slot.
            DrawUISize();
            GUILayout.Space(10f);
            DrawCornerRoundness();
            DrawOpacityControls();
            GUILayout.Space(14f);
            GUILayout.BeginHorizontal();
            GUILayout.Label(Tr("Color Picker: choose what to color"), MenuLabel);
            SearchMark("Color Picker");
            GUILayout.FlexibleSpace();
            DrawPickerModeButton();
            GUILayout.EndHorizontal();
            DrawPickerTargetBar();
            if (EffectSlot(pickerTarget) != null) DrawColorEffectControls(pickerTarget);
            // These two calls come before the "Editing" row, whose shape button appears only while
            // SwatchesShown is false.
            ApplySwatchMode();
            ApplyPickerShape();
            GUILayout.BeginHorizontal();
            GUILayout.Label(Tr("Editing: {0}", TrPlain(PickerTargetNames[pickerTarget])), MenuLabel);
            GUILayout.FlexibleSpace();
            if (!SwatchesShown) { DrawPickerShapeButton(); GUILayout.Space(4f); }
            DrawSwatchModeButton();
            GUILayout.EndHorizontal();
            DrawThemeColorPicker();

            GUILayout.EndVertical();
        }

        // Draws the given configurable colors as chips across the feature-card
        // width: each target's own chip row when they all fit on one line beside
        // the group caption, otherwise the caption over width-fitted chips.
        private void DrawPickerTargetRow(string group, int first, int last)
        {
            // Chips are drawn for targets first through last minus one. A range with last equal to
            // first yields no chips, and last below first makes the array size negative and
            // throws.
            string[] chipLabels = new string[last - first];
            for (int i = first; i < last; i++)
            {
                string name = PickerTargetNames[i];
                // The group name and a space are trimmed off each target name, so a target named
                // "Group Item" in group "Group" shows as the chip "Item".
                if (name.StartsWith(group + " ", StringComparison.Ordinal)) name = name.Substring(group.Length + 1);
                chipLabels[i - first] = Tr(name);
            }
            string groupLabel = Tr(group);
            float barWidth = windowRect.width - 110f; // menu inset plus the card inset and pad
            float labelWidth = Mathf.Max(Sz(70f), MenuLabel.CalcSize(new GUIContent(groupLabel)).x + 10f);
            float chipsWidth = 0f;
            foreach (string chipLabel in chipLabels)
                chipsWidth += (chipStyle ?? GUI.skin.button).CalcSize(new GUIContent(chipLabel)).x + 14f;
            bool sameLine = labelWidth + chipsWidth <= barWidth;
            int clicked;
            if (sameLine)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(groupLabel, MenuLabel,
                    GUILayout.Width(labelWidth), GUILayout.MinHeight(Sz(22f)));
                // The active index is relative to first. When the selected target lies outside
                // this group, no chip here is drawn as active.
                clicked = DrawChipFlow(chipLabels, pickerTarget - first, barWidth - labelWidth, chipLabels.Length);
                GUILayout.EndHorizontal();
            }
            else
            {
                GUILayout.Label(groupLabel, MenuLabel);
                clicked = DrawChipFlow(chipLabels, pickerTarget - first, barWidth, chipLabels.Length);
            }
            // Selecting a different target calls SyncPickerFromSelectedColor, which runs only when
            // the selection actually changes.
            if (clicked >= 0 && pickerTarget != first + clicked)
            {
                pickerTarget = first + clicked;
                SyncPickerFromSelectedColor();
            }
        }

        // Lays the chip labels out in rows no wider than `available` (and at most
        // `maxPerRow` per row); returns the clicked chip, or -1.
        private static int DrawChipFlow(string[] texts, int active, float available, int maxPerRow)
        {
            // The active chip uses the active style. Both styles fall back to the skin's button
            // when they haven't been built.
            int clicked = -1;
            GUIStyle styleNormal = chipStyle ?? GUI.skin.button;
            GUIStyle styleActive = chipActiveStyle ?? GUI.skin.button;
            float rowWidth = 0f;
            int rowCount = 0;
            bool inRow = false;
            for (int i = 0; i < texts.Length; i++)
            {
                GUIStyle style = i == active ? styleActive : styleNormal;
                // Widths are estimates: the natural size plus 8 for the chip, plus a further 6 per
                // placed chip for spacing.
                float chipWidth = style.CalcSize(new GUIContent(texts[i])).x + 8f;
                // The row breaks before a chip that would overflow. With 200 available and 80-wide
                // chips, each chip counts as 88. After the first chip rowWidth is 94; the second
                // fits (182) and rowWidth becomes 188; the third would reach 276, so it starts a
                // new row. The first chip in a row is always placed, even when it is wider than
                // the space.
                if (inRow && (rowWidth + chipWidth > available || rowCount >= maxPerRow))
                {
                    GUILayout.EndHorizontal();
                    inRow = false;
                    rowWidth = 0f;
                    rowCount = 0;
                }
                if (!inRow)
                {
                    GUILayout.BeginHorizontal();
                    inRow = true;
                }
                if (GUILayout.Button(texts[i], style,
                    GUILayout.MinHeight(Sz(22f)))) clicked = i;
                rowWidth += chipWidth + 6f;
                rowCount++;
            }
            // Every BeginHorizontal opened in the loop is closed, including the final partial row.
            // An empty array opens none.
            if (inRow) GUILayout.EndHorizontal();
            return clicked;
        }

        // ---- shared controls ----

        // One hotkey row: the caption, a click-to-capture key button, Clear, and Reset.
        private static void DrawOverlayKeyRow(string label, ConfigEntry<KeyCode> entry, ref bool listening, ref bool otherListening, bool canClear = true)
        {
            // With no entry, nothing is drawn, not even the search mark.
            if (entry == null) return;
            GUIStyle buttonStyle = flatButtonStyle ?? GUI.skin.button;
            GUILayout.BeginHorizontal();
            GUILayout.Label(label, MenuLabel, GUILayout.Width(keyLabelWidth));
            // While capturing, the button shows a prompt instead of the key. KeyCode.None shows as
            // the translated "None".
            string keyText = listening ? Tr("Press a key...")
                : entry.Value == KeyCode.None ? Tr("None") : entry.Value.ToString();
            if (GUILayout.Button(keyText, buttonStyle,
                GUILayout.MinWidth(Sz(110f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
            {
                // The button only flips the capture flag; this row never reads a key press itself.
                // Starting capture clears the one flag passed as otherListening.
                listening = !listening;
                if (listening) otherListening = false;
            }
            bool wasEnabled = GUI.enabled;
            // Clear is disabled when the caller forbids clearing or the key is already None. Using
            // it also ends capture.
            GUI.enabled = wasEnabled && canClear && entry.Value != KeyCode.None;
            if (GUILayout.Button(Tr("Clear"), buttonStyle,
                GUILayout.MinWidth(Sz(60f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
            {
                entry.Value = KeyCode.None;
                listening = false;
            }
            // Reset is enabled only when the default is a KeyCode and differs from the current
            // key. Using it also ends capture.
            GUI.enabled = wasEnabled && entry.DefaultValue is KeyCode defaultKey && entry.Value != defaultKey;
            if (GUILayout.Button(Tr("Reset"), buttonStyle,
                GUILayout.MinWidth(Sz(60f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
            {
                if (entry.DefaultValue is KeyCode resetKey) entry.Value = resetKey;
                listening = false;
            }
            GUI.enabled = wasEnabled;
            GUILayout.EndHorizontal();
            SearchMark(label);
        }

        // Caption column width: the widest caption, capped at 45% of the menu.
        private float LabelColumnWidth(params string[] labels) =>
            Mathf.Min(WidestLabel(labels), windowRect.width * 0.45f);

        private static float WidestLabel(string[] labels)
        {
            GUIStyle style = MenuLabel;
            // Every caption gets 12 of padding, and the column is never narrower than Sz(130).
            float widest = Sz(130f);
            foreach (string text in labels)
                widest = Mathf.Max(widest, style.CalcSize(new GUIContent(text)).x + 12f);
            return widest;
        }

        // The percentage style beside sliders, rebuilt whenever the flat-button
        // style it copies changes.
        private static GUIStyle SliderValueStyle()
        {
            GUIStyle source = flatButtonStyle ?? GUI.skin.button;
            // The cached copy is rebuilt when the source style object changes, when its font size
            // changes, or when the source now has a background that the copy lacks.
            if (sliderValueStyle == null || sliderValueSource != source || sliderValueFontSize != source.fontSize
                || (source.normal.background != null && sliderValueStyle.normal.background == null))
            {
                sliderValueSource = source;
                sliderValueFontSize = source.fontSize;
                // The copy keeps the source's look but never wraps or clips, so a wide value such
                // as "200%" stays on one line and centred.
                sliderValueStyle = new GUIStyle(source)
                {
                    wordWrap = false,
                    clipping = TextClipping.Overflow,
                    alignment = TextAnchor.MiddleCenter,
                };
            }
            return sliderValueStyle;
        }

        // One slider row: the slider, a click-to-type percentage, and an exact
        // per-row Reset.
        static float DrawSliderRow(string label, float value, float min, float max, float defaultValue)
        {
            if (sliderLabelStyle == null)
                sliderLabelStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleLeft,
                    wordWrap = true,
                    richText = false,
                };

            // The returned value is what the caller stores. Callers write it back themselves, and
            // only when it changed.
            float result = value;
            sliderLabelStyle.wordWrap = false;
            GUILayout.BeginHorizontal(GUILayout.MinHeight(Sz(22f)));
            GUILayout.BeginVertical(GUILayout.MinHeight(Sz(22f)));
            GUILayout.Space(6f);
            result = GUILayout.HorizontalSlider(result, min, max, GUILayout.ExpandWidth(true));
            GUILayout.EndVertical();

            // The value is shown as a rounded percentage, for example 0.755 shows as 76%.
            int shownPercent = Mathf.RoundToInt(result * 100f);
            GUIStyle valueStyle = SliderValueStyle();
            float valueWidth = Mathf.Max(Sz(48f),
                valueStyle.CalcSize(new GUIContent("100%")).x + 10f);
            // Edit mode is keyed by the row's label, so only one slider can be in typing mode at a
            // time, and rows that share a label share that mode.
            if (sliderEditKey == label)
            {
                GUI.SetNextControlName(SliderEditControl);
                sliderEditBuffer = TrackedTextField(sliderEditBuffer, 4, MenuField,
                    GUILayout.Width(valueWidth), GUILayout.MinHeight(Sz(22f)));
                // The text field only exists from the frame after the click, so focus is requested
                // for up to one frame past the start.
                if (Time.frameCount <= sliderEditStartFrame + 1)
                    GUI.FocusControl(SliderEditControl);
                Event commitEvent = Event.current;
                bool confirm = commitEvent.type == EventType.KeyDown &&
                    (commitEvent.keyCode == KeyCode.Return || commitEvent.keyCode == KeyCode.KeypadEnter);
                bool cancel = commitEvent.type == EventType.KeyDown && commitEvent.keyCode == KeyCode.Escape;
                // Focus moved away without Escape: commit what the box holds.
                bool deferred = commitEvent.type == EventType.Repaint &&
                    Time.frameCount > sliderEditStartFrame + 2 &&
                    GUI.GetNameOfFocusedControl() != SliderEditControl;
                if (confirm || cancel || deferred)
                {
                    // Escape discards the typed text. Otherwise the % sign and surrounding spaces
                    // are stripped and the number is parsed. "150%" with a maximum of 1 becomes
                    // 1.5, which is clamped to 1. Text that isn't a number leaves the value
                    // unchanged but still closes the field.
                    if (!cancel)
                    {
                        string digits = sliderEditBuffer.Replace("%", string.Empty).Trim();
                        if (int.TryParse(digits, out int typed))
                            result = Mathf.Clamp(typed / 100f, min, max);
                    }
                    sliderEditKey = null;
                    // Enter and Escape are consumed, so the same key press doesn't also reach
                    // other controls.
                    if (confirm || cancel) commitEvent.Use();
                }
            }
            else if (GUILayout.Button(string.Format("{0}%", shownPercent), valueStyle,
                GUILayout.Width(valueWidth), GUILayout.MinHeight(Sz(22f))))
            {
                // Clicking the percentage opens typing mode, prefilled with the shown number and
                // tagged with the current frame for the focus timing above.
                sliderEditKey = label;
                sliderEditBuffer = shownPercent.ToString();
                sliderEditStartFrame = Time.frameCount;
            }
            bool wasEnabled = GUI.enabled;
            // Reset is enabled only when the value is more than 0.004 from the default. Using it
            // also closes any open typing mode.
            GUI.enabled = wasEnabled && Mathf.Abs(result - defaultValue) > 0.004f;
            bool resetPressed = GUILayout.Button(Tr("Reset"), flatButtonStyle ?? GUI.skin.button,
                GUILayout.MinWidth(Sz(56f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f)));
            GUI.enabled = wasEnabled;
            if (resetPressed)
            {
                result = defaultValue;
                sliderEditKey = null;
            }
            GUILayout.EndHorizontal();
            SearchMark(label);

            GUILayout.Space(2f);
            return result;
        }

        // Slider row bound to a fractional config entry (up to 1), shown as a percentage.
        static void DrawOpacitySlider(string label, ConfigEntry<float> entry, float min)
        {
            if (entry == null) return;
            // When the default isn't a float, 1 is used. The slider's maximum is always 1.
            float defaultValue = entry.DefaultValue is float d ? d : 1f;
            float next = DrawSliderRow(label, entry.Value, min, 1f, defaultValue);
            // The entry is written only when the value really changed, so an untouched slider
            // never resaves its entry.
            if (!Mathf.Approximately(next, entry.Value)) entry.Value = next;
        }

        void DrawExtraDetectorSettings()
        {
            GUILayout.Space(4f);
            DrawHeading(Tr("Extra Detectors"));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

            // A missing master entry draws as off, which hides the per-detector list below.
            bool extraMaster = DrawCustomToggle(ConfigExtraDetectors != null && ConfigExtraDetectors.Value, Tr("Enable Extra Detectors"));
            if (ConfigExtraDetectors != null) ConfigExtraDetectors.Value = extraMaster;

            if (extraMaster)
            {
                GUILayout.Space(3f);
                GUILayout.BeginHorizontal();
                if (GUILayout.Button(Tr("Enable all"), flatButtonStyle ?? GUI.skin.button,
                    GUILayout.MinHeight(Sz(20f))))
                {
                    // Enable all and Disable all change every entry in both dictionaries,
                    // including detectors that have no row in the list below.
                    foreach (ConfigEntry<bool> detector in ConfigDetectors.Values) detector.Value = true;
                    foreach (ConfigEntry<bool> original in ConfigOriginalEnabled.Values) original.Value = true;
                }
                if (GUILayout.Button(Tr("Disable all"), flatButtonStyle ?? GUI.skin.button,
                    GUILayout.MinHeight(Sz(20f))))
                {
                    foreach (ConfigEntry<bool> detector in ConfigDetectors.Values) detector.Value = false;
                    foreach (ConfigEntry<bool> original in ConfigOriginalEnabled.Values) original.Value = false;
                }
                if (GUILayout.Button(Tr("Test banner"), flatButtonStyle ?? GUI.skin.button,
                    GUILayout.MinHeight(Sz(20f))))
                {
                    ShowNoticeBanner("Test warning\nThe banner works. Detectors only watch other players.");
                }
                GUILayout.EndHorizontal();
                SearchMark("Enable all");
                SearchMark("Disable all");
                SearchMark("Test banner");

                GUILayout.Space(3f);
                // Rows follow the Implemented list's order. An id with no config entry is skipped
                // rather than shown.
                foreach (string detectorId in Detectors.ExtraDetectorCatalog.Implemented)
                {
                    if (!ConfigDetectors.TryGetValue(detectorId, out ConfigEntry<bool> entry) || entry == null)
                        continue;

                    // The caption is the detector's display name followed by its reliability in
                    // parentheses.
                    string rowLabel = Tr("{0} ({1})",
                        TrPlain(Detectors.DetectorIds.DisplayName(detectorId)),
                        TrPlain(Detectors.DetectorIds.Reliability(detectorId)));
                    bool enabled = DrawCustomToggle(entry.Value, rowLabel);
                    if (enabled != entry.Value) entry.Value = enabled;
                }
            }

            // The original checks are listed whether or not the master switch is on.
            GUILayout.Space(6f);
            GUILayout.Label(Tr("Original checks"), MenuLabel);
            SearchMark("Original checks");
            foreach (OriginalCheck check in OriginalChecks)
            {
                // A check with no config entry is skipped. Each toggle writes back only when the
                // user changes it.
                if (!ConfigOriginalEnabled.TryGetValue(check.Key, out ConfigEntry<bool> entry) || entry == null)
                    continue;

                bool enabled = DrawCustomToggle(entry.Value, Tr(check.Name));
                if (enabled != entry.Value) entry.Value = enabled;
            }

            GUILayout.EndVertical();
        }

        private static string[] UISizeShownNames()
        {
            // Returns translated names in the same order as UISizeNames, so index i here matches
            // UISizeEntry(i).
            string[] names = new string[UISizeNames.Length];
            for (int i = 0; i < names.Length; i++) names[i] = Tr(UISizeNames[i]);
            return names;
        }

        // Maps a size-chip index to its ConfigEntry (parallel to UISizeShownNames).
        private static ConfigEntry<float> UISizeEntry(int choice)
        {
            // Indices 0 to 2 map to menu, banner and overlay. Any other value, including negative
            // or too large ones, maps to the launcher.
            switch (choice)
            {
                case 0: return ConfigMenuSize;
                case 1: return ConfigBannerSize;
                case 2: return ConfigOverlaySize;
                default: return ConfigLauncherSize;
            }
        }
    }
}
