/*
 * Draws part of the plugin's settings menu and its always-on player overlay. The menu side has a
 * colour-target picker and choice controls that show two options as inline buttons and longer
 * lists as pop-out windows. DrawChoice runs inside the menu window and only records a click in a
 * ChoiceListState (Picked, Open) plus the bar's screen position; DrawPickerListWindow runs later
 * from OnGUI and draws the open list as its own window; the owner applies Picked on the next
 * Layout event. DrawPlayerOverlay rebuilds and sorts the shared overlayRows each frame, then opens
 * a frameless window whose DrawOverlayContent reads those rows, and a drag writes overlayRect and
 * is saved to config on release. It also binds the overlay config entries, toggles them by hotkey,
 * captures new key bindings, builds platform icon textures and lists the other loaded plugins.
 */
using BepInEx;
using BepInEx.Configuration;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using ExitGames.Client.Photon;
using HarmonyLib;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        // Simple picker: a group list, a target list within that group, and
        // the reset buttons beside them.
        private void DrawPickerSimple()
        {
            // Picks are applied only on the Layout event so the set of controls stays the same
            // between Layout and Repaint of one frame, as IMGUI requires.
            if (Event.current.type == EventType.Layout)
            {
                // Adopt a choice from either list.
                if (pickerLists[0].Picked >= 0)
                {
                    // Read the pick and reset it to -1 at once so a click is used only once; -1
                    // means nothing is pending.
                    int picked = pickerLists[0].Picked;
                    pickerLists[0].Picked = -1;
                    // Out-of-range picks and a pick of the current group are ignored. Switching
                    // group moves the target to that group's first entry,
                    // PickerGroupFirst[picked].
                    if (picked < PickerGroups.Length && picked != PickerGroupOf(pickerTarget))
                    {
                        pickerTarget = PickerGroupFirst[picked];
                        SyncPickerFromSelectedColor();
                    }
                }
                if (pickerLists[1].Picked >= 0)
                {
                    // The target list shows only the current group, so its index is relative to
                    // the group. For example, with PickerGroupFirst[group] = 5 and row 2 picked,
                    // the target becomes 7. PickerGroupFirst[group + 1] is used as the exclusive
                    // end of the group.
                    int group = PickerGroupOf(pickerTarget);
                    int picked = PickerGroupFirst[group] + pickerLists[1].Picked;
                    pickerLists[1].Picked = -1;
                    if (picked < PickerGroupFirst[group + 1] && picked != pickerTarget)
                    {
                        pickerTarget = picked;
                        SyncPickerFromSelectedColor();
                    }
                }
            }

            int selectedGroup = PickerGroupOf(pickerTarget);
            GUIStyle options = flatButtonStyle ?? GUI.skin.button;
            string resetSelectedText = Tr("Reset selected");

            // Reset all takes two clicks. The first click arms it for 2 seconds, and an expired
            // arm is cleared here before the label is chosen. Only an arm tagged with group -2
            // counts for this button.
            if (pickerResetAllArmed && Time.realtimeSinceStartup > pickerResetAllUntil)
                pickerResetAllArmed = false;
            bool resetAllReady = pickerResetAllArmed && pickerResetAllGroup == -2;
            string resetAllText = resetAllReady ? Tr("Click again") : Tr("Reset all");
            // The column is sized to the widest of the three possible labels plus 16 px, so it
            // does not jump when the label switches to "Click again". It is clamped between Sz(80)
            // and 35% of the window width.
            float controlWidth = Mathf.Clamp(
                Mathf.Max(options.CalcSize(new GUIContent(resetSelectedText)).x,
                    options.CalcSize(new GUIContent(Tr("Click again"))).x,
                    options.CalcSize(new GUIContent(Tr("Reset all"))).x) + 16f,
                Sz(80f), windowRect.width * 0.35f);

            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
            DrawChoice(pickerLists[0], PickerGroupNames(), selectedGroup, true);
            GUILayout.Space(2f);
            // The active entry is passed relative to the group's first index, matching the
            // relative index read back from Picked.
            DrawChoice(pickerLists[1], PickerTargetShortNames(selectedGroup), pickerTarget - PickerGroupFirst[selectedGroup], true);
            GUILayout.EndVertical();
            GUILayout.Space(4f);
            GUILayout.BeginVertical(GUILayout.Width(controlWidth));
            if (GUILayout.Button(resetSelectedText, options,
                GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(24f))))
            {
                // Resetting one target also disarms a pending reset all. Styles are rebuilt only
                // when this target needs it.
                ResetPickerColor(pickerTarget);
                pickerResetAllArmed = false;
                if (PickerNeedsStyleRebuild(pickerTarget)) RebuildUIStyles();
                SyncPickerFromSelectedColor();
            }
            GUILayout.Space(2f);

            if (GUILayout.Button(resetAllText, options,
                GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(24f))))
            {
                if (resetAllReady)
                {
                    pickerResetAllArmed = false;
                    // Resets every target in every group, then always rebuilds the styles, because
                    // some target will have affected them.
                    for (int i = 0; i < PickerTargetNames.Length; i++) ResetPickerColor(i);
                    RebuildUIStyles();
                    SyncPickerFromSelectedColor();
                }
                else
                {
                    // The first click only arms the button, tagged -2, with a deadline 2 seconds
                    // of real time away.
                    pickerResetAllArmed = true;
                    pickerResetAllGroup = -2;
                    pickerResetAllUntil = Time.realtimeSinceStartup + 2f;
                }
            }
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
        }

        // A two option choice displayed inline in the layout: two side by side
        // buttons, the active one lit. Three or more options use a pop out list
        // instead.
        private static void DrawChoice(ChoiceListState state, string[] names, int active, bool lit)
        {
            // Keeps active a valid index. With an empty names array it becomes 0, but then the
            // inline loop draws nothing and the pop-out branch is never reached.
            active = Mathf.Clamp(active, 0, Mathf.Max(0, names.Length - 1));
            if (names.Length <= 2)
            {
                // Inline mode forces Open off, so a pop-out left open from a longer list does not
                // stay up.
                state.Open = false;
                GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
                for (int i = 0; i < names.Length; i++)
                {
                    GUIStyle style = lit && i == active ? chipActiveStyle : chipStyle;
                    if (style == null) style = GUI.skin.button;
                    if (GUILayout.Button(names[i], style, GUILayout.ExpandWidth(true),
                        GUILayout.MinHeight(Sz(24f)))) state.Picked = i;
                }
                GUILayout.EndHorizontal();
            }
            else
            {
                // With three or more options the bar shows the current name with an arrow, and
                // clicking it toggles Open.
                string label = (state.Open ? "▲ " : "▼ ") + names[active];
                GUIStyle style = lit ? chipActiveStyle : chipStyle;
                if (style == null) style = GUI.skin.button;
                if (GUILayout.Button(label, style,
                    GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(24f)))) state.Open = !state.Open;
                // While open, the pop out is drawn in its own window below the
                // bar (DrawPickerListWindow).
                if (Event.current.type == EventType.Repaint)
                {
                    Rect last = GUILayoutUtility.GetLastRect();
                    // GUILayout rects are GUI content space, positioned inside
                    // the menu window, so convert them to screen space.
                    state.Anchor = GUIUtility.GUIToScreenPoint(new Vector2(last.x, last.yMax));
                    state.BarTop = GUIUtility.GUIToScreenPoint(new Vector2(last.x, last.y)).y;
                    state.Width = last.width;
                }
            }
        }

        // Draws the open pop out lists. Runs from OnGUI rather than from the
        // menu window so the list is its own top level window, above the menu
        // instead of clipped by it.
        private void DrawPickerListWindow()
        {
            // Pop-outs exist only on settings page 1, category 4, while no search is applied;
            // otherwise DrawChoiceWindow closes them.
            bool visible = currentPage == 1 && settingsCategory == 4 && searchApplied.Trim().Length == 0;
            DrawChoiceWindow(opacityList, OpacityListWindowId, visible, OpacityShownNames(), opacityChoice);
            DrawChoiceWindow(roundnessList, RoundnessListWindowId, visible, RoundnessShownNames(), roundnessChoice);
            DrawChoiceWindow(uiSizeList, UISizeListWindowId, visible, UISizeShownNames(), uiSizeChoice);
            // The simple picker uses lists 0 and 1. The target list gets window id 8897, and list
            // 2 is forced closed so a stale pop-out cannot reappear.
            if (PickerSimple)
            {
                int picked = PickerGroupOf(pickerTarget);
                DrawChoiceWindow(pickerLists[0], PickerListWindowIdFirst, visible, PickerGroupNames(), picked);
                DrawChoiceWindow(pickerLists[1], 8897, visible, PickerTargetShortNames(picked), pickerTarget - PickerGroupFirst[picked]);
                if (pickerLists[2].Open) pickerLists[2].Open = false; // unused while simple
            }
            else
            {
                // In the full picker, list i shows the targets of group i, with
                // pickerGroupChoice[i] highlighted.
                for (int i = 0; i < 3; i++)
                    DrawChoiceWindow(pickerLists[i], PickerListWindowIdFirst + i, visible, PickerTargetShortNames(i), pickerGroupChoice[i]);
            }
        }

        private void DrawChoiceWindow(ChoiceListState state, int windowId, bool visible, string[] names, int active)
        {
            // Closing waits for the next Layout event so both passes of a frame see the same
            // windows.
            if (state.ClosePending && Event.current.type == EventType.Layout)
            {
                state.ClosePending = false;
                state.Open = false;
            }
            if (!visible)
            {
                state.Open = false;
                return;
            }
            // Nothing is drawn when the list is closed, before a Repaint has recorded its Width,
            // or when the list is drawn inline with two or fewer names.
            if (!state.Open || state.Width < 1f || names.Length <= 2) return;

            // Height is one scaled row plus 3 px per name, plus Sz(16), capped at Sz(260). For
            // example, 4 names give 4 × (Sz(24) + 3) + Sz(16) unless that exceeds
            // the cap.
            float height = Mathf.Min(names.Length * (Sz(24f) + 3f) + Sz(16f), Sz(260f));
            Rect rect = new Rect(state.Anchor.x, state.Anchor.y + 2f, state.Width, height);
            float screenBottom = Screen.height - rect.y - 4f;
            float aboveSpace = state.BarTop - 6f;
            // If the list does not fit below the bar and there is more room above, it is placed
            // above, its bottom 2 px over the bar's top. Otherwise it shrinks to the space below.
            // Either way it keeps a minimum height of Sz(60).
            if (screenBottom < height && aboveSpace > screenBottom)
            {
                rect.height = Mathf.Max(Sz(60f), Mathf.Min(height, aboveSpace));
                rect.y = state.BarTop - 2f - rect.height;
            }
            else rect.height = Mathf.Max(Sz(60f), Mathf.Min(rect.height, screenBottom));

            // Escape, or a press outside the list, schedules a close for the next Layout event.
            if (EscapePressed()) state.ClosePending = true;
            else if (MousePressed(out Vector2 mouse) && !rect.Contains(mouse))
            {
                // Clicking the button toggles its own open state, so keep this
                // list open when the click is on its own bar.
                Rect barArea = new Rect(state.Anchor.x, state.BarTop, state.Width,
                    Mathf.Max(Sz(30f), state.Anchor.y - state.BarTop));
                // A press on the list's own bar is left alone, because the bar's button already
                // toggles Open; closing here too would reopen it at once.
                if (!barArea.Contains(mouse)) state.ClosePending = true;
            }

            // The lambda captures this list's state, names and active index, so one content method
            // serves every pop-out.
            GUI.Window(windowId, rect, id => DrawChoiceContent(state, names, active), GUIContent.none, windowStyle ?? GUI.skin.window);
            // Bringing the window to front every frame keeps it above the menu window.
            GUI.BringWindowToFront(windowId);
        }

        private static void DrawChoiceContent(ChoiceListState state, string[] names, int active)
        {
            // No horizontal scrollbar is drawn (style none). The vertical bar appears only when
            // the names overflow the height chosen by DrawChoiceWindow.
            state.Scroll = GUILayout.BeginScrollView(state.Scroll, false, false, GUIStyle.none, GUI.skin.verticalScrollbar,
                GUILayout.ExpandHeight(true));
            for (int i = 0; i < names.Length; i++)
            {
                GUIStyle rowStyle = i == active ? chipActiveStyle : chipStyle;
                if (rowStyle == null) rowStyle = GUI.skin.button;
                if (GUILayout.Button(names[i], rowStyle, GUILayout.ExpandWidth(true),
                    GUILayout.MinHeight(Sz(24f))))
                {
                    // Choosing a row records its index and closes the list in the same click; the
                    // owner applies the index later.
                    state.Picked = i;
                    state.Open = false;
                }
            }
            GUILayout.EndScrollView();
        }

        // A white rounded square plate with antialiased corners, built once in
        // memory and cached.
        private static Texture2D PlatformPlate()
        {
            // Built on the first call only; every later call returns the cached texture.
            if (platformPlate != null) return platformPlate;
            Color32[] pixels = new Color32[PlatformIconPixels * PlatformIconPixels];
            for (int y = 0; y < PlatformIconPixels; y++)
            {
                for (int x = 0; x < PlatformIconPixels; x++)
                {
                    // This is a rounded-square distance field. Each pixel centre is clamped into
                    // the inner square [14, 50], and the distance to that clamped point minus 14
                    // gives how far the pixel lies outside the rounded edge.
                    float sx = Mathf.Clamp(x + 0.5f, 14f, 50f);
                    float sy = Mathf.Clamp(y + 0.5f, 14f, 50f);
                    float ex = x + 0.5f - sx, ey = y + 0.5f - sy;
                    float distance = Mathf.Sqrt(ex * ex + ey * ey) - 14f;
                    // Alpha ramps across one pixel: a distance of -0.5 or less gives 255, +0.5 or
                    // more gives 0, and 0 gives RoundToInt(127.5) = 128. This produces the
                    // antialiased corners.
                    byte alpha = (byte)Mathf.RoundToInt(Mathf.Clamp01(0.5f - distance) * 255f);
                    pixels[y * PlatformIconPixels + x] = new Color32(255, 255, 255, alpha);
                }
            }
            platformPlate = new Texture2D(PlatformIconPixels, PlatformIconPixels, TextureFormat.RGBA32, false);
            platformPlate.filterMode = FilterMode.Bilinear;
            platformPlate.wrapMode = TextureWrapMode.Clamp;
            // HideAndDontSave keeps the texture out of the scene and stops it being unloaded as an
            // unused asset, so the cached reference stays valid.
            platformPlate.hideFlags = HideFlags.HideAndDontSave;
            platformPlate.SetPixels32(pixels);
            // Uploaded without mipmaps; the CPU copy is kept readable.
            platformPlate.Apply(false, false);
            return platformPlate;
        }

        // Loads a platform icon from the bundled raw RGBA resource, caching both
        // loaded icons and keys that failed.
        private static Texture2D PlatformIcon(string key)
        {
            // A cached entry that has since been destroyed compares equal to null and is loaded
            // again.
            if (platformIcons.TryGetValue(key, out var cached) && cached != null) return cached;
            // Keys that failed once are never retried, so a missing icon costs one resource lookup
            // in total.
            if (platformIconsFailed.Contains(key)) return null;
            try
            {
                using (Stream stream = typeof(BadScoutWatcherPlugin).Assembly.GetManifestResourceStream("BadScoutWatcher.PlatformIcons." + key + ".rgba"))
                {
                    if (stream != null)
                    {
                        // Stream.Read may return fewer bytes than asked, so the loop keeps reading
                        // until the buffer is full or the stream ends.
                        byte[] bytes = new byte[stream.Length];
                        int read = 0;
                        while (read < bytes.Length)
                        {
                            int n = stream.Read(bytes, read, bytes.Length - read);
                            if (n <= 0) break;
                            read += n;
                        }
                        // Only a resource of exactly width × height × 4 bytes is accepted as raw
                        // RGBA32; any other size counts as a failure.
                        if (read == PlatformIconPixels * PlatformIconPixels * 4)
                        {
                            var texture = new Texture2D(PlatformIconPixels, PlatformIconPixels, TextureFormat.RGBA32, false);
                            texture.filterMode = FilterMode.Bilinear;
                            texture.wrapMode = TextureWrapMode.Clamp;
                            texture.hideFlags = HideFlags.HideAndDontSave;
                            texture.LoadRawTextureData(bytes);
                            texture.Apply(false, false);
                            platformIcons[key] = texture;
                            return texture;
                        }
                    }
                }
            }
            catch { }
            platformIconsFailed.Add(key);
            return null;
        }

        // Overlay state. bannerRect is the banner's last window rect, kept so the
        // overlay knows where to yield space instead of sitting underneath it.
        internal static Rect overlayRect = new Rect(OverlayDefaultX, OverlayDefaultY, OverlayWidth, 10f);
        /// <summary>
        /// The saved config position is applied only on the first overlay draw; after that
        /// overlayRect itself holds the position.
        /// </summary>
        internal static bool overlayPositionLoaded;
        internal static Rect bannerRect = new Rect(0f, 0f, 0f, 0f);
        /// <summary>
        /// Reused every frame: DrawPlayerOverlay fills it and DrawOverlayContent reads it during
        /// the window call.
        /// </summary>
        private static readonly List<PlayerData> overlayRows = new List<PlayerData>();
        /// <summary>
        /// Number of other players beyond the 10 rows shown.
        /// </summary>
        private static int overlayHiddenCount;
        /// <summary>
        /// Set while a drag moves the overlay, and cleared once the position is written to config
        /// after the mouse button is released.
        /// </summary>
        private static bool overlaySavePending;

        /// <summary>
        /// Config.Bind returns the saved value when there is one, otherwise the default. The
        /// opacity ranges are enforced through AcceptableValueRange.
        /// </summary>
        private void BindOverlayConfig()
        {
            ConfigOverlayEnabled = Config.Bind("Overlay", "Enabled", true,
                "Show the always-on player danger list (score on the left, name on the right).");
            // A negative position means keep OverlayDefaultX/Y; only values of 0 or more are
            // applied on load.
            ConfigOverlayX = Config.Bind("Overlay", "X", -1f, "Overlay left edge in pixels (-1 = default). Drag it while the menu is open.");
            ConfigOverlayY = Config.Bind("Overlay", "Y", -1f, "Overlay top edge in pixels (-1 = default). Drag it while the menu is open.");
            ConfigBannerEnabled = Config.Bind("Banner", "Enabled", true,
                "Show the warning banner when a player is flagged.");
            ConfigBannerKey = Config.Bind("Keybinds", "ToggleBanner", KeyCode.RightBracket,
                "Key that turns the warning banner on/off (default ]). None = no key.");
            ConfigOverlayKey = Config.Bind("Keybinds", "ToggleOverlay", KeyCode.LeftBracket,
                "Key that turns the player overlay on/off (default [). None = no key.");
            ConfigBannerBgColor = Config.Bind("Colors", "BannerBackground", new Color(0.07f, 0.04f, 0.05f, 1f),
                "Warning banner background colour (opacity is set separately).");
            ConfigBannerTitleColor = Config.Bind("Colors", "BannerTitle", new Color(1f, 1f, 1f, 1f), "Warning banner title colour.");
            ConfigBannerDetailColor = Config.Bind("Colors", "BannerDetail", new Color(1f, 0.82f, 0.82f, 1f), "Warning banner detail line colour.");
            ConfigBannerAccentColor = Config.Bind("Colors", "BannerAccent", new Color(1f, 0.23f, 0.23f, 1f), "Warning banner accent bar colour.");
            ConfigOverlayBgColor = Config.Bind("Colors", "OverlayBackground", new Color(0.06f, 0.06f, 0.08f, 1f),
                "Player overlay background colour (opacity is set separately).");
            ConfigOverlayTextColor = Config.Bind("Colors", "OverlayNames", new Color(1f, 1f, 1f, 1f), "Player overlay title and player-name colour.");
            ConfigOverlayAccentColor = Config.Bind("Colors", "OverlayAccent", new Color(0.2f, 0.85f, 0.95f, 1f), "Player overlay accent line colour.");
            ConfigBannerBgOpacity = Config.Bind("Opacity", "BannerBackground", 0.94f,
                new ConfigDescription("Warning banner background opacity.", new AcceptableValueRange<float>(0f, 1f)));
            ConfigBannerTextOpacity = Config.Bind("Opacity", "BannerText", 1f,
                new ConfigDescription("Warning banner text opacity.", new AcceptableValueRange<float>(0.2f, 1f)));
            ConfigOverlayBgOpacity = Config.Bind("Opacity", "OverlayBackground", 0.82f,
                new ConfigDescription("Player overlay background opacity.", new AcceptableValueRange<float>(0f, 1f)));
            ConfigOverlayTextOpacity = Config.Bind("Opacity", "OverlayText", 1f,
                new ConfigDescription("Player overlay text opacity.", new AcceptableValueRange<float>(0.2f, 1f)));
        }

        // Hotkeys are read from the input system rather than from IMGUI events.
        private void HandleOverlayHotkeys()
        {
            // While any Bind button is listening, hotkeys are ignored, so the key being bound does
            // not also toggle a feature.
            if (listeningBannerKey || listeningOverlayKey || listeningLauncherKey) return;
            // Each key press flips the persisted bool entry. A binding of None never fires.
            if (ConfigBannerKey != null && ConfigBannerKey.Value != KeyCode.None
                && Input.GetKeyDown(ConfigBannerKey.Value) && ConfigBannerEnabled != null)
                ConfigBannerEnabled.Value = !ConfigBannerEnabled.Value;
            if (ConfigOverlayKey != null && ConfigOverlayKey.Value != KeyCode.None
                && Input.GetKeyDown(ConfigOverlayKey.Value) && ConfigOverlayEnabled != null)
                ConfigOverlayEnabled.Value = !ConfigOverlayEnabled.Value;
        }

        // Armed from a Bind button, takes the next keyboard event as the new binding.
        private static void CaptureOverlayKey(Event e)
        {
            // Only a real KeyDown with a key code is captured; all other events pass through
            // untouched.
            if (!(listeningBannerKey || listeningOverlayKey || listeningLauncherKey) || !e.isKey || e.type != EventType.KeyDown || e.keyCode == KeyCode.None) return;
            // Escape clears the binding to None, which HandleOverlayHotkeys treats as unbound.
            KeyCode pressed = e.keyCode == KeyCode.Escape ? KeyCode.None : e.keyCode;
            if (listeningBannerKey && ConfigBannerKey != null) ConfigBannerKey.Value = pressed;
            if (listeningOverlayKey && ConfigOverlayKey != null) ConfigOverlayKey.Value = pressed;
            if (listeningLauncherKey && ConfigLauncherKey != null) ConfigLauncherKey.Value = pressed;
            // All three listeners are cleared, so one key press ends listening whichever was
            // armed.
            listeningBannerKey = false;
            listeningOverlayKey = false;
            listeningLauncherKey = false;
            // Using the event stops other controls from reacting to the same key press.
            e.Use();
        }

        internal static void ResetOverlayPosition()
        {
            overlayRect.x = OverlayDefaultX;
            overlayRect.y = OverlayDefaultY;
            // Stores -1 so the next load keeps the default position instead of the old one.
            if (ConfigOverlayX != null) ConfigOverlayX.Value = -1f;
            if (ConfigOverlayY != null) ConfigOverlayY.Value = -1f;
        }

        /// <summary>
        /// Tiers are checked from the top, so the first threshold reached wins: 100 or more is
        /// magenta, 75 or more red, 50 or more orange, 25 or more green, and anything
        /// lower light grey.
        /// </summary>
        private static Color TierColor(int score)
        {
            if (score >= 100) return new Color32(255, 0, 255, 255);
            if (score >= 75) return new Color32(255, 70, 70, 255);
            if (score >= 50) return new Color32(255, 165, 0, 255);
            if (score >= 25) return new Color32(90, 230, 90, 255);
            return new Color32(217, 217, 230, 255);
        }

        private void DrawPlayerOverlay()
        {
            if (ConfigOverlayEnabled == null || !ConfigOverlayEnabled.Value) return;

            // Runs once. Negative saved values leave the default position in place.
            if (!overlayPositionLoaded)
            {
                overlayPositionLoaded = true;
                if (ConfigOverlayX != null && ConfigOverlayX.Value >= 0f) overlayRect.x = ConfigOverlayX.Value;
                if (ConfigOverlayY != null && ConfigOverlayY.Value >= 0f) overlayRect.y = ConfigOverlayY.Value;
            }

            // Everyone except yourself: host, trusted, friendly and flagged alike.
            overlayRows.Clear();
            foreach (PlayerData p in Players.Values)
            {
                // Skips null entries and the local player. A player whose NetPlayer is null is
                // kept, because the IsLocal check applies only when NetPlayer is set.
                if (p == null || p.NetPlayer != null && p.NetPlayer.IsLocal) continue;
                overlayRows.Add(p);
            }
            // Hosts and trusted players get the sort key -1, so they fall below any player scoring
            // 0 or more. Scores sort from high to low, and ties sort by name, ignoring case. For
            // example, scores 80 and 30 and a host sort as 80, 30, host.
            overlayRows.Sort((a, b) =>
            {
                int sa = IsPlayerHost(a) || a.IsTrusted ? -1 : a.ThreatScore;
                int sb = IsPlayerHost(b) || b.IsTrusted ? -1 : b.ThreatScore;
                int byScore = sb.CompareTo(sa);
                return byScore != 0 ? byScore : string.Compare(a.PlayerName, b.PlayerName, StringComparison.OrdinalIgnoreCase);
            });
            // At most 10 rows are shown and the rest are only counted.
            overlayHiddenCount = Mathf.Max(0, overlayRows.Count - OverlayMaxRows);
            int shown = Mathf.Min(overlayRows.Count, OverlayMaxRows);

            float factor = OverlaySize;
            // One row is always reserved, for the "No other players" line when the list is empty,
            // and one more when a "+N more" line is needed. For example, 12 other players give 10
            // shown, 2 hidden and 11 rows.
            int rows = Mathf.Max(1, shown) + (overlayHiddenCount > 0 ? 1 : 0);
            float height = (OverlayHeaderHeight + rows * OverlayRowHeight + 16f) * factor;
            overlayRect.width = OverlayWidth * factor;
            overlayRect.height = height;
            // Clamped so the whole overlay stays on screen; OverlayWidth × factor equals the width
            // set just above.
            overlayRect.x = Mathf.Clamp(overlayRect.x, 0f, Mathf.Max(0f, Screen.width - OverlayWidth * factor));
            overlayRect.y = Mathf.Clamp(overlayRect.y, 0f, Mathf.Max(0f, Screen.height - height));

            // A copy, so moving aside for the banner never changes the position the user chose.
            Rect shownRect = overlayRect;
            // Park below the banner only while the two overlap, so moving the
            // banner away restores the overlay's chosen spot.
            if (bannerRect.width > 0f && shownRect.Overlaps(bannerRect))
                shownRect.y = bannerRect.yMax + OverlayBannerGap;

            overlayTextOpacity = ConfigOverlayTextOpacity != null ? ConfigOverlayTextOpacity.Value : 1f;
            InitOverlayStyles();
            // With GUIStyle.none the window has no frame; DrawOverlayContent paints its own
            // background.
            Rect moved = GUI.Window(OverlayWindowId, shownRect, DrawOverlayContent, GUIContent.none, GUIStyle.none);
            // The new position is taken only while the menu is open, the left button is held and
            // the window has actually moved. The config write waits for the release, so a drag
            // does not save on every frame.
            if (ShowUI && Input.GetMouseButton(0) && (moved.x != shownRect.x || moved.y != shownRect.y))
            {
                overlayRect.x = moved.x;
                overlayRect.y = moved.y;
                overlaySavePending = true;
            }
            else if (overlaySavePending && !Input.GetMouseButton(0))
            {
                overlaySavePending = false;
                if (ConfigOverlayX != null) ConfigOverlayX.Value = overlayRect.x;
                if (ConfigOverlayY != null) ConfigOverlayY.Value = overlayRect.y;
            }
        }

        private static void InitOverlayStyles()
        {
            // Styles are built lazily on the first overlay draw and reused after that. This must
            // happen during OnGUI, because GUI.skin is only available there.
            if (overlayHeaderStyle != null) return;
            overlayHeaderStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleLeft,
                fontSize = 16,
                fontStyle = FontStyle.Bold,
                padding = new RectOffset(0, 0, 0, 0),
                margin = new RectOffset(0, 0, 0, 0),
                clipping = TextClipping.Clip
            };
            overlayScoreStyle = new GUIStyle(overlayHeaderStyle)
            {
                alignment = TextAnchor.MiddleLeft,
                fontSize = 15
            };
            overlayNameStyle = new GUIStyle(overlayHeaderStyle)
            {
                alignment = TextAnchor.MiddleRight,
                fontSize = 15,
                richText = true
            };
            // White base text, so the GUI.color set in ShadowLabel decides the final tint.
            foreach (var s in new GUIStyle[] { overlayHeaderStyle, overlayScoreStyle, overlayNameStyle })
            {
                s.normal.textColor = Color.white;
                s.onNormal.textColor = Color.white;
            }
        }

        // Draws text over a one pixel drop shadow so the overlay stays legible
        // on bright backgrounds.
        private static void ShadowLabel(Rect rect, string text, GUIStyle style, Color color, string shadowText = null)
        {
            Color prev = GUI.color;
            // The shadow is black at 0.85 of the text opacity. It can use a different string from
            // the text, as the name column does, where the styled text is paired with a plain
            // short name.
            GUI.color = new Color(0f, 0f, 0f, 0.85f * overlayTextOpacity);
            GUI.Label(new Rect(rect.x + 1f, rect.y + 1f, rect.width, rect.height), shadowText ?? text, style);
            GUI.color = new Color(color.r, color.g, color.b, color.a * overlayTextOpacity);
            GUI.Label(rect, text, style);
            // GUI.color is restored so later drawing is not tinted.
            GUI.color = prev;
        }

        private static string ShortName(string name)
        {
            if (string.IsNullOrEmpty(name)) return Tr("Unknown Scout");
            // Names longer than 18 characters become 17 characters plus "…", so a 20-character
            // name shows as 18 characters. A null or empty name shows a translated placeholder.
            return name.Length > 18 ? name.Substring(0, 17) + "…" : name;
        }

        private void DrawOverlayContent(int windowId)
        {
            // Scaled as one unit so text, fills and dividers all shrink together.
            float factor = OverlaySize;
            Matrix4x4 previousMatrix = GUI.matrix;
            // Content is laid out in unscaled units. Width and height are divided by the factor so
            // the rects still fill the window; for example, at factor 1.5 the window is
            // OverlayWidth × 1.5 wide and the content is OverlayWidth wide.
            GUI.matrix = previousMatrix * Matrix4x4.Scale(new Vector3(factor, factor, 1f));
            float width = overlayRect.width / factor;
            float height = overlayRect.height / factor;
            Color prevColor = GUI.color;
            // Read the overlay opacity and corner rounding from the config every
            // frame so either can change live without a restart.
            float bgOpacity = ConfigOverlayBgOpacity != null ? ConfigOverlayBgOpacity.Value : 0.82f;
            Color bgColor = ThemedColor(9, ConfigOverlayBgColor != null ? ConfigOverlayBgColor.Value : new Color(0.06f, 0.06f, 0.08f, 1f));
            GUI.color = new Color(bgColor.r, bgColor.g, bgColor.b, bgOpacity);
            int radius = Mathf.Clamp(ConfigOverlayCornerRadius != null ? ConfigOverlayCornerRadius.Value : 0, 0, 20);
            // The radius is limited to 0 through 20 and to half the shorter side, so opposite
            // corners cannot overlap.
            radius = Mathf.Min(radius, Mathf.FloorToInt(Mathf.Min(width, height) / 2f));
            DrawRoundedFill(new Rect(0f, 0f, width, height), radius);
            Color accentColor = ConfigOverlayAccentColor != null ? ConfigOverlayAccentColor.Value : new Color(0.2f, 0.85f, 0.95f, 1f);
            // The accent bar is inset by the radius on each side so it stays inside the rounded
            // corners, and it is drawn at 0.5 opacity or more, even when the background is
            // fainter.
            DrawAccentBar(new Rect(radius, 0f, Mathf.Max(1f, width - radius * 2f), 3f), accentColor, 11, Mathf.Max(0.5f, bgOpacity), false);
            GUI.color = prevColor;

            Rect headerLeft = new Rect(8f, 6f, width - 16f, OverlayRowHeight);
            Color titleColor = ThemedColor(10, ConfigOverlayTextColor != null ? ConfigOverlayTextColor.Value : Color.white);
            ShadowLabel(headerLeft, PluginName, overlayHeaderStyle, titleColor);
            // A 1 px divider under the header, faded by the overlay text opacity.
            GUI.color = new Color(1f, 1f, 1f, 0.25f * overlayTextOpacity);
            GUI.DrawTexture(new Rect(8f, 32f, width - 16f, 1f), Texture2D.whiteTexture);
            GUI.color = prevColor;

            // Rows start 36 units down, just below the divider at 32.
            float rowY = 36f;
            bool empty = overlayRows.Count == 0;
            if (empty)
            {
                ShadowLabel(new Rect(8f, rowY, width - 16f, OverlayRowHeight),
                    Tr("No other players"),
                    overlayNameStyle, new Color(0.8f, 0.8f, 0.85f));
            }
            else
            {
                int shown = Mathf.Min(overlayRows.Count, OverlayMaxRows);
                for (int i = 0; i < shown; i++)
                {
                    PlayerData p = overlayRows[i];
                    string badge;
                    Color color;
                    // The badge checks mirror the sort key: host first, then trusted, otherwise
                    // the score with a percent sign in its tier colour.
                    if (IsPlayerHost(p)) { badge = Tr("HOST"); color = new Color32(0, 255, 255, 255); }
                    else if (p.IsTrusted) { badge = Tr("TRUSTED"); color = new Color32(0, 255, 0, 255); }
                    else { badge = p.ThreatScore + "%"; color = TierColor(p.ThreatScore); }
                    ShadowLabel(new Rect(8f, rowY, 80f, OverlayRowHeight),
                        badge, overlayScoreStyle, color);

                    // The name column starts 84 units in, after the 80-unit badge column, and is
                    // right-aligned by overlayNameStyle.
                    ShadowLabel(new Rect(8f + 84f, rowY, width - 16f - 84f, OverlayRowHeight),
                        StreamerOn ? StreamerLabel(p) : RichClip(p.RawName, 17),
                        overlayNameStyle, titleColor,
                        StreamerOn ? StreamerLabel(p) : ShortName(p.PlayerName));
                    rowY += OverlayRowHeight;
                }
                // The "+N more" line takes the extra row reserved in DrawPlayerOverlay's height
                // calculation.
                if (overlayHiddenCount > 0)
                    ShadowLabel(new Rect(8f, rowY, width - 16f, OverlayRowHeight),
                        Tr("+{0} more", overlayHiddenCount),
                        overlayNameStyle, new Color(0.8f, 0.8f, 0.85f));
            }

            // The matrix is restored before leaving the window so the rest of the GUI is not drawn
            // scaled.
            GUI.matrix = previousMatrix;
            // Dragging is a menu feature, so it is off while the menu is closed.
            if (ShowUI) GUI.DragWindow();
        }

        private static List<string> InstalledPluginAssemblyNames()
        {
            // The list is rebuilt at most once per frame; repeated calls in the same frame return
            // the same cached list.
            if (pluginNamesFrame == Time.frameCount) return pluginNamesCache;
            pluginNamesFrame = Time.frameCount;
            // A case-insensitive sorted set removes duplicates and keeps the names in alphabetical
            // order.
            var names = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // This plugin's own assembly name is excluded from the list.
                string ownName = typeof(BadScoutWatcherPlugin).Assembly.GetName().Name ?? string.Empty;
                foreach (var pluginInfo in BepInEx.Bootstrap.Chainloader.PluginInfos.Values)
                {
                    // Both the loaded assembly name and the file name are added. When they match
                    // ignoring case they become one entry, and when they differ both appear.
                    string runtimeName = pluginInfo.Instance != null ? pluginInfo.Instance.GetType().Assembly.GetName().Name : null;
                    string fileName = string.IsNullOrEmpty(pluginInfo.Location) ? string.Empty : Path.GetFileNameWithoutExtension(pluginInfo.Location);
                    if (!string.IsNullOrEmpty(runtimeName) && !string.Equals(runtimeName, ownName, StringComparison.OrdinalIgnoreCase)) names.Add(runtimeName);
                    if (fileName.Length > 0 && !string.Equals(fileName, ownName, StringComparison.OrdinalIgnoreCase)) names.Add(fileName);
                }
            }
            catch { }
            pluginNamesCache = names.ToList();
            return pluginNamesCache;
        }
    }
}
