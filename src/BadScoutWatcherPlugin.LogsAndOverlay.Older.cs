/*
 * Draws the in-game lobby log viewer, the always-on player danger overlay and the General settings
 * page, and binds the overlay's config entries. The settings page picks what to draw by category
 * index. The log viewer rereads the lobby log folders at most every three seconds unless forced,
 * and keeps its folder list, selection and text in shared static fields. The overlay is rebuilt on
 * each GUI pass: DrawPlayerOverlay sorts the other players, sizes and clamps the panel, then hands
 * DrawOverlayContent to GUI.Window, and saves a dragged position to config only once the mouse is
 * released. Hotkey toggling and key capture share the listening flags, so a capture in progress
 * suppresses the toggles.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Drawn as settings category 7. Lists up to the six newest lobby folders as chips plus the
        /// three log kinds, then shows the tail of the chosen file; the second heading and box are
        /// skipped when no folder exists.
        /// </summary>
        private void DrawLogsCategory()
        {
            DrawHeading(Tr("Lobby logs"));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

            // RefreshLogs pushes logNextRefresh three seconds ahead, so while this page stays open
            // the list and text are reread at most every three seconds.
            if (Time.realtimeSinceStartup >= logNextRefresh)
                RefreshLogs(false);

            if (logFolders.Length == 0)
            {
                GUILayout.Label(Tr("No lobby logs yet. A log is created when you join a lobby."), MenuLabel);
            }
            else
            {
                GUILayout.Label(Tr("Lobby:"), MenuLabel);
                // Only the first six entries of the newest-first list get chips; older folders
                // cannot be picked here.
                int folderCount = Mathf.Min(6, logFolders.Length);
                string[] folderNames = new string[folderCount];
                for (int i = 0; i < folderCount; i++)
                    folderNames[i] = Path.GetFileName(logFolders[i]).Replace("LobbyLog ", "");
                // logFolderIndex is clamped for the highlight only; a pick that differs from the
                // stored index stores it and forces a reread of the newly chosen file.
                int pickedFolder = DrawChipFlow(folderNames, Mathf.Min(logFolderIndex, folderCount - 1), windowRect.width - 90f, 2);
                if (pickedFolder >= 0 && pickedFolder != logFolderIndex) { logFolderIndex = pickedFolder; RefreshLogs(true); }

                GUILayout.Space(4f);
                // The picked position is stored as logFileIndex, which RefreshLogs uses as the
                // index into LogFileNames.
                string[] fileNames = { Tr("Lobby log"), Tr("Unity log"), Tr("BepInEx log") };
                int pickedFile = DrawChipFlow(fileNames, logFileIndex, windowRect.width - 90f, 3);
                if (pickedFile >= 0 && pickedFile != logFileIndex) { logFileIndex = pickedFile; RefreshLogs(true); }
            }

            GUILayout.Space(4f);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(Tr("Refresh"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(80f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(OverlayDefaultX)))) RefreshLogs(true);
            if (GUILayout.Button(Tr("Open folder"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(100f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(OverlayDefaultX)))) OpenLogFolder();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();

            // Without folders there is nothing to show, so the second heading and text box are
            // left out.
            if (logFolders.Length == 0) return;

            DrawHeading(Tr("Showing the last {0} line(s)", logShownLines));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // logText is empty when the file is missing, holds only blank lines or failed to read;
            // the message is picked by file kind alone, index 0 being the lobby log.
            if (logText.Length == 0)
                GUILayout.Label(logFileIndex == 0
                    ? Tr("This log is empty.")
                    : Tr("This log was not written (it can be switched off in the config)."), MenuLabel);
            else
                GUILayout.Label(logText, LogTextStyle());
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Returns a cached copy of MenuLabel with rich text off and word wrap on, rebuilt whenever
        /// MenuLabel hands back a different style object, compared by reference.
        /// </summary>
        private static GUIStyle LogTextStyle()
        {
            GUIStyle baseStyle = MenuLabel;
            if (logTextStyle == null || logTextSource != baseStyle)
            {
                logTextSource = baseStyle;
                // Logs are prose, not markup - render it as-is and wrap long lines.
                logTextStyle = new GUIStyle(baseStyle) { richText = false, wordWrap = true };
            }
            return logTextStyle;
        }

        // Lists the lobby log folders, newest first, and reads the chosen file of the chosen folder.
        private static void RefreshLogs(bool force)
        {
            // Set before anything can fail, so a failing read still waits three seconds before the
            // next automatic try.
            logNextRefresh = Time.realtimeSinceStartup + 3f;
            try
            {
                string root = LobbyLogger.LogDirectory;
                // Folders are sorted by name in ordinal descending order, so names that sort by
                // time put the newest first; a missing root gives an empty list.
                logFolders = Directory.Exists(root)
                    ? Directory.GetDirectories(root, "LobbyLog *").OrderByDescending(d => Path.GetFileName(d), StringComparer.Ordinal).ToArray()
                    : new string[0];
                // A folder that disappeared can leave the stored index past the end; it then falls
                // back to the first, newest folder.
                if (logFolderIndex >= logFolders.Length) logFolderIndex = 0;

                // Cleared before the early returns so a missing folder or file leaves no text from
                // the previous selection on screen.
                logText = "";
                logShownLines = 0;
                if (logFolders.Length == 0) return;

                // logFileIndex is clamped to the bounds of LogFileNames before indexing.
                string path = Path.Combine(logFolders[logFolderIndex], LogFileNames[Mathf.Clamp(logFileIndex, 0, LogFileNames.Length - 1)]);
                if (!File.Exists(path)) return;
                logText = ReadLogTail(path, out logShownLines);
            }
            catch (Exception ex)
            {
                logText = "";
                Debug.LogWarning($"[BadScoutWatcher] Could not read the lobby logs: {ex.Message}");
            }
        }

        // Reads at most 96 KB from the end of the file, drops the partial first line, keeps the
        // newest LogMaxLines lines and shows as many of them as fit in LogMaxChars.
        private static string ReadLogTail(string path, out int lineCount)
        {
            string text;
            // FileShare.ReadWrite and Delete let the file be opened while another writer still has
            // it open or is removing it.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                // Reads only the last 98304 bytes: a 200000-byte file is read from offset 101696,
                // a smaller file from byte 0.
                long start = Math.Max(0L, stream.Length - 98304L);
                stream.Seek(start, SeekOrigin.Begin);
                var bytes = new byte[stream.Length - start];
                int read = stream.Read(bytes, 0, bytes.Length);
                text = Encoding.UTF8.GetString(bytes, 0, read);
                // A start past 0 can land inside a line or a multi-byte UTF-8 character, so
                // everything up to the first newline is dropped; a start at 0 keeps the first
                // line.
                if (start > 0)
                {
                    int cut = text.IndexOf('\n');
                    if (cut >= 0) text = text.Substring(cut + 1);
                }
            }
            // Splitting on \n and trimming a trailing \r handles both LF and CRLF endings; blank
            // lines are removed and do not count toward LogMaxLines.
            var kept = text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            // GetRange keeps the last LogMaxLines lines, which are the newest ones.
            if (kept.Count > LogMaxLines) kept = kept.GetRange(kept.Count - LogMaxLines, LogMaxLines);

            var sb = new StringBuilder();
            // chars counts each line plus its newline; used counts how many of the newest lines
            // fit.
            int chars = 0, used = 0;
            for (int i = kept.Count - 1; i >= 0; i--) // newest first, so they survive the character cap
            {
                int need = kept[i].Length + 1;
                // The used > 0 check keeps at least the newest line even when it alone exceeds
                // LogMaxChars. With a cap of 50 and line lengths 30, 20, 10 from oldest to newest,
                // the newest costs 11, the next brings it to 32, the last would make 63, so two
                // lines are shown.
                if (chars + need > LogMaxChars && used > 0) break;
                chars += need;
                used++;
            }
            // The chosen lines are appended oldest to newest, so the newest line ends up at the
            // bottom, and lineCount reports how many were shown.
            for (int i = kept.Count - used; i < kept.Count; i++) sb.Append(kept[i]).Append('\n');
            lineCount = used;
            return sb.ToString().TrimEnd('\n');
        }

        private static void OpenLogFolder()
        {
            try
            {
                // Opens the selected lobby folder, or the log root when there is no folder or the
                // index is out of range.
                string folder = logFolders.Length > 0 && logFolderIndex < logFolders.Length ? logFolders[logFolderIndex] : LobbyLogger.LogDirectory;
                // Creating the folder first lets Open folder work before any lobby has been
                // logged.
                Directory.CreateDirectory(folder);
                Application.OpenURL("file:///" + folder.Replace('\\', '/'));
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[BadScoutWatcher] Could not open the log folder: {ex.Message}");
            }
        }

        // Backing plate texture: a white rounded square with an anti-aliased edge.
        private static Texture2D PlatformPlate()
        {
            // Built once and cached in platformPlate.
            if (platformPlate != null) return platformPlate;

            int S = PlatformIconPixels;
            var px = new Color32[4096];
            float edgePx = OverlayBannerGap;
            for (int y = 0; y < S; y++)
            {
                for (int x = 0; x < S; x++)
                {
                    // The pixel centre is clamped into a square core from edgePx to 50 on each
                    // axis; inside the core dx and dy are zero, outside it they measure the offset
                    // from the nearest core point, which rounds the corners.
                    float cx = Mathf.Clamp(x + 0.5f, edgePx, 50f);
                    float cy = Mathf.Clamp(y + 0.5f, edgePx, 50f);
                    float dx = (x + 0.5f) - cx, dy = (y + 0.5f) - cy;
                    // distance is how far the pixel centre lies beyond a radius of edgePx around
                    // the core. Alpha is 255 half a pixel inside that edge, 128 exactly on it and
                    // 0 half a pixel outside, giving a one-pixel anti-aliased rim.
                    float distance = Mathf.Sqrt(dx * dx + dy * dy) - edgePx;
                    byte a = (byte)Mathf.RoundToInt(Mathf.Clamp01(0.5f - distance) * 255f);
                    px[y * S + x] = new Color32(255, 255, 255, a);
                }
            }

            // HideAndDontSave keeps the texture out of the hierarchy and away from unused-asset
            // unloading, so the cached reference stays usable.
            var tex = new Texture2D(S, S, TextureFormat.RGBA32, false) { filterMode = FilterMode.Bilinear, wrapMode = TextureWrapMode.Clamp, hideFlags = HideFlags.HideAndDontSave };
            platformPlate = tex;
            platformPlate.SetPixels32(px);
            platformPlate.Apply(false, false);
            return platformPlate;
        }

        // Lazily loads one bundled logo from an embedded raw RGBA file; the byte count is checked
        // before use. A logo that cannot be loaded is not tried again.
        private static Texture2D PlatformIcon(string key)
        {
            Texture2D cached;
            // The != null test also catches a cached texture that Unity has destroyed, which is
            // then loaded again.
            if (platformIcons.TryGetValue(key, out cached) && cached != null) return cached;
            if (platformIconsFailed.Contains(key)) return null;
            try
            {
                // The resource name is built from the key; a missing resource yields a null
                // stream, and the key ends up in the failed set.
                using (Stream stream = typeof(BadScoutWatcherPlugin).Assembly.GetManifestResourceStream("BadScoutWatcher.PlatformIcons." + key + ".rgba"))
                {
                    if (stream != null)
                    {
                        var raw = new byte[stream.Length];
                        int offset = 0;
                        // Stream.Read may return fewer bytes than asked for, so it loops until the
                        // buffer is full or the stream ends.
                        while (offset < raw.Length)
                        {
                            int read = stream.Read(raw, offset, raw.Length - offset);
                            if (read <= 0) { break; }
                            offset += read;
                        }
                        // Only a resource of exactly 16384 bytes becomes a texture; any other size
                        // is recorded as failed.
                        if (offset == 16384)
                        {
                            var tex = new Texture2D(PlatformIconPixels, PlatformIconPixels, TextureFormat.RGBA32, false)
                            {
                                filterMode = FilterMode.Bilinear,
                                wrapMode = TextureWrapMode.Clamp,
                                hideFlags = HideFlags.HideAndDontSave
                            };
                            // LoadRawTextureData takes the bytes as RGBA32 pixel data, and Apply
                            // uploads them without mipmaps and keeps the texture readable.
                            tex.LoadRawTextureData(raw);
                            tex.Apply(false, false);
                            platformIcons[key] = tex;
                            return tex;
                        }
                    }
                }
            }
            catch { /* fall through and give up for this platform */ }
            // Reached on a missing resource, a wrong size or an exception; later calls with this
            // key return null at once.
            platformIconsFailed.Add(key);
            return null;
        }

        // BepInEx entries for the player overlay. All of this is normal config (saved in the pack's
        // config file, editable from the mod manager) except the position, which is drag-state and
        // is saved the moment the drag ends rather than on every config write.
        private void BindOverlayConfig()
        {
            // Each Bind returns the entry already saved in the config file when one exists, and
            // otherwise creates it with the given default.
            ConfigOverlayEnabled = Config.Bind("Overlay", "Enabled", true, "Show the always-on player danger list (score on the left, name on the right).");
            // X and Y use -1 as the not-set value; DrawPlayerOverlay only adopts values of 0 or
            // more.
            ConfigOverlayX = Config.Bind("Overlay", "X", -1f, "Overlay left edge in pixels (-1 = default). Drag it while the menu is open.");
            ConfigOverlayY = Config.Bind("Overlay", "Y", -1f, "Overlay top edge in pixels (-1 = default). Drag it while the menu is open.");
            ConfigBannerEnabled = Config.Bind("Banner", "Enabled", true, "Show the warning banner when a player is flagged.");
            ConfigBannerKey = Config.Bind("Keybinds", "ToggleBanner", KeyCode.None, "Key that turns the warning banner on/off. None = no key.");
            ConfigOverlayKey = Config.Bind("Keybinds", "ToggleOverlay", KeyCode.None, "Key that turns the player overlay on/off. None = no key.");
            ConfigBannerBgColor = Config.Bind("Colors", "BannerBackground", new Color(0.07f, 0.04f, 0.05f, 1f), "Warning banner background colour (opacity is set separately).");
            ConfigBannerTitleColor = Config.Bind("Colors", "BannerTitle", Color.white, "Warning banner title colour.");
            ConfigBannerDetailColor = Config.Bind("Colors", "BannerDetail", new Color(1f, 0.82f, 0.82f, 1f), "Warning banner detail line colour.");
            ConfigBannerAccentColor = Config.Bind("Colors", "BannerAccent", new Color(1f, 0.23f, 0.23f, 1f), "Warning banner accent bar colour.");
            ConfigOverlayBgColor = Config.Bind("Colors", "OverlayBackground", new Color(0.06f, 0.06f, 0.08f, 1f), "Player overlay background colour (opacity is set separately).");
            ConfigOverlayTextColor = Config.Bind("Colors", "OverlayNames", Color.white, "Player overlay title and player-name colour.");
            ConfigOverlayAccentColor = Config.Bind("Colors", "OverlayAccent", new Color(POLL_INTERVAL, 0.85f, 0.95f, 1f), "Player overlay accent line colour.");
            // AcceptableValueRange limits the opacity values BepInEx accepts for these entries.
            ConfigBannerBgOpacity = Config.Bind("Opacity", "BannerBackground", 0.94f, new ConfigDescription("Warning banner background opacity.", new AcceptableValueRange<float>(0f, 1f)));
            ConfigBannerTextOpacity = Config.Bind("Opacity", "BannerText", 1f, new ConfigDescription("Warning banner text opacity.", new AcceptableValueRange<float>(POLL_INTERVAL, 1f)));
            ConfigOverlayBgOpacity = Config.Bind("Opacity", "OverlayBackground", 0.82f, new ConfigDescription("Player overlay background opacity.", new AcceptableValueRange<float>(0f, 1f)));
            ConfigOverlayTextOpacity = Config.Bind("Opacity", "OverlayText", 1f, new ConfigDescription("Player overlay text opacity.", new AcceptableValueRange<float>(POLL_INTERVAL, 1f)));
        }

        // Toggle hotkeys for the banner and the overlay.
        // Nothing fires while a bind is being captured.
        private void HandleOverlayHotkeys()
        {
            // While any bind is being captured, the pressed key belongs to CaptureOverlayKey, so
            // it must not also toggle a widget.
            if (listeningBannerKey || listeningOverlayKey || listeningLauncherKey) return;
            // KeyCode.None means no bind, and the null checks make this do nothing before
            // BindOverlayConfig has run.
            if (ConfigBannerKey != null && ConfigBannerKey.Value != KeyCode.None && Input.GetKeyDown(ConfigBannerKey.Value) && ConfigBannerEnabled != null)
                ConfigBannerEnabled.Value = !ConfigBannerEnabled.Value;
            if (ConfigOverlayKey != null && ConfigOverlayKey.Value != KeyCode.None && Input.GetKeyDown(ConfigOverlayKey.Value) && ConfigOverlayEnabled != null)
                ConfigOverlayEnabled.Value = !ConfigOverlayEnabled.Value;
        }

        // Key capture for any of the launcher/banner/overlay binds. Esc clears.
        private static void CaptureOverlayKey(Event e)
        {
            // Returns at once unless a capture is in progress.
            if (!(listeningBannerKey || listeningOverlayKey || listeningLauncherKey)) return;
            // Only KeyDown events with a real key code are taken; other events pass through
            // untouched.
            if (e.isKey && e.type == EventType.KeyDown && e.keyCode != KeyCode.None)
            {
                // Escape clears the bind to None instead of binding Escape itself.
                KeyCode bind = e.keyCode == KeyCode.Escape ? KeyCode.None : e.keyCode;
                // Every flag that is set receives the same key, and all three flags are then
                // cleared, so a capture ends after one key.
                if (listeningBannerKey && ConfigBannerKey != null) ConfigBannerKey.Value = bind;
                if (listeningOverlayKey && ConfigOverlayKey != null) ConfigOverlayKey.Value = bind;
                if (listeningLauncherKey && ConfigLauncherKey != null) ConfigLauncherKey.Value = bind;
                listeningBannerKey = false;
                listeningOverlayKey = false;
                listeningLauncherKey = false;
                // Use marks the event as consumed so later GUI code in this frame does not react
                // to the same key.
                e.Use();
            }
        }

        /// <summary>
        /// Moves the overlay to its default spot and writes -1 to both config entries, so a later
        /// load also starts at the default.
        /// </summary>
        internal static void ResetOverlayPosition()
        {
            overlayRect.x = OverlayDefaultX; overlayRect.y = OverlayDefaultY;
            if (ConfigOverlayX != null) ConfigOverlayX.Value = -1f;
            if (ConfigOverlayY != null) ConfigOverlayY.Value = -1f;
        }

        // Score colour for the overlay, from the highest tier to the lowest. 100 and above reads
        // magenta, 75-99 red.
        private static Color TierColor(int score)
        {
            if (score >= 100) return new Color32(255, 0, 255, 255);       // full (100)
            if (score >= 75)  return new Color32(255, 70, 70, 255);       // bad - soft red
            if (score >= 50)  return new Color32(255, 165, 0, 255);       // dicey - orange
            if (score >= 25)  return new Color32(90, 230, 90, 255);       // whatever - green
            // Everything under 25, negative values included, is off-white.
            return new Color32(217, 217, 230, 255);                       // clean - off-white
        }

        // Two-column, scroll-less overlay. The height is computed from the rows, the more line and
        // the header, and at most OverlayMaxRows players are listed.
        private void DrawPlayerOverlay()
        {
            // Nothing is drawn or saved while the overlay is switched off or its config entry is
            // not bound.
            if (ConfigOverlayEnabled == null || !ConfigOverlayEnabled.Value) return;

            // Adopt any saved position the first time.
            if (!overlayPositionLoaded)
            {
                // The flag is set once, so a saved position is read only on the first enabled
                // draw; after that the position lives in overlayRect.
                overlayPositionLoaded = true;
                if (ConfigOverlayX != null && ConfigOverlayX.Value >= 0f) overlayRect.x = ConfigOverlayX.Value;
                if (ConfigOverlayY != null && ConfigOverlayY.Value >= 0f) overlayRect.y = ConfigOverlayY.Value;
            }

            // Collect and sort the other players.
            overlayRows.Clear();
            foreach (var kvp in Players)
            {
                var pd = kvp.Value;
                // Null entries and the local player are left out; an entry without a NetPlayer is
                // kept.
                if (pd == null || (pd.NetPlayer != null && pd.NetPlayer.IsLocal)) continue;
                overlayRows.Add(pd);
            }
            overlayRows.Sort((a, b) => {
                // Host and trusted players count as -1, so they sort below every scored player;
                // equal scores fall back to the name.
                int sa = (IsPlayerHost(a) || a.IsTrusted) ? -1 : a.ThreatScore;
                int sb = (IsPlayerHost(b) || b.IsTrusted) ? -1 : b.ThreatScore;
                int byScore = sb.CompareTo(sa); // highest score first
                // Ties break by name ignoring case, so players with equal scores keep a stable
                // alphabetical order from frame to frame.
                return byScore != 0 ? byScore
                    : string.Compare(a.PlayerName, b.PlayerName, StringComparison.OrdinalIgnoreCase);
            });

            // Players past OverlayMaxRows are only counted, not drawn, and get one extra "+N more"
            // row.
            overlayHiddenCount = Mathf.Max(0, overlayRows.Count - OverlayMaxRows);
            int shown = Mathf.Min(overlayRows.Count, OverlayMaxRows);
            // At least one row is reserved so the "No other players" line fits. With a limit of 8
            // and 10 players, 8 are shown, 2 are hidden and 9 rows are sized.
            int rows = Mathf.Max(1, shown) + (overlayHiddenCount > 0 ? 1 : 0);
            // Height is the header plus the rows plus 16 pixels of padding, recomputed each frame
            // because the player count changes.
            float overlayHeight = OverlayHeaderHeight + rows * OverlayRowHeight + 16f;
            overlayRect.width = OverlayWidth;
            overlayRect.height = overlayHeight;
            // Clamping keeps the panel on screen after a resolution change or a drag; Mathf.Max
            // pins it to 0 on a screen smaller than the panel.
            overlayRect.x = Mathf.Clamp(overlayRect.x, 0f, Mathf.Max(0f, Screen.width - OverlayWidth));
            overlayRect.y = Mathf.Clamp(overlayRect.y, 0f, Mathf.Max(0f, Screen.height - overlayHeight));

            // Keep the two widgets apart when both are on: nudge the overlay below the banner.
            Rect effective = overlayRect;
            // effective is a copy used only for drawing, so the nudge below the banner changes
            // neither overlayRect nor the saved position; a zero-width bannerRect counts as no
            // banner.
            if (bannerRect.width > 0f && effective.Overlaps(bannerRect)) effective.y = bannerRect.yMax + OverlayBannerGap;

            // Kept in a static field because ShadowLabel reads it inside the window callback.
            overlayTextOpacity = ConfigOverlayTextOpacity != null ? ConfigOverlayTextOpacity.Value : 1f;
            InitOverlayStyles();
            // GUI.Window runs DrawOverlayContent and returns the rect as moved by GUI.DragWindow.
            var dragged = GUI.Window(OverlayWindowId, effective, DrawOverlayContent, GUIContent.none, GUIStyle.none);

            // Save only when the drag ends (the window's Rect is mutable, so compare to the snapshot
            // taken before this frame's Window() call).
            if (ShowUI && Input.GetMouseButton(0) && (dragged.x != effective.x || dragged.y != effective.y))
            {
                // While the left button is held and the rect moved, only overlayRect changes and a
                // save is marked pending; the first frame without the button writes the position
                // to config.
                overlayRect.x = dragged.x; overlayRect.y = dragged.y;
                overlaySavePending = true;
            }
            else if (overlaySavePending && !Input.GetMouseButton(0))
            {
                // Clearing the flag first means config is written once per drag, not on every
                // frame.
                overlaySavePending = false;
                if (ConfigOverlayX != null) ConfigOverlayX.Value = overlayRect.x;
                if (ConfigOverlayY != null) ConfigOverlayY.Value = overlayRect.y;
            }
        }

        // Two text sizes only: the header and both columns of player rows.
        private static void InitOverlayStyles()
        {
            // Styles are created once. All three share padding, margin and clipping and are white,
            // so GUI.color in ShadowLabel supplies the tint.
            if (overlayHeaderStyle != null) return;
            overlayHeaderStyle = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleLeft, fontSize = 16, fontStyle = FontStyle.Bold, padding = new RectOffset(0, 0, 0, 0), margin = new RectOffset(0, 0, 0, 0), clipping = TextClipping.Clip };
            overlayScoreStyle = new GUIStyle(overlayHeaderStyle) { alignment = TextAnchor.MiddleLeft, fontSize = 15 };
            // Only the name style takes rich text, since names arrive through RichClip.
            overlayNameStyle = new GUIStyle(overlayHeaderStyle) { alignment = TextAnchor.MiddleRight, fontSize = 15, richText = true };
            foreach (var st in new[] { overlayHeaderStyle, overlayScoreStyle, overlayNameStyle })
            { st.normal.textColor = Color.white; st.onNormal.textColor = Color.white; }
        }

        // Dark drop shadow + the tinted text.
        private static void ShadowLabel(Rect rect, string text, GUIStyle style, Color color, string shadowText = null)
        {
            Color prev = GUI.color;
            // The shadow is drawn first, one pixel right and down, in 85% black scaled by the
            // overlay text opacity, so the text sits on top of it.
            GUI.color = new Color(0f, 0f, 0f, 0.85f * overlayTextOpacity);
            // shadowText, when given, replaces the text for the shadow only; the overlay passes a
            // plain shortened name there while the front label shows the rich-text name.
            GUI.Label(new Rect(rect.x + 1f, rect.y + 1f, rect.width, rect.height), shadowText ?? text, style);
            GUI.color = new Color(color.r, color.g, color.b, color.a * overlayTextOpacity);
            GUI.Label(rect, text, style);
            // GUI.color is restored so later drawing is not tinted.
            GUI.color = prev;
        }

        // Plain name cut to 17 characters plus an ellipsis when longer than 18. Players without a
        // name show as "Unknown Scout".
        private static string ShortName(string name)
        {
            if (string.IsNullOrEmpty(name)) return Tr("Unknown Scout");
            // A 20-character name becomes its first 17 characters plus the ellipsis, 18 in all;
            // names of up to 18 characters are kept whole.
            return name.Length > 18 ? name.Substring(0, 17) + "…" : name;
        }

        private void DrawOverlayContent(int windowId)
        {
            // Coordinates here are window-local, so 0,0 is the panel's top-left corner; W and H
            // come from the size set in DrawPlayerOverlay.
            float W = overlayRect.width, H = overlayRect.height;

            // Backing
            Color prevColor = GUI.color;
            float bg = ConfigOverlayBgOpacity != null ? ConfigOverlayBgOpacity.Value : 0.82f;
            Color bgCol = ConfigOverlayBgColor != null ? ConfigOverlayBgColor.Value : new Color(0.06f, 0.06f, 0.08f, 1f);
            // The background uses the configured colour, with the configured opacity in place of
            // its alpha.
            GUI.color = new Color(bgCol.r, bgCol.g, bgCol.b, bg);
            GUI.DrawTexture(new Rect(0, 0, W, H), Texture2D.whiteTexture);
            Color accentCol = ConfigOverlayAccentColor != null ? ConfigOverlayAccentColor.Value : new Color(POLL_INTERVAL, 0.85f, 0.95f, 1f);
            // The accent bar's alpha never drops below 0.5, so it stays visible over a faint
            // background.
            GUI.color = new Color(accentCol.r, accentCol.g, accentCol.b, Mathf.Max(0.5f, bg));
            GUI.DrawTexture(new Rect(0, 0, W, 3), Texture2D.whiteTexture);
            GUI.color = prevColor;

            // Header
            var head = new Rect(8, 6, W - 16, OverlayRowHeight);
            Color textCol = ConfigOverlayTextColor != null ? ConfigOverlayTextColor.Value : Color.white;
            ShadowLabel(head, PluginName, overlayHeaderStyle, textCol);
            GUI.color = new Color(1f, 1f, 1f, LagHitchSeconds * overlayTextOpacity);
            // A one-pixel divider at y 32 separates the header from the rows, which begin at 36.
            GUI.DrawTexture(new Rect(8, 32, W - 16, 1), Texture2D.whiteTexture);
            GUI.color = prevColor;

            float rowY = 36;
            // overlayRows was filled by DrawPlayerOverlay this frame; it is empty when there are
            // no other players.
            if (overlayRows.Count == 0)
            {
                ShadowLabel(new Rect(8, rowY, W - 16, OverlayRowHeight), Tr("No other players"), overlayNameStyle, new Color(0.8f, 0.8f, 0.85f));
            }
            else
            {
                // Rows follow the sort order and the same limit, so the players drawn are the ones
                // the height was computed for.
                int shown = Mathf.Min(overlayRows.Count, OverlayMaxRows);
                for (int i = 0; i < shown; i++)
                {
                    var pd = overlayRows[i];
                    string leftText;
                    Color leftCol;
                    // Host is checked before trusted, so a trusted host shows HOST; only the
                    // remaining players show a score coloured by TierColor.
                    if (IsPlayerHost(pd))
                    {
                        leftText = Tr("HOST");
                        leftCol = new Color32(0, 255, 255, 255); // cyan
                    }
                    else if (pd.IsTrusted)
                    {
                        leftText = Tr("TRUSTED");
                        leftCol = new Color32(0, 255, 0, 255);
                    }
                    else
                    {
                        leftText = pd.ThreatScore + "%";
                        leftCol = TierColor(pd.ThreatScore);
                    }
                    ShadowLabel(new Rect(8, rowY, 80f, OverlayRowHeight), leftText, overlayScoreStyle, leftCol);
                    // The name column starts at x 92; the shadow uses the plain ShortName while
                    // the front shows the raw name clipped by RichClip.
                    ShadowLabel(new Rect(92, rowY, W - 16 - 84, OverlayRowHeight), RichClip(pd.RawName, 17), overlayNameStyle, textCol, ShortName(pd.PlayerName));
                    rowY += OverlayRowHeight;
                }
                // This line appears only when DrawPlayerOverlay hid players, filling the extra row
                // it reserved.
                if (overlayHiddenCount > 0)
                    ShadowLabel(new Rect(8, rowY, W - 16, OverlayRowHeight), Tr("+{0} more", overlayHiddenCount), overlayNameStyle, new Color(0.8f, 0.8f, 0.85f));
            }

            if (ShowUI) GUI.DragWindow(); // drag anywhere on the panel while the menu is open
        }

        private void DrawSettingsPage()
        {
            // Labels are translated each frame; the chip index is the category number used by the
            // switch below.
            string[] catNames = new string[SettingsCategories.Length];
            for (int i = 0; i < catNames.Length; i++) catNames[i] = Tr(SettingsCategories[i]);
            int pickedCat = DrawChipFlow(catNames, settingsCategory, windowRect.width - 90f, 3);
            if (pickedCat >= 0 && pickedCat != settingsCategory)
            {
                settingsCategory = pickedCat;
                // Zeroing logNextRefresh makes the logs page reread the files on its first draw.
                if (settingsCategory == 7) logNextRefresh = 0f;
                // Switching category returns the scroll to the top and clears the key listening
                // flags set here.
                scrollPos = Vector2.zero;
                isListeningForKey = false;
                listeningBannerKey = false;
                listeningOverlayKey = false;
            }
            GUILayout.Space(4f);

            scrollPos = GUILayout.BeginScrollView(scrollPos, false, false, GUIStyle.none, GUI.skin.verticalScrollbar, GUILayout.ExpandHeight(true));
            // Category 5 and any index outside 0-7 go to the colour picker through default.
            switch (settingsCategory)
            {
                case 0: DrawGeneralCategory(); break;
                case 1: DrawKeybindsCategory(); break;
                case 2: DrawProtectionCategory(); break;
                case 3: DrawExtraDetectorSettings(); break;
                case 4: DrawOpacityCategory(); break;
                case 6: DrawBlacklistCategory(); break;
                case 7: DrawLogsCategory(); break;
                default: DrawColorPickerCategory(); break;
            }
            GUILayout.EndScrollView();
        }

        private void DrawGeneralCategory()
        {
            DrawHeading(Tr("General"));

            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            // Each toggle shows the current config value and writes the result back every frame; a
            // null entry shows as off and is not written.
            bool openOnStart = DrawCustomToggle(ConfigOpenOnStartup != null && ConfigOpenOnStartup.Value, Tr("Open on Startup"));
            if (ConfigOpenOnStartup != null) ConfigOpenOnStartup.Value = openOnStart;

            GUILayout.Space(3f);
            bool banner = DrawCustomToggle(ConfigBannerEnabled != null && ConfigBannerEnabled.Value, Tr("Show Warning Banner"));
            if (ConfigBannerEnabled != null) ConfigBannerEnabled.Value = banner;

            GUILayout.Space(3f);
            bool overlay = DrawCustomToggle(ConfigOverlayEnabled != null && ConfigOverlayEnabled.Value, Tr("Show Player Overlay"));
            if (ConfigOverlayEnabled != null) ConfigOverlayEnabled.Value = overlay;

            GUILayout.Space(3f);
            // Launcher and colored names read as on when their entry is null, unlike the toggles
            // above.
            bool launcher = DrawCustomToggle(ConfigLauncherEnabled == null || ConfigLauncherEnabled.Value, Tr("Show Launcher Button"));
            if (ConfigLauncherEnabled != null) ConfigLauncherEnabled.Value = launcher;

            GUILayout.Space(3f);
            bool colored = DrawCustomToggle(ConfigColoredNames == null || ConfigColoredNames.Value, Tr("Colored Player Names"));
            if (ConfigColoredNames != null) ConfigColoredNames.Value = colored;

            GUILayout.Space(3f);
            // This resets only the overlay; the launcher has its own reset below.
            if (GUILayout.Button(Tr("Reset overlay position"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinHeight(Sz(OverlayDefaultX))))
                ResetOverlayPosition();
            GUILayout.Label(Tr("Drag the overlay while this menu is open to move it."), MenuLabel);

            GUILayout.Space(3f);
            if (GUILayout.Button(Tr("Reset launcher position"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinHeight(Sz(OverlayDefaultX))))
                ResetLauncherPosition();
            GUILayout.Label(Tr("Drag the launcher box to move it; it is shown while this menu is closed."), MenuLabel);

            GUILayout.EndVertical();
        }
    }
}
