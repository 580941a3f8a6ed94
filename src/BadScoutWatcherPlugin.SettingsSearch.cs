/*
 * Draws the privacy group of the settings page, the settings search with its jump-and-highlight,
 * and the rule that drops text-field focus on a click away or Escape. DrawSettingsPage draws the
 * search bar, then either search results or the chosen category inside one scroll view. A result
 * button only records a pick; ApplySearchState consumes it on a later Layout event, switches page
 * and arms a timed highlight. During Repaint, SearchMark and SearchMarkConfig outline the matching
 * control, and the first outline stores a scroll offset that the next Layout applies. Every
 * tracked text field records its screen rect on Repaint, and ReleaseTextFocusOnClickAway tests
 * presses against those rects.
 */
using BadScoutWatcher;
using BadScoutWatcher.Detectors;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin
    {
        /// <summary>
        /// Each toggle's result is written back to its config entry every time the toggle is drawn.
        /// A missing entry shows as off and nothing is stored. The two input buffers hold unsaved
        /// typing between frames.
        /// </summary>
        private void DrawPrivacyCategory()
        {
            DrawHeading(Tr("Privacy"));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

            bool scramble = DrawCustomToggle(ConfigScrambleIdsForMods != null && ConfigScrambleIdsForMods.Value, Tr("Steam ID scrambler"));
            if (ConfigScrambleIdsForMods != null) ConfigScrambleIdsForMods.Value = scramble;
            if (scramble && ConfigScrambleExceptions != null)
            {
                // Seeded from config only while null, so edits survive across frames until Save or
                // a pick, and later config changes do not refresh the field.
                if (scrambleExceptionsInput == null) scrambleExceptionsInput = ConfigScrambleExceptions.Value;
                GUILayout.Space(4f);
                GUILayout.Label(Tr("Mods that still get the real id (DLL names, separated by commas):"), MenuLabel);
                string text = scrambleExceptionsInput;
                // Splits the text at its last separator. Example: "Foo, Ba" has its last ',' at 3,
                // so committedPart is "Foo," and typedPart is "Ba". With no separator the index is
                // -1, committedPart is empty and typedPart is the whole trimmed text.
                int typedPartStart = Math.Max(text.LastIndexOf(','), text.LastIndexOf(';'));
                string committedPart = typedPartStart >= 0 ? text.Substring(0, typedPartStart + 1) : string.Empty;
                string typedPart = text.Substring(typedPartStart + 1).Trim();
                // Names already listed are compared ignoring case, so they never come back as
                // suggestions.
                HashSet<string> committedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string entry in committedPart.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)) committedNames.Add(entry.Trim());

                List<string> matches = new List<string>();
                if (typedPart.Length > 0)
                {
                    // A suggestion is any installed name containing the typed part, ignoring case,
                    // that is not already committed.
                    foreach (string plugin in InstalledPluginAssemblyNames())
                    {
                        if (plugin.IndexOf(typedPart, StringComparison.OrdinalIgnoreCase) >= 0 && !committedNames.Contains(plugin)) matches.Add(plugin);
                    }
                    // Names that start with the typed part come first, then the rest
                    // alphabetically ignoring case. For "ab", with x="XabY" and y="Abc", rank is
                    // 1-0=1, so "Abc" sorts before "XabY".
                    matches.Sort((x, y) =>
                    {
                        int rank = (y.StartsWith(typedPart, StringComparison.OrdinalIgnoreCase) ? 1 : 0) - (x.StartsWith(typedPart, StringComparison.OrdinalIgnoreCase) ? 1 : 0);
                        return rank != 0 ? rank : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
                    });
                }
                // The target for Enter and the "> " marker is a match equal to the typed part
                // ignoring case, or else the only match when there is exactly one.
                string exact = null;
                foreach (string candidate in matches) if (string.Equals(candidate, typedPart, StringComparison.OrdinalIgnoreCase)) exact = candidate;
                if (exact == null && matches.Count == 1) exact = matches[0];

                // Enter is read before the field is drawn, so the check does not depend on what
                // the field does with the event. It only counts while the field with this name has
                // focus.
                Event keyEvent = Event.current;
                bool commitKey = keyEvent.type == EventType.KeyDown && (keyEvent.keyCode == KeyCode.Return || keyEvent.keyCode == KeyCode.KeypadEnter) && GUI.GetNameOfFocusedControl() == "BSWScrambleField";
                GUILayout.BeginHorizontal();
                // This name must match the string compared above, or Enter is never seen as meant
                // for this field.
                GUI.SetNextControlName("BSWScrambleField");
                // Input is capped at 200 characters.
                scrambleExceptionsInput = TrackedTextField(scrambleExceptionsInput, 200, MenuField, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(22f)));
                bool saveClicked = GUILayout.Button(Tr("Save"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(60f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f)));
                GUILayout.EndHorizontal();

                string picked = null;
                if (typedPart.Length > 0)
                {
                    if (matches.Count == 0) GUILayout.Label(Tr("No installed mod matches that name."), MenuLabel);
                    // At most six suggestion buttons are drawn. For example, 9 matches gives 6
                    // buttons and "3 more results".
                    int shown = Math.Min(matches.Count, 6);
                    for (int i = 0; i < shown; i++)
                        if (GUILayout.Button((string.Equals(matches[i], exact, StringComparison.Ordinal) ? "> " : "+ ") + matches[i], flatButtonStyle ?? GUI.skin.button, GUILayout.MinHeight(Sz(20f)))) picked = matches[i];
                    if (matches.Count > shown) GUILayout.Label(Tr("{0} more results", matches.Count - shown), MenuLabel);
                }

                string commit = picked;
                // Enter always consumes the event. It commits the exact match if there is one, or
                // acts as Save when nothing matches. With several matches and none exact, it does
                // nothing else.
                if (commit == null && commitKey) { keyEvent.Use(); if (exact != null) commit = exact; else if (matches.Count == 0) saveClicked = true; }
                if (commit != null)
                {
                    // The picked name replaces the typed fragment after the committed part and is
                    // saved at once. For example, "Foo, ba" plus the pick "BarMod" becomes "Foo,"
                    // + " " + "BarMod" = "Foo, BarMod".
                    scrambleExceptionsInput = (committedPart.TrimEnd().Length > 0 ? committedPart.TrimEnd() + " " : string.Empty) + commit;
                    ConfigScrambleExceptions.Value = scrambleExceptionsInput;
                }
                else if (saveClicked)
                {
                    // Save stores the trimmed raw text, including a typed fragment that matches no
                    // installed mod.
                    scrambleExceptionsInput = scrambleExceptionsInput.Trim();
                    ConfigScrambleExceptions.Value = scrambleExceptionsInput;
                }
                GUILayout.Label(Tr("Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."), MenuLabel);
            }
            GUILayout.Space(3f);

            // Follows the same toggle-then-buffer pattern as the scrambler above.
            bool rename = DrawCustomToggle(ConfigCustomNameEnabled != null && ConfigCustomNameEnabled.Value, Tr("Custom name"));
            if (ConfigCustomNameEnabled != null) ConfigCustomNameEnabled.Value = rename;
            if (rename && ConfigCustomName != null)
            {
                if (customNameInput == null) customNameInput = ConfigCustomName.Value;
                GUILayout.Space(4f);
                GUILayout.Label(Tr("Name shown to other players:"), MenuLabel);
                GUILayout.BeginHorizontal();
                // The field's 32-character cap matches the limit stated in the help text.
                customNameInput = TrackedTextField(customNameInput, 32, MenuField, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(22f)));
                if (GUILayout.Button(Tr("Save"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(60f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f))))
                {
                    // Clean's result goes back into the buffer too, so the field shows exactly
                    // what was stored.
                    customNameInput = CustomName.Clean(customNameInput);
                    ConfigCustomName.Value = customNameInput;
                }
                if (GUILayout.Button(Tr("Random"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f))))
                {
                    // Random stores its name at once, with no separate Save needed.
                    customNameInput = CustomName.RandomName();
                    ConfigCustomName.Value = customNameInput;
                }
                GUILayout.EndHorizontal();
                GUILayout.Label(Tr("Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."), MenuLabel);
            }
            GUILayout.Space(3f);

            // Streamer mode has no buffer; the toggle writes the config entry directly.
            bool streamer = DrawCustomToggle(ConfigStreamerMode != null && ConfigStreamerMode.Value, Tr("Streamer mode"));
            if (ConfigStreamerMode != null) ConfigStreamerMode.Value = streamer;
            GUILayout.Label(Tr("Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."), MenuLabel);

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Both overloads draw a normal layout text field and then record its rect. A field that
        /// bypasses them is treated as empty space, so clicking it drops focus.
        /// </summary>
        private static string TrackedTextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            string result = GUILayout.TextField(text, style, options);
            TrackTextField();
            return result;
        }

        private static string TrackedTextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
        {
            string result = GUILayout.TextField(text, maxLength, style, options);
            TrackTextField();
            return result;
        }

        private static void TrackTextField()
        {
            // Rects are recorded only on Repaint, where layout rects are final, which also gives
            // one entry per field per frame.
            if (Event.current.type != EventType.Repaint) return;
            // The first field drawn in a new frame clears the list. If no field is drawn in a
            // frame, the previous frame's rects stay in place.
            if (textFieldRectsFrame != Time.frameCount) { textFieldRects.Clear(); textFieldRectsFrame = Time.frameCount; }
            Rect rect = GUILayoutUtility.GetLastRect();
            // Rects are stored in screen space, so fields inside scroll views or windows can be
            // compared with a single press point.
            textFieldRects.Add(new Rect(GUIUtility.GUIToScreenPoint(rect.position), rect.size));
        }

        /// <summary>A press that happened anywhere, whether that is the settings window, the overlay, or outside both.</summary>
        private static bool MousePressed(out Vector2 position)
        {
            try
            {
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
                {
                    Vector3 mouse = Input.mousePosition;
                    // Input.mousePosition counts y upward from the bottom, while GUI y counts
                    // downward. With Screen.height 1080, a mouse y of 1000 gives 80.
                    position = new Vector2(mouse.x, Screen.height - mouse.y);
                    return true;
                }
            }
            catch (Exception) { /* Input is blocked in this host */ }
            // rawType still reports a MouseDown that another control has already used. The event
            // position is in the current GUI space.
            Event e = Event.current;
            if (e.rawType == EventType.MouseDown) { position = e.mousePosition; return true; }
            position = Vector2.zero;
            return false;
        }

        /// <summary>Escape as the player would press it, whether or not the text field itself currently has Unity focus.</summary>
        private static bool EscapePressed()
        {
            // Input.GetKeyDown sees Escape even when a focused text field took the event, which is
            // why it is tried first.
            try { if (Input.GetKeyDown(KeyCode.Escape)) return true; }
            catch (Exception) { /* Input is blocked in this host */ }
            Event e = Event.current;
            return e.rawType == EventType.KeyDown && e.keyCode == KeyCode.Escape;
        }

        /// <summary>
        /// Takes keyboard focus away from the text fields on Escape, or on a press outside every text field drawn this frame.
        /// </summary>
        private static void ReleaseTextFocusOnClickAway()
        {
            // With no control holding keyboard focus there is nothing to release.
            if (GUIUtility.keyboardControl == 0) return;
            // Clearing keyboardControl drops focus immediately, and FocusControl(null) clears the
            // named focus as well.
            if (EscapePressed()) { GUIUtility.keyboardControl = 0; GUI.FocusControl(null); return; }
            if (!MousePressed(out Vector2 point)) return;
            // A press inside any recorded field keeps focus, so clicking from one field into
            // another still works normally.
            for (int i = textFieldRects.Count - 1; i >= 0; i--) if (textFieldRects[i].Contains(point)) return;
            GUIUtility.keyboardControl = 0;
            GUI.FocusControl(null);
        }

        // ---------------------------------------------------------------
        // Settings search.
        // ---------------------------------------------------------------

        /// <summary>True while the search box last had keyboard focus, so callers can step out of the way of its input.</summary>
        internal static bool SearchFieldFocused => Time.frameCount - searchFocusFrame <= 2;

        /// <summary>
        /// The searchable terms per settings category, with the detector names added to the detectors category.
        /// </summary>
        private static List<string>[] SettingsSearchIndex()
        {
            // The index is built once and cached, including when the detector part failed.
            if (settingsSearchIndex != null) return settingsSearchIndex;
            List<string>[] index = new List<string>[SettingsCategories.Length];
            // Its length follows SettingsCategories; a category with no entry in
            // SettingsSearchTerms gets an empty list.
            for (int i = 0; i < index.Length; i++) { index[i] = new List<string>(); if (i < SettingsSearchTerms.Length) index[i].AddRange(SettingsSearchTerms[i]); }
            // Index 3 is the same category DrawSettingsPage draws with DrawExtraDetectorSettings.
            if (index.Length > 3)
            {
                // On failure a warning is logged and the index keeps whatever names were added
                // before the exception.
                try
                {
                    foreach (string name in ExtraDetectorCatalog.Implemented) index[3].Add(DetectorIds.DisplayName(name));
                    foreach (OriginalCheck check in OriginalChecks) index[3].Add(check.Name);
                }
                catch (Exception e) { Debug.LogWarning("[BadScoutWatcher] Search index for the detectors could not be built: " + e.Message); }
            }
            settingsSearchIndex = index;
            return index;
        }

        /// <summary>
        /// Runs only on Layout, so every state change lands before the frame's controls are created
        /// and Layout and Repaint draw the same controls.
        /// </summary>
        private void ApplySearchState()
        {
            if (Event.current.type != EventType.Layout) return;

            float now = Time.realtimeSinceStartup;
            // Open lists close when the page changes or when this method has not run for more than
            // 0.3 seconds.
            if (currentPage != listsPage || now - listsLastDrawn > 0.3f)
            {
                settingsTabs.ListOpen = false;
                configTabs.ListOpen = false;
                logListOpen = false;
                foreach (ChoiceListState state in pickerLists) state.Open = false;
                opacityList.Open = false;
                roundnessList.Open = false;
                uiSizeList.Open = false;
                languagePageOpen = false;
                listsPage = currentPage;
            }
            listsLastDrawn = now;
            float scrollYNow = scrollPos.y;
            // Scrolling by more than half a pixel closes the dropdown lists; the tab lists and the
            // language page stay as they are.
            if (Mathf.Abs(scrollYNow - listsScrollY) > 0.5f)
            {
                logListOpen = false;
                foreach (ChoiceListState state in pickerLists) state.Open = false;
                opacityList.Open = false;
                roundnessList.Open = false;
                uiSizeList.Open = false;
            }
            listsScrollY = scrollYNow;

            // A changed query jumps to the top and stops config key listening. searchApplied
            // trails searchText by at most one Layout event.
            if (searchApplied != searchText)
            {
                searchApplied = searchText;
                scrollPos = Vector2.zero;
                configListening = null;
            }
            // Applies the offset set by DrawSearchOutline once, then resets it to -1, which means
            // no pending jump.
            if (searchScrollTo >= 0f) { scrollPos = new Vector2(scrollPos.x, searchScrollTo); searchScrollTo = -1f; }

            // 0 means no pick, 1 a settings hit and 2 a config hit, as set by the buttons in
            // DrawSearchResults.
            if (searchPickKind == 0) return;
            int pick = searchPickKind;
            searchPickKind = 0;

            // Clearing here happens before the rebuild below decides what to draw, on a Layout event, so it never
            // changes which layout group a control is created in.
            searchText = "";
            searchApplied = "";
            scrollPos = Vector2.zero;
            isListeningForKey = false;
            listeningBannerKey = false;
            listeningOverlayKey = false;
            configListening = null;
            configResetArmed = false;
            // The highlight lasts 8 seconds, and searchMarkScroll lets the first outline drawn ask
            // for a scroll.
            searchMarkUntil = Time.realtimeSinceStartup + SearchMarkSeconds;
            searchMarkScroll = true;

            // Drops any pending jump so an old offset does not apply to the new page.
            searchScrollTo = -1f;
            if (pick == 1)
            {
                currentPage = 1;
                settingsCategory = Mathf.Clamp(searchPickCategory, 0, SettingsCategories.Length - 1);
                settingsTabs.ListOpen = false;
                // Gives the same reset as picking this tab by hand in DrawSettingsPage.
                if (settingsCategory == 6) logNextRefresh = 0f;
                // When the picked term is one of OpacityNames, that entry is selected as well.
                int colourIndex = Array.IndexOf(OpacityNames, searchPickTerm);
                if (colourIndex >= 0) opacityChoice = colourIndex;
                searchMarkConfigKey = null;
                // Terms are stored lowercase in English and as drawn. A category-name hit has an
                // empty term, so searchMarkEnglish is null and SearchMark outlines nothing.
                searchMarkEnglish = searchPickTerm.Length > 0 ? searchPickTerm.ToLowerInvariant() : null;
                searchMarkShown = searchPickTerm.Length > 0 ? Tr(searchPickTerm).ToLowerInvariant() : "";
            }
            else
            {
                currentPage = 2;
                List<KeyValuePair<string, List<BepInEx.Configuration.ConfigEntryBase>>> sections = ConfigSections();
                // Sections are matched by name. When none matches, configSection keeps its old
                // value, but the mark key is still set.
                int sectionIndex = sections.FindIndex(s => s.Key == searchPickSection);
                if (sectionIndex >= 0) configSection = sectionIndex;
                configTabs.ListOpen = false;
                searchMarkEnglish = null;
                searchMarkShown = "";
                // The key uses the same "Section/Key" form that SearchMarkConfig builds for
                // comparison.
                searchMarkConfigKey = searchPickSection + "/" + searchPickKey;
            }
        }

        /// <summary>
        /// The search box itself. The returned string is what the rest of the page filters
        /// on: the text applied on the last Layout event.
        /// </summary>
        private string DrawSearchBar()
        {
            // The field's text is stored at once, while filtering waits for ApplySearchState to
            // copy it into searchApplied.
            string value = searchText;
            GUILayout.BeginHorizontal();
            GUI.SetNextControlName(SearchControlName);
            value = TrackedTextField(value, 60, MenuField, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(22f)));
            Rect fieldRect = GUILayoutUtility.GetLastRect();
            bool focused = GUI.GetNameOfFocusedControl() == SearchControlName;
            if (focused) searchFocusFrame = Time.frameCount;
            // The placeholder is drawn over the field at 55% alpha, only on Repaint while the
            // field is empty and unfocused.
            if (value.Length == 0 && !focused && Event.current.type == EventType.Repaint)
            {
                Color c = GUI.color; GUI.color = new Color(c.r, c.g, c.b, c.a * 0.55f);
                GUI.Label(new Rect(fieldRect.x + 6f, fieldRect.y, fieldRect.width - 12f, fieldRect.height), Tr("Search..."), MenuLabel);
                GUI.color = c;
            }
            bool hadText = value.Length > 0;
            // The clear button is disabled while the field is empty, and GUI.enabled is restored
            // right after it.
            GUI.enabled = hadText;
            if (GUILayout.Button("x", flatButtonStyle ?? GUI.skin.button, GUILayout.Width(Sz(26f)), GUILayout.MinHeight(Sz(22f))))
            {
                value = "";
                GUI.FocusControl(""); // a TextField that still has focus holds its own copy of the text, so this must let go
            }
            GUI.enabled = true;
            GUILayout.EndHorizontal();
            searchText = value;
            GUILayout.Space(3f);
            // Returns the applied text rather than the live one, so both passes of a frame filter
            // on the same query.
            return searchApplied.Trim();
        }

        /// <summary>Marks where the scrolled content starts, for the jump's scroll offset.</summary>
        private static void SearchScrollStart()
        {
            // Called just after BeginScrollView. The screen y of the content origin moves with
            // scrolling, so subtracting it later gives a position within the content.
            searchContentOrigin = GUIUtility.GUIToScreenPoint(Vector2.zero).y;
        }

        private static bool SearchMarkActive => searchMarkUntil > Time.realtimeSinceStartup;

        /// <summary>Outlines the last control when its text holds the term the jump is looking for, in English or translated.</summary>
        internal static void SearchMark(string text)
        {
            // A match on either the English or the translated term counts. An empty translation is
            // skipped because every string contains "".
            if (!SearchMarkActive || searchMarkEnglish == null || text == null) return;
            String lowered = text.ToLowerInvariant();
            if (!lowered.Contains(searchMarkEnglish) && (searchMarkShown.Length <= 0 || !lowered.Contains(searchMarkShown))) return;
            DrawSearchOutline(GUILayoutUtility.GetLastRect());
        }

        private static void SearchMarkConfig(BepInEx.Configuration.ConfigEntryBase entry)
        {
            if (!SearchMarkActive || searchMarkConfigKey == null) return;
            // Only the entry whose section and key equal the picked pair is outlined.
            if (searchMarkConfigKey != entry.Definition.Section + "/" + entry.Definition.Key) return;
            DrawSearchOutline(GUILayoutUtility.GetLastRect());
        }

        private static void DrawSearchOutline(Rect rect)
        {
            // Draws only on Repaint and skips collapsed rects of under 2 pixels.
            if (Event.current.type != EventType.Repaint || rect.width < 2f) return;
            // Only the first outline sets the jump, 60 scaled pixels above the control and clamped
            // at 0. A control 500 below the content top with Sz(60)=60 scrolls to 440.
            if (searchMarkScroll)
            {
                searchMarkScroll = false;
                float controlTop = GUIUtility.GUIToScreenPoint(new Vector2(rect.x, rect.y)).y - searchContentOrigin;
                searchScrollTo = Mathf.Max(0f, controlTop - Sz(60f));
            }
            // Pulse alpha swings between 0.1 and 1.0. remaining stays at 1 until the last 1.5
            // seconds, then fades to 0.
            float pulse = 0.55f + 0.45f * Mathf.Sin(Time.realtimeSinceStartup * 6f);
            float remaining = Mathf.Clamp01((searchMarkUntil - Time.realtimeSinceStartup) / 1.5f);
            Color colour = GUI.color;
            Rect outline = new Rect(rect.x - 3f, rect.y - 2f, rect.width + 6f, rect.height + 4f);
            Color accent = new Color(1f, 0.82f, 0.15f, 1f);

            // A faint fill at 14% alpha, then four 2-pixel edges at the pulsing alpha, all scaled
            // by the current GUI alpha.
            GUI.color = new Color(accent.r, accent.g, accent.b, 0.14f * remaining * colour.a);
            GUI.DrawTexture(outline, Texture2D.whiteTexture);
            GUI.color = new Color(accent.r, accent.g, accent.b, pulse * remaining * colour.a);
            GUI.DrawTexture(new Rect(outline.x, outline.y, outline.width, 2f), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(outline.x, outline.yMax - 2f, outline.width, 2f), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(outline.x, outline.y, 2f, outline.height), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(outline.xMax - 2f, outline.y, 2f, outline.height), Texture2D.whiteTexture);
            GUI.color = colour;
        }

        /// <summary>
        /// Splits on spaces only, lowercase, dropping empty words.
        /// </summary>
        private static string[] SearchWords(string query) => query.ToLowerInvariant().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>Every word of the query has to appear in the searchable text, in order not required.</summary>
        private static bool ContainsAllWords(string haystack, string[] words)
        {
            // Every query word must be a substring, in any order; an empty word list matches
            // everything.
            string lowered = haystack.ToLowerInvariant();
            foreach (string word in words) if (!lowered.Contains(word)) return false;
            return true;
        }

        private void DrawSearchResults(string query)
        {
            String[] words = SearchWords(query);
            List<string>[] index = SettingsSearchIndex();
            GUIStyle rowStyle = flatButtonStyle ?? GUI.skin.button;
            int shown = 0;

            List<KeyValuePair<int, string>> settingsHits = new List<KeyValuePair<int, string>>();
            // The cap is checked per category, so one category can push past it; Take trims the
            // list when drawing.
            for (int i = 0; i < SettingsCategories.Length && settingsHits.Count < SearchMaxResults; i++)
            {
                // A hit on the category name has an empty term, and English and translated text
                // are both searched.
                if (ContainsAllWords(SettingsCategories[i] + " " + Tr(SettingsCategories[i]), words)) settingsHits.Add(new KeyValuePair<int, string>(i, ""));
                foreach (string term in index[i])
                    if (ContainsAllWords(term + " " + TrPlain(term), words)) settingsHits.Add(new KeyValuePair<int, string>(i, term));
            }
            if (settingsHits.Count > 0)
            {
                DrawHeading(Tr("Color & Settings"));
                foreach (var hit in settingsHits.Take(SearchMaxResults))
                {
                    string category = Tr(SettingsCategories[hit.Key]);
                    string row = hit.Value.Length == 0 ? category : Tr("{0}  -  {1}", TrPlain(hit.Value).TrimEnd(':'), TrPlain(SettingsCategories[hit.Key]));
                    if (GUILayout.Button(row, rowStyle, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(24f))))
                    {
                        // Only records the pick; ApplySearchState acts on it on a later Layout
                        // event.
                        searchPickKind = 1; searchPickCategory = hit.Key; searchPickTerm = hit.Value;
                    }
                    GUILayout.Space(2f);
                    shown++;
                }
            }

            List<KeyValuePair<string, BepInEx.Configuration.ConfigEntryBase>> configHits = new List<KeyValuePair<string, BepInEx.Configuration.ConfigEntryBase>>();
            // Searches section, key and description together. A null description adds nothing to
            // the text.
            foreach (KeyValuePair<string, List<BepInEx.Configuration.ConfigEntryBase>> section in ConfigSections())
                foreach (BepInEx.Configuration.ConfigEntryBase entry in section.Value)
                    if (configHits.Count < SearchMaxResults && ContainsAllWords(section.Key + " " + entry.Definition.Key + " " + entry.Description?.Description, words))
                        configHits.Add(new KeyValuePair<string, BepInEx.Configuration.ConfigEntryBase>(section.Key, entry));
            if (configHits.Count > 0)
            {
                GUILayout.Space(4f);
                DrawHeading(Tr("Config"));
                foreach (var hit in configHits)
                {
                    if (GUILayout.Button(hit.Value.Definition.Key + "  -  " + hit.Key, rowStyle, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(24f))))
                    {
                        searchPickKind = 2; searchPickSection = hit.Key; searchPickKey = hit.Value.Definition.Key;
                    }
                    GUILayout.Space(2f);
                    shown++;
                }
            }

            if (shown == 0) GUILayout.Label(Tr("No results"), MenuLabel);
        }

        private void DrawSettingsPage()
        {
            string filter = DrawSearchBar();
            // A non-blank query hides the category tabs and closes their list.
            bool searching = filter.Length > 0;

            int picked = -1;
            if (searching) settingsTabs.ListOpen = false;
            else
            {
                string[] categoryTabs = new string[SettingsCategories.Length];
                for (int i = 0; i < categoryTabs.Length; i++) categoryTabs[i] = Tr(SettingsCategories[i]);
                picked = DrawSlidingTabs(categoryTabs, settingsCategory, settingsTabs);
            }
            // A hand-picked tab resets scrolling and any key listening.
            if (picked >= 0 && picked != settingsCategory) { settingsCategory = picked; if (settingsCategory == 6) logNextRefresh = 0f; scrollPos = Vector2.zero; isListeningForKey = false; listeningBannerKey = false; listeningOverlayKey = false; }

            GUILayout.Space(4f);
            scrollPos = GUILayout.BeginScrollView(scrollPos, false, false, GUIStyle.none, GUI.skin.verticalScrollbar, GUILayout.ExpandHeight(true));
            // Must follow BeginScrollView so the stored origin is that of the scrolled content.
            SearchScrollStart();
            if (searching)
            {
                DrawSearchResults(filter);
                GUILayout.EndScrollView();
                return;
            }

            switch (settingsCategory)
            {
                case 0: DrawGeneralCategory(); break;
                case 1: DrawKeybindsCategory(); break;
                // Category 2 draws protection and privacy one after the other.
                case 2:
                    DrawProtectionCategory();
                    DrawPrivacyCategory();
                    break;
                case 3: DrawExtraDetectorSettings(); break;
                case 5: DrawBlacklistCategory(); break;
                case 6: DrawLogsCategory(); break;
                default: DrawColorPickerCategory(); break;
            }

            GUILayout.EndScrollView();
        }
    }
}
