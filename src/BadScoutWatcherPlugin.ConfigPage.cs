/*
 * Draws the settings window's navigation and config editor in Unity IMGUI, plus corner-roundness
 * and color-picker-shape controls. Tab navigation goes through a SlidingTabsState object that
 * carries picks, open/close requests and last-frame rects between frames and between the main
 * window and the floating drop-list window. State flips requested by clicks are only applied on
 * the Layout event, so Layout and Repaint see the same set of controls. Config edits all go
 * through SetConfigValue, and number fields keep their typed text in configBuffers until the
 * stored value changes by other means. Rounded fills share a per-radius style cache that
 * DestroyRoundedFills releases.
 */
using BepInEx;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        // Shared sliding-tab row: a draggable one-line strip that scrolls HORIZONTALLY (never wraps)
        // with "<" / ">" walk buttons, plus a mode toggle between the strip and a drop list.
        // State keeps the names/widths/rects of the last layout pass so the drop list and click-outside
        // logic work on the previous frame. Returns the index the user picked this frame, or -1.
        private static int DrawSlidingTabs(string[] names, int active, BadScoutWatcherPlugin.SlidingTabsState state)
        {
            // -1 means no pick this frame; the strip buttons below or a pick left by the drop-list
            // window can replace it.
            int picked = -1;
            Event current = Event.current;
            // Picked is written by DrawTabDropdownContent in the separate drop-list window, so it
            // is read here and cleared so the same pick is returned only once.
            if (state.Picked >= 0)
            {
                picked = state.Picked;
                state.Picked = -1;
            }

            // listMode is true for drop-list mode and false for the sliding strip; a missing mode
            // entry means strip mode.
            ConfigEntry<bool> configEntry = state.ModeEntry();
            bool listMode = configEntry != null && configEntry.Value;
            // Pending flags set by button clicks are applied only at the start of a Layout pass;
            // changing ListOpen or the mode mid-frame would give Repaint different controls than
            // Layout measured.
            if (current.type == EventType.Layout)
            {
                if (state.ClosePending)
                {
                    state.ClosePending = false;
                    state.ListOpen = false;
                }
                // A mode switch wins over a pending list toggle and always leaves the list closed,
                // so a new drop list never appears without a click on the bar.
                if (state.ModePending)
                {
                    state.ModePending = false;
                    state.TogglePending = false;
                    if (configEntry != null)
                        configEntry.Value = !listMode;
                    listMode = !listMode;
                    state.ListOpen = false;
                }
                else if (state.TogglePending)
                {
                    state.TogglePending = false;
                    state.ListOpen = !state.ListOpen;
                }
            }

            // The wheel only scrolls the strip while the pointer is over the row rect saved at the
            // last Repaint, and Use() stops the event from also scrolling the page below.
            if (!listMode && current.type == EventType.ScrollWheel && state.Row.Contains(current.mousePosition))
            {
                // Vertical and horizontal wheel deltas are added, so a plain vertical wheel also
                // moves the strip sideways.
                state.Scroll.x += (current.delta.y + current.delta.x) * Sz(40f);
                current.Use();
            }

            float rowHeight = Sz(26f);
            float[] widths = new float[names.Length];
            for (int i = 0; i < names.Length; i++)
                widths[i] = (chipStyle ?? GUI.skin.button).CalcSize(new GUIContent(names[i])).x + Sz(24f);
            // labelIndex is only used as an index for the bar label; with an empty names array it stays
            // 0 and the label is left blank.
            int labelIndex = Mathf.Clamp(active, 0, Mathf.Max(0, names.Length - 1));
            state.Names = names;
            state.Active = active;
            state.Widths = widths;
            state.RowHeight = rowHeight;
            GUIStyle modeStyle = chipStyle ?? GUI.skin.button;
            // The mode button names the mode it switches to, not the current one.
            string modeLabel = listMode ? Tr("Slide") : Tr("List");
            float modeWidth = modeStyle.CalcSize(new GUIContent(modeLabel)).x + Sz(24f);
            if (listMode)
            {
                // Row is zeroed in list mode so a stale strip rect cannot catch wheel events.
                state.Row = Rect.zero;
                Rect rowRect = GUILayoutUtility.GetRect(1f, rowHeight + 6f, new GUILayoutOption[]
                {
                    GUILayout.ExpandWidth(true)
                });
                float gap = 4f;
                // The bar button takes the row width left over after the mode button and a gap,
                // but never less than 20 pixels.
                Rect barRect = new Rect(rowRect.x + 2f, rowRect.y + 3f, Mathf.Max(20f, rowRect.width - modeWidth - gap - 4f), rowHeight);
                Rect modeRect = new Rect(barRect.xMax + gap, barRect.y, modeWidth, rowHeight);
                string barLabel = (state.ListOpen ? "▲ " : "▼ ") + ((names.Length != 0) ? names[labelIndex] : "");
                if (GUI.Button(barRect, barLabel, chipActiveStyle ?? GUI.skin.button))
                    state.TogglePending = true;
                if (GUI.Button(modeRect, modeLabel, modeStyle))
                    state.ModePending = true;
                // Layout rects are only valid during Repaint, so Bar is saved there;
                // DrawTabDropdown uses it on the next frame to place the list and test clicks.
                if (current.type == EventType.Repaint)
                    state.Bar = rowRect;
            }
            else
            {
                GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
                // The arrow buttons move the strip by a fixed Sz(180f) step.
                if (GUILayout.Button("<", flatButtonStyle ?? GUI.skin.button, new GUILayoutOption[]
                {
                    GUILayout.Width(Sz(26f)),
                    GUILayout.Height(rowHeight)
                }))
                    state.Scroll.x -= Sz(180f);
                // The scroll view uses GUIStyle.none for both scrollbar styles, so no bar is drawn
                // and the strip moves only through the arrows, the wheel or the drop list.
                state.Scroll = GUILayout.BeginScrollView(state.Scroll, true, false, GUIStyle.none, GUIStyle.none, new GUILayoutOption[]
                {
                    GUILayout.Height(rowHeight + 2f)
                });
                GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
                for (int j = 0; j < names.Length; j++)
                {
                    // The active index is compared with the raw active, not the clamped labelIndex, so
                    // an out-of-range active highlights no tab.
                    GUIStyle tabStyle = (j == active) ? chipActiveStyle : chipStyle;
                    if (tabStyle == null)
                    {
                        tabStyle = GUI.skin.button;
                    }
                    if (GUILayout.Button(names[j], tabStyle, new GUILayoutOption[]
                    {
                        GUILayout.Width(widths[j]),
                        GUILayout.Height(rowHeight)
                    }))
                        picked = j;
                }
                GUILayout.EndHorizontal();
                GUILayout.EndScrollView();
                if (current.type == EventType.Repaint)
                    state.Row = GUILayoutUtility.GetLastRect();
                if (GUILayout.Button(">", flatButtonStyle ?? GUI.skin.button, new GUILayoutOption[]
                {
                    GUILayout.Width(Sz(26f)),
                    GUILayout.Height(rowHeight)
                }))
                    state.Scroll.x += Sz(180f);
                if (GUILayout.Button(modeLabel, modeStyle, new GUILayoutOption[]
                {
                    GUILayout.Width(modeWidth),
                    GUILayout.Height(rowHeight)
                }))
                    state.ModePending = true;
                GUILayout.EndHorizontal();
                if (current.type == EventType.Repaint)
                    state.Bar = GUILayoutUtility.GetLastRect();
            }
            return picked;
        }

        // Draws the active sliding-tab set's name list as a floating overlay under its bar while
        // the list is open. Picking an entry or clicking the bar again closes it, Escape closes it,
        // or clicking anywhere outside closes it.
        private void DrawTabDropdown()
        {
            // Only page 1 (settings) and page 2 (config) own tab states; on any other page nothing
            // is drawn.
            BadScoutWatcherPlugin.SlidingTabsState slidingTabsState = (currentPage == 1) ? settingsTabs : ((currentPage == ConfigPageIndex) ? configTabs : null);
            ConfigEntry<bool> configEntry = (slidingTabsState != null) ? slidingTabsState.ModeEntry() : null;
            bool listMode = slidingTabsState != null && configEntry != null && configEntry.Value;
            if (!(listMode && slidingTabsState.ListOpen))
                return;
            // A zero-width bar means no Repaint has recorded its rect yet, so there is no anchor
            // for the list.
            if (slidingTabsState.Names.Length == 0 || slidingTabsState.Bar.width < 1f)
                return;
            // Height fits every row plus Sz(16f) padding, capped at Sz(260f); with 5 names and
            // RowHeight 26 that is 5 * 29 = 145 plus Sz(16f).
            float listHeight = Mathf.Min((float)slidingTabsState.Names.Length * (slidingTabsState.RowHeight + 3f) + Sz(16f), Sz(260f));
            // Bar was recorded in window-local coordinates, so the main window's position is added
            // to place the list just under the bar on screen.
            Rect listRect = new Rect(windowRect.x + slidingTabsState.Bar.x, windowRect.y + slidingTabsState.Bar.yMax + 2f, slidingTabsState.Bar.width, listHeight);
            // The list is cut off at the screen bottom with a 4-pixel margin, but never made
            // shorter than Sz(60f).
            listRect.height = Mathf.Max(Sz(60f), Mathf.Min(listRect.height, (float)Screen.height - listRect.y - 4f));
            // GUI.Window calls its function with only the window id, so the state is handed over
            // through tabDropdownState.
            tabDropdownState = slidingTabsState;
            if (EscapePressed())
            {
                slidingTabsState.ClosePending = true;
            }
            else
            {
                Vector2 pressPosition;
                // Closing, like opening, goes through ClosePending and is applied on the next
                // Layout pass by DrawSlidingTabs.
                if (MousePressed(out pressPosition) && !listRect.Contains(pressPosition))
                {
                    Rect barRect = new Rect(windowRect.x + slidingTabsState.Bar.x, windowRect.y + slidingTabsState.Bar.y, slidingTabsState.Bar.width, slidingTabsState.Bar.height);
                    // A press on the bar is left out because the bar button already sets
                    // TogglePending; setting ClosePending as well would close the list and then
                    // toggle it open again on the same Layout pass.
                    if (!barRect.Contains(pressPosition))
                        slidingTabsState.ClosePending = true;
                }
            }
            GUI.Window(TabDropdownWindowId, listRect, new GUI.WindowFunction(DrawTabDropdownContent), GUIContent.none, windowStyle ?? GUI.skin.window);
            // Raising the window each frame keeps the list drawn over the main window that it
            // overlaps.
            GUI.BringWindowToFront(TabDropdownWindowId);
        }

        private void DrawTabDropdownContent(int windowId)
        {
            BadScoutWatcherPlugin.SlidingTabsState slidingTabsState = tabDropdownState;
            if (slidingTabsState == null)
                return;
            // The vertical scrollbar only appears when more names exist than fit the capped
            // height.
            slidingTabsState.ListScroll = GUILayout.BeginScrollView(slidingTabsState.ListScroll, false, false, GUIStyle.none, GUI.skin.verticalScrollbar, new GUILayoutOption[]
            {
                GUILayout.ExpandHeight(true)
            });
            for (int i = 0; i < slidingTabsState.Names.Length; i++)
            {
                GUIStyle tabStyle = (i == slidingTabsState.Active) ? chipActiveStyle : chipStyle;
                if (tabStyle == null)
                {
                    tabStyle = GUI.skin.button;
                }
                if (GUILayout.Button(slidingTabsState.Names[i], tabStyle, new GUILayoutOption[]
                {
                    GUILayout.ExpandWidth(true),
                    GUILayout.Height(slidingTabsState.RowHeight)
                }))
                {
                    // The pick is returned by the next DrawSlidingTabs call, and TogglePending
                    // closes the list on the next Layout pass, since ListOpen is true here.
                    slidingTabsState.Picked = i;
                    slidingTabsState.TogglePending = true;
                    // stripOffset estimates where the picked tab starts in the strip by adding the widths
                    // of the tabs before it plus a 4-pixel gap each; widths 80 and 90 before index
                    // 2 give 80 + 4 + 90 + 4 = 178.
                    float stripOffset = 0f;
                    for (int j = 0; j < i && j < slidingTabsState.Widths.Length; j++)
                        stripOffset += slidingTabsState.Widths[j] + 4f;
                    // The strip is pre-scrolled to that offset minus Sz(40f), floored at
                    // 0, so the picked tab is in view after a switch back to strip mode.
                    slidingTabsState.Scroll.x = Mathf.Max(0f, stripOffset - Sz(40f));
                }
            }
            GUILayout.EndScrollView();
        }

        private void DrawConfigPage()
        {
            List<KeyValuePair<string, List<ConfigEntryBase>>> sections = ConfigSections();
            if (sections.Count == 0)
            {
                GUILayout.Label(Tr("No config entries found."), MenuLabel, Array.Empty<GUILayoutOption>());
                return;
            }
            // configSection can point past the end if the list of sections got shorter; it falls
            // back to the first section.
            if (configSection >= sections.Count)
                configSection = 0;
            string searchText = DrawSearchBar();
            // While the search has text, the tabs are replaced by the results and an open drop
            // list is closed so it does not float over them.
            if (searchText.Length > 0)
            {
                configTabs.ListOpen = false;
                scrollPos = GUILayout.BeginScrollView(scrollPos, false, false, GUIStyle.none, GUI.skin.verticalScrollbar, new GUILayoutOption[] { GUILayout.ExpandHeight(true) });
                SearchScrollStart();
                DrawSearchResults(searchText);
                GUILayout.EndScrollView();
                return;
            }
            string[] names = sections.Select((KeyValuePair<string, List<ConfigEntryBase>> s) => s.Key).ToArray<string>();
            int picked = DrawSlidingTabs(names, configSection, configTabs);
            // Changing section clears scroll, any key capture and an armed category reset so none
            // of them carry over to entries of another section.
            if (picked >= 0 && picked != configSection)
            {
                configSection = picked;
                scrollPos = Vector2.zero;
                configListening = null;
                configResetArmed = false;
            }
            GUILayout.Space(4f);
            scrollPos = GUILayout.BeginScrollView(scrollPos, false, false, GUIStyle.none, GUI.skin.verticalScrollbar, new GUILayoutOption[]
            {
                GUILayout.ExpandHeight(true)
            });
            SearchScrollStart();
            DrawHeading(sections[configSection].Key);
            List<ConfigEntryBase> sectionEntries = sections[configSection].Value;
            // An entry counts as changed when its boxed value is not object.Equals to its boxed
            // default.
            int count = sectionEntries.Count((ConfigEntryBase entry) => !object.Equals(entry.BoxedValue, entry.DefaultValue));
            // The arm expires on realtimeSinceStartup, which keeps running even when the game's
            // time scale is zero.
            if (count == 0 || (configResetArmed && Time.realtimeSinceStartup > configResetArmedUntil))
                configResetArmed = false;
            GUI.enabled = (count > 0);
            // The button label includes the count once armed, so the second click confirms how
            // many settings will change.
            string resetLabel = configResetArmed ? Tr("Click again to reset {0} setting(s)", new object[]
            {
                count
            }) : Tr("Reset category");
            if (GUILayout.Button(resetLabel, flatButtonStyle ?? GUI.skin.button, new GUILayoutOption[]
            {
                GUILayout.MinHeight(Sz(22f))
            }))
            {
                // A two-click reset: the first click arms it for 2 seconds, and a second click
                // inside that window resets only entries not at their default.
                if (configResetArmed)
                {
                    foreach (ConfigEntryBase configEntryBase in sectionEntries)
                    {
                        if (!object.Equals(configEntryBase.BoxedValue, configEntryBase.DefaultValue))
                            SetConfigValue(configEntryBase, configEntryBase.DefaultValue);
                    }
                    // All text buffers are dropped so number fields show the reset values rather
                    // than old typed text.
                    configBuffers.Clear();
                    configListening = null;
                    configResetArmed = false;
                }
                else
                {
                    configResetArmed = true;
                    configResetArmedUntil = Time.realtimeSinceStartup + ConfigResetConfirmSeconds;
                }
            }
            GUI.enabled = true;
            GUILayout.Space(3f);
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box, Array.Empty<GUILayoutOption>());
            for (int i = 0; i < sectionEntries.Count; i++)
            {
                if (i > 0)
                    GUILayout.Space(4f);
                DrawConfigEntry(sectionEntries[i]);
            }
            GUILayout.EndVertical();
            GUILayout.Space(3f);
            GUILayout.Label(Tr("Every change is saved to the config file right away. Colors are edited in the Color Picker."), modLineStyle ?? MenuLabel, Array.Empty<GUILayoutOption>());
            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Any exception from the BoxedValue setter is logged as a warning instead of stopping the
        /// GUI pass; the entry keeps whatever value it has.
        /// </summary>
        private static void SetConfigValue(ConfigEntryBase entry, object value)
        {
            try
            {
                entry.BoxedValue = value;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("[BadScoutWatcher] Could not change " + entry.Definition.Section + "/" + entry.Definition.Key + ": " + ex.Message);
            }
        }
        /// <summary>
        /// Each buffer is a pair of the typed text and the stored value shown when the typing
        /// happened; when the shown value no longer matches, it changed by other means and the
        /// buffer restarts from it. With buffer "12a"/"12", showing "12" keeps "12a"; showing "15"
        /// resets it to "15"/"15".
        /// </summary>
        private static string ConfigBuffer(ConfigEntryBase entry, string shown)
        {
            string[] data;
            if (!configBuffers.TryGetValue(entry, out data) || data[1] != shown)
            {
                data = new string[]
                {
                    shown,
                    shown
                };
                configBuffers[entry] = data;
            }
            return data[0];
        }
        /// <summary>
        /// The text the user typed is kept even if it did not parse, as long as the stored value
        /// still shows as shownAfter.
        /// </summary>
        private static void ConfigBufferEdited(ConfigEntryBase entry, string text, string shownAfter)
        {
            configBuffers[entry] = new string[]
            {
                text,
                shownAfter
            };
        }

        private void DrawConfigEntry(ConfigEntryBase entry)
        {
            Type settingType = entry.SettingType;
            string key = entry.Definition.Key;
            GUILayout.BeginVertical(Array.Empty<GUILayoutOption>());
            // changed is read before any edit this frame, so the Reset button's enabled state
            // follows the value at frame start.
            bool changed = !object.Equals(entry.BoxedValue, entry.DefaultValue);
            Color previousColor = GUI.color;
            // Bool entries draw the key as the toggle's own label; all other types get a label
            // row, then an editor chosen by type. Types not listed get only the label and Reset.
            if (settingType == typeof(bool))
            {
                GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
                bool isOn = (bool)entry.BoxedValue;
                bool toggled = DrawCustomToggle(isOn, key);
                if (toggled != isOn)
                    SetConfigValue(entry, toggled);
                GUILayout.FlexibleSpace();
                DrawConfigReset(entry, changed);
                GUILayout.EndHorizontal();
            }
            else
            {
                GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
                GUILayout.Label(key, MenuLabel, Array.Empty<GUILayoutOption>());
                GUILayout.FlexibleSpace();
                DrawConfigReset(entry, changed);
                GUILayout.EndHorizontal();
                if (settingType == typeof(int))
                    DrawConfigInt(entry);
                else if (settingType == typeof(float))
                    DrawConfigFloat(entry);
                else if (settingType == typeof(string))
                    DrawConfigString(entry);
                else if (settingType == typeof(KeyCode))
                    DrawConfigKey(entry);
            }
            // Restores GUI.color so a tint set by an editor does not reach the description or
            // later entries.
            GUI.color = previousColor;
            string description = ((entry.Description != null) ? entry.Description.Description : null) ?? "";
            if (description.Length > 0)
                GUILayout.Label(description, modLineStyle ?? MenuLabel, Array.Empty<GUILayoutOption>());
            GUILayout.EndVertical();
            // SearchMarkConfig is called after the entry's block has closed.
            SearchMarkConfig(entry);
        }

        private static void DrawConfigReset(ConfigEntryBase entry, bool changed)
        {
            // Reset is greyed out while the entry is at its default.
            GUI.enabled = changed;
            if (GUILayout.Button(Tr("Reset"), flatButtonStyle ?? GUI.skin.button, new GUILayoutOption[]
            {
                GUILayout.Width(Sz(56f)),
                GUILayout.MinHeight(Sz(20f))
            }))
            {
                SetConfigValue(entry, entry.DefaultValue);
                // Removing the buffer makes the field rebuild from the default on the next draw.
                configBuffers.Remove(entry);
                configListening = null;
                configResetArmed = false;
            }
            GUI.enabled = true;
        }

        private static void DrawConfigInt(ConfigEntryBase entry)
        {
            int current = (int)entry.BoxedValue;
            // Only an AcceptableValueRange<int> gives a slider and clamping; any other or missing
            // acceptable-values object leaves only the text field.
            AcceptableValueRange<int> acceptableValueRange = entry.Description != null ? entry.Description.AcceptableValues as AcceptableValueRange<int> : null;
            GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
            if (acceptableValueRange != null)
            {
                // The slider works in floats and is rounded back to int, and only a change of the
                // whole number is written.
                int sliderValue = Mathf.RoundToInt(GUILayout.HorizontalSlider((float)current, (float)acceptableValueRange.MinValue, (float)acceptableValueRange.MaxValue, new GUILayoutOption[]
                {
                    GUILayout.ExpandWidth(true)
                }));
                if (sliderValue != current)
                {
                    SetConfigValue(entry, sliderValue);
                    current = sliderValue;
                }
            }
            string shown = current.ToString(CultureInfo.InvariantCulture);
            // ConfigBuffer always stores a buffer for this entry, so the lookup of
            // configBuffers[entry] below cannot miss.
            string typed = TrackedTextField(ConfigBuffer(entry, shown), MenuField, new GUILayoutOption[]
            {
                GUILayout.Width(Sz(70f))
            });
            GUILayout.EndHorizontal();
            // Only text the user changed this frame is parsed.
            if (typed != configBuffers[entry][0])
            {
                string shownAfter = shown;
                int parsed;
                // A parsed number outside the range is clamped before it is stored: with range
                // 0..10, typing "25" stores 10, and the buffer keeps "25" against shown "10", so
                // the field keeps the typed text until the value changes elsewhere.
                if (int.TryParse(typed.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                {
                    if (acceptableValueRange != null)
                        parsed = Mathf.Clamp(parsed, acceptableValueRange.MinValue, acceptableValueRange.MaxValue);
                    if (parsed != current)
                        SetConfigValue(entry, parsed);
                    // Shown text is read back from the entry so it matches what was really stored,
                    // even when SetConfigValue failed or was skipped.
                    shownAfter = ((int)entry.BoxedValue).ToString(CultureInfo.InvariantCulture);
                }
                ConfigBufferEdited(entry, typed, shownAfter);
            }
        }

        private static void DrawConfigFloat(ConfigEntryBase entry)
        {
            float current = (float)entry.BoxedValue;
            AcceptableValueRange<float> acceptableValueRange = entry.Description != null ? entry.Description.AcceptableValues as AcceptableValueRange<float> : null;
            GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
            if (acceptableValueRange != null)
            {
                float sliderValue = GUILayout.HorizontalSlider(current, acceptableValueRange.MinValue, acceptableValueRange.MaxValue, new GUILayoutOption[]
                {
                    GUILayout.ExpandWidth(true)
                });
                // Slider values are rounded to two decimals, for example 0.4567 becomes 0.46, and
                // the 0.004 threshold ignores moves smaller than one step.
                sliderValue = Mathf.Round(sliderValue * 100f) / 100f;
                if (Mathf.Abs(sliderValue - current) > 0.004f)
                {
                    SetConfigValue(entry, sliderValue);
                    current = sliderValue;
                }
            }
            // "0.###" shows at most three decimals and no trailing zeros, so 1.5 is shown as
            // "1.5".
            string shown = current.ToString("0.###", CultureInfo.InvariantCulture);
            string typed = TrackedTextField(ConfigBuffer(entry, shown), MenuField, new GUILayoutOption[]
            {
                GUILayout.Width(Sz(70f))
            });
            GUILayout.EndHorizontal();
            if (typed != configBuffers[entry][0])
            {
                string shownAfter = shown;
                float parsed;
                // A comma is turned into a dot so "1,5" parses as 1.5 under the invariant culture;
                // NaN and infinity are rejected and leave the stored value alone.
                if (float.TryParse(typed.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) && !float.IsNaN(parsed) && !float.IsInfinity(parsed))
                {
                    if (acceptableValueRange != null)
                        parsed = Mathf.Clamp(parsed, acceptableValueRange.MinValue, acceptableValueRange.MaxValue);
                    if (Mathf.Abs(parsed - current) > 0.0001f)
                        SetConfigValue(entry, parsed);
                    shownAfter = ((float)entry.BoxedValue).ToString("0.###", CultureInfo.InvariantCulture);
                }
                ConfigBufferEdited(entry, typed, shownAfter);
            }
        }

        private void DrawConfigString(ConfigEntryBase entry)
        {
            string current = ((string)entry.BoxedValue) ?? "";
            string[] options = null;
            // The list is read by reflection from any acceptable-values object with an
            // AcceptableValues property, and is used only if that property gives a string array.
            if (entry.Description != null && entry.Description.AcceptableValues != null)
                options = (entry.Description.AcceptableValues.GetType().GetProperty("AcceptableValues")?.GetValue(entry.Description.AcceptableValues, null) as string[]);
            if (options != null && options.Length != 0)
            {
                // A current value not in the list gives index -1.
                int picked = DrawChipFlow(options, Array.IndexOf<string>(options, current), windowRect.width - 90f, 3);
                if (picked >= 0 && options[picked] != current)
                    SetConfigValue(entry, options[picked]);
                return;
            }
            // Free text has no buffer: every change is written straight to the entry as it is
            // typed.
            string typed = TrackedTextField(current, MenuField, new GUILayoutOption[]
            {
                GUILayout.ExpandWidth(true)
            });
            if (typed != current)
                SetConfigValue(entry, typed);
        }

        private void DrawConfigKey(ConfigEntryBase entry)
        {
            // configListening holds the one config entry waiting for a key press; it is compared
            // by reference.
            bool capturing = configListening == entry;
            if (capturing)
            {
                Event current = Event.current;
                // Backspace clears the binding to None, Escape stops capturing without a change,
                // and any other key becomes the binding; Use() keeps the press from reaching other
                // controls.
                if (current.type == EventType.KeyDown && current.keyCode != KeyCode.None)
                {
                    if (current.keyCode == KeyCode.Backspace)
                        SetConfigValue(entry, KeyCode.None);
                    else if (current.keyCode != KeyCode.Escape)
                        SetConfigValue(entry, current.keyCode);
                    configListening = null;
                    capturing = false;
                    current.Use();
                }
            }
            string label = capturing ? Tr("Press a key... (Esc cancels, Backspace clears)") : entry.BoxedValue.ToString();
            if (GUILayout.Button(label, flatButtonStyle ?? GUI.skin.button, new GUILayoutOption[]
            {
                GUILayout.MinHeight(Sz(22f))
            }))
            {
                // A second click on a capturing button cancels the capture.
                configListening = (capturing ? null : entry);
                if (configListening != null)
                {
                    // Starting a capture here turns off the plugin's other key-listening flags, so
                    // only one control takes the next key press.
                    isListeningForKey = false;
                    listeningBannerKey = false;
                    listeningOverlayKey = false;
                    listeningLauncherKey = false;
                }
            }
        }

        // The rounded-corner options list labelled in the active UI language, while
        // RoundnessNames keeps the untranslated keys. Rebuilt on draw so a live
        // language change shows without a restart.
        private static string[] RoundnessShownNames()
        {
            string[] names = new string[RoundnessNames.Length];
            for (int i = 0; i < names.Length; i++)
                names[i] = Tr(RoundnessNames[i]);
            return names;
        }
        private static ConfigEntry<int> RoundnessEntry(int choice)
        {
            // Choices 0 to 2 map to their own entries; any other value, including a negative one,
            // gives the launcher entry.
            switch (choice)
            {
                case 0: return ConfigCornerRadius;
                case 1: return ConfigBannerCornerRadius;
                case 2: return ConfigOverlayCornerRadius;
                default: return ConfigLauncherCornerRadius;
            }
        }

        // "Corner Roundness" control: a dropdown picks one of the UI border options
        // (each with its own stored value) and the slider below edits the picked option.
        private void DrawCornerRoundness()
        {
            // A pick from the drop list is applied only on Layout, and a pick outside
            // RoundnessNames is dropped.
            if (Event.current.type == EventType.Layout && roundnessList.Picked >= 0)
            {
                if (roundnessList.Picked < RoundnessNames.Length)
                    roundnessChoice = roundnessList.Picked;
                roundnessList.Picked = -1;
            }
            roundnessChoice = Mathf.Clamp(roundnessChoice, 0, RoundnessNames.Length - 1);
            ConfigEntry<int> configEntry = RoundnessEntry(roundnessChoice);
            int max = RoundnessMax[roundnessChoice];
            // The stored value is clamped to the option's RoundnessMax for display only; nothing
            // is written unless the slider or Reset changes it.
            int shown = (configEntry != null) ? Mathf.Clamp(configEntry.Value, 0, max) : 0;

            GUILayout.Label(Tr("Corner Roundness"), MenuLabel, Array.Empty<GUILayoutOption>());
            SearchMark("Corner Roundness");

            int defaultValue = (configEntry != null && configEntry.DefaultValue is int) ? ((int)configEntry.DefaultValue) : 0;
            int shownDefault = Mathf.Clamp(defaultValue, 0, max);
            GUIStyle buttonStyle = flatButtonStyle ?? GUI.skin.button;
            string resetAllText = Tr("Reset all");
            // Reset all is at least Sz(70f) wide and grows to fit its label plus 16 pixels.
            float resetAllWidth = Mathf.Max(Sz(70f), buttonStyle.CalcSize(new GUIContent(resetAllText)).x + 16f);
            bool anyChanged = false;
            // Reset all is enabled only if at least one option with an int default is not at that
            // default.
            for (int i = 0; i < RoundnessNames.Length; i++)
            {
                ConfigEntry<int> optionEntry = RoundnessEntry(i);
                if (optionEntry != null && optionEntry.DefaultValue is int && optionEntry.Value != (int)optionEntry.DefaultValue)
                    anyChanged = true;
            }

            GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
            DrawChoice(roundnessList, RoundnessShownNames(), roundnessChoice, true);
            GUI.enabled = anyChanged;
            bool resetAllPressed = GUILayout.Button(resetAllText, buttonStyle, new GUILayoutOption[]
            {
                GUILayout.Width(resetAllWidth),
                GUILayout.MinHeight(Sz(24f))
            });
            GUI.enabled = true;
            GUILayout.EndHorizontal();
            if (resetAllPressed)
            {
                for (int j = 0; j < RoundnessNames.Length; j++)
                {
                    ConfigEntry<int> optionEntry = RoundnessEntry(j);
                    if (optionEntry != null && optionEntry.DefaultValue is int)
                        optionEntry.Value = (int)optionEntry.DefaultValue;
                }
                RebuildUIStyles();
                // After Reset all, the slider starts from the new default this frame, so the old
                // value is not written back.
                shown = ((configEntry != null && configEntry.DefaultValue is int) ? Mathf.Clamp((int)configEntry.DefaultValue, 0, max) : shown);
            }

            GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
            // The slider reads the value before Reset all only when no reset happened; sliderValue
            // differs from shown only if the user moved it.
            int sliderValue = Mathf.RoundToInt(GUILayout.HorizontalSlider((float)shown, 0f, (float)max, new GUILayoutOption[]
            {
                GUILayout.ExpandWidth(true)
            }));
            GUIStyle valueStyle = SliderValueStyle();
            // The value label is sized to fit "100%" so its width stays the same as the number
            // changes.
            float valueWidth = Mathf.Max(Sz(48f), valueStyle.CalcSize(new GUIContent("100%")).x + 10f);
            GUILayout.Label(shown.ToString() + " px", valueStyle, new GUILayoutOption[]
            {
                GUILayout.Width(valueWidth),
                GUILayout.MinHeight(Sz(22f))
            });
            // The per-option Reset is enabled only when the shown value differs from the default
            // clamped to the same maximum.
            GUI.enabled = (configEntry != null && shown != shownDefault);
            bool resetPressed = GUILayout.Button(Tr("Reset"), buttonStyle, new GUILayoutOption[]
            {
                GUILayout.MinWidth(Sz(56f)),
                GUILayout.ExpandWidth(false),
                GUILayout.MinHeight(Sz(22f))
            });
            GUI.enabled = true;
            GUILayout.EndHorizontal();
            // Reset is handled through sliderValue, so it goes through the same change check and write as
            // a slider move.
            if (resetPressed && configEntry != null)
                sliderValue = shownDefault;
            if (configEntry != null && sliderValue != shown)
            {
                configEntry.Value = sliderValue;
                // Only option 0, ConfigCornerRadius, triggers RebuildUIStyles on a single change.
                if (roundnessChoice == 0)
                    RebuildUIStyles();
            }
        }

        // Fills a rect with white, rounded by the given radius; one cached nine-slice style per radius.
        private void DrawRoundedFill(Rect rect, int radius)
        {
            // Drawing only happens on Repaint; no layout space is taken, so the caller supplies
            // the rect.
            if (Event.current.type != EventType.Repaint)
                return;
            // The radius is clamped to half the smaller side: a 40 x 20 rect with radius 15 uses
            // 10, and a radius of 0 or less draws a plain white square.
            int clamped = Mathf.Clamp(radius, 0, Mathf.FloorToInt(Mathf.Min(rect.width, rect.height) / 2f));
            if (clamped <= 0)
            {
                GUI.DrawTexture(rect, Texture2D.whiteTexture);
                return;
            }
            GUIStyle style;
            if (!roundedFillStyles.TryGetValue(clamped, out style))
            {
                // Each radius gets its own 64-pixel-square texture and a border equal to
                // the radius, so the corners keep their size while the middle stretches to the
                // rect.
                Texture2D texture = CreateRoundedTexture(64, 64, Color.white, clamped);
                style = new GUIStyle
                {
                    border = new RectOffset(clamped, clamped, clamped, clamped)
                };
                style.normal.background = texture;
                roundedFillStyles[clamped] = style;
            }
            // The cached style is white, so the colour comes from the caller's GUI.color.
            style.Draw(rect, GUIContent.none, false, false, false, false);
        }

        private void DestroyRoundedFills()
        {
            // Only textures made by DrawRoundedFill are in this cache, so destroying them here
            // does not touch shared skin textures.
            foreach (GUIStyle style in roundedFillStyles.Values)
            {
                if (style.normal.background != null)
                    Object.Destroy(style.normal.background);
            }
            // After clearing, the next DrawRoundedFill call builds new styles as needed.
            roundedFillStyles.Clear();
        }

        // --- color picker: square vs triangle gradient ------------------------
        private static bool TriangleShape
        {
            // When the config entry is missing, the picker stays square.
            get { return ConfigColorPickerTriangle != null && ConfigColorPickerTriangle.Value; }
        }
        // Button that swaps the color picker's gradient shape; the toggle itself
        // is applied in ApplyPickerShape on the layout pass.
        private static void DrawPickerShapeButton()
        {
            GUIStyle buttonStyle = flatButtonStyle ?? GUI.skin.button;
            // The label names the shape that a click switches to.
            string label = TriangleShape ? Tr("Square") : Tr("Triangle");
            float width = Mathf.Max(Sz(70f), buttonStyle.CalcSize(new GUIContent(label)).x + 14f);
            if (GUILayout.Button(label, buttonStyle, new GUILayoutOption[]
            {
                GUILayout.Width(width),
                GUILayout.MinHeight(Sz(22f))
            }))
                pickerShapePending = true;
        }
        // Layout-pass half of the shape toggle. Resets pickerDrag too, so a drag
        // in progress does not carry over to the other shape.
        private void ApplyPickerShape()
        {
            if (Event.current.type != EventType.Layout || !pickerShapePending)
                return;
            // The flag is cleared first, so one click flips the shape once.
            pickerShapePending = false;
            pickerDrag = 0;
            if (ConfigColorPickerTriangle != null)
                ConfigColorPickerTriangle.Value = !ConfigColorPickerTriangle.Value;
        }
    }
}
