/*
 * Draws the lobby-log part of the settings menu and the opacity and colour-picker controls. Log
 * data is read by RefreshLogs, which fills the shared static fields logFolders, logText and
 * logShownLines; the drawing methods only read those fields. The floating lobby list and the
 * dropdown choice lists record a click in a "Picked" or "pending" field, and the owning draw
 * method applies it on a later Layout event, so a layout pass and its repaint see the same set of
 * controls. Opacity values live either in float config entries or in the alpha channel of colour
 * entries, and colour changes are followed by RebuildUIStyles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin
    {
        /// <summary>
        /// Draws the lobby chooser, the file-type chips, the Refresh, Open folder and Export
        /// buttons, the export status, the log viewer and the privacy box, in that order.
        /// </summary>
        private void DrawLogsCategory()
        {
            DrawHeading(Tr("Lobby logs"));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

            // The log is re-read automatically once the time stored by the last RefreshLogs call
            // has passed, so an open panel picks up new lines about every three seconds.
            if (Time.realtimeSinceStartup >= logNextRefresh)
            {
                RefreshLogs(false);
            }

            // A lobby was chosen in the floating list.
            if (logListPicked >= 0)
            {
                // The pick comes from DrawLogListContent in a separate window. An index past the
                // end, left from an older folder list, is ignored, and picking the lobby already
                // shown skips a needless re-read.
                if (logListPicked < logFolders.Length && logListPicked != logFolderIndex)
                {
                    logFolderIndex = logListPicked;
                    RefreshLogs(true);
                }

                // The pick is cleared in every case so it is applied only once.
                logListPicked = -1;
            }

            if (logFolders.Length == 0)
            {
                GUILayout.Label(Tr("No lobby logs yet. A log is created when you join a lobby."), MenuLabel);
            }
            else
            {
                GUILayout.Label(Tr("Lobby:"), MenuLabel);
                // The index is clamped because logFolders can shrink between refreshes. The common
                // "LobbyLog " prefix is stripped from the folder name for display.
                string lobbyName = Path.GetFileName(logFolders[Mathf.Clamp(logFolderIndex, 0, logFolders.Length - 1)]).Replace("LobbyLog ", "");
                if (GUILayout.Button((logListOpen ? "▲ " : "▼ ") + lobbyName, chipActiveStyle ?? GUI.skin.button, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(24f))))
                {
                    logListOpen = !logListOpen;
                }

                // GUILayoutUtility.GetLastRect only gives the real button rectangle during
                // Repaint. The position is converted to screen coordinates because the floating
                // list is a separate window that is drawn outside this layout.
                if (Event.current.type == EventType.Repaint)
                {
                    Rect anchorRect = GUILayoutUtility.GetLastRect();
                    logListAnchor = GUIUtility.GUIToScreenPoint(new Vector2(anchorRect.x, anchorRect.yMax));
                    logListWidth = anchorRect.width;
                }

                GUILayout.Space(4f);
                // The chip order matches the order of LogFileNames, because logFileIndex indexes
                // that array directly in RefreshLogs.
                string[] fileChoices = new string[] { Tr("Lobby log"), Tr("Unity log"), Tr("BepInEx log") };
                int choice = DrawChipFlow(fileChoices, logFileIndex, windowRect.width - 90f, 3);
                // A negative result means no chip was clicked this pass.
                if (choice >= 0 && choice != logFileIndex)
                {
                    logFileIndex = choice;
                    RefreshLogs(true);
                }
            }

            GUILayout.Space(4f);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(Tr("Refresh"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(80f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
            {
                RefreshLogs(true);
            }

            if (GUILayout.Button(Tr("Open folder"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(100f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
            {
                OpenLogFolder();
            }

            // Export is offered only when at least one lobby folder exists, and it exports the
            // lobby currently shown in the dropdown.
            if (logFolders.Length > 0 && GUILayout.Button(Tr("Export copy"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(100f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
            {
                ExportLobbyLog(logFolders[Mathf.Clamp(logFolderIndex, 0, logFolders.Length - 1)]);
            }

            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            SearchMark("Refresh");
            SearchMark("Open folder");
            SearchMark("Export copy");

            // exportStatus stays empty until the first export attempt, so this row appears only
            // after one.
            if (exportStatus.Length > 0)
            {
                GUILayout.Space(2f);
                GUILayout.BeginHorizontal();
                // exportFolder is set only by a successful export. A failed export leaves it
                // unchanged, so the button still shows if an earlier export worked.
                if (exportFolder != null && GUILayout.Button(Tr("Open shared folder"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(150f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    OpenFolder(LogExport.SharedDirectory);
                }

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Label(exportStatus, LogTextStyle());
            }

            if (logFolders.Length > 0)
            {
                GUILayout.Label(Tr("Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."), MenuLabel);
            }

            GUILayout.EndVertical();

            if (logFolders.Length > 0)
            {
                // The viewer is skipped entirely when there are no lobby folders, leaving the "No
                // lobby logs yet" message as the only content.
                DrawLogViewer();
            }

            DrawLogPrivacy();
        }

        // The floating list of lobbies, drawn above the whole menu.
        private void DrawLogListWindow()
        {
            // ESC closes the list as well.
            if (logListClosePending && Event.current.type == EventType.Layout)
            {
                // The flag is consumed on Layout so the list disappears between frames rather than
                // between a layout pass and its repaint, which would give IMGUI mismatched
                // controls.
                logListClosePending = false;
                logListOpen = false;
            }

            // The list only exists for this page and category pair and when there is something to
            // list. In any other state the open flag is cleared so the list does not pop up again
            // when the user returns.
            bool open = currentPage == 1 && settingsCategory == 6 && logFolders.Length > 0;
            if (!open)
            {
                logListOpen = false;
            }
            else if (logListOpen && logListWidth >= 1f)
            {
                int visible = Mathf.Min(logFolders.Length, LogListMaxEntries);
                // Worked height: if Sz returned its input, five rows give 5 × 27 + 16 = 151, which
                // is under the 220 cap.
                float height = Mathf.Min(visible * (Sz(24f) + 3f) + Sz(16f), Sz(220f));
                Rect rect = new Rect(logListAnchor.x, logListAnchor.y + 2f, logListWidth, height);
                // The height is cut to stop 4 pixels above the bottom of the screen, but it is
                // never allowed below Sz(60), so a button near the bottom edge still gets a usable
                // list.
                rect.height = Mathf.Max(Sz(60f), Mathf.Min(rect.height, Screen.height - rect.y - 4f));

                if (EscapePressed())
                {
                    logListClosePending = true;
                }
                else if (MousePressed(out Vector2 pressMouse) && !rect.Contains(pressMouse))
                {
                    // A click on the dropdown button itself is left to its own toggle.
                    Rect buttonRect = new Rect(logListAnchor.x, logListAnchor.y - Sz(30f), logListWidth, Sz(30f));
                    if (!buttonRect.Contains(pressMouse))
                    {
                        logListClosePending = true;
                    }
                }

                GUI.Window(LogListWindowId, rect, DrawLogListContent, GUIContent.none, windowStyle ?? GUI.skin.window);
                // The list is raised on every call so the main menu window cannot cover it.
                GUI.BringWindowToFront(LogListWindowId);
            }
        }

        /// <summary>
        /// Lists at most LogListMaxEntries lobbies, taken from the start of logFolders (the highest
        /// names in ordinal order, after the sort in RefreshLogs). A click only records
        /// logListPicked, and DrawLogsCategory applies it.
        /// </summary>
        private static void DrawLogListContent(int windowId)
        {
            int visible = Mathf.Min(logFolders.Length, LogListMaxEntries);
            logListScroll = GUILayout.BeginScrollView(logListScroll, false, false, GUIStyle.none, GUI.skin.verticalScrollbar, GUILayout.ExpandHeight(true));
            for (int i = 0; i < visible; i++)
            {
                // The lobby currently shown uses the active chip style. If that style is null, the
                // default button style is used.
                GUIStyle rowStyle = (i == logFolderIndex ? chipActiveStyle : chipStyle) ?? GUI.skin.button;
                string name = Path.GetFileName(logFolders[i]).Replace("LobbyLog ", "");
                if (GUILayout.Button(name, rowStyle, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(24f))))
                {
                    logListPicked = i;
                    logListOpen = false;
                }
            }

            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Shows the text already loaded by RefreshLogs. The heading uses logShownLines, which
        /// ReadLogTail may have cut below the number of lines in the file.
        /// </summary>
        private void DrawLogViewer()
        {
            DrawHeading(Tr("Showing the last {0} line(s)", logShownLines));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // Streamer mode hides the log text but still shows the heading with its line count.
            if (StreamerOn)
            {
                GUILayout.Label(Tr("Hidden while streamer mode is on."), MenuLabel);
            }
            else if (logText.Length == 0)
            {
                // An empty lobby log (index 0) means the file has no lines yet. For the other two
                // files, RefreshLogs also leaves logText empty when the file does not exist, which
                // the message puts down to a config switch.
                GUILayout.Label(logFileIndex == 0 ? Tr("This log is empty.") : Tr("This log was not written (it can be switched off in the config)."), MenuLabel);
            }
            else
            {
                GUILayout.Label(logText, LogTextStyle());
            }

            GUILayout.EndVertical();
        }

        private void DrawLogPrivacy()
        {
            DrawHeading(Tr("Log privacy"));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

            // A missing config entry draws the toggle as off and the result is then discarded.
            // When the entry exists, the toggle's state is written back on every pass.
            bool clean = DrawCustomToggle(ConfigCleanLogs != null && ConfigCleanLogs.Value, Tr("Remove my Windows user name and IP addresses from logs"));
            if (ConfigCleanLogs != null)
            {
                ConfigCleanLogs.Value = clean;
            }

            GUILayout.Space(4f);
            GUILayout.Label(Tr("Keep lobby logs for:"), MenuLabel);
            SearchMark("Keep lobby logs for:");
            if (ConfigKeepLogDays != null)
            {
                string[] dayChoices = new string[] { Tr("Forever"), Tr("1 day"), Tr("3 days"), Tr("7 days"), Tr("30 days") };
                // IndexOf returns -1 when the stored day count is not one of KeepLogDayChoices, so
                // no chip is highlighted until the user picks one. dayChoices must stay
                // index-aligned with KeepLogDayChoices.
                int current = Array.IndexOf(KeepLogDayChoices, ConfigKeepLogDays.Value);
                int choice = DrawChipFlow(dayChoices, current, windowRect.width - 90f, 3);
                if (choice >= 0 && choice != current)
                {
                    ConfigKeepLogDays.Value = KeepLogDayChoices[choice];
                }
            }

            GUILayout.Label(Tr("Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."), MenuLabel);
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Runs LogExport.Export on the chosen lobby folder and turns the result into the status
        /// line. Any exception becomes a visible message plus a warning in the Unity log, so a
        /// failed export never breaks the menu.
        /// </summary>
        private static void ExportLobbyLog(string lobbyFolder)
        {
            try
            {
                string export = LogExport.Export(lobbyFolder);
                exportFolder = export;
                // Only the file name of the returned path is shown, prefixed with the shared
                // folder's relative path, so the status line does not show the full local path.
                exportStatus = Tr("Saved: {0}", "BSWLobbyLogs/Shared/" + Path.GetFileName(export));
            }
            catch (Exception ex)
            {
                exportStatus = Tr("Could not export: {0}", ex.Message);
                Debug.LogWarning("[BadScoutWatcher] Log export failed: " + ex.Message);
            }
        }

        private static void OpenFolder(string target)
        {
            try
            {
                Directory.CreateDirectory(target);
                Application.OpenURL("file:///" + target.Replace('\\', '/'));
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[BadScoutWatcher] Could not open the folder: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a cached copy of MenuLabel with rich text off, so markup-like text in logs is
        /// shown literally, and word wrap on. The copy is rebuilt whenever MenuLabel refers to a
        /// different style object, for example after the styles are rebuilt.
        /// </summary>
        private static GUIStyle LogTextStyle()
        {
            GUIStyle source = MenuLabel;
            if (logTextStyle == null || logTextSource != source)
            {
                logTextSource = source;
                logTextStyle = new GUIStyle(source) { richText = false, wordWrap = true };
            }

            return logTextStyle;
        }

        // Reading is throttled by timestamp rather than frames, so an OnGUI pass that Unity runs twice per
        // frame cannot read the file twice.
        private static void RefreshLogs(bool force)
        {
            // The next refresh time is set before any file access, so even a failing read waits
            // another three seconds instead of retrying on every GUI pass.
            logNextRefresh = Time.realtimeSinceStartup + 3f;
            try
            {
                string lobbiesDir = LobbyLogger.LogDirectory;
                logFolders = Directory.Exists(lobbiesDir)
                    ? Directory.GetDirectories(lobbiesDir, "LobbyLog *").OrderByDescending(d => Path.GetFileName(d), StringComparer.Ordinal).ToArray()
                    : new string[0];
                // If the list shrank, a stale index falls back to the first folder rather than
                // being clamped to the last one.
                if (logFolderIndex >= logFolders.Length)
                {
                    logFolderIndex = 0;
                }

                // Text and line count are cleared first, so every early return below leaves the
                // viewer empty rather than showing the previous file.
                logText = "";
                logShownLines = 0;
                if (logFolders.Length == 0)
                {
                    return;
                }

                // logFileIndex is clamped before indexing LogFileNames, so an out-of-range chip
                // index reads the nearest valid file.
                string file = Path.Combine(logFolders[logFolderIndex], LogFileNames[Mathf.Clamp(logFileIndex, 0, LogFileNames.Length - 1)]);
                if (!File.Exists(file))
                {
                    return;
                }

                logText = ReadLogTail(file, out logShownLines);
            }
            catch (Exception ex)
            {
                logText = "";
                Debug.LogWarning("[BadScoutWatcher] Could not read the lobby logs: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads at most the last 96 KiB of the file and returns the final lines that fit within
        /// LogMaxLines and LogMaxChars. The number of returned lines goes to lineCount.
        /// </summary>
        private static string ReadLogTail(string path, out int lineCount)
        {
            string text;
            // Sharing ReadWrite and Delete lets the file be read while another writer still holds
            // it open or while it is being deleted.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                long start = Math.Max(0L, stream.Length - LogReadBytes);
                stream.Seek(start, SeekOrigin.Begin);
                // The cast is within range because the buffer never exceeds 96 KiB. The decode
                // uses the count actually read, which may be smaller than the buffer.
                byte[] bytes = new byte[(int)(stream.Length - start)];
                int count = stream.Read(bytes, 0, bytes.Length);
                text = Encoding.UTF8.GetString(bytes, 0, count);
                // When reading starts mid-file, the first line is almost surely cut off, so
                // everything up to the first newline is dropped. If the whole chunk has no
                // newline, it is kept as it is.
                if (start > 0L)
                {
                    int firstBreak = text.IndexOf('\n');
                    if (firstBreak >= 0)
                    {
                        text = text.Substring(firstBreak + 1);
                    }
                }
            }

            // Windows line endings lose their '\r', and blank lines are dropped before counting,
            // so they never use up the line or character budget.
            List<string> lines = text.Split('\n').Select(line => line.TrimEnd('\r')).Where(line => line.Length > 0).ToList();
            if (lines.Count > LogMaxLines)
            {
                lines = lines.GetRange(lines.Count - LogMaxLines, LogMaxLines);
            }

            StringBuilder shown = new StringBuilder();
            int shownChars = 0;
            int shownLines = 0;
            // Counts lines back from the end, each costing its length plus one for the newline,
            // until the next one would exceed LogMaxChars. At least one line is always kept, even
            // if it alone is too long. Example: if LogMaxChars were 50 and the last two lines had
            // 20 and 30 characters, the last costs 31, adding the previous one makes 52, so only
            // one line is shown.
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                int cost = lines[i].Length + 1;
                if (shownChars + cost > LogMaxChars && shownLines > 0)
                {
                    break;
                }

                shownChars += cost;
                shownLines++;
            }

            // The kept lines are the last shownLines lines, appended in their original order.
            for (int i = lines.Count - shownLines; i < lines.Count; i++)
            {
                shown.Append(lines[i]).Append('\n');
            }

            lineCount = shownLines;
            return shown.ToString().TrimEnd('\n');
        }

        private static void OpenLogFolder()
        {
            try
            {
                // Opens the selected lobby's folder when the index is valid. Otherwise it opens
                // the root log directory, which is created if it is missing.
                string folder = logFolders.Length > 0 && logFolderIndex < logFolders.Length ? logFolders[logFolderIndex] : LobbyLogger.LogDirectory;
                Directory.CreateDirectory(folder);
                Application.OpenURL("file:///" + folder.Replace('\\', '/'));
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[BadScoutWatcher] Could not open the log folder: " + ex.Message);
            }
        }

        /// <summary>
        /// Translated display names, index-aligned with OpacityNames and with the choice numbers
        /// used by OpacityValueAndDefault and ResetOpacity.
        /// </summary>
        private static string[] OpacityShownNames()
        {
            string[] shown = new string[OpacityNames.Length];
            for (int i = 0; i < shown.Length; i++) shown[i] = Tr(OpacityNames[i]);
            return shown;
        }

        /// <summary>
        /// Choices 0 to 3 read a float config entry. Choice 4 reads the alpha of ConfigBgColor, and
        /// any other choice reads the alpha of ConfigBubbleColor.
        /// </summary>
        private static void OpacityValueAndDefault(int choice, out float value, out float defaultValue)
        {
            ConfigEntry<float> entry = null;
            switch (choice)
            {
                case 0: entry = ConfigBannerBgOpacity; break;
                case 1: entry = ConfigBannerTextOpacity; break;
                case 2: entry = ConfigOverlayBgOpacity; break;
                case 3: entry = ConfigOverlayTextOpacity; break;
            }

            if (entry != null)
            {
                value = entry.Value;
                // If the stored default is not a float, the current value is used as the default,
                // so that entry never counts as changed.
                defaultValue = entry.DefaultValue is float d ? d : value;
            }
            else
            {
                ConfigEntry<UnityEngine.Color> color = choice == 4 ? ConfigBgColor : ConfigBubbleColor;
                // A missing colour entry reports an alpha of 1 with the same default, so it is
                // also treated as unchanged.
                value = color != null ? color.Value.a : 1f;
                defaultValue = color != null && color.DefaultValue is UnityEngine.Color c ? c.a : value;
            }
        }

        /// <summary>
        /// Writes defaultValue back to the entry that OpacityValueAndDefault reads for the same
        /// choice. Missing entries are skipped.
        /// </summary>
        private void ResetOpacity(int choice, float defaultValue)
        {
            switch (choice)
            {
                case 0: if (ConfigBannerBgOpacity != null) ConfigBannerBgOpacity.Value = defaultValue; break;
                case 1: if (ConfigBannerTextOpacity != null) ConfigBannerTextOpacity.Value = defaultValue; break;
                case 2: if (ConfigOverlayBgOpacity != null) ConfigOverlayBgOpacity.Value = defaultValue; break;
                case 3: if (ConfigOverlayTextOpacity != null) ConfigOverlayTextOpacity.Value = defaultValue; break;
                default:
                {
                    ConfigEntry<UnityEngine.Color> color = choice == 4 ? ConfigBgColor : ConfigBubbleColor;
                    if (color != null)
                    {
                        Color c = color.Value;
                        // Only the alpha is replaced, so the user's chosen hue stays. Styles are
                        // rebuilt because they hold copies of the colour values.
                        color.Value = new Color(c.r, c.g, c.b, defaultValue);
                        RebuildUIStyles();
                    }

                    break;
                }
            }
        }

        private void DrawOpacityControls()
        {
            // A pick from the opacity dropdown is applied only on Layout, and a pick past the end
            // of OpacityNames is dropped.
            if (Event.current.type == EventType.Layout && opacityList.Picked >= 0)
            {
                if (opacityList.Picked < OpacityNames.Length) opacityChoice = opacityList.Picked;
                opacityList.Picked = -1;
            }

            opacityChoice = Mathf.Clamp(opacityChoice, 0, OpacityNames.Length - 1);
            string[] shownNames = OpacityShownNames();
            GUILayout.Label(Tr("Opacity"), MenuLabel);
            SearchMark("Opacity");
            GUILayout.BeginHorizontal();
            DrawChoice(opacityList, shownNames, opacityChoice, true);
            GUIStyle action = flatButtonStyle ?? GUI.skin.button;
            string resetAll = Tr("Reset all");
            float resetWidth = Mathf.Max(Sz(70f), action.CalcSize(new GUIContent(resetAll)).x + 16f);
            bool anyChanged = false;
            for (int i = 0; i < OpacityNames.Length; i++)
            {
                OpacityValueAndDefault(i, out float chosen, out float def);
                // The 0.004 tolerance keeps small float differences left by slider movement from
                // counting as a change.
                if (Mathf.Abs(chosen - def) > 0.004f)
                {
                    anyChanged = true;
                }
            }

            bool resetAllClick;
            // Reset all is greyed out when nothing differs from its default. GUI.enabled is
            // restored right after so later controls are not disabled too.
            GUI.enabled = anyChanged;
            resetAllClick = GUILayout.Button(resetAll, action, GUILayout.Width(resetWidth), GUILayout.MinHeight(Sz(24f)));
            GUI.enabled = true;
            GUILayout.EndHorizontal();
            if (resetAllClick)
            {
                // Each choice is reset to the default read for it, so float entries and colour
                // alphas are reset together.
                for (int i = 0; i < OpacityNames.Length; i++)
                {
                    OpacityValueAndDefault(i, out float chosen, out float def);
                    ResetOpacity(i, def);
                }
            }

            sliderLabelWidth = WidestLabel(shownNames);
            // The slider row is stacked when the label, the fixed slider and value widths, the
            // reset button and the padding together exceed the usable window width.
            sliderStacked = sliderLabelWidth + Sz(90f) + Sz(48f) + resetWidth + 36f > windowRect.width - 24f;

            switch (opacityChoice)
            {
                case 0:
                    // Background opacities may go down to 0. Text opacities stop at 0.2, so text
                    // never fades out fully.
                    DrawOpacitySlider(shownNames[0], ConfigBannerBgOpacity, 0f);
                    break;
                case 1:
                    DrawOpacitySlider(shownNames[1], ConfigBannerTextOpacity, 0.2f);
                    break;
                case 2:
                    DrawOpacitySlider(shownNames[2], ConfigOverlayBgOpacity, 0f);
                    break;
                case 3:
                    DrawOpacitySlider(shownNames[3], ConfigOverlayTextOpacity, 0.2f);
                    break;
                case 4:
                {
                    Color bg = ConfigBgColor != null ? ConfigBgColor.Value : Color.black;
                    float a = DrawSliderRow(shownNames[4], bg.a, 0.1f, 1f, 0.95f);
                    // The colour is written back only when the slider moved more than 0.005, so
                    // styles are not rebuilt on every pass.
                    if (ConfigBgColor != null && Mathf.Abs(a - bg.a) > 0.005f)
                    {
                        ConfigBgColor.Value = new Color(bg.r, bg.g, bg.b, a);
                        RebuildUIStyles();
                    }

                    break;
                }
                // Because opacityChoice is clamped above, this branch is the last entry, the
                // bubble colour. The fallback colour is only used for display when the entry is
                // missing.
                default:
                {
                    Color bubble = ConfigBubbleColor != null ? ConfigBubbleColor.Value : new Color(0.18f, 0.18f, 0.22f, 0.9f);
                    float a = DrawSliderRow(shownNames[5], bubble.a, 0.1f, 1f, 0.9f);
                    if (ConfigBubbleColor != null && Mathf.Abs(a - bubble.a) > 0.005f)
                    {
                        ConfigBubbleColor.Value = new Color(bubble.r, bubble.g, bubble.b, a);
                        RebuildUIStyles();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// PickerGroupFirst holds each group's first target index plus one closing entry, so group
        /// g covers indices from PickerGroupFirst[g] up to, but not including, PickerGroupFirst[g +
        /// 1]. Example: with starts 0, 4, 9, target 6 is in group 1. A target outside every range
        /// falls back to group 0.
        /// </summary>
        private static int PickerGroupOf(int target)
        {
            for (int g = 0; g < PickerGroups.Length; g++)
            {
                if (target >= PickerGroupFirst[g] && target < PickerGroupFirst[g + 1])
                {
                    return g;
                }
            }

            return 0;
        }

        /// <summary>
        /// Builds the dropdown labels for one group. When a target's full name starts with the
        /// group name and a space, that prefix is removed, so "G Name" in group G is shown as
        /// "Name"; other names are shown whole. The label is then translated.
        /// </summary>
        private static string[] PickerTargetShortNames(int group)
        {
            int first = PickerGroupFirst[group];
            int end = PickerGroupFirst[group + 1];
            string[] names = new string[end - first];
            for (int t = first; t < end; t++)
            {
                string full = PickerTargetNames[t];
                string prefix = PickerGroups[group] + " ";
                string shown = full.StartsWith(prefix, StringComparison.Ordinal) ? full.Substring(prefix.Length) : full;
                names[t - first] = Tr(shown);
            }

            return names;
        }

        // ---- Color picker navigation -------------------------------------------------------------------
        // "Detailed" shows the grouped dropdowns and the Reset buttons. The choice is saved with the other settings.

        private static void ResetPickerColor(int target)
        {
            ConfigEntry<UnityEngine.Color> entry = PickerEntry(target);
            if (entry != null && entry.DefaultValue is UnityEngine.Color def)
            {
                entry.Value = def;
            }
        }

        /// <summary>
        /// A missing config entry counts as detailed mode.
        /// </summary>
        private static bool PickerSimple => ConfigPickerSimple != null && ConfigPickerSimple.Value;

        /// <summary>
        /// The label names the mode the click switches to. The click only sets pickerModePending,
        /// and DrawPickerTargetBar flips the setting on the next Layout event.
        /// </summary>
        private static void DrawPickerModeButton()
        {
            GUIStyle action = flatButtonStyle ?? GUI.skin.button;
            string label = PickerSimple ? Tr("Detailed") : Tr("Simple");
            float width = Mathf.Max(Sz(70f), action.CalcSize(new GUIContent(label)).x + 14f);
            if (GUILayout.Button(label, action, GUILayout.Width(width), GUILayout.MinHeight(Sz(22f))))
            {
                pickerModePending = true;
            }
        }

        private void DrawPickerTargetBar()
        {
            // The mode is flipped on Layout so the switch between simple and detailed controls
            // never happens between a layout pass and its repaint. Open lists, pending picks and
            // an armed Reset all are cleared so none of them carry over into the other mode.
            if (Event.current.type == EventType.Layout && pickerModePending)
            {
                pickerModePending = false;
                if (ConfigPickerSimple != null)
                {
                    ConfigPickerSimple.Value = !ConfigPickerSimple.Value;
                }

                foreach (ChoiceListState openList in pickerLists)
                {
                    openList.Open = false;
                    openList.Picked = -1;
                }

                pickerResetAllArmed = false;
            }

            if (PickerSimple)
            {
                DrawPickerSimple();
                return;
            }

            if (Event.current.type == EventType.Layout)
            {
                // Applies each group's dropdown pick on Layout. A pick past that group's size is
                // dropped. The picker is re-synced only when the selected target actually changes.
                for (int g = 0; g < PickerGroups.Length; g++)
                {
                    int picked = pickerLists[g].Picked;
                    if (picked < 0)
                    {
                        continue;
                    }

                    pickerLists[g].Picked = -1;
                    int count = PickerGroupFirst[g + 1] - PickerGroupFirst[g];
                    if (picked >= count)
                    {
                        continue;
                    }

                    pickerGroupChoice[g] = picked;
                    if (pickerTarget != PickerGroupFirst[g] + picked)
                    {
                        pickerTarget = PickerGroupFirst[g] + picked;
                        SyncPickerFromSelectedColor();
                    }
                }
            }

            int activeGroup = PickerGroupOf(pickerTarget);
            // The active group's dropdown is kept pointing at pickerTarget, while the other groups
            // keep their own last choice.
            pickerGroupChoice[activeGroup] = pickerTarget - PickerGroupFirst[activeGroup];
            GUIStyle action = flatButtonStyle ?? GUI.skin.button;
            string reset = Tr("Reset");
            // An armed Reset all expires two seconds after the first click.
            if (pickerResetAllArmed && Time.realtimeSinceStartup > pickerResetAllUntil)
            {
                pickerResetAllArmed = false;
            }

            // Measured against the settings font.
            float labelWidth = Sz(70f);
            foreach (string groupName in PickerGroups)
            {
                labelWidth = Mathf.Max(labelWidth, MenuLabel.CalcSize(new GUIContent(Tr(groupName))).x + 10f);
            }

            // Labels are measured with MenuLabel, at least Sz(70) wide, and capped at a quarter of
            // the window so the dropdowns keep room.
            labelWidth = Mathf.Min(labelWidth, windowRect.width * 0.25f);
            float resetWidth = Mathf.Clamp(action.CalcSize(new GUIContent(reset)).x + 16f, Sz(56f), windowRect.width * 0.2f);
            float resetAllWidth = Mathf.Clamp(Mathf.Max(action.CalcSize(new GUIContent(Tr("Reset all"))).x, action.CalcSize(new GUIContent(Tr("Click again"))).x) + 16f, Sz(70f), windowRect.width * 0.28f);
            for (int g = 0; g < PickerGroups.Length; g++)
            {
                int first = PickerGroupFirst[g];
                int count = PickerGroupFirst[g + 1] - first;
                GUILayout.BeginHorizontal();
                GUILayout.Label(Tr(PickerGroups[g]), MenuLabel, GUILayout.Width(labelWidth), GUILayout.MinHeight(Sz(24f)));
                DrawChoice(pickerLists[g], PickerTargetShortNames(g), pickerGroupChoice[g], g == activeGroup);
                // Reset acts on the target shown in this row's dropdown, which can belong to a
                // group other than the active one.
                int target = first + Mathf.Clamp(pickerGroupChoice[g], 0, count - 1);
                if (GUILayout.Button(reset, action, GUILayout.Width(resetWidth), GUILayout.MinHeight(Sz(24f))))
                {
                    ResetPickerColor(target);
                    pickerResetAllArmed = false;
                    // Styles are rebuilt only for targets that PickerNeedsStyleRebuild reports.
                    // The picker is then re-synced so it shows the restored colour.
                    if (PickerNeedsStyleRebuild(target))
                    {
                        RebuildUIStyles();
                    }

                    SyncPickerFromSelectedColor();
                }

                if (count > 1)
                {
                    // Reset all needs two clicks on the same group: the first arms it for two
                    // seconds, and the second resets every target in the group. Arming another
                    // group moves the arm to that group.
                    bool armed = pickerResetAllArmed && pickerResetAllGroup == g;
                    if (GUILayout.Button(armed ? Tr("Click again") : Tr("Reset all"), action, GUILayout.Width(resetAllWidth), GUILayout.MinHeight(Sz(24f))))
                    {
                        if (armed)
                        {
                            pickerResetAllArmed = false;
                            for (int t = first; t < first + count; t++)
                            {
                                ResetPickerColor(t);
                            }

                            // After a whole-group reset, styles are rebuilt only for group 0. The
                            // other groups are reset without a rebuild.
                            if (g == 0)
                            {
                                RebuildUIStyles();
                            }

                            SyncPickerFromSelectedColor();
                        }
                        else
                        {
                            pickerResetAllArmed = true;
                            pickerResetAllGroup = g;
                            pickerResetAllUntil = Time.realtimeSinceStartup + 2f;
                        }
                    }
                }
                else
                {
                    // Groups with a single target get a gap of the same width instead of Reset
                    // all, so the columns line up.
                    GUILayout.Space(resetAllWidth + 4f);
                }

                GUILayout.EndHorizontal();
                GUILayout.Space(2f);
            }
        }

        /// <summary>
        /// Translated group names, index-aligned with PickerGroups.
        /// </summary>
        private static string[] PickerGroupNames()
        {
            string[] names = new string[PickerGroups.Length];
            for (int i = 0; i < names.Length; i++) names[i] = Tr(PickerGroups[i]);
            return names;
        }
    }
}
